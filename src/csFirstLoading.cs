/*
 * Runs a timed splash screen that cycles a badge sprite through licence grades and then loads the
 * level-select scene. Start caches child objects, initializes ads, loads and rewrites the saved
 * user data, and starts a coroutine that checks whether a web address answers. The result of that
 * check is stored in GameFacebook.Avaliable. LoadAsset adjusts the saved LevelMark according to
 * the result of an asset download.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Xml.Serialization;

public class csFirstLoading : MonoBehaviour {

	string path = "https://assets.example/LogoImage.unity3d";

	string fbPath = "https://www.facebook.com";
	private bool fChecked = false;

	private bool fSuccess = true;
	string gString = string.Empty;

	float limittime = 0;

	private float maxlimittime = 5;
	// Use this for initialization
	void Start () {
		// Start expects children named spriteBackLight, spriteMain (carrying UISprite and
		// UITweener) and Particle.
		spriteBGLight = transform.FindChild("spriteBackLight");
		spriteMain = transform.FindChild("spriteMain").GetComponent<UISprite>();
		tweenMain = transform.FindChild("spriteMain").GetComponent<UITweener>();
		starFlash = transform.FindChild("Particle").gameObject;

		spriteMain.spriteName = "learner";
		starFlash.SetActive(false);
		tweenMain.enabled = false;

		MyAdMobManager.Init();		// AdMob

		// Load GameData
		csSaveLoad SaveLoad = new csSaveLoad();
		csUserData UserData = SaveLoad.LoadXML();
		SaveLoad.CreateXML(UserData);

		fCheckFacebook = false;
		StartCoroutine(CheckFacebook(fbPath));
	}

	IEnumerator CheckFacebook(string path) {
		WWW Facebook = new WWW(path);
		// Yielding the WWW object resumes the coroutine once the request finishes, so error is
		// final when it is read.
		yield return Facebook;

		if (Facebook.error != null)
		{
			GameFacebook.Avaliable = false;
		}
		else
		{
			GameFacebook.Avaliable = true;
		}

		fCheckFacebook = true;
	}

	IEnumerator LoadAsset(string path) {
		WWW asset = new WWW(path);
		yield return asset;
		
		if (asset.error != null)
		{
			gString = asset.error.ToString();
			// Only an error containing both 404 and NOT counts as failure and increments
			// LevelMark. Any other error, or a successful download, leaves fSuccess true and
			// resets LevelMark to 0.
			if (asset.error.Contains("404") && asset.error.Contains("NOT"))
			{
				fSuccess = false;
				csSaveLoad SaveLoad = new csSaveLoad();
				csUserData UserData = SaveLoad.LoadXML();
				UserData = SaveLoad.LoadXML();
				UserData.LevelMark++;
				SaveLoad.CreateXML(UserData);
			}
		}
		else
		{
			gString = "Found";
		}

		if (fSuccess)
		{
			csSaveLoad SaveLoad = new csSaveLoad();
			csUserData UserData = SaveLoad.LoadXML();
			UserData = SaveLoad.LoadXML();
			UserData.LevelMark = 0;

			SaveLoad.CreateXML(UserData);
		}


		fChecked = true;
	}

	float zAngle = 0;
	bool fCheckFacebook = false;
	Transform spriteBGLight;
	UISprite spriteMain;
	UITweener tweenMain;
	GameObject starFlash;
	// Update is called once per frame
	void Update () {
		// The back light turns half a degree a frame; wrapping past 360 keeps it in range.
		zAngle += 0.5f;
		if (zAngle > 360)
		{
			zAngle = 0;
		}
		spriteBGLight.localEulerAngles = new Vector3(0, 0, zAngle);



		// With maxlimittime at 5, the chain below tests the largest threshold first, so one branch
		// runs per frame. The tween plays forward at 0.5 s, champion3 shows at 0.8, forward at
		// 1.5, champion2 and the particle at 1.8, forward at 2.5, champion1 at 2.8, forward at
		// 3.5, and expert at 3.8. The scene loads from 5 s on.
		limittime += Time.deltaTime;
		if (limittime >= maxlimittime)
		{
			Application.LoadLevel("SelectLevel");
		}
		if (limittime > (maxlimittime*0.7f+0.3f))
		{
			spriteMain.spriteName = "expert";

			tweenMain.Play(false);
		}
		else if (limittime > (maxlimittime*0.7f))
		{
			tweenMain.Play(true);
		}
		else if (limittime > (maxlimittime*0.5f+0.3f))
		{
			spriteMain.spriteName = "champion1";

			tweenMain.Play(false);
		}
		else if (limittime > (maxlimittime*0.5f))
		{
			tweenMain.Play(true);
		}
		else if (limittime > (maxlimittime*0.3f+0.3f))
		{
			if (!starFlash.activeSelf)
			{
				starFlash.SetActive(true);
			}
			
			spriteMain.spriteName = "champion2";
			tweenMain.Play(false);
		}
		else if (limittime > (maxlimittime*0.3f))
		{
			tweenMain.Play(true);
		}
		else if (limittime > (maxlimittime*0.1f+0.3f))
		{
			spriteMain.spriteName = "champion3";
			tweenMain.Play(false);
		}
		else if (limittime > (maxlimittime*0.1f))
		{
			tweenMain.Play(true);
		}
	}
}
