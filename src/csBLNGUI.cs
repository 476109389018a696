/*
 * Fills the result panel's labels once the bonus level is done, reading from the csBLGlobal on the
 * object tagged MainBus. Start caches the child widgets. Update keeps searching for that object
 * until it exists, then refreshes the text every frame. The exit handler saves and loads the
 * SelectLevel scene.
 */
using UnityEngine;

public class csBLNGUI : MonoBehaviour {

	csBLGlobal gValue;

	GameObject MainBus;
	GameObject spriteBonusOn;
	UILabel lblSkillSpeed;
	UILabel lblSkillScore;
	UILabel lblLicence;
	UILabel lblNewScore;
	UISprite spriteLicence;

	void Start () {
		FindMainBus();

		lblSkillScore = this.transform.FindChild( "lblSkillScore" ).GetComponent<UILabel>();
		lblSkillSpeed = this.transform.FindChild( "lblSkillSpeed" ).GetComponent<UILabel>();
		lblLicence = this.transform.FindChild( "lblLicence" ).GetComponent<UILabel>();
		lblNewScore = this.transform.FindChild( "lblResult" ).GetComponent<UILabel>();
		spriteLicence = this.transform.FindChild( "spriteLicence" ).GetComponent<UISprite>();
	}

	void Update () {
		if ( MainBus == null ){
			FindMainBus();
			return;
		}
		if ( !gValue.fBonousLevelDone ) return;
		lblSkillScore.text = ( (int)gValue.ResultScore ).ToString();
		// Shown with two decimals, e.g. 87.456 becomes "87.46km/h".
		lblSkillSpeed.text = string.Format("{0:F2}", gValue.ScoreSpeed) + "km/h";
		lblLicence.text = gValue.UserData.Licence.ToString();
		spriteLicence.spriteName = ConstValue.GetLicenceSpriteName( gValue.UserData.Licence );
		// The new-record label stays in place and is shown or hidden through its alpha.
		if ( gValue.fNewRecord ){
			lblNewScore.alpha = 1f;
		}else{
			lblNewScore.alpha = 0f;
		}
	}

	void btnExitClick(){
		gValue.SaveData();
		Application.LoadLevel( "SelectLevel" );
	}

	void FindMainBus(){
		GameObject[] objs = GameObject.FindGameObjectsWithTag( "MainBus" );
		if ( objs.Length > 0){
			MainBus = objs[0];
		}
		if ( MainBus == null ) return;
		gValue = MainBus.GetComponent<csBLGlobal>();
	}
}
