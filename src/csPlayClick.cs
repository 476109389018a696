using UnityEngine;

public class csPlayClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// NGUI sends OnClick on click; "MainGame" must be in the build.
	/// </summary>
	void OnClick() {
		Application.LoadLevel("MainGame");
	}
}
