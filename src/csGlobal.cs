/*
 * Acts as the shared hub of a driving level. It holds tuning constants, view flags, touch-finger
 * ownership, scores and the saved user data that the sibling components read and write. Start
 * loads user data, resets all state, looks up the sibling components and calls their InitStart in
 * a fixed order. Update ends the level when health or black marks run out. The Finished and loss
 * methods switch to record view, update and save user data, and collect garbage.
 */
using UnityEngine;
using System.Collections;

public class csVehicleRecordData {
	public float mainsteer;
	public Vector3 mainpos;
	public Vector3 maineularAngles;
	public float mainrpm;
	public float mainspeed_h;
	public bool mainBackLight;
}
public class csGlobal : MonoBehaviour {
	public Vector3 MainBusStartPos = Vector3.zero;
	public Vector3 MainBusStartEuler = Vector3.zero;
	public Vector3 MainBusEndPos = Vector3.zero;
	public Vector3 MainBusEndEuler = Vector3.zero;
	public ArrayList recordArray = new ArrayList();
	
	/// <summary>
	/// Start overwrites most of these defaults, so values set in the Inspector are lost; the road
	/// bonus becomes 100 and the park bonus 50. constLeveMaxScore and constBusWeight keep their
	/// field values.
	/// </summary>
	public float constMaxParkBonousDist = 1.0f;
	public float constMaxParkBonousAngle = 2.0f;
	public float constMaxRoadBonousScore = 200;
	public float constMaxParkBonousScore = 200;
	public float constMaxRoadScore = 50;
	public float constMaxParkScore = 50;
	public float constCollW = 0.00150015f;
	public float constBrakeW = 0.000750075f;
	public float constLeveMaxScore = 200;
	public float constMaxHardBraking = 0.07f;
	public float constAccidentCause = 0.2f;
	public float constBusWeight = 0.2f;
	public Transform SndCrashGO= null;
	public bool fControllLeft = false;
	/// <summary>
	/// Start sets these: MaxSteer 45, MaxTorque 30, MaxBrake 50, MaxSpeed_h 180, MaxSpeed_s 50 and
	/// MaxBackSpeed_s 50/3 ≈ 16.67.
	/// </summary>
	public float  MaxSpeed_h = 0;
	public float  MaxSpeed_s = 0;
	public float  MaxBackSpeed_s = 0;
	public float  MaxSteer = 0;
	public int  MaxTorque = 0;
	public int  MaxBrake = 0;
	public float AutoBrake = 0;
	/// <summary>
	/// FixedUpdate derives curSpeed_h from this as curSpeed_s * 3600 / 1000, so 10 becomes 36.
	/// </summary>
	public float curSpeed_s = 0;
	public float curSpeed_h = 0;
	/// <summary>
	/// csHandleController writes curHandleSteer as degrees in ±720 and curWheelSteer as its
	/// smoothed angle divided by 720, which falls in -1..1.
	/// </summary>
	public float curHandleSteer = 0;
	public float curWheelSteer = 0;
	public bool curBackLight;
	public float curRpm = 0;
	public bool fBackView = false;
	public bool fForwardView = true;
	public bool fRightView = false;
	public bool fLeftView = false;
	public bool fHeadBackView = false;		// Show back window view in bus
	public bool fTopView = false;	
	public bool fIsForward = true;
	
	// Input variables
	public float Motor =0;
	public float Brake=0;
	
	public bool fBackLight = false;

	public Rect SteerRectL = new Rect();
	public Rect SteerRectR = new Rect();
	public float SteerSize = 0;
	
	// Handle Radious
	public Vector2 HandleCenterPosL = Vector2.zero;
	public Vector2 HandleCenterPosR = Vector2.zero;
	public Vector2 VirtHandleCenterPosL = Vector2.zero;
	public Vector2 VirtHandleCenterPosR = Vector2.zero;
	public Vector2 RealHandleCenterPosL = Vector2.zero;
	public Vector2 RealHandleCenterPosR = Vector2.zero;
	
