/*
 * Runs a tutorial menu of help panels. Start hides every panel and shows the intro, each button
 * shows its own panel, and home hides them all again. Leaving runs a licence check on the saved
 * user data before loading SelectLevel.
 */
using UnityEngine;

public class csTutMainMenu : MonoBehaviour {

	public GameObject Intro;
	public GameObject MainGameController;
	public GameObject MainGameInstrument;
	public GameObject DrivingScore;
	public GameObject ParkingScore;
	public GameObject BonusScore;
	public GameObject BonusLevelScore;
	public GameObject LicenceType;
	public GameObject BLInterface;
	public GameObject Professional;
	public GameObject Amateur;
	public GameObject Beginner;
	public GameObject Expert;
	public GameObject Learner;
	public GameObject Accident;
	public GameObject Socialfunc;
	public GameObject Leaderboard;

	// Use this for initialization
	void Start () {
		
		AllHide ();

		Intro.SetActive (true);

		csSaveLoad cSaveLoad = new csSaveLoad();
		csUserData UserData = cSaveLoad.LoadXML();

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Every panel field must be assigned in the scene, since each one is dereferenced here.
	/// </summary>
	void AllHide()
	{
		Intro.SetActive (false);
		MainGameController.SetActive (false);
		MainGameInstrument.SetActive (false);
		DrivingScore.SetActive (false);
		ParkingScore.SetActive (false);
		BonusScore.SetActive (false);
		BonusLevelScore.SetActive (false);
		LicenceType.SetActive (false);
		BLInterface.SetActive (false);
		Professional.SetActive (false);
		Amateur.SetActive (false);
		Beginner.SetActive (false);
		Expert.SetActive (false);
		Learner.SetActive (false);
		Accident.SetActive (false);
		Socialfunc.SetActive (false);
		Leaderboard.SetActive (false);
	}
	
	//////////////////////////////////////////////
	void btnGoHomeClick()
	{
		AllHide ();
	}
	
	void btnExitClick()
	{
		// The check runs and saves first, so whatever next loads the saved data sees the corrected
		// values.
		LicenceCheckAndReset ();

		Application.LoadLevel ("SelectLevel");

	}

	public void LicenceCheckAndReset()
	{

		csSaveLoad cSaveLoad = new csSaveLoad();
		csUserData UserData = cSaveLoad.LoadXML();
		
		UserData = cSaveLoad.LoadXML();
		
		// If the loaded data's fValiable flag is false, the app quits and nothing is saved.
		if(false==UserData.fValiable)
		{
			Application.Quit();
			return;
		}
		
		// 최소 처리
		float iscore = UserData.Score + UserData.Health * 100f;
		// Health counts as 100 score points. With score 50 and health 1 the total is 150, below
		// 200, so health becomes 1 and score 100.
		if ( iscore < 200f )
		{
			UserData.Health = 1f;
			UserData.Score = 100f;
			
			cSaveLoad.CreateXML(UserData);
		}
		
		// Reaching the black-mark limit clears the marks, drops the licence to the learner level,
		// and saves again.
		if ( UserData.BlackMarks >= ConstValue.CMaxBlackMarks )
		{
			UserData.BlackMarks = 0;
			UserData.Licence = ConstValue.LearnerLicence;
			
			cSaveLoad.CreateXML(UserData);
		}
	}

	/// <summary>
	/// Panel buttons only activate their own panel and hide no other, so panels stay shown until
	/// home runs AllHide.
	/// </summary>
	void btnMainGameControllerClick()
	{
		MainGameController.SetActive (true);
	}

	void btnMainGameInstrumentClick()
	{
		MainGameInstrument.SetActive (true);
	}

	void btnDrivingScoreClick()
	{
		DrivingScore.SetActive (true);
	}

	void btnParkingScoreClick()
	{
		ParkingScore.SetActive (true);
	}

	void btnBonusScoreClick()
	{
		BonusScore.SetActive (true);
	}

	void btnBonusLevelScoreClick()
	{
		BonusLevelScore.SetActive (true);
	}

	void btnLicenceTypeClick()
	{
		LicenceType.SetActive (true);
	}

	void btnBLInterfaceClick()
	{
		BLInterface.SetActive (true);
	}
	
	void btnProfessionalClick()
	{
		Professional.SetActive (true);
	}

	void btnAmateurClick()
	{
		Amateur.SetActive (true);
	}

	void btnBeginnerClick()
	{
		Beginner.SetActive (true);
	}

	void btnExpertClick()
	{
		Expert.SetActive (true);
	}

	void btnLearnerClick()
	{
		Learner.SetActive (true);
	}

	void btnAccidentClick()
	{
		Accident.SetActive (true);
	}

	void btnSocialClick()
	{
		Socialfunc.SetActive (true);
	}

	void btnLeaderboardClick()
	{
		Leaderboard.SetActive (true);
	}



}
