// Stand-in for the Prime31 Play Game Services plug-in (Prime31.PlayGameServices, GPGManager,
// GPGScore, Utils): signing in succeeds at once, a submitted score is accepted, and each answer
// comes through GPGManager's events on the next frame, as the plug-in's would. There is no
// licence server here, so the licence check at init always fails.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GPGScore
	{
	}

	public static class GPGManager
	{
		public static Action<string> authenticationSucceededEvent;
		public static Action<string> authenticationFailedEvent;
		public static Action licenseCheckFailedEvent;
		public static Action<string> profileImageLoadedAtPathEvent;
		public static Action userSignedOutEvent;
		public static Action<string, string> submitScoreFailedEvent;
		public static Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
		public static Action<string, string> loadScoresFailedEvent;
		public static Action<List<GPGScore>> loadScoresSucceededEvent;

		internal static void Reset()
		{
			authenticationSucceededEvent = null;
			authenticationFailedEvent = null;
			licenseCheckFailedEvent = null;
			profileImageLoadedAtPathEvent = null;
			userSignedOutEvent = null;
			submitScoreFailedEvent = null;
			submitScoreSucceededEvent = null;
			loadScoresFailedEvent = null;
			loadScoresSucceededEvent = null;
		}
	}

	public static class PlayGameServices
	{
		static bool signedIn;
		static bool debugLog;

		internal static void Reset()
		{
			signedIn = false;
			debugLog = false;
			GPGManager.Reset();
		}

		public static void enableDebugLog(bool shouldEnable)
		{
			debugLog = shouldEnable;
		}

		public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
		{
			Say("init " + clientId);
			Host.Later(delegate
			{
				if (GPGManager.licenseCheckFailedEvent != null)
				{
					GPGManager.licenseCheckFailedEvent();
				}
			});
		}

		public static void authenticate()
		{
			signedIn = true;
			Say("signed in");
			Host.Later(delegate
			{
				if (GPGManager.authenticationSucceededEvent != null)
				{
					GPGManager.authenticationSucceededEvent("player");
				}
			});
		}

		public static bool isSignedIn()
		{
			return signedIn;
		}

		/// <summary>
		/// Only logs here, and only with the debug log on, where the plug-in itself opens the Play
		/// Games leaderboard screen.
		/// </summary>
		public static void showLeaderboards()
		{
			Say("showing the leaderboards");
		}

		public static void submitScore(string leaderboardId, long score)
		{
			bool accepted = signedIn;
			Say((accepted ? "score " : "refused score ") + score + " for " + leaderboardId);
			Host.Later(delegate
			{
				if (accepted && GPGManager.submitScoreSucceededEvent != null)
				{
					Dictionary<string, object> report = new Dictionary<string, object>();
					report["leaderboardId"] = leaderboardId;
					report["score"] = score;
					GPGManager.submitScoreSucceededEvent(leaderboardId, report);
				}
				else if (!accepted && GPGManager.submitScoreFailedEvent != null)
				{
					GPGManager.submitScoreFailedEvent(leaderboardId, "not signed in");
				}
			});
		}

		static void Say(string what)
		{
			if (debugLog)
			{
				Debug.Log("PlayGameServices: " + what);
			}
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(obj);
		}
	}
}
