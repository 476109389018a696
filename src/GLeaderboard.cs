/*
 * Wraps the Prime31 Google Play Games plugin in static state so callers can show leaderboards or
 * submit a score whether or not the player is signed in. ShowAllLeaderboards and SubmitScore run
 * Init if needed and set fProcessing. When the player is signed out, they store the wanted step in
 * nextAction and start sign-in, and the sign-in success handler replays that step through
 * OnNextAction. Plugin success and failure handlers then clear fProcessing and set
 * fProcessSuccess, which callers can poll.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class GLeaderboard : MonoBehaviour 
{
	public static bool	isSigned = false;
	public static bool fProcessing = false;
	public static bool fProcessSuccess = false;
	
	public static string NEXTACTION_SHOW = "ShowLeaderboard";
	public static string NEXTACTION_SUBMIT = "SubmitScore";
	public static string NEXTACTION_NONE = "NextActonNone";
	
	/// <summary>
	/// Holds one of the three NEXTACTION strings. Only one pending step is kept, so a second
	/// request made before sign-in completes replaces the first.
	/// </summary>
	public static string nextAction = NEXTACTION_NONE;
	
	/// <summary>
	/// leaderboardID and Score are stored so a submit made while signed out can be resent with the
	/// same values after sign-in.
	/// </summary>
	public static string leaderboardID = string.Empty;
	public static int	Score = 0;
	
	public static  bool fInited = false;

	// attach the listener for Google Leaderboard
	static void Attatch()
	{
		// Handlers are added with +=, so each run registers them again. Init runs this, and the
		// fInited checks in the public methods keep those paths from running it twice.
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		GPGManager.licenseCheckFailedEvent += licenseCheckFailedEvent;
		GPGManager.profileImageLoadedAtPathEvent += profileImageLoadedAtPathEvent;
		GPGManager.userSignedOutEvent += userSignedOutEvent;
		
		// add in the Leaderboard events
		GPGManager.submitScoreFailedEvent += submitScoreFailedEvent;
		GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;
		GPGManager.loadScoresFailedEvent += loadScoresFailedEvent;
		GPGManager.loadScoresSucceededEvent += loadScoresSucceededEvent;
	}

	// unregister all
	static void OnDisable()
	{
		// Detaches exactly the handlers that Attatch adds.
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
		GPGManager.licenseCheckFailedEvent -= licenseCheckFailedEvent;
		GPGManager.profileImageLoadedAtPathEvent -= profileImageLoadedAtPathEvent;
		GPGManager.userSignedOutEvent -= userSignedOutEvent;
		
		GPGManager.submitScoreFailedEvent -= submitScoreFailedEvent;
		GPGManager.submitScoreSucceededEvent -= submitScoreSucceededEvent;
		GPGManager.loadScoresFailedEvent -= loadScoresFailedEvent;
		GPGManager.loadScoresSucceededEvent -= loadScoresSucceededEvent;
	}
	
	static void authenticationSucceededEvent( string param )
	{
		// next step
		OnNextAction();	
	}

	static void authenticationFailedEvent( string error )
	{
		// nextAction is left set here, so a later successful sign-in still runs the pending step.
		fProcessing = false;
		fProcessSuccess = false;
	}

	static void licenseCheckFailedEvent()
	{
		Debug.Log("licenseCheckFailedEvent");
	}

	static void profileImageLoadedAtPathEvent( string path )
	{
		Debug.Log("profileImageLoadedAtPathEvent: " + path);
	}

	static void userSignedOutEvent()
	{
		Debug.Log("userSignedOutEvent");
	}
	
	static void submitScoreFailedEvent( string leaderboardId, string error  )
	{
		fProcessing = false;
		fProcessSuccess = false;
	}
	
	// Score report makes the rank
	static void submitScoreSucceededEvent( string leaderboardId, Dictionary<string,object> scoreReport )
	{
		fProcessing = false;
		fProcessSuccess = true;
	}

	static void loadScoresFailedEvent( string leaderboardId, string error )
	{
		Debug.Log("loadScoresFailedEvent. leaderboardId: " + leaderboardId + ", error: " + error);
	}

	static void loadScoresSucceededEvent( List<GPGScore> scores )
	{
		Debug.Log("loadScoresSucceededEvent");
		Prime31.Utils.logObject( scores );
	}
	
	// Use this for initialization
	public static void Init()
	{
		// turn on debug
		PlayGameServices.enableDebugLog( true );
		PlayGameServices.init("YOUR_CLIENT_ID.apps.googleusercontent.com", true, true, true);

		Attatch();
		nextAction = NEXTACTION_NONE;
		
		fInited = true;
	}

	// Show All Leaderboard
	public static void ShowAllLeaderboards()
	{
		if (!fInited)
		{
			Init();
		}
		fProcessing = true;
		fProcessSuccess = false;
		if( !PlayGameServices.isSignedIn() )
		{
			nextAction = NEXTACTION_SHOW;
			PlayGameServices.authenticate();
		}
		else
		{
			// None of the handlers above reports on this call, so in the signed-in case the flags
			// are settled here at once.
			PlayGameServices.showLeaderboards( );
			nextAction = NEXTACTION_NONE;
			
			fProcessing = false;
			fProcessSuccess = true;
		}
	}
	
	// Submit the Score
	public static void SubmitScore(string curleaderboardID, int curScore)
	{
		if (!fInited)
		{
			Init();
		}
		fProcessing = true;
		fProcessSuccess = false;
		
		leaderboardID = curleaderboardID;
		Score = curScore;
		if( !PlayGameServices.isSignedIn() )
		{
			nextAction = NEXTACTION_SUBMIT;
			PlayGameServices.authenticate();
		}
		else
		{
			// In the signed-in case, fProcessing stays true until the submit success or failure
			// handler clears it.
			PlayGameServices.submitScore( curleaderboardID,  Score );
		}
	}
	
	// do the next action after singing in
	static void OnNextAction()
	{
		// The submit is cleared before its retry, so a later sign-in does not send it again;
		// ShowAllLeaderboards clears its own in the signed-in branch.
		if (nextAction == NEXTACTION_NONE)
		{
			return;
		}
		
		if (nextAction == NEXTACTION_SUBMIT)
		{
			nextAction = NEXTACTION_NONE;
			SubmitScore(leaderboardID, Score);
		}
		else if (nextAction == NEXTACTION_SHOW)
		{
			ShowAllLeaderboards();
		}
	}
}
