using UnityEngine;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Static wrapper around the Facebook plug-in; one request runs at a time, and fProcessing and
/// fProcessResult report how it ended. After a login and after a saved score, currentName and the
/// friend lists are filled from the plug-in's scores.
/// </summary>
public class GameFacebook : MonoBehaviour
{
	// Set by csFirstLoading's check that the site answers.
	public static bool Avaliable = false;
	public static bool fLogined = false;
	public static bool fProcessing = false;
	public static bool fProcessResult = false;

	public static string currentName = string.Empty;
	public static List<string> userListNames = new List<string>();
	public static List<string> userAvatarStrs = new List<string>();
	// Packed as csFBLeaderBoard unpacks them: skill score, licence digit, then the basic score.
	public static List<uint> userListScores = new List<uint>();

	public static bool fInited = false;

	// attach the listener for Facebook
	static void Attatch()
	{
		FacebookManager.loginSucceededEvent += loginSucceededEvent;
		FacebookManager.loginFailedEvent += loginFailedEvent;
		FacebookManager.requestSucceededEvent += requestSucceededEvent;
		FacebookManager.requestFailedEvent += requestFailedEvent;
		FacebookManager.scoresReceivedEvent += scoresReceivedEvent;
	}

	public static void Init()
	{
		FacebookAndroid.init();
		Attatch();
		fInited = true;
	}

	/// <summary>
	/// Marks a request as running until the plug-in answers.
	/// </summary>
	static void StartRequest()
	{
		if (!fInited)
		{
			Init();
		}
		fProcessing = true;
		fProcessResult = false;
	}

	static void EndRequest(bool success)
	{
		fProcessing = false;
		fProcessResult = success;
	}

	public static void FBLogin()
	{
		StartRequest();
		FacebookAndroid.login();
	}

	public static void PostScreen()
	{
		StartRequest();
		FacebookAndroid.postScreenshot("My bus parking");
	}

	public static void InvitePlayer()
	{
		StartRequest();
		FacebookAndroid.showInviteDialog("Come and park a bus with me!");
	}

	public static void PostScoreToWall(int level, int score)
	{
		StartRequest();
		FacebookAndroid.postMessage("I scored " + score + " at level " + level + "!");
	}

	public static void SaveScore(uint score)
	{
		StartRequest();
		FacebookAndroid.postScore(score);
	}

	// The login finishes once the friends' scores have come in.
	static void loginSucceededEvent(string name)
	{
		fLogined = true;
		currentName = name;
		FacebookAndroid.requestScores();
	}

	static void loginFailedEvent(string error)
	{
		fLogined = false;
		EndRequest(false);
	}

	// A saved score finishes once the friends' scores have come in again.
	static void requestSucceededEvent(string request)
	{
		if (request == "score")
		{
			FacebookAndroid.requestScores();
		}
		else
		{
			EndRequest(true);
		}
	}

	static void requestFailedEvent(string request, string error)
	{
		EndRequest(false);
	}

	static void scoresReceivedEvent(List<FacebookScore> scores)
	{
		userListNames.Clear();
		userAvatarStrs.Clear();
		userListScores.Clear();
		foreach (FacebookScore score in scores)
		{
			userListNames.Add(score.name);
			userAvatarStrs.Add(score.pictureUrl);
			userListScores.Add(score.score);
		}
		EndRequest(true);
	}
}
