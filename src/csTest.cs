using UnityEngine;
using System.Collections.Generic;


public class csTest : MonoBehaviour {
	public csTest() {}
	
	/// <summary>
	/// App ID table keyed by the platform names "Android" and "IOS".
	/// </summary>
	private static readonly Dictionary<string,string> REVMOB_APP_IDS = new Dictionary<string,string>
	{
		{ "Android", "YOUR_ANDROID_APP_ID" },
		{ "IOS", "YOUR_IOS_APP_ID" }
	};
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI(){
	}
	
}
