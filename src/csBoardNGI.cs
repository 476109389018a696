/*
 * Runs the in-game dashboard. Start loads saved user data, spawns the main bus prefab chosen by
 * its BusType, finds the csGlobal on the first MainBus-tagged object and caches the child widgets
 * by name. Each frame Update reads that shared csGlobal state to drive the speedometer needle,
 * direction, health, accelerator and brake bars, the level, licence and black-mark sprites. While
 * fRecordView is set, it instead hides the driving widgets and shows the replay buttons.
 * FixedUpdate rotates the steering indicator, and the button handlers forward clicks to csGlobal.
 * Nothing updates unless a MainBus object is found in Start.
 */
using UnityEngine;

/// <summary>
/// 인게임 계기판 코드
/// </summary>
public class csBoardNGI : MonoBehaviour {

	Transform spriteRoadMark;
	Transform spriteLeftRoad;
	Transform spriteRightRoad;

	public GameObject goTopIndicator;
	public GameObject goBackIndicator;
	
	GameObject spriteDirectionBarF;
	GameObject spriteDirectionBarB;
	GameObject spriteForward;
	GameObject spriteBack;
	Transform spriteHealthBarTe;
	Transform spriteHealthBar;
	UISprite spriteBlackMark;
	UISprite spriteLicence;
	Transform spriteAccel;
	Transform spriteAccelTe;
	Transform spriteBrake;
	Transform spriteBrakeTe;
	Transform spriteHandle;//조향각지시
	Transform spriteVNiddle;//속도계 바늘
	Transform spriteVBoard;//속도계 판
	
	GameObject spriteBLMT;
	GameObject spriteBRMT;
	GameObject spriteRTMT;
	GameObject spriteLTMT;
	
	GameObject btnKey;
	GameObject btnRecordView;
	GameObject btnLevelExit;
	UILabel lblLevel;
	UILabel lblLicence;
	
	GameObject spriteWLFL;//좌전방
	GameObject spriteWLFR;//우전방
	GameObject spriteWLBL;//좌후방
	GameObject spriteWLBR;//우후방
	
	int prevBlackMark;
	
	csGlobal gValue;
	bool Inited = false;
	
	private GameObject MainBusgo;
	
	// Use this for initialization
	void Start () {
		csSaveLoad saveLoad = new csSaveLoad();
		csUserData userData = saveLoad.LoadXML();
		// BusType is zero-based while prefab names start at 1, so BusType 0 loads
		// MainBuses/MainBus1.
		string strTmp = (userData.BusType + 1).ToString();

		//CSStartAdvance에서 설정된 버스 타입에 따라서 구분 생성함 
		MainBusgo = Instantiate(Resources.Load("MainBuses/MainBus" + strTmp)) as GameObject;

		// The search runs after the spawn, so the new instance counts if it is tagged. With no
		// match, Inited stays false and both update loops return at once.
		GameObject[] objMainBus = GameObject.FindGameObjectsWithTag("MainBus");
		if (objMainBus.Length > 0) {
			gValue = objMainBus[0].GetComponent<csGlobal>();
			Inited = true;
		}
		
		spriteDirectionBarF =	transform.FindChild("spriteDirectionBarF").gameObject;
		spriteForward = transform.FindChild("spriteForward").gameObject;
		spriteDirectionBarB = transform.FindChild("spriteDirectionBarB").gameObject;
		spriteBack = transform.FindChild("spriteBack").gameObject;
		spriteHealthBarTe = transform.FindChild("spriteHealthBarTe");
		spriteHealthBar = transform.FindChild("spriteHealthBar");
		spriteBlackMark = transform.FindChild("spriteBlackMark").GetComponent<UISprite>();
		spriteAccelTe = transform.FindChild("spriteAccelTe");
		spriteAccel = transform.FindChild("spriteAccel");
		spriteBrakeTe = transform.FindChild("spriteBrakeTe");
		spriteBrake = transform.FindChild("spriteBrake");
		spriteHandle = transform.FindChild("spriteHandler");
		spriteVNiddle = transform.FindChild("spriteVNiddle");
		spriteVBoard = transform.FindChild("spriteVBoard");
		lblLevel = transform.FindChild("lblLevel").GetComponent<UILabel>();
		lblLicence = transform.FindChild("lblExpLevel").GetComponent<UILabel>();

		// 방향지시 (좌, 우)
		spriteBLMT = transform.FindChild("spriteBLMT").gameObject;
		spriteBRMT = transform.FindChild("spriteBRMT").gameObject;
		spriteRTMT = transform.FindChild("spriteRTMT").gameObject;
		spriteLTMT = transform.FindChild("spriteLTMT").gameObject;
		
		btnKey = transform.FindChild("btnKey").gameObject;//방향 지시
		btnLevelExit = transform.FindChild("btnLevelExit").gameObject;
		btnRecordView = transform.FindChild("btnRecordView").gameObject;
		
		spriteDirectionBarF.SetActive(true);
		spriteForward.SetActive(true);
		spriteDirectionBarB.SetActive(false);
		spriteBack.SetActive(false);
		
		btnRecordView.SetActive(false);
		btnLevelExit.SetActive(false);
		
		// 지시 램프
		spriteWLFL = transform.FindChild("spriteWLFL").gameObject;
		spriteWLFR = transform.FindChild("spriteWLFR").gameObject;
		spriteWLBL = transform.FindChild("spriteWLBL").gameObject;
		spriteWLBR = transform.FindChild("spriteWLBR").gameObject;

		spriteLicence = transform.FindChild("spriteLicence").GetComponent<UISprite>();
		
		spriteRoadMark = transform.FindChild("spriteRoadMark");
		spriteLeftRoad = transform.FindChild("spriteLeftRoadMark");
		spriteRightRoad = transform.FindChild("spriteRightRoadMark");
	}
	
