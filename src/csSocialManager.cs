/*
 * Runs the result-screen social buttons for Facebook, Twitter and the Google leaderboard. Update
 * first finds the MainBus object and its csGlobal, waits for fRecordView, and then enables the
 * buttons once. Facebook actions set one shared in-progress flag and disable every button. Update
 * polls GameFacebook's flags each frame for a result, or gives up after ConstValue.SocialMaxTime
 * and shows "Try again!". Messages appear in one label whose alpha fades each frame.
 */
using UnityEngine;
using P31RestKit;

public class csSocialManager : MonoBehaviour {
	private csGlobal 	gValue;
	private	GameObject 	MainBus;
	
	private UIButton	btnInvite;
	private UIButton	btnSubmitGoogle;
	private UIButton	btnPostWall;
	private UIButton    btnTwitter;
	private UIButton    btnTwitterLogin;
	
	private UILabel		lblSocialResult;
	private UIButton	btnFBLogin;
	
	/// <summary>
	/// Ensures the buttons are enabled only the first time record view is seen.
	/// </summary>
	private bool		fShowed = false;
	
	/// <summary>
	/// True from a Facebook click until GameFacebook reports it finished or the timeout passes; it
	/// blocks further Facebook clicks.
	/// </summary>
	private bool		fButtonProcess = false;
	private bool		fGButtonProcess = false;
	private float		processingTime = 0;					// 소셜처리중일경우 처리시간을 체크
	private float		gProcessingTime = 0;
	/// <summary>
	/// Prefix of the result message, set by whichever action was clicked last.
	/// </summary>
	private string 		ButtonState = string.Empty;
	
	void Start()
	{
		btnInvite 	= transform.FindChild("btnInvite").GetComponent<UIButton>();
		btnSubmitGoogle 	= transform.FindChild("btnSubmitGoogle").GetComponent<UIButton>();
		btnFBLogin 	= transform.FindChild("btnFBLogin").GetComponent<UIButton>();
		btnPostWall = transform.FindChild("btnFBShare").GetComponent<UIButton>();
		btnTwitter  = transform.FindChild("btnTwitterShare").GetComponent<UIButton>();
		btnTwitterLogin  = transform.FindChild("btnTwitterLogin").GetComponent<UIButton>();
		
		lblSocialResult = transform.FindChild("lblSocialResult").GetComponent<UILabel>();
		// Buttons stay disabled until Update sees record view.
		SetAllButtonDisable();
		
		lblSocialResult.text = string.Empty;
		fShowed = false;
		
		transform.FindChild("SpriteProgress").gameObject.SetActive(false);
	}
	
