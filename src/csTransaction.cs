/*
 * Shows the badge sprite for the saved licence and an ad banner on start, and the ready button
 * then loads the MainGame scene.
 */
using UnityEngine;

public class csTransaction : MonoBehaviour {

	float starttime = 0;

	// Use this for initialization
	void Start () {
	
		csSaveLoad cSaveLoad = new csSaveLoad();
		csUserData UserData = cSaveLoad.LoadXML();

		string imagename = ConstValue.GetLicenceSpriteName ( UserData.Licence );

		gameObject.transform.FindChild("spriteLicence").GetComponent<UISprite>().spriteName = imagename;

		MyAdMobManager.ShowBanner ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void btnReadyClick()
	{
		Application.LoadLevel("MainGame");
	}
}