	// Update is called once per frame
	void Update () {
		if (!Inited)
			return;

		// The needle turns clockwise one degree per speed unit from a 3 degree offset; for
		// example, speed 60 gives z = -57. At zero or negative speed the needle keeps its last
		// angle.
		if(gValue.curSpeed_h > 0.0f )
			spriteVNiddle.localEulerAngles = new Vector3(0.0f, 0.0f, -gValue.curSpeed_h + 3.0f);
		
		if(!gValue.fRecordView) //재생 뷰가 아님 = 게임 진행 단계
		{
			// Once the top or back guide has been shown, it is hidden on any frame where it is
			// still active.
			if (ConstValue.fTopShowed)
			{
				if (goTopIndicator.activeSelf == true)
					goTopIndicator.SetActive(false);					
			}
			if (ConstValue.fBackShowed)
			{
				if (goBackIndicator.activeSelf == true)
					goBackIndicator.SetActive(false);
			}

			// spriteBLMT's active state acts as the flag for whether the driving widgets are
			// shown, so this block runs only when switching back from replay, or if it starts
			// inactive.
			if(spriteBLMT.activeSelf == false) // 기본 UI 활성화
			{
				spriteVNiddle.gameObject.SetActive(true);
				spriteVBoard.gameObject.SetActive(true);
				spriteBLMT.SetActive(true);
				spriteBRMT.SetActive(true);
				spriteRTMT.SetActive(true);
				spriteLTMT.SetActive(true);
				spriteDirectionBarF.gameObject.SetActive(true);
				spriteForward.gameObject.SetActive(true);
				spriteDirectionBarB.gameObject.SetActive(false);
				spriteBack.gameObject.SetActive(false);
				spriteAccelTe.gameObject.SetActive(true);
				spriteAccel.gameObject.SetActive(true);
				spriteBrakeTe.gameObject.SetActive(true);
				spriteBrake.gameObject.SetActive(true);
				spriteHandle.gameObject.SetActive(true);
				btnKey.SetActive(true);
				spriteWLFL.SetActive(true);
				spriteWLFR.SetActive(true);
				spriteWLBL.SetActive(true);
				spriteWLBR.SetActive(true);
				
				btnRecordView.SetActive(false);
				btnLevelExit.SetActive(false);
				
				spriteRoadMark.gameObject.SetActive(true);
			}

			// Global.fRightScore chooses which road mark is shown; in driving mode only one of
			// left and right is active at a time.
			if (Global.fRightScore)
			{
				if (spriteLeftRoad.gameObject.activeSelf == true)
					spriteLeftRoad.gameObject.SetActive(false);
				if (spriteRightRoad.gameObject.activeSelf == false)
					spriteRightRoad.gameObject.SetActive(true);
			}
			else
			{
				if (spriteLeftRoad.gameObject.activeSelf == false)
					spriteLeftRoad.gameObject.SetActive(true);
				if (spriteRightRoad.gameObject.activeSelf == true)
					spriteRightRoad.gameObject.SetActive(false);
			}
			
			SetDirect(gValue.fIsForward);
			// The bars get 1 minus health, motor and brake, so a value of 1 gives a zero-width
			// health bar and a half-height pedal bar.
			SetTransformBarX(spriteHealthBarTe, spriteHealthBar, 1.0f - gValue.UserData.Health);
			SetTransformBarY(spriteAccelTe, spriteAccel, 1.0f - gValue.Motor);
			SetTransformBarY(spriteBrakeTe, spriteBrake, 1.0f - gValue.Brake);
			SetBlackMark();

			// GameLevel is zero-based, and the label shows it plus one.
			int level = gValue.GameLevel + 1;
			lblLevel.text = level.ToString();
			lblLicence.text = gValue.UserData.Licence.ToString();
			// The key button appears only while the bus is nearly stopped: curSpeed_s below 0.05
			// or a rigidbody speed under 1.
			if(gValue.curSpeed_s < 0.05f || MainBusgo.rigidbody.velocity.sqrMagnitude < 1.0f )
			{
				if(!btnKey.activeSelf)
					btnKey.SetActive(true);
			}
			else if(btnKey.activeSelf)
				btnKey.SetActive(false);
			
		}else{ //재생 뷰
			if(goTopIndicator.activeSelf == true)
				goTopIndicator.SetActive(false);					
			if(goBackIndicator.activeSelf == true)
				goBackIndicator.SetActive(false);
			
			// This mirrors the driving-mode block: while spriteBLMT is still active, every driving
			// widget is hidden and the replay and exit buttons are shown, once per switch.
			if(spriteBLMT.activeSelf == true) //기본 UI 비활성화
			{
				spriteVNiddle.gameObject.SetActive(false);
				spriteVBoard.gameObject.SetActive(false);
				spriteBLMT.SetActive(false);
				spriteBRMT.SetActive(false);
				spriteRTMT.SetActive(false);
				spriteLTMT.SetActive(false);
				spriteDirectionBarF.gameObject.SetActive(false);
				spriteForward.gameObject.SetActive(false);
				spriteDirectionBarB.gameObject.SetActive(false);
				spriteBack.gameObject.SetActive(false);
				spriteAccelTe.gameObject.SetActive(false);
				spriteAccel.gameObject.SetActive(false);
				spriteBrakeTe.gameObject.SetActive(false);
				spriteBrake.gameObject.SetActive(false);
				spriteHandle.gameObject.SetActive(false);
				btnKey.SetActive(false);
				spriteWLFL.SetActive(false);
				spriteWLFR.SetActive(false);
				spriteWLBL.SetActive(false);
				spriteWLBR.SetActive(false);
				
				btnRecordView.SetActive(true);
				btnLevelExit.SetActive(true);

				spriteRoadMark.gameObject.SetActive(false);
				spriteLeftRoad.gameObject.SetActive(false);
				spriteRightRoad.gameObject.SetActive(false);
			}
		}
		SetLicence();
	}
	
