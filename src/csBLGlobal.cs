/*
 * Holds the shared state of the level that its sibling components read and write: tuning values,
 * vehicle state, finger ownership ids and the persisted csUserData. Start loads the saved data and
 * sets the vehicle constants and screen-based steering geometry. It then gets the sibling
 * components from the same GameObject and calls their InitStart methods in a fixed order. Update
 * saves progress every 30 seconds and marks the level done once the score is no longer positive.
 * ResetUserData turns score into health when health drops below zero.
 */
using UnityEngine;
using System.Globalization;

public class csBLGlobal : MonoBehaviour {
	float maxssss = 0;

	public bool fNewRecord = false;
	public Transform SndCrashGO;

	public bool fControllLeft = false;

	public float MaxSpeed_h;
	public float MaxSpeed_s;
	public float MaxBackSpeed_s;

	public float MaxSteer;
	public int MaxTorque;

	public int MaxBrake;
	public float AutoBrake;

	// Gear
	public int GearLevel = 1;
	public float MinSpeed_s = 150f;
	public int MaxGearLEvel = 6;
	public float GearStep = 30f;
	public int MinGearLevel;

	public float curSpeed_s = 0;
	public float curSpeed_h = 0;

	public float curHandleSteer = 0;
	public float curWheelSteer = 0;
	public bool curBackLight = false;
	
	public float curRpm = 0;

	public bool fBackView = false;
	public bool fForwardView = false;

	public bool fIsForward;

	public float Motor = 0;
	public float Brake = 0;
	
	public Rect SteerRectL;
	public Rect SteerRectR;
	public float SteerSize = 0;
	
	public Vector2 HandleCenterPosL;
	public Vector2 HandleCenterPosR;
	
	public Vector2 VirtHandleCenterPosL;
	public Vector2 VirtHandleCenterPosR;
	
	public Vector2 RealHandleCenterPosL;
	public Vector2 RealHandleCenterPosR;
	
	public int MotorId;
	public int DirectionId;
	public int HandleId;
	public int TopViewId;

	public string MainBusName;
	
	public float AllTime = 0;
	public float AllDist = 0;
	
	public bool fScoreUp = false;
	
	public int VehicleCount;
	public int constMaxVehicleCount = 20;
		
	/// <summary>
	/// Start overwrites constCollW, and sets constAccidentCause to 0.1, so values set in the
	/// inspector for these two are replaced.
	/// </summary>
	public float constCollW = 0.030002998f;
	public float constBrakeW = 0.0075007495f;

	public float constMaxHardBraking = 0.07f;
	public float constMaxLevelPassScore = 100;

	public float constAccidentCause = 1;

	public float constBusWeight = 0.2f;

	public float ResultScore = 0;
	public float ScoreSpeed = 0;

	public bool groundedFL = false;
	public bool groundedFR = false;
	public bool groundedBL = false;
	public bool groundedBR = false;
	
	public string groundtypeFL = "";
	public string groundtypeFR = "";
	public string groundtypeBL = "";
	public string groundtypeBR = "";

	public csUserData UserData = new csUserData();

	public csBLMapManager gMapManager;
	public csBLVehicleManager gVehicleManager;
	public csBLCamera gCamera;
	public csBLMotorController gMotorController;
	public csBLEngineController gEngineController;
	public csBLDirectController gDirectController;
	public csBLBusMove gBusMove;
	public csBLHandleController gHandleController;
	public csBLScore gScore;
	public csBLSound gSound;
	public csBloodController gBlood;

	public bool fBonousLevelDone = false;

	/// <summary>
	/// Seconds of play between automatic saves in Update.
	/// </summary>
	float savingMaxTime = 30f;
	float savingTime = 0f;