       	/// <summary>
       	/// Each id holds the finger that owns one control, with -1 meaning free. The Reg_ methods
       	/// keep a single finger from owning two controls.
       	/// </summary>
       	public int MotorId = -1;        // Motor Pad finger
       	public int HeadViewId = -1;    // HeadView Pad finger
 	public int DirectionId = -1;    	// Steer Pad finger
 	public int	HandleId = -1;
 	public int	TopViewId = -1;
 	public int ChangeViewId = -1;
 	
 	
 	/// <summary>
 	/// While fRecordView or fRecordViewStarted is set, the steering, direction and engine
 	/// controllers return early from their updates.
 	/// </summary>
 	public bool fRecordView = false;
 	public bool fRecordViewPrepare = false;
 	public Vector3 BusStartPos;
 	public Quaternion BusStartRot;
 	public bool fRecordViewStarted = false;	// free moving bus
 	public bool fRecordStarted = false;		// Start Recording
 	
 	public csMapManager gMapManager = null;
 	public csVehicleManager gVehicleManager = null;
 	public csCamera gCamera = null;
 	public csMotorController gMotoController = null;
 	public csEngineController gEngineController = null;
 	public csDirectController gDirectionController = null;
 	public csHeadViewController gHeadViewController = null;
 	public csHandleController gHandleController = null;
 	public csCrashSound	gCrashSound = null;
 	public csScore gScore = null;
 	public csBusMove gBusMove = null;
 	public csSound gSound = null;
 	public csBloodController gBlood = null;
 	
 	public string MainBusName = "";
 	public int VehicleCount = 0;
 	public bool MoveVehicleReady = false;
 	public float MovedTime = 0;
 	
 	public float LevelScore =0;
 	public float ParkScore = 0;
 	public float RoadScore = 0;
 	public float ParkBonousScore = 0;
 	public float RoadBonousScore = 0;
 	public float RoadingTime = 0;
 	public float ParkingTime = 0;
 	public bool fSuccessLevel = false;	// Store Session player and level Info
 	public float curLevelScore= 0;
 	public int GameLevel= 0;
 	public csUserData UserData = new csUserData();
 	public bool fHaveDone = false;		// For Demo only
 	
 	// wheel collider member
 	public bool 	groundedFL = false;
	public bool 	groundedFR = false;
	public bool 	groundedBL = false;
	public bool 	groundedBR = false;
	public string	groundtypeFL = string.Empty;
	public string	groundtypeFR = string.Empty;
	public string	groundtypeBL = string.Empty;
	public string	groundtypeBR = string.Empty;
  