	void FixedUpdate()
	{
		if (!Inited)
			return;
		
		if(!gValue.fRecordView) //뷰 모드가 아닐 때..
		{
			// The steering indicator is shown and rotated by the negated steer angle only while
			// fHeadBackView is set; otherwise it is hidden.
			if(gValue.fHeadBackView)
			{
				if(spriteHandle.gameObject.activeSelf == false)
					spriteHandle.gameObject.SetActive(true);
				
				spriteHandle.localEulerAngles = new Vector3(0.0f,0.0f , -gValue.curHandleSteer);
			}else {
				if(spriteHandle.gameObject.activeSelf == true)
					spriteHandle.gameObject.SetActive(false);
			}
		}
	}
	
	void SetBlackMark()
	{
		// The sprite is reassigned only when the count changes. prevBlackMark starts at 0, so
		// nothing is set until the count first differs from 0; for example, 2 marks selects
		// BlackMark2.
		if (prevBlackMark != gValue.UserData.BlackMarks)
		{
			prevBlackMark = gValue.UserData.BlackMarks;
			spriteBlackMark.spriteName = "BlackMark" + prevBlackMark.ToString();
		}
	}
	
	void SetLicence()
	{
		string name = ConstValue.GetLicenceSpriteName(gValue.UserData.Licence);
		if(spriteLicence.spriteName != name)
		   spriteLicence.spriteName = name;
	}
	
	void SetDirect(bool direct)
	{
		// One bar's state is checked before all four are toggled, so the sprites are set only on a
		// direction change.
		if (direct == true)
		{
			if(spriteDirectionBarF.activeSelf == false)
			{
				spriteDirectionBarF.SetActive(true);
				spriteForward.SetActive(true);
				spriteDirectionBarB.SetActive(false);
				spriteBack.SetActive(false);
			}
		}
		else
		{
			if(spriteDirectionBarB.activeSelf == false)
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
		// Scales t horizontally as a fraction of te's width: w 0.25 with a te width of 200 gives
		// 50.
		float max = te.localScale.x;
		
		t.localScale = new Vector3(w*max, t.localScale.y, t.localScale.z);
	}
	
	void SetTransformBarY(Transform te, Transform t, float h)
	{
		// Vertical bars range from half to all of te's height: with a te height of 100, h 0 gives
		// 50, h 0.4 gives 70 and h 1 gives 100.
		float halfMax = te.localScale.y*0.5f;
		
		t.localScale = new Vector3(t.localScale.x, h*halfMax+te.localScale.y*0.5f, t.localScale.z);
	}
	
	void btnKeyClicked()
	{
		gValue.gScore.CalcScore();
	}

	void btnLevelExitClicked()
	{
		// Saves before leaving the level, then forces a garbage collection ahead of ExistLevel.
		gValue.SaveData();
		System.GC.Collect();
		gValue.ExistLevel();
	}
	void btnRecordViewClicked()
	{
		gValue.RecordViewStart();
	}
}
