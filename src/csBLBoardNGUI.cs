/*
 * Drives the in-game dashboard for a bus run. Start looks up the child widgets by name, and the
 * first Update spawns the bus prefab and reads its csBLGlobal, which each later frame polls for
 * speed, health, brake, licence, score and gear. Once the level is flagged done, the result panel
 * is shown and the board hidden instead. Toggles are checked before SetActive, so each state
 * change happens once rather than every frame. The button handlers write back to the same
 * csBLGlobal, for example the gear level.
 */
using UnityEngine;

public class csBLBoardNGUI : MonoBehaviour {
	public csBLSocialManager gFacebook;
	
	public	GameObject ResultGO;
	public	GameObject BoardGO;
		
	private GameObject MainBusGO;
	
	private Transform spriteRoadMark;
	private Transform spriteLeftRoad;
	private Transform spriteRightRoad;	
	private GameObject spriteDirectionBarF;
	private GameObject spriteDirectionBarB;
	private GameObject spriteForward;
	private GameObject spriteBack;
	
	private UISprite spriteLicence;
	private UILabel lblLicence;	
	private UILabel lblGearLevel;
	private Transform spriteHealthBarTe;
	private	Transform spriteHealthBar;
	private Transform spriteAccel;
	private Transform spriteAccelTe;
	
	private Transform spriteBrake;
	private Transform spriteBrakeTe;
	
	private Transform spriteHandle;
	private Transform spriteVNiddle;
	
	private GameObject spriteBLMT;
	private GameObject spriteBRMT;
	
	private UILabel lblResultScore;
	private UILabel lblRemainScore;
	private UILabel lblScoreSpeed;

	private GameObject goflashScoreUp;		
	private ParticleSystem flashScoreUp;
	
	private int prevBlackMark;
	
	private int prevlicence = 1;
	private float newlicencetime = 1;
	
	private csBLGlobal gValue;
	
	private bool Inited;
	
	void Start () 
	{
		MainBusGO = null;
		
		csSaveLoad mySaveLoad = new csSaveLoad();
		csUserData userData = mySaveLoad.LoadXML();
		
		// FindChild returns null for a missing name, so the .gameObject and GetComponent lookups
		// below throw if a child is absent.
		spriteHealthBarTe = transform.FindChild("spriteHealthBarTe");
		spriteHealthBar = transform.FindChild("spriteHealthBar");			
		spriteDirectionBarF = transform.FindChild("spriteDirectionBarF").gameObject;
		spriteForward = transform.FindChild("spriteForward").gameObject;
		spriteDirectionBarB = transform.FindChild("spriteDirectionBarB").gameObject;		
		spriteBack = transform.FindChild("spriteBack").gameObject;	
		
		spriteAccelTe = transform.FindChild("spriteAccelTe");
		spriteAccel = transform.FindChild("spriteAccel");
		
		spriteBrakeTe = transform.FindChild("spriteBrakeTe");
		spriteBrake = transform.FindChild("spriteBrake");

		spriteHandle = transform.FindChild("spriteHandler");		
		spriteVNiddle = transform.FindChild("spriteVNiddle");		
		
		spriteBLMT =  transform.FindChild("spriteBLMT").gameObject;			
		spriteBRMT =  transform.FindChild("spriteBRMT").gameObject;			

		lblResultScore = transform.FindChild("lblResultScore").GetComponent<UILabel>();
		lblRemainScore = transform.FindChild("lblRemainScore").GetComponent<UILabel>();
		lblScoreSpeed = transform.FindChild("lblScoreSpeed").GetComponent<UILabel>();

		goflashScoreUp = transform.FindChild("ScoreUpFlash").gameObject;
		flashScoreUp = transform.FindChild("ScoreUpFlash").gameObject.GetComponent<ParticleSystem>();
		
		spriteLicence = transform.FindChild("spriteLicence").GetComponent<UISprite>();					
		lblLicence = transform.FindChild("lblLicence").GetComponent<UILabel>();		
		lblGearLevel = transform.FindChild("lblGearLevel").GetComponent<UILabel>();
		
		spriteRoadMark = transform.FindChild("spriteRoadMark");
		spriteLeftRoad = transform.FindChild("spriteLeftRoadMark");	
		spriteRightRoad = transform.FindChild("spriteRightRoadMark");			
		
		goflashScoreUp.SetActive(false);
		spriteDirectionBarF.SetActive(true);
		spriteForward.SetActive(true);
		spriteDirectionBarB.SetActive(false);		
		spriteBack.SetActive(false);

		// The result panel stays hidden until the level is flagged done in Update.
		ResultGO.SetActive(false);
	}