	void Start () {
		// Frees unused assets and forces a collection before the level state is built.
		Resources.UnloadUnusedAssets();
		System.GC.Collect(); 
		
		constMaxParkBonousDist = 1.0f;
		constMaxParkBonousAngle = 2.0f;
		constMaxRoadBonousScore = 100;
		constMaxParkBonousScore = 50;
		constMaxRoadScore = 50;
		constMaxParkScore = 50;
		constCollW = 0.00150015f;
		constBrakeW = 0.000750075f;
		constMaxHardBraking = 0.07f;
		constAccidentCause = 0.2f;
		// Load data ---------------------------------------------------------------------------
		LoadData();
		GameLevel = Global.gCurLevel;
		// A licence of zero or less is raised to 1 and saved at once.
		if(UserData.Licence<=0)
		{
			UserData.Licence = 1;
			SaveData();
		}
		RoadingTime = 0.0f;
		ParkingTime = 0.0f;
		
		LevelScore = 0.0f;
		fRecordStarted = false;
		
		gMapManager = GetComponent<csMapManager>();
		gVehicleManager = GetComponent<csVehicleManager>();
		gCamera = GetComponent<csCamera>();
		gMotoController = GetComponent<csMotorController>();
		gEngineController = GetComponent<csEngineController>();
		gDirectionController = GetComponent<csDirectController>();
		gHeadViewController = GetComponent<csHeadViewController>();
		gBusMove = GetComponent<csBusMove>();
		gHandleController = GetComponent<csHandleController>();
		gScore = GetComponent<csScore>();
		gSound = GetComponent<csSound>();
		gCrashSound = GetComponent<csCrashSound>();
		gBlood = GetComponent<csBloodController>();
		
		
		
		fControllLeft = false;
		fSuccessLevel = false;
		
		fForwardView = true;
		fBackView = false;
   		fHeadBackView = false;
		
		// Playing Variables --------------------------
	 	MaxSteer = 45;
	 	MaxTorque = 30; 
	 	MaxBrake = 50;
	 	MaxSpeed_h = 180;
	 	MaxSpeed_s = 50;
	 	MaxBackSpeed_s = MaxSpeed_s / 3.0f;
	 	AutoBrake = 0.2f;

	 	fForwardView = true;
	 	fBackView = false;
   		fHeadBackView = false;
		fIsForward = true;
		// The L centre sits right of screen centre by width/20 and the R centre left of it; with a
		// width of 1000 that is 550 and 450. Real centres are at 82% of the height and virtual
		// ones at 60%.
		RealHandleCenterPosL = new Vector2(Screen.width / 2 + Screen.width / 20, Screen.height * 0.82f);
		RealHandleCenterPosR = new Vector2(Screen.width / 2 - Screen.width / 20, Screen.height * 0.82f);
		VirtHandleCenterPosL = new Vector2(Screen.width / 2 + Screen.width / 20, Screen.height * 0.6f);
		VirtHandleCenterPosR = new Vector2(Screen.width / 2 - Screen.width / 20, Screen.height * 0.6f);
		
		// These must be set before gHandleController.InitStart below, which copies the centre and
		// steer rectangle once.
		HandleCenterPosL = RealHandleCenterPosL;
		HandleCenterPosR = RealHandleCenterPosR;
		SteerSize = 200;
		
		// Both steering areas cover the bottom 40% of the screen and 70% of its width, starting
		// 20% or 10% in from the left. Because fControllLeft was just set to false, controllers
		// pick the R variants.
		SteerRectL = new Rect(Screen.width * 0.2f,Screen.height * 0.6f, Screen.width * 0.7f, Screen.height * 0.4f);
		SteerRectR = new Rect(Screen.width * 0.1f,Screen.height * 0.6f, Screen.width * 0.7f, Screen.height * 0.4f);
		
	 	// Clears all finger ownership so no control starts out claimed.
	 	HandleId = -1;        
	    HeadViewId = -1;    
	 	MotorId = -1;        
	 	DirectionId = -1;    
		TopViewId = -1;		
		ChangeViewId = -1;
		
		recordArray.Clear();
		// Record Information
 		BusStartPos = transform.position;
 		BusStartRot = transform.rotation;
 		fTopView = false;
 		fHeadBackView  = false;		
 		fBackView  = false;		
		  
 		MainBusName = "MainBus1";
 		Global.startMap = null;
 		Global.endMap = null;
 		RoadingTime = 0.0f;
		ParkingTime = 0.0f;
			
		RoadScore = 0.0f;
		RoadBonousScore = 0.0f;
		ParkScore = 0.0f;
 		ParkBonousScore = 0.0f;
 		
 		// These calls come after the fields above because several InitStart methods read
 		// fControllLeft, handle centres or rectangles from this object. Controllers that check
 		// their Inited flag do nothing until their call here.
 		gBusMove.InitStart();
 		gCamera.InitStart();
 		gMotoController.InitStart();
 		gEngineController.InitStart();
 		gDirectionController.InitStart();
 		gHeadViewController.InitStart();
 		gMapManager.InitStart();
 		gHandleController.InitStart();
 		gScore.InitStart();
 		gBlood.InitStart();
 		
 		// Recording begins only after all components are initialised.
 		fRecordStarted = true;
 		fRecordView = false;
 		fRecordViewStarted = false;
 		
 		// hide default Ad banner
		MyAdMobManager.HideBanner();
		
		Material mat = Resources.Load("SharedMaterial/BusSkin" + UserData.BusType.ToString()) as Material;
		mat.SetColor("_Color",   ConstValue.GetColor(Global.gColor) );
		// Logs the screen only when the analytics instance exists.
		if(GoogleAnalytics.instance)
		GoogleAnalytics.instance.LogScreen("Level"+GameLevel.ToString());
	}
	