	void Update()
	{
		// The fade is per frame, not per second: from full alpha it takes 100 frames to vanish.
		if(lblSocialResult.alpha > 0) {
			lblSocialResult.alpha -= 0.01f;
			if(lblSocialResult.alpha < 0) {
				lblSocialResult.alpha = 0;
			}
		}
		// Until a MainBus object exists, gValue is unset, so Update returns here before touching
		// it.
		if(MainBus == null) {
			FindMainBus();
			return;
		}
		if(!gValue.fRecordView) {
			return;
		}
		if(!fShowed) {
			fShowed = true;
			SetAllButtonEnable();
		}
		
		// 처리중일때
		if(fButtonProcess) {
			// 처리가 끝났으면
			if(GameFacebook.fProcessing == false) {
				// fProcessing going false means GameFacebook finished; fProcessResult decides the
				// message.
				fButtonProcess = false;
				if(GameFacebook.fProcessResult) {
					lblSocialResult.text = ButtonState + "Success!";
				} else {
					lblSocialResult.text = ButtonState + "Failed!\nTry again";
				}
				
				SetAllButtonEnable();
				
				lblSocialResult.alpha = 1f;
				SetAllButtonEnable();
				transform.FindChild("SpriteProgress").gameObject.SetActive(false);
			}
			
			// 처리중이면
			else {
				processingTime += Time.deltaTime;
				
				// 설정시간을 넘으면
				if(processingTime >= ConstValue.SocialMaxTime) {
					// The timeout also clears GameFacebook's flags, so a later poll or click
					// starts from a finished, failed state.
					fButtonProcess = false;
					processingTime = 0;
					GameFacebook.fProcessing = false;
					GameFacebook.fProcessResult = false;
					lblSocialResult.text = "Try again!";
					SetAllButtonEnable();
					transform.FindChild("SpriteProgress").gameObject.SetActive(false);
				} else {
					// The remaining time is truncated to whole seconds; with a limit of 10 and 3.4
					// s elapsed it shows 6.
					int tmpTime = (int)(ConstValue.SocialMaxTime - processingTime);
					lblSocialResult.text = tmpTime.ToString();
					lblSocialResult.alpha = 1f;
				}
			}
		}
		
		// Google submissions have their own flag and time but share ButtonState with the Facebook
		// actions.
		if(fGButtonProcess) {
			// 처리가 끝났으면
			if(GLeaderboard.fProcessing == false) {
				fGButtonProcess = false;
				if(GLeaderboard.fProcessSuccess) {
					lblSocialResult.text = ButtonState + "Success!";
				} else {
					lblSocialResult.text = ButtonState + "Failed!";
				}
				
				// Google submission never disables the buttons, so they are re-enabled only when
				// no Facebook action still needs them off.
				if(!fButtonProcess)
					SetAllButtonEnable();
				
				lblSocialResult.alpha = 1f;
				transform.FindChild("SpriteProgress").gameObject.SetActive(false);
			}
			
			// 처리중이면
			else {
				gProcessingTime += Time.deltaTime;
				
				// 설정시간을 넘으면
				if(gProcessingTime >= ConstValue.SocialMaxTime) {
					fGButtonProcess = false;
					gProcessingTime = 0;
					GLeaderboard.fProcessing = false;
					GLeaderboard.fProcessSuccess = false;
					lblSocialResult.text = "Try again!";
					if(!fButtonProcess)
						SetAllButtonEnable();
					transform.FindChild("SpriteProgress").gameObject.SetActive(false);
				} else {
					int tmpTime = (int)(ConstValue.SocialMaxTime - gProcessingTime);
					lblSocialResult.text = tmpTime.ToString();
					lblSocialResult.alpha = 1f;
				}
			}
		}
	}
	
	private void btnTwitterLoginClick()
	{
		MyTwitter.Login ();

	}
	
	private void btnTwitterClick()
	{
		// Twitter posting checks only the login; it sets no in-progress flag and shows no result.
		if(!MyTwitter.isLoggedIn())
		{
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1f;
			return;
		}
		MyTwitter.PostToWall(gValue.GameLevel,(int)gValue.LevelScore);
	}
	
	private void btnFBLoginClick()
	{
		GameFacebook.FBLogin();
	}
	
	private void btnPostScreenClick()
	{
		// Each Facebook action needs the service available and logged in, and a click while
		// another Facebook action is pending does nothing.
		if(GameFacebook.Avaliable == false || GameFacebook.fLogined == false) {
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1f;
			return;
		}
		if(fButtonProcess) {
			return;
		}
		
		// 처리중으로 만든다.
		fButtonProcess = true;
		processingTime = 0;
		ButtonState = "Posting screen ";
		
		SetAllButtonDisable();
		GameFacebook.PostScreen();
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
	}
	