	void Start(){
		Global.fBonusMode = true;

		// LoadData replaces the whole UserData object, which is why Health and the scores are
		// reset after it.
		LoadData();

		UserData.Health = 1f;
		ResultScore = 0f;
		ScoreSpeed = 0f;
		
		AllDist = 0f;
		AllTime = 0f;
		
		constCollW = 0.030002998f;
		constAccidentCause = 0.1f;
		
		gMapManager = gameObject.GetComponent<csBLMapManager>();
		gVehicleManager = gameObject.GetComponent<csBLVehicleManager>();
		gCamera = gameObject.GetComponent<csBLCamera>();
		gMotorController = gameObject.GetComponent<csBLMotorController>();
		gEngineController = gameObject.GetComponent<csBLEngineController>();
		gDirectController = gameObject.GetComponent<csBLDirectController>();
		gBusMove = gameObject.GetComponent<csBLBusMove>();
		gHandleController = gameObject.GetComponent<csBLHandleController>();
		gScore = gameObject.GetComponent<csBLScore>();
		gSound = gameObject.GetComponent<csBLSound>();
		gBlood = gameObject.GetComponent<csBloodController>();
		
		// This must be set before the InitStart calls below, because the camera and direction
		// controllers choose their layout from it.
		fControllLeft = false;

		fForwardView = true;

		// Init Bus
		MaxSteer = 45f;
		MaxTorque = 20;
		MaxBrake = 50;
		MaxSpeed_h = 350f;
		// Converts km/h to m/s: 350 times 1000 over 3600 is about 97.2 m/s, and the reverse limit
		// is a third of that, about 32.4 m/s.
		MaxSpeed_s = MaxSpeed_h * 1000f/3600f;
		MaxBackSpeed_s = MaxSpeed_s / 3f;
		AutoBrake = 0.2f;
		
		fForwardView = true;
		fIsForward = true;

		// Screen.width is an int, so these terms use integer division. At 1280x720 the L center x
		// is 640 + 64 = 704 and y is 0.82 times 720, which is 590.4.
		RealHandleCenterPosL = new Vector2(Screen.width/2 + Screen.width/20, Screen.height*0.82f);
		RealHandleCenterPosR = new Vector2(Screen.width/2 - Screen.width/20, Screen.height*0.82f);
		VirtHandleCenterPosL = new Vector2(Screen.width/2 + Screen.width/20, Screen.height*0.6f);
		VirtHandleCenterPosR = new Vector2(Screen.width/2 - Screen.width/20, Screen.height*0.6f);
		HandleCenterPosL = RealHandleCenterPosL;
		HandleCenterPosR = RealHandleCenterPosR;
		SteerSize = 200f;
		SteerRectL = new Rect (Screen.width*0.2f, Screen.height*0.6f, Screen.width * 0.7f, Screen.height * 0.4f);
		SteerRectR = new Rect (Screen.width*0.1f, Screen.height*0.6f, Screen.width * 0.7f, Screen.height * 0.4f);
		
		// -1 marks a control slot that no finger owns; the Reg_ methods use this convention.
		HandleId = -1;
		MotorId = -1;
		DirectionId = -1;
		TopViewId = -1;
		
		MainBusName = "MainBus1";
		
		// Each controller reads the values set above, so these calls must stay after them.
		gCamera.InitStart();
		gMotorController.InitStart();
		gEngineController.InitStart();
		gDirectController.InitStart();
		gHandleController.InitStart();
		gVehicleManager.InitStart();
		gScore.InitStart();
		gBlood.InitStart();
		gBusMove.InitStart();

		fBonousLevelDone = false;
		savingTime = 0f;

		MyAdMobManager.HideBanner();

		
		Material NewSharedMaterial;

		// A material must exist at this Resources path for the current BusType. The color is set
		// on the shared asset, so it applies to every renderer that uses it.
		NewSharedMaterial = Resources.Load("SharedMaterial/BusSkin" + UserData.BusType) as Material;
		NewSharedMaterial.SetColor("_Color", ConstValue.GetColor(Global.gColor));
	
		// Tracking Google Analytics
		if (GoogleAnalytics.instance) {
			GoogleAnalytics.instance.LogScreen("Bonus Level");
		}
	}
	
	void FixedUpdate () {
		// Converts m/s to km/h, so 20 m/s becomes 72 km/h.
		curSpeed_h = curSpeed_s * 3600/1000;
	}

	void Update(){
		// AdTime keeps growing even after the level is done.
		ConstValue.AdTime += Time.deltaTime;

		if(fBonousLevelDone)
			return;

		savingTime += Time.deltaTime;


		if(savingTime >= savingMaxTime)
		{
			ResetUserData();
			savingTime = 0f;

			SaveData();
		}

		// A positive score lets play continue; zero or negative ends the level.
		if(UserData.Score > 0)
			return;

		fBonousLevelDone = true;
	}

	public void DownHealth(float down){
		UserData.Health -= down;
		ResetUserData();
	}
	
	public void SpawnMainBus(){
		// Velocities are zeroed so the respawned bus does not carry momentum from before the
		// reset.
		transform.position = Global.prevRoad.LastPos;
		transform.eulerAngles = Global.prevRoad.LastEuler;
		
		transform.rigidbody.angularVelocity = Vector3.zero;
		transform.rigidbody.velocity = Vector3.zero;
	}