	// Update is called once per frame
	void Update () {
		// The !fRecordView guard stops a repeat trigger, because DestroyedBus and LostLicense set
		// fRecordView through RecordViewStart.
		if(UserData.Health <= 0 && !fRecordView)
		{
			DestroyedBus();
		}
		
		if(UserData.BlackMarks >= ConstValue.CMaxBlackMarks && !fRecordView)
		{
			LostLicense();
		}
	}
	
	void FixedUpdate()	
	{
		curSpeed_h = curSpeed_s * 3600 / 1000;			
	}
	
	/// <summary>
	/// Every Reg_ method follows the same rule. It returns -2 when its control is already owned and
	/// -1 when the finger owns any other control; otherwise it returns the finger id. Callers store
	/// the result in the control's id, so -1 leaves the control free. For example, if DirectionId
	/// is 3, Reg_HandleId(3) returns -1.
	/// </summary>
	public int Reg_HandleId(int fingerId)
	{
		if(HandleId >= 0)// Already work
			return -2;
		
		if(fingerId == DirectionId)
			return -1;
		if(fingerId == HeadViewId)
			return -1;
		if(fingerId == MotorId)
			return -1;
		if(fingerId == TopViewId)
			return -1;
		if(fingerId == ChangeViewId)
			return -1;
			
		return fingerId;
	}
	
	public int Reg_HeadViewId(int fingerId)
	{
		if(HeadViewId >= 0)// Already work
			return -2;
		
		if(fingerId == DirectionId)
			return -1;
		if(fingerId == HandleId)
			return -1;
		if(fingerId == MotorId)
			return -1;
		if(fingerId == TopViewId)
			return -1;
		if(fingerId == ChangeViewId)
			return -1;
		
		return fingerId;
	}
	
	public int Reg_MotorId(int fingerId)
	{
		if(MotorId >= 0)// Already work
			return -2;
		
		if(fingerId == DirectionId)
			return -1;
		if(fingerId == HeadViewId)
			return -1;
		if(fingerId == HandleId)
			return -1;
		if(fingerId == TopViewId)
			return -1;
		if(fingerId == ChangeViewId)
			return -1;
		
		return fingerId;
	}
	
	/// <summary>
	/// csDirectController calls this only while DirectionId is -1, so it never receives -2 there.
	/// </summary>
	public int Reg_DirectionId(int fingerId)
	{
		if(DirectionId >= 0)// Already work
			return -2;
		
		if(fingerId == HandleId)
			return -1;
		if(fingerId == HeadViewId)
			return -1;
		if(fingerId == MotorId)
			return -1;
		if(fingerId == TopViewId)
			return -1;
		if(fingerId == ChangeViewId)
			return -1;
		return fingerId;
	}
	
	public int Reg_TopViewId(int fingerId)
	{
		if(TopViewId >= 0)// Already work
			return -2;
		
		if(fingerId == HandleId)
			return -1;
		if(fingerId == HeadViewId)
			return -1;
		if(fingerId == MotorId)
			return -1;
		if(fingerId == DirectionId)
			return -1;
		if(fingerId == ChangeViewId)
			return -1;
			
		return fingerId;
	}
	
