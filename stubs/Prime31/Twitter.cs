// Stand-in for the Prime31 Twitter plug-in, only what MyTwitter calls (Prime31.TwitterAndroid,
// TwitterManager): it logs in a local player, logs each status posted, and answers a post through
// TwitterManager's events on the next frame, as the plug-in would.
using System;
using UnityEngine;

namespace Prime31
{
	public static class TwitterManager
	{
		public static Action<string> requestDidFinishEvent;
		public static Action<string> requestDidFailEvent;
	}

	public static class TwitterAndroid
	{
		static bool loggedIn;

		internal static void Reset()
		{
			loggedIn = false;
			TwitterManager.requestDidFinishEvent = null;
			TwitterManager.requestDidFailEvent = null;
		}

		public static void init(string consumerKey, string consumerSecret)
		{
		}

		public static void showLoginDialog()
		{
			loggedIn = true;
			Debug.Log("Twitter: logged in as " + Environment.UserName);
		}

		public static bool isLoggedIn()
		{
			return loggedIn;
		}

		public static void postStatusUpdate(string status)
		{
			bool ok = loggedIn;
			Debug.Log("Twitter: " + (ok ? "posted \"" : "refused \"") + status + "\"");
			Host.Later(delegate
			{
				if (ok && TwitterManager.requestDidFinishEvent != null)
				{
					TwitterManager.requestDidFinishEvent(status);
				}
				else if (!ok && TwitterManager.requestDidFailEvent != null)
				{
					TwitterManager.requestDidFailEvent("not logged in");
				}
			});
		}
	}
}