	private void btnInviteClick()
	{
		if(GameFacebook.Avaliable == false || GameFacebook.fLogined == false) {
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1f;
			return;
		}
		if(fButtonProcess) {
			return;
		}
		
		// 처리중으로 만든다.
		fButtonProcess = true;
		processingTime = 0;
		ButtonState = "Inviting friends ";
		
		SetAllButtonDisable();
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
		GameFacebook.InvitePlayer();
	}
	
	
	private void btnSubmitFacebookClick()
	{
		if(GameFacebook.Avaliable == false || GameFacebook.fLogined == false) {
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1f;
			return;
		}
		if(fButtonProcess) {
			return;
		}
		
		// 처리중으로 만든다.
		fButtonProcess = true;
		processingTime = 0;
		ButtonState = "Submitting to Facebook ";
		
		// The score combines three parts: LastUpdateScore * 100000, the last digit of Licence *
		// 10000, and either Score (plus 5000 when Licence is 10 or more) or LevelScore when
		// Licence is 0. For example, 3, 12 and 800 give 300000 + 20000 + 5800 = 325800. In
		// unchecked uint arithmetic, a LastUpdateScore above 42949 wraps.
		uint totalScore = 0;
		
		csSaveLoad saveLoad = new csSaveLoad();
		csUserData UserData = saveLoad.LoadXML();
		// 일단 게이머 사용횟수 * 100,000
		uint tmpScore = (uint)UserData.LastUpdateScore;
		totalScore = tmpScore * 100000;
		
		tmpScore = (uint)UserData.Licence;
		uint dianum = 0;
		if(tmpScore >= 10) {
			dianum = 5000;
		}
		tmpScore = tmpScore % 10;
		totalScore += tmpScore * 10000;
		
		// 다이야가 장착되어 있으면
		if(UserData.Licence > 0) {
			tmpScore = (uint)UserData.Score + dianum;
		} else {
			tmpScore = (uint)gValue.LevelScore;
		}
		totalScore += tmpScore;
		
		SetAllButtonDisable();
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
		GameFacebook.SaveScore(totalScore);
	}
	
	private void btnPostWallClick()
	{
		if(GameFacebook.Avaliable == false || GameFacebook.fLogined == false) {
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1f;
			return;
		}
		if(fButtonProcess) {
			return;
		}
		
		// 처리중으로 만든다.
		fButtonProcess = true;
		processingTime = 0;
		ButtonState = "Posting score... ";
		
		SetAllButtonDisable();
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
		GameFacebook.PostScoreToWall(gValue.GameLevel, (int)gValue.LevelScore);
	}
	
	private void btnSubmitGoogleClick()
	{
		// Google submission checks no login and leaves the buttons enabled; the leaderboard is
		// chosen by GameLevel + 1.
		if(fGButtonProcess) {
			return;
		}
		
		// 처리중으로 만든다.
		fGButtonProcess = true;
		gProcessingTime = 0;
		ButtonState = "Submitting to Google Leaderboard ";
		
		int passScore = (int)gValue.LevelScore;
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
		GLeaderboard.SubmitScore(ConstValue.GetLeaderboardID(gValue.GameLevel + 1), passScore);
	}
	
	private void FindMainBus()
	{
		// The first object tagged MainBus is used, and gValue stays unset until one exists.
		GameObject[] mainbusObj = GameObject.FindGameObjectsWithTag("MainBus");
		if(mainbusObj.Length > 0) {
			MainBus = mainbusObj[0];
		}
		if(MainBus == null) { 
			return;
		}
		gValue = MainBus.GetComponent<csGlobal>();
	}
	
	private void SetAllButtonEnable()
	{
		btnInvite.isEnabled = true;
		btnSubmitGoogle.isEnabled = true;
		btnFBLogin.isEnabled = true;
		btnPostWall.isEnabled = true;
		btnTwitter.isEnabled = true;
		btnTwitterLogin.isEnabled = true;
	}
	
	private void SetAllButtonDisable()
	{
		btnInvite.isEnabled = false;
		btnSubmitGoogle.isEnabled = false;
		btnFBLogin.isEnabled = false;
		btnTwitter.isEnabled = false;
		btnPostWall.isEnabled = false;
		btnTwitterLogin.isEnabled = false;
	}
}
