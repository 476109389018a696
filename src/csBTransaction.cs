/*
 * Turns on bonus mode, shows the badge sprite for the saved licence, then loads the BonousLevel
 * scene once accumulated frame time passes 0.1 seconds, so the screen gets at least a frame to
 * show.
 */
using UnityEngine;

public class csBTransaction : MonoBehaviour {

	float starttime = 0;

	// Use this for initialization
	void Start () {
		Global.fBonusMode = true;
		
		csSaveLoad cSaveLoad = new csSaveLoad();
		csUserData UserData = cSaveLoad.LoadXML();
		
		string imagename = ConstValue.GetLicenceSpriteName ( UserData.Licence );
		
		gameObject.transform.FindChild("spriteLicence").GetComponent<UISprite>().spriteName = imagename;

	}
	
	// Update is called once per frame
	void Update () {

		starttime += Time.deltaTime;
		
		if ( starttime > 0.1f)
		{
		Application.LoadLevel("BonousLevel");
		}

	}
}
