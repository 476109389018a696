using UnityEngine;

/// <summary>
/// Holds a new csUserData; Start and Update do no work.
/// </summary>
public class csTutorialStart : MonoBehaviour {

	csUserData gUserData = new csUserData();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