	public void SetBackView(){

		fBackView = true;
	}
	
	public void SetReturnView(){
		fBackView = false;
	}
	
	/// <summary>
	/// Each Reg_ method returns -2 when its own slot is already held. It returns -1 when the finger
	/// already owns another control, and otherwise the finger id to store.
	/// </summary>
	public int Reg_HandleId(int fingerId){
		
		if(HandleId >= 0)
			return -2;
		
		if(fingerId == DirectionId)
			return -1;
		
		if(fingerId == MotorId)
			return -1;
		
		if(fingerId == TopViewId)
			return -1;
		
		return fingerId;
	}

	/// <summary>
	/// Unlike the others, this one has no -2 check and also rejects a finger that already holds
	/// TopViewId.
	/// </summary>
	public int Reg_HeadViewId(int fingerId){

		if(fingerId == DirectionId)
			return -1;

		if(fingerId == HandleId)
			return -1;
		
		if(fingerId == MotorId)
			return -1;
		
		if(fingerId == TopViewId)
			return -1;
		
		return fingerId;
	}

	public int Reg_MotorId(int fingerId){
		
		if(MotorId >= 0)
			return -2;
		
		if(fingerId == DirectionId)
			return -1;
		
		if(fingerId == HandleId)
			return -1;
		
		if(fingerId == TopViewId)
			return -1;
		
		return fingerId;
	}
	
	public int Reg_DirectionId(int fingerId){
		
		if(DirectionId >= 0)
			return -2;
		
		if(fingerId == HandleId)
			return -1;
		
		if(fingerId == MotorId)
			return -1;
		
		if(fingerId == TopViewId)
			return -1;
		
		return fingerId;
	}
	
	public int Reg_TopViewId(int fingerId){
		
		if(TopViewId >= 0)
			return -2;
		
		if(fingerId == HandleId)
			return -1;
		
		if(fingerId == MotorId)
			return -1;
		
		if(fingerId == DirectionId)
			return -1;
		
		return fingerId;
	}

	public void LoadData(){
	
		csSaveLoad gSaveLoad = new csSaveLoad();		
		UserData = gSaveLoad.LoadXML();

		if(!UserData.fValiable)
		{
			Application.LoadLevel("Warning");
		}
	}

	public void SaveData(){
		// Packs both values into one float as "score.speed". For example, ResultScore 123.7 and
		// ScoreSpeed 45.2 give 123.45. If parsing fails, such as for a negative speed that gives
		// "123.-5", the value saved is 0.
		int iResultScore = (int)ResultScore;
		int iScoreSpeed = (int)ScoreSpeed;

		string strResultScore = iResultScore.ToString();
		string strScoreSpeed = iScoreSpeed.ToString();

		string strScore = strResultScore + "." + strScoreSpeed;
		float Score;

		if (float.TryParse(strScore, NumberStyles.Float, CultureInfo.InvariantCulture, out Score))
			UserData.CurrentScore = Score;
		else 
			UserData.CurrentScore = 0f;

		
		csSaveLoad gSaveLoad = new csSaveLoad();
		gSaveLoad.CreateXML(UserData);
	}
	
	/// <summary>
	/// Costs one whole point of health, then may trade score for health before respawning.
	/// </summary>
	public void ResetBus(){
		gBlood.HealthDown();
		
		UserData.Health -= 1;
		
		ResetUserData();		
		SpawnMainBus();
	}

	public void ResetUserData(){
		// Example: Health -0.5 and Score 250 become Health 0.5 and Score 150. A score of exactly
		// 100 is not enough and ends the level.
		if(UserData.Health < 0)
		{
			if(UserData.Score > 100)
			{
				UserData.Score -= 100;
				UserData.Health += 1f;
			}
			else
				fBonousLevelDone = true;
		}
	}
	
	public void PauseLevel(){
		Application.LoadLevel("SelectLevel");
	}
	
	public void ExistLevelWithDone(){
		SaveData();

		Application.LoadLevel("SelectLevel");
	}

	public void UpdateFinalScore(){
		// The record, and the licence derived from it and capped at 19, change only when
		// ResultScore beats the stored best; the data is saved in either case.
		if(UserData.LastUpdateScore < ResultScore)
		{
			fNewRecord = true;
			UserData.LastUpdateScore = ResultScore;
			UserData.Licence = ConstValue.GetLicence(ResultScore);
			if(UserData.Licence > 19)
				UserData.Licence = 19;
		}

		SaveData();
	}
}