	void InitMainBus()
	{
		csSaveLoad mySaveLoad = new csSaveLoad();
		csUserData userData = mySaveLoad.LoadXML();
		
		// BusType is zero-based against the prefab names: BusType 0 loads BMainBuses/MainBus1.
		string curbusType = (userData.BusType+1).ToString();
		MainBusGO =  Instantiate(Resources.Load("BMainBuses/MainBus"+curbusType)) as GameObject;		

		gValue = MainBusGO.GetComponent<csBLGlobal>();
		
		
		// When a previous road is recorded, the new bus starts at its last position and rotation.
		if(Global.prevRoad != null)
		{
			MainBusGO.transform.position =  Global.prevRoad.LastPos;
			MainBusGO.transform.eulerAngles = Global.prevRoad.LastEuler;	
		}
		
	
		SetRemainScore();		
		
	
		lblResultScore.text = gValue.ResultScore.ToString();
		lblScoreSpeed.text = gValue.ScoreSpeed.ToString();	
		
		// User data is loaded here if the bus has not loaded it yet, before its licence is read.
		if (gValue.UserData == null) gValue.LoadData();
		prevlicence = gValue.UserData.Licence;
	
		Inited = true;
	}
	
	void SetRemainScore()
	{
		// Score is divided by 100 and truncated, so a score of 250 shows as X2.
		int intScore = (int)(gValue.UserData.Score / 100f);
		lblRemainScore.text = "X" + intScore.ToString();				
	}
	
	void Update () 
	{
		// The bus is created on the first frame rather than in Start, and that frame does nothing
		// else.
		if(!Inited)
		{
			InitMainBus();
			return;
		}
		
		if(gValue.fBonousLevelDone)
		{
			// UpdateFinalScore runs only on the frame the result panel turns on, since the panel
			// then stays active.
			if(ResultGO.activeSelf == false)
			{				
				gValue.UpdateFinalScore();
				ResultGO.SetActive(true);
			}		
			
			if(BoardGO.activeSelf == true)
			{
				BoardGO.SetActive(false);
			}
			return;
		}	

		// The needle turns clockwise by the speed in degrees, with a 3-degree offset: 60 gives z =
		// -57. At zero speed it keeps its last angle.
		if(gValue.curSpeed_h > 0)
		spriteVNiddle.localEulerAngles = new Vector3(0,0,-gValue.curSpeed_h+3);						
		
		// Markers and bars are switched on once, the first time this runs after start, with the
		// forward pair lit; SetDirect then lights the pair for the direction.
		if(!spriteBLMT.activeSelf)
		{
			spriteBLMT.SetActive(true);
			spriteBRMT.SetActive(true);							
			spriteDirectionBarF.gameObject.SetActive(true);
			spriteForward.gameObject.SetActive(true);	
			spriteDirectionBarB.gameObject.SetActive(false);	
			spriteBack.gameObject.SetActive(false);	
			
			spriteAccelTe.gameObject.SetActive(true);	
			spriteAccel.gameObject.SetActive(true);	
			spriteBrakeTe.gameObject.SetActive(true);	
			spriteBrake.gameObject.SetActive(true);				
		}
				
		SetDirect(gValue.fIsForward);		

		// Health bar width grows with 1 minus health; the accel bar is always fed 0, so it sits at
		// half height.
		SetTransformBarX(spriteHealthBarTe,spriteHealthBar,1-gValue.UserData.Health);				
		SetTransformBarY(spriteAccelTe,spriteAccel,0);						
		SetTransformBarY(spriteBrakeTe,spriteBrake,1-gValue.Brake);		

		lblLicence.text = gValue.UserData.Licence.ToString();				
			
		if(gValue.fScoreUp)
		{
			if(!goflashScoreUp.activeSelf)
			{
				goflashScoreUp.SetActive(true);
			}				
		}
		else
		{
			if(goflashScoreUp.activeSelf)
			{
				goflashScoreUp.SetActive(false);	
			}
		}
		
		SetLicence();		
		
		// The result score is truncated to a whole number, while ScoreSpeed shows two decimals, so
		// 3.456 appears as 3.46.
		int result = (int)gValue.ResultScore;
		lblResultScore.text = result.ToString();
		lblScoreSpeed.text = string.Format("{0:F2}", gValue.ScoreSpeed);
			
		SetRemainScore();		
		
		// Only one of the left and right road marks is visible, chosen by Global.fRightScore.
		if(Global.fRightScore)
		{
			if(spriteLeftRoad.gameObject.activeSelf)
			{
				spriteLeftRoad.gameObject.SetActive(false);
			}				
			if(!spriteRightRoad.gameObject.activeSelf)
			{
				spriteRightRoad.gameObject.SetActive(true);
			}
		}
		else
		{
			if(!spriteLeftRoad.gameObject.activeSelf)
			{
				spriteLeftRoad.gameObject.SetActive(true);
			}				
			if(spriteRightRoad.gameObject.activeSelf)
			{
				spriteRightRoad.gameObject.SetActive(false);
			}
		}
		
		lblGearLevel.text = gValue.GearLevel.ToString();
	}
	
