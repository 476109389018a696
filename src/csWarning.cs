using UnityEngine;

public class csWarning : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Draws two fixed labels, each 600 by 100 pixels, at the top left on every GUI pass.
	/// </summary>
	void OnGUI(){
		GUI.Label (new Rect (0, 0, 600, 100), "Waning! you have accessed app's security data");
		GUI.Label (new Rect (0, 100, 600, 100), "We had removed all your info.");
	}
}
