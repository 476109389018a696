using UnityEngine;
using System;
using Prime31;

/// <summary>
/// Main menu panel for choosing the bus, colour and level, starting a normal or bonus game and
/// opening the Google leaderboard. UserData is held in memory and written back through csSaveLoad.
/// </summary>
public class csSelectPanel : MonoBehaviour {

	// 로딩 관련
	public GameObject LoadingGO;
	bool fLoading = false;

	public UILabel lblLocked;

	public UIButton btnBonusPlay;
	public GameObject btnBonusPlayOn;
	public GameObject lblbtnBonusReady;

	public UISprite spriteTargetLicence;	// 3,4각형으로 면허 뺏지표시
	public UISprite spriteLockedMark;	// 락 처리

	public UISprite spriteColor;	// 칼라 박스형태
	
	public Material[] matBus;

	public GameObject RateUIGo;

	private UILabel lblLevel;
	private UILabel lblLicence;
	private UILabel lblMessage;

	private UILabel lblScore;
	
	private UILabel lblBusProperty;	// 속성 텍스트

	private UIButton btnPlay;
	private UIButton btnPrev;
	private UIButton btnNext;

	private UISprite spriteLicence;

	private Transform tGO;

	private TweenPosition arrowTween;

	private GameObject lblBonousEnable;

	// admob show
	bool fAdmobShowed = false;
	
	// facebook leaderboard
	bool fFBLeaderboardShow = false;

	// google leaderboard
	bool fGLeaderboardShow = false;
	float processingTime = 0f;		
	float admobingTime = 0f;

	float showingtime = 0f;
	float constTimelimitMax = 15f;
	float showingmaxtime = 5.0f;

	/// <summary>
	/// Delay before the scene load once fLoading is set, so the loading screen shows for about 0.1
	/// s first.
	/// </summary>
	float loadingdelayed = 0.1f;

	public csUserData UserData = new csUserData();

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
		fFBLeaderboardShow = false;

		csSaveLoad cSaveLoad = new csSaveLoad();
		UserData = cSaveLoad.LoadXML();

		// A save with LevelMark at 1 or more quits the app before anything is reset or shown.
		if(UserData.LevelMark>=1)
			Application.Quit ();

		// Each menu visit resets health to 1 and black marks to 0, and raises licence to at least
		// 1 and score to at least 500.
		UserData.Health = 1;
		UserData.BlackMarks = 0;
		if ( UserData.Licence < ConstValue.BeginnerLicnece )
			UserData.Licence = ConstValue.BeginnerLicnece;	// 최소한 땡땡이 무면허 정도는 보장 함.

		if ( UserData.Score < 500 )
			UserData.Score = 500f;

		// Persist the clamped values at once, so later loads of the save see them.
		SaveData ();

		// Level selection starts at the highest passed level; the arrow handlers keep it between 0
		// and PassedLevel.
		Global.gCurLevel = UserData.PassedLevel;

		// Label을 찾아서 객체 획득 함.
		lblBusProperty = gameObject.transform.FindChild("lblBusProperty").GetComponent<UILabel>();

		lblLevel = gameObject.transform.FindChild("lblLevel").GetComponent<UILabel>();
		lblLicence = gameObject.transform.FindChild("lblLicence").GetComponent<UILabel>();

		lblScore = gameObject.transform.FindChild("lblScore").GetComponent<UILabel>();

		btnPlay = gameObject.transform.FindChild("btnPlay").GetComponent<UIButton>();
		btnPrev = gameObject.transform.FindChild("btnPrev").GetComponent<UIButton>();
		btnNext = gameObject.transform.FindChild("btnNext").GetComponent<UIButton>();
	
		tGO = transform.FindChild("btnPlay");
		
		spriteLicence = gameObject.transform.FindChild("spriteLicence").GetComponent<UISprite>();
		spriteLicence.spriteName = ConstValue.GetLicenceSpriteName(UserData.Licence);

		UISprite SpriteProgress = gameObject.transform.FindChild ("SpriteProgress").GetComponent<UISprite> ();
		SpriteProgress.alpha = 0f;

