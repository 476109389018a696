using UnityEngine;
using Prime31;

/// <summary>
/// Static wrapper around the Twitter plug-in: log in, then post the player's score.
/// </summary>
public class MyTwitter : MonoBehaviour
{
	public static bool fInited = false;

	// attach the listener for Twitter
	static void Attatch()
	{
		TwitterManager.requestDidFinishEvent += requestDidFinishEvent;
		TwitterManager.requestDidFailEvent += requestDidFailEvent;
	}

	public static void Init()
	{
		TwitterAndroid.init("YOUR_CONSUMER_KEY", "YOUR_CONSUMER_SECRET");
		Attatch();
		fInited = true;
	}

	public static void Login()
	{
		if (!fInited)
		{
			Init();
		}
		TwitterAndroid.showLoginDialog();
	}

	public static bool isLoggedIn()
	{
		return TwitterAndroid.isLoggedIn();
	}

	public static void PostToWall(int level, int score)
	{
		if (!fInited)
		{
			Init();
		}
		TwitterAndroid.postStatusUpdate("I scored " + score + " at level " + level + "!");
	}

	static void requestDidFinishEvent(string result)
	{
		Debug.Log("Twitter post done");
	}

	static void requestDidFailEvent(string error)
	{
		Debug.Log("Twitter post failed: " + error);
	}
}