	public int Reg_ChangeViewId(int fingerId)
	{
		if(ChangeViewId >= 0)// Already work
			return -2;
		
		if(fingerId == HandleId)
			return -1;
		if(fingerId == HeadViewId)
			return -1;
		if(fingerId == MotorId)
			return -1;
		if(fingerId == DirectionId)
			return -1;
		if(fingerId == TopViewId)
			return -1;
		return fingerId;
	}
	
	// Records Control
	public void RecordViewStart()
	{
		// fRecordView is set first, which stops Update's end-of-level checks and the controllers'
		// input handling. fRecordViewStarted turns true only after the record vehicles and score
		// are set up.
		transform.Find("BusBody/UnVisible").gameObject.SetActive(true);
		fRecordView = true;
		fRecordViewStarted = false;
		gVehicleManager.InitRecordVehicles();
		gScore.InitRecordStart();
		fRecordViewStarted = true;
		
		MyAdMobManager.ShowBanner();
		MyAdMobManager.ShowInterstital();
	}
	
	/// <summary>
	/// Ends the level on zero health: switches to record view, pins health at 0, saves and marks
	/// the level failed.
	/// </summary>
	public void DestroyedBus()
	{
		RecordViewStart();
		UserData.Health = 0;
		SaveData();
		fSuccessLevel = false;
		System.GC.Collect(); 
	}
	
	public void LostLicense()
	{
		RecordViewStart();
		// Black marks are set to 5 whatever their current value, and then saved.
		UserData.BlackMarks  = 5;
		SaveData();
		fSuccessLevel = false;
		System.GC.Collect(); 
	}
	
	public void FinishedSuccessLevel()
	{
		RecordViewStart();
		UserData.Score+=LevelScore;
		// PassedLevel advances only when the level just played is the highest unlocked one, then
		// is capped at CMaxLevelCount-1. Passing level 3 with PassedLevel 3 gives 4; replaying
		// level 1 leaves it unchanged.
		if(GameLevel == UserData.PassedLevel)
			UserData.PassedLevel ++;
		if(UserData.PassedLevel > ConstValue.CMaxLevelCount-1)
			UserData.PassedLevel = ConstValue.CMaxLevelCount-1;
		SaveData();
		fSuccessLevel = true;
		System.GC.Collect(); 
		ConstValue.AdTime = ConstValue.limitAdTime;
	}
	
	public void FinishedFailedLevel()
	{
		RecordViewStart();
		// Negative health is clamped to 0 before saving; the level score is still added.
		if(UserData.Health < 0)
			UserData.Health = 0;
			
		UserData.Score+=LevelScore;
		SaveData();
		fSuccessLevel = false;
		System.GC.Collect(); 
	
		ConstValue.AdTime = ConstValue.limitAdTime;
	}
	public void FinishedAccidentLevel()
	{
		RecordViewStart();
		SaveData();
		fSuccessLevel = false;
		System.GC.Collect(); 
	}
	public bool NoAccident()
	{
		// Always reports that an accident occurred.
		return false;
	}

	
	// Save and Load Class
	public void LoadData()
	{
		csSaveLoad mSaveLoad = new csSaveLoad();
		UserData = mSaveLoad.LoadXML();
	
		// When the loaded data is flagged invalid, the "Warning" scene is loaded.
		if(UserData.fValiable == false)
		{
			Application.LoadLevel("Warning");
		}
	}
	public void SaveData()
	{
		// Each save writes the entire UserData object through csSaveLoad.CreateXML.
		csSaveLoad mSaveLoad = new csSaveLoad();
		mSaveLoad.CreateXML(UserData);
	}
	
	public void ExistLevel()
	{
		Application.LoadLevel("SelectLevel");
	}
	
	public void HealthDown(float down)
	{
		// Health is floored at 0, so 10 - 15 gives 0. The next Update then sees health at or below
		// 0 and calls DestroyedBus unless record view is on.
		UserData.Health -= down;
		if(UserData.Health < 0)
			UserData.Health = 0;
	}
	
	public void PlayCrashSound()
	{
		gCrashSound.playSound();
	}
}