	void SetLicence()
	{		
		string spriteLicenceName = ConstValue.GetLicenceSpriteName(gValue.UserData.Licence);		
		// Comparing first avoids reassigning the same sprite every frame.
		if(spriteLicence.spriteName != spriteLicenceName)
		{
			spriteLicence.spriteName = spriteLicenceName;			
		}
	}
	
	void SetDirect(bool direct)
	{
		if(direct)
		{
			// Only the bar for the wanted direction is checked; when it is off, all four direction
			// sprites switch together.
			if(!spriteDirectionBarF.activeSelf)
			{
				spriteDirectionBarF.SetActive(true);
				spriteForward.SetActive(true);
				spriteDirectionBarB.SetActive(false);
				spriteBack.SetActive(false);
			}
		}
		else
		{
			if(!spriteDirectionBarB.activeSelf)
			{
				spriteDirectionBarF.SetActive(false);
				spriteForward.SetActive(false);
				spriteDirectionBarB.SetActive(true);
				spriteBack.SetActive(true);	
			}
		}
	}
	
	void SetTransformBarX(Transform te, Transform t, float w)
	{		
		float max_width_te = te.localScale.x;			
		// Width is w times the frame's width: w = 0.25 with a frame 200 wide gives 50.
		t.localScale = new Vector3(w * max_width_te, t.localScale.y, t.localScale.z);
	}
	
	
	void SetTransformBarY(Transform te, Transform t, float h)
	{		
		float max_height_te = te.localScale.y * 0.5f;			
		// Height runs from half the frame's height at h = 0 to the full height at h = 1; with a
		// frame 100 high, h = 0.5 gives 75.
		t.localScale = new Vector3(t.localScale.x, h * max_height_te + te.localScale.y * 0.5f, t.localScale.z);		
	}
	
	
	void btnKeyClicked()
	{
	}
	
	void btnExitClicked()
	{
		// Data is saved before the level is paused.
		gValue.SaveData();		
		System.GC.Collect();			
		
		gValue.PauseLevel();
	}
	
	
	void btnRecordViewClicked()
	{
	}
	
	void btnSOSClicked()
	{
		gValue.ResetBus();	
	}
	
	void btnGearDownClick()
	{
		gValue.GearLevel --;
		// Gear down takes one off and stops at MinGearLevel.
		if(gValue.GearLevel < gValue.MinGearLevel)
		gValue.GearLevel = gValue.MinGearLevel;
	}
	
	void btnGearUpClick()
	{
		// GearLevel sets the top-speed cap in csBLBusMove.FixedUpdate, so each step moves that cap
		// by GearStep; it is clamped at MaxGearLEvel.
		gValue.GearLevel ++;
		if(gValue.GearLevel > gValue.MaxGearLEvel)
		gValue.GearLevel = gValue.MaxGearLEvel;
	}
}
