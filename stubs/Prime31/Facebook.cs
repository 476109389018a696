// Stand-in for the Prime31 Facebook plug-in, only what GameFacebook calls (Prime31.FacebookAndroid,
// FacebookManager, FacebookScore): it logs in a local player, keeps what is posted, gives the
// posted score back with the friends' scores the host has set (Host.Friend), and answers each
// call through FacebookManager's events on the next frame, as the plug-in would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class FacebookScore
	{
		public string name;
		public string pictureUrl;
		public uint score;
	}

	public static class FacebookManager
	{
		public static Action<string> loginSucceededEvent;
		public static Action<string> loginFailedEvent;
		public static Action<string> requestSucceededEvent;
		public static Action<string, string> requestFailedEvent;
		public static Action<List<FacebookScore>> scoresReceivedEvent;
	}

	public static class FacebookAndroid
	{
		static bool loggedIn;
		static readonly List<FacebookScore> scores = new List<FacebookScore>();

		internal static void Reset()
		{
			loggedIn = false;
			scores.Clear();
			FacebookManager.loginSucceededEvent = null;
			FacebookManager.loginFailedEvent = null;
			FacebookManager.requestSucceededEvent = null;
			FacebookManager.requestFailedEvent = null;
			FacebookManager.scoresReceivedEvent = null;
		}

		static string player { get { return Environment.UserName; } }

		public static void init()
		{
		}

		public static void login()
		{
			loggedIn = true;
			Debug.Log("Facebook: logged in as " + player);
			Host.Later(delegate
			{
				if (FacebookManager.loginSucceededEvent != null)
				{
					FacebookManager.loginSucceededEvent(player);
				}
			});
		}

		public static void postScreenshot(string caption)
		{
			Post("screenshot", caption);
		}

		public static void postMessage(string message)
		{
			Post("message", message);
		}

		public static void showInviteDialog(string message)
		{
			Post("invite", message);
		}

		/// <summary>
		/// Replaces the named player's score.
		/// </summary>
		internal static void Friend(string name, uint score)
		{
			scores.RemoveAll(s => s.name == name);
			FacebookScore kept = new FacebookScore();
			kept.name = name;
			kept.pictureUrl = "https://graph.facebook.com/" + name + "/picture";
			kept.score = score;
			scores.Add(kept);
		}

		public static void postScore(uint score)
		{
			if (loggedIn)
			{
				Friend(player, score);
			}
			Post("score", score.ToString());
		}

		/// <summary>
		/// The scores posted, best first.
		/// </summary>
		public static void requestScores()
		{
			List<FacebookScore> list = new List<FacebookScore>(scores);
			list.Sort((a, b) => b.score.CompareTo(a.score));
			bool ok = loggedIn;
			Host.Later(delegate
			{
				if (ok && FacebookManager.scoresReceivedEvent != null)
				{
					FacebookManager.scoresReceivedEvent(list);
				}
				else if (!ok && FacebookManager.requestFailedEvent != null)
				{
					FacebookManager.requestFailedEvent("scores", "not logged in");
				}
			});
		}

		static void Post(string request, string text)
		{
			bool ok = loggedIn;
			Debug.Log("Facebook: " + (ok ? "posted " : "refused ") + request + " \"" + text + "\"");
			Host.Later(delegate
			{
				if (ok && FacebookManager.requestSucceededEvent != null)
				{
					FacebookManager.requestSucceededEvent(request);
				}
				else if (!ok && FacebookManager.requestFailedEvent != null)
				{
					FacebookManager.requestFailedEvent(request, "not logged in");
				}
			});
		}
	}
}