		// 대기 중인 메시지
		lblMessage = gameObject.transform.FindChild("lblMessage").GetComponent<UILabel>();	
		lblMessage.alpha = 0f;
		
		// 버스 속성 표시
		lblBusProperty.text = ConstValue.GetBusProperty (UserData.BusType);

		// 카메라 이동
		Camera.main.transform.position = new Vector3 (UserData.BusType * 100, Camera.main.transform.position.y, Camera.main.transform.position.z);



		// 색상
		if ( Global.gColor < 0 )
			Global.gColor = UnityEngine.Random.Range( 0, ConstValue.Colorcount );
		
			// 색상의 sprite 의 이름을 변경 함.
		spriteColor.spriteName = "color" + ConstValue.gColorNum;

		SetBusColor();
		// end 색상

		// admob
		MyAdMobManager.RefreshAD ();

		// ga
		RateUIGo.SetActive (false);
		// The rating prompt appears only from licence 2 upward and while Reserve1 is 0 or less.
		if (UserData.Licence >= 2) {
			if (UserData.Reserve1 <= 0) {
				RateUIGo.SetActive (true);
			}
		}

		// Loading 완료 처리 한다.
		LoadingGO.SetActive (false);

		// google analytics
		if(GoogleAnalytics.instance)
		{
			GoogleAnalytics.instance.LogScreen("Main Menu");
		}
	}
	
	/// <summary>
	/// Writes all of the in-memory UserData; changes made after the last call stay in memory only.
	/// </summary>
	public void SaveData()
	{
		csSaveLoad cSaveLoad = new csSaveLoad();
		cSaveLoad.CreateXML(UserData);
	}

	// Update is called once per frame
	void Update () {
		/////////////////////
		if ( fLoading == true )
		{
			loadingdelayed -= Time.deltaTime;
			if ( loadingdelayed < 0 )
			{
				// Reset so that, while fLoading stays true, LoadLevel is called at most once a
				// second.
				loadingdelayed = 1f;

				if ( Global.fBonusMode == true )
				{
					Application.LoadLevel("BonousLevel");
				}
				else
				{
					Application.LoadLevel("MainGame");
				}
			}
		}
		//////////////////////////

		// NGUI label 의 alpha 값을 design 처럼 감소 처리함.
		if ( lblMessage.alpha > 0 )
		{
			// Fades 0.01 per frame, so a message at alpha 1 disappears after about 100 frames,
			// whatever the frame rate.
			lblMessage.alpha -= 0.01f;
			
			if ( lblMessage.alpha < 0 )
				lblMessage.alpha = 0;
		}

		// 구글 리더보드 표시
		if ( fGLeaderboardShow == true )
		{
			// The leaderboard call reports through GLeaderboard.fProcessing and fProcessSuccess;
			// this branch runs once after it finishes and re-enables the button.
			if ( GLeaderboard.fProcessing == false )
			{
				fGLeaderboardShow = false;

				if ( GLeaderboard.fProcessSuccess == false )
				{
					lblMessage.text = "Google Leaderboard show failed!\nTry again";
					lblMessage.alpha = 1;
					
					UISprite SpriteProgress = gameObject.transform.FindChild ("SpriteProgress").GetComponent<UISprite> ();
					SpriteProgress.alpha = 0f;
				}
				else
				{
					lblMessage.text = "Google Leaderboard show success!";
					lblMessage.alpha = 1;
					UISprite SpriteProgress = gameObject.transform.FindChild ("SpriteProgress").GetComponent<UISprite> ();
					SpriteProgress.alpha = 0f;
				}

				UIButton button = gameObject.transform.FindChild("btnGLeaderBoard").GetComponent<UIButton>();
				button.isEnabled = true;
				gameObject.transform.FindChild("btnFBLeaderboard").GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				processingTime += Time.deltaTime;
				// After ConstValue.SocialMaxTime seconds the flags are cleared and the button
				// re-enabled, whatever the call does later.
				if ( processingTime >= ConstValue.SocialMaxTime )
				{
					fGLeaderboardShow = false;
					processingTime = 0f;
					GLeaderboard.fProcessing = false;
					GLeaderboard.fProcessSuccess = false;
					
					lblMessage.text = "Try again!";
					lblMessage.alpha = 1;

					UIButton button = gameObject.transform.FindChild("btnGLeaderBoard").GetComponent<UIButton>();
					button.isEnabled = true;
					gameObject.transform.FindChild("btnFBLeaderboard").GetComponent<UIButton>().isEnabled = true;

					UISprite SpriteProgress = gameObject.transform.FindChild ("SpriteProgress").GetComponent<UISprite> ();
					SpriteProgress.alpha = 0f;
				}
				else
				{
					// Whole seconds left, truncated; for example a limit of 10 with 3.4 s elapsed
					// shows "6".
					int leftTime = (int)(ConstValue.SocialMaxTime - processingTime);
					lblMessage.text = leftTime.ToString();
					lblMessage.alpha = 1;
				}
			}
		}



		// 페이스북 리더보드 표시: the friends' scores come in with the login, then the board loads.
		if ( fFBLeaderboardShow == true )
		{
			processingTime += Time.deltaTime;
			if ( GameFacebook.fProcessing == false || processingTime >= ConstValue.SocialMaxTime )
			{
				fFBLeaderboardShow = false;

				if ( GameFacebook.fProcessing == false && GameFacebook.fProcessResult == true )
				{
					Application.LoadLevel("FBLeaderBoard");
				}
				else
				{
					GameFacebook.fProcessing = false;
					lblMessage.text = "Facebook Leaderboard show failed!\nTry again";
					lblMessage.alpha = 1;
				}

				gameObject.transform.FindChild ("SpriteProgress").GetComponent<UISprite> ().alpha = 0f;
				gameObject.transform.FindChild("btnFBLeaderboard").GetComponent<UIButton>().isEnabled = true;
				gameObject.transform.FindChild("btnGLeaderBoard").GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				int leftTime = (int)(ConstValue.SocialMaxTime - processingTime);
				lblMessage.text = leftTime.ToString();
				lblMessage.alpha = 1;
			}
		}

		// UI 정보 갱신
		int score = (int)UserData.Score;
		// Labels are refreshed every frame from UserData and Global, so handlers only have to
		// change the values.
		lblScore.text = score.ToString();

		lblLicence.text = UserData.Licence.ToString();
		spriteLicence.spriteName = ConstValue.GetLicenceSpriteName(UserData.Licence);

		spriteColor.spriteName = "color" + Global.gColor;

		// 현재 level 에 따른 레벨명 추가. 
		if ( Global.gCurLevel < ConstValue.CMaxLevelCount )
			lblLevel.text = (Global.gCurLevel+1).ToString ();

		else
			lblLevel.text = "Bonus";
		
		// SetBusLock also updates the lock mark, badge and required-licence text. The licence
		// check further down sets btnPlay again afterwards, and its value is the one kept.
		btnPlay.isEnabled = SetBusLock ();	// 버스 잠금처리가 되어 있다면 Play 가 불가능 하게 한다.

		// 보너스 게임은 100 이상 일 때 가능하게 하자. (진행시 100 이하로 내려 갈 때 처리 하자.)
		if ( UserData.Score < 100f )
		{
			btnBonusPlay.isEnabled = false;

			if ( btnBonusPlayOn.activeSelf == true )
			{
				btnBonusPlayOn.SetActive(false);
				lblbtnBonusReady.SetActive(false);
			}
		}
		else
		{
			btnBonusPlay.isEnabled = true;
			
			if ( btnBonusPlayOn.activeSelf == true )
			{
				btnBonusPlayOn.SetActive(true);
				lblbtnBonusReady.SetActive(true);
			}
		}

		// Type1 , Type2 버스를 구입해서 사용 중일 때 면허의 척도를 파악해서 허용처리 하자.
		// 허용되지 않은 경우
		if ( UserData.BusType == 1 && UserData.Licence < ConstValue.AmateurLicence )
		{
			// Bus type 1 needs licence 5 and type 2 needs licence 9, the same limits SetBusLock
			// shows. This runs after the score check, so its setting of btnBonusPlay is the one
			// kept.
			btnPlay.isEnabled = false;
			btnBonusPlay.isEnabled = false;
		}
		else if ( UserData.BusType == 2 && UserData.Licence < ConstValue.ProLicence )
		{
			btnPlay.isEnabled = false;
			btnBonusPlay.isEnabled = false;
		}
		else
		{
			btnPlay.isEnabled = true;
			btnBonusPlay.isEnabled = true;
		}
	}

	/// <summary>
	/// Shows or hides the lock overlay for UserData.BusType and returns whether that bus may be
	/// played. Type 0 and any type other than 1 or 2 always return true.
	/// </summary>
	bool SetBusLock()
	{
		// 기본 버스
		if ( UserData.BusType == 0 )
		{
			// 락표시
			spriteLockedMark.alpha = 0;
			// 면허표시 Off
			spriteTargetLicence.alpha = 0;
			// 텍스트 표시 Off
			lblLocked.alpha = 0;

			return true;
		}// 중형버스 또는 des71버스
		else if ( UserData.BusType == 1 )
		{
			// 허용되지 않은 경우
			if ( UserData.Licence < ConstValue.AmateurLicence )
			{
				// 락표시
				spriteLockedMark.alpha = 1;
				// 면허표시 On
				spriteTargetLicence.alpha = 1;
				// 텍스트 표시 On
				spriteTargetLicence.spriteName = "champion2";
				// Shows the licence level needed; keep it in step with the limit checked above and
				// in Update.
				lblLocked.text = "5";
				lblLocked.alpha = 1;
				
				return false;
			}
			else	// 허용된 버스
			{
				// 락표시
				spriteLockedMark.alpha = 0;
				// 면허표시 Off
				spriteTargetLicence.alpha = 0;
				// 텍스트 표시 Off
				lblLocked.alpha = 0;
			}
			
			return true;
		}// 고급버스
		else if ( UserData.BusType == 2 )
		{
			// 허용되지 않은 경우
			if ( UserData.Licence < ConstValue.ProLicence )
			{
				// 락표시
				spriteLockedMark.alpha = 1;
				// 면허표시 On
				spriteTargetLicence.alpha = 1;
				// 텍스트 표시 On
				spriteTargetLicence.spriteName = "champion1";
				lblLocked.text = "9";
				lblLocked.alpha = 1;

				return false;
			}
			else
			{
				// 락표시
				spriteLockedMark.alpha = 0;
				// 면허표시 Off
				spriteTargetLicence.alpha = 0;
				// 텍스트 표시 Off
				lblLocked.alpha = 0;
			}
			
			return true;
		}
		
		return true;
	}

	/// <summary>
	/// matBus needs an entry for every index below ConstValue.BusCount, or this throws. All buses
	/// get the same colour.
	/// </summary>
	void SetBusColor()
	{
		// 모든 버스의 색을 한꺼번에 변경 하자.
		for ( int i = 0; i < ConstValue.BusCount; i++ )
		{
			// 기본 버스
			matBus[i].SetColor("_Color", ConstValue.GetColor( Global.gColor ) );
		}
	}


	// Button Click processoing
	// button 같은 경우 NGUI 와 연결 처리 하자.
	void btnPlayClicked(GameObject sender)
	{
		Global.fBonusMode = false;

		// Save before loading so the bus choice is on disk before the scene changes.
		SaveData ();

		// Loading 중이다 표시 한다. 
		LoadingGO.SetActive (true);
		fLoading = true;
	}
	
	void btnBonusPlayClick(GameObject sender)
	{
		SaveData ();

		// Update reads this flag to load "BonousLevel" instead of "MainGame".
		Global.fBonusMode = true;

		LoadingGO.SetActive (true);
		fLoading = true;
	}
	
	void btnColPrevClick(GameObject sender)
	{
		// Wraps around: from 0 back to Colorcount - 1; the next button goes from the last colour
		// to 0.
		Global.gColor--;
		
		if ( Global.gColor < 0 )
			Global.gColor = ConstValue.Colorcount - 1;
		
		SetBusColor();
	}
	
	void btnColNextClick(GameObject sender)
	{
		Global.gColor++;
		
		if ( Global.gColor >= ConstValue.Colorcount )
			Global.gColor = 0;
		
		SetBusColor();
	}
	
	void btnLevelPrevClick(GameObject sender)
	{
		Global.gCurLevel--;
		
		if ( Global.gCurLevel < 0 )
			Global.gCurLevel = 0;
	}
	
	void btnLevelNextClick(GameObject sender)
	{
		Global.gCurLevel++;
		
		if ( Global.gCurLevel > UserData.PassedLevel )
			Global.gCurLevel = UserData.PassedLevel;
	}
	
	void btnNextClicked(GameObject sender)
	{
		// Reloads from disk first, which drops any unsaved in-memory changes to UserData.
		csSaveLoad cSaveLoad = new csSaveLoad();
		UserData = cSaveLoad.LoadXML();

		int buscode = UserData.BusType;
		
		// Cycles 0 -> 1 -> 2 -> 0. The camera sits at x = buscode * 100, so bus 2 is viewed from x
		// 200.
		buscode = buscode + 1 > 2 ? 0 : buscode + 1;

		// 카메라 이동
		Camera.main.transform.position = new Vector3 (buscode * 100, Camera.main.transform.position.y, Camera.main.transform.position.z);
		
		UserData.BusType = buscode;
		
		SaveData ();
		
		lblBusProperty.text = ConstValue.GetBusProperty (UserData.BusType);
	}
	
	void btnPrevClicked(GameObject sender)
	{
		csSaveLoad cSaveLoad = new csSaveLoad();
		UserData = cSaveLoad.LoadXML();
		
		int buscode = UserData.BusType;
		
		// Cycles backwards, with 0 wrapping to 2.
		buscode = buscode - 1 < 0 ? 2 : buscode - 1;

		// 카메라 이동
		Camera.main.transform.position = new Vector3 (buscode * 100, Camera.main.transform.position.y, Camera.main.transform.position.z);
		
		UserData.BusType = buscode;
		
		SaveData ();
		
		lblBusProperty.text = ConstValue.GetBusProperty (UserData.BusType);
	}
	
	void btnExitClicked()
	{
		Application.Quit ();
	}

	/// <summary>
	/// Shows the spinner and disables both leaderboard buttons; Update re-enables them when the
	/// call ends or times out.
	/// </summary>
	void btnGLeaderboardClick()
	{
		fGLeaderboardShow = true;
		// Restart the timeout for this request.
		processingTime = 0f;
		GLeaderboard.ShowAllLeaderboards();		

		UISprite SpriteProgress = gameObject.transform.FindChild ("SpriteProgress").GetComponent<UISprite> ();
		SpriteProgress.alpha = 1f;

		UIButton button = gameObject.transform.FindChild("btnFBLeaderboard").GetComponent<UIButton>();
		button.isEnabled = false;
		button = gameObject.transform.FindChild("btnGLeaderBoard").GetComponent<UIButton>();
		button.isEnabled = false;
	}

	/// <summary>
	/// The board's Exit clears the friends' scores, so each visit logs in again to fetch them
	/// afresh; Update loads FBLeaderBoard once they are in.
	/// </summary>
	void btnFBLeaderboardClick()
	{
		if ( GameFacebook.Avaliable == false )
		{
			lblMessage.text = "Not Logined!\nFacebook is not reachable";
			lblMessage.alpha = 1;
			return;
		}

		fFBLeaderboardShow = true;
		processingTime = 0f;
		GameFacebook.FBLogin();

		gameObject.transform.FindChild ("SpriteProgress").GetComponent<UISprite> ().alpha = 1f;
		gameObject.transform.FindChild("btnFBLeaderboard").GetComponent<UIButton>().isEnabled = false;
		gameObject.transform.FindChild("btnGLeaderBoard").GetComponent<UIButton>().isEnabled = false;
	}

	void OnGUI()
	{
	}
}
