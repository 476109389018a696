// Stand-in for the Google Analytics plug-in's component: its one instance, which outlives scene
// loads as the plug-in's does, logs each screen name.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	static GoogleAnalytics instanceField;

	public static GoogleAnalytics instance
	{
		get
		{
			if (!instanceField)
			{
				instanceField = new GoogleAnalytics();
			}
			return instanceField;
		}
	}

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics: screen " + title);
	}
}
