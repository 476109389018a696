/*
 * Drives the social panel. It finds six buttons and a result label under its own transform and
 * starts Facebook, Twitter and Google leaderboard actions from click handlers. Each frame it polls
 * the static progress flags of GameFacebook and GLeaderboard and reports success, failure or a
 * countdown. Facebook actions and the leaderboard submit run as two independent jobs, each with
 * its own flag and timer, but they share ButtonState and the label. Past the label fade, Update
 * does nothing until an object tagged MainBus exists, because posted scores come from that
 * object's csBLGlobal.
 */
using UnityEngine;

public class csBLSocialManager : MonoBehaviour {
	private csBLGlobal gValue;
	private GameObject MainBus;
	private UIButton btnInvite;
	private UIButton btnSubmitGoogle;
	private UIButton btnTwitter;
	private UIButton btnTwitterLogin;
	private UIButton btnPostWall;
	private UILabel lblSocialResult;
	private UIButton btnFBLogin;
	
	/// <summary>
	/// Prefix for the result text, set by whichever action started last; both the Facebook job and
	/// the leaderboard job append their outcome to it.
	/// </summary>
	string ButtonState = string.Empty;
	
	/// <summary>
	/// Becomes true once MainBus is found, so the buttons are enabled on that first frame and not
	/// again by this path.
	/// </summary>
	bool fShowed;
	/// <summary>
	/// True while a Facebook job waits for GameFacebook.fProcessing to clear; any further Facebook
	/// click is ignored while it is set.
	/// </summary>
	bool fButtonProcess;
	bool fGButtonProcess;
	
	/// <summary>
	/// Seconds spent on the current Facebook job, compared with ConstValue.SocialMaxTime to decide
	/// a timeout; gProcessingTime does the same for the leaderboard submit.
	/// </summary>
	float processingTime;
	float gProcessingTime;
	// Use this for initialization
	void Start () {
		btnInvite = transform.FindChild("btnBLInvite").GetComponent<UIButton>();
		btnSubmitGoogle = transform.FindChild("btnSubmitGoogle").GetComponent<UIButton>();
		btnFBLogin = transform.FindChild("btnFBLogin").GetComponent<UIButton>();
		btnPostWall = transform.FindChild("btnFBShare").GetComponent<UIButton>();
		btnTwitter = transform.FindChild("btnTwitterShare").GetComponent<UIButton>();
		btnTwitterLogin = transform.FindChild("btnTwitterLogin").GetComponent<UIButton>();
		lblSocialResult = transform.FindChild("lblSocialResult").GetComponent<UILabel>();
		lblSocialResult.text = string.Empty;
		fShowed = false;
		transform.FindChild("SpriteProgress").gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		// The label fades by 0.01 per frame, so a message shown at alpha 1 disappears after 100
		// frames, about 1.7 s at 60 fps.
		if ( lblSocialResult.alpha > 0.0f )
		{
			lblSocialResult.alpha -= 0.01f;
			if ( lblSocialResult.alpha < 0.0f )
			{
				lblSocialResult.alpha = 0.0f;
			}
		}
		// Until the tagged object is found, nothing below runs, so no job can complete or time out
		// before then.
		if ( MainBus == null )
		{
			FindMainBus();
			return;
		}
		
		if ( !fShowed )
		{
			fShowed = true;
			SetAllButtonEnable();
		}
		
		if ( fButtonProcess )
		{
			// GameFacebook clears fProcessing when its call ends and leaves the outcome in
			// fProcessResult, which is read here.
			if ( ! GameFacebook.fProcessing )
			{
				fButtonProcess = false;
				if ( GameFacebook.fProcessResult )
				{
					lblSocialResult.text = ButtonState + "Success!";
					
				}
				else
				{
					lblSocialResult.text = ButtonState + "Failed!\nTry again";
				}
				SetAllButtonEnable();
				
				lblSocialResult.alpha = 1.0f;
				SetAllButtonEnable();
				transform.FindChild("SpriteProgress").gameObject.SetActive(false);
			}
			else
			{
				processingTime = processingTime + Time.deltaTime;
				// On timeout the shared GameFacebook flags are reset, so the next click starts
				// from an idle, failed state.
				if ( processingTime >= ConstValue.SocialMaxTime )
				{
					fButtonProcess = false;
					processingTime = 0.0f;
					GameFacebook.fProcessing = false;
					GameFacebook.fProcessResult = false;
					
					lblSocialResult.text = "Try again!";
					SetAllButtonEnable();
					transform.FindChild("SpriteProgress").gameObject.SetActive(false);
				}
				else
				{
					// Shows the remaining seconds truncated to whole numbers: with a limit of 30
					// and 12.4 s elapsed, 17.6 shows as 17.
					int leftSec = (int) (ConstValue.SocialMaxTime - processingTime);
					lblSocialResult.text = leftSec.ToString();
					lblSocialResult.alpha = 1.0f;
				}
			}
		}
		
		if ( fGButtonProcess )
		{
			if ( ! GLeaderboard.fProcessing )
			{
				fGButtonProcess = false;
				if ( GLeaderboard.fProcessSuccess )
				{
					lblSocialResult.text = ButtonState + "Success!";
					
				}
				else
				{
					lblSocialResult.text = ButtonState + "Failed!";
				}
				// Buttons are re-enabled only if no Facebook job still holds them disabled.
				if(!fButtonProcess)
					SetAllButtonEnable();
				
				lblSocialResult.alpha = 1.0f;
				transform.FindChild("SpriteProgress").gameObject.SetActive(false);
			}
			else
			{
				// The submit counts its own time, apart from the Facebook branch.
				gProcessingTime = gProcessingTime + Time.deltaTime;
				if ( gProcessingTime >= ConstValue.SocialMaxTime )
				{
					fGButtonProcess = false;
					gProcessingTime = 0.0f;
					GLeaderboard.fProcessing = false;
					GLeaderboard.fProcessSuccess = false;
					
					lblSocialResult.text = "Try again!";
					if(!fButtonProcess)
						SetAllButtonEnable();
					transform.FindChild("SpriteProgress").gameObject.SetActive(false);
				}
				else
				{
					int leftSec = (int) (ConstValue.SocialMaxTime - gProcessingTime);
					lblSocialResult.text = leftSec.ToString();
					lblSocialResult.alpha = 1.0f;
				}
			}
		}
	}
	
	void btnTwitterLoginClick()
	{
		MyTwitter.Login();
	}
	
	void btnTwitterClick()
	{
		// Unlike the Facebook actions, the tweet sets no progress flag, so Update neither tracks
		// it nor times it out.
		if ( !MyTwitter.isLoggedIn() )
		{
			
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1.0f;
			return;
		}
		
		// The tweet shares the same score as the Facebook wall post, ResultScore.
		MyTwitter.PostToWall(ConstValue.CMaxLevelCount, (int)gValue.ResultScore);
	}
	
	void btnFBLoginClick()
	{
		GameFacebook.FBLogin();
	}
	
	
	void btnPostScreenClick()
	{
		// Both availability and login are required; otherwise only a message is shown and no job
		// starts.
		if ( !GameFacebook.Avaliable || !GameFacebook.fLogined )
		{
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1.0f;
			return;
		}
		
		// A second click while a Facebook job runs is ignored rather than queued.
		if ( fButtonProcess )
			return;
		
		fButtonProcess = true;
		processingTime = 0.0f;
		ButtonState = "Posting screen ";
		SetAllButtonDisable();
		GameFacebook.PostScreen();
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
	}
	
	void btnInviteClick()
	{
		if ( !GameFacebook.Avaliable || !GameFacebook.fLogined )
		{
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1.0f;
			return;
		}
		
		if ( fButtonProcess )
			return;
		
		fButtonProcess = true;
		processingTime = 0.0f;
		ButtonState = "Inviting friends ";
		SetAllButtonDisable();
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
		GameFacebook.InvitePlayer();
	}
	void btnPostWallClick()
	{
		if ( !GameFacebook.Avaliable || !GameFacebook.fLogined )
		{
			lblSocialResult.text = "Not Logined!\nYou have to try again after login";
			lblSocialResult.alpha = 1.0f;
			return;
		}
		
		if ( fButtonProcess )
			return;
		
		fButtonProcess = true;
		processingTime = 0.0f;
		ButtonState = "Posting score... ";
		SetAllButtonDisable();
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
		// Posts ConstValue.CMaxLevelCount together with csBLGlobal.ResultScore truncated to an
		// int.
		GameFacebook.PostScoreToWall(ConstValue.CMaxLevelCount, (int)gValue.ResultScore);
	}
	void btnSubmitFacebookClick()
	{
	}
	void btnSubmitGoogleClick()
	{
		// The submit does not disable the buttons; only fGButtonProcess stops a repeated submit.
		if ( fGButtonProcess )
			return;
		fGButtonProcess = true;
		gProcessingTime = 0.0f;
		ButtonState = "Submitting to Google Leaderboard ";
		transform.FindChild("SpriteProgress").gameObject.SetActive(true);
		
		
		GLeaderboard.SubmitScore(ConstValue.GetLeaderboardID(0), (int)gValue.ResultScore);
	}
	void FindMainBus()
	{
		// Takes the first object with the tag. If none exists, gValue stays unset and Update
		// retries on the next frame.
		GameObject[] objs = GameObject.FindGameObjectsWithTag("MainBus");
		if ( objs.Length > 0 )
		{
			MainBus = objs[0];
		}
		if ( MainBus == null )
		{
			return;
		}
		
		gValue = MainBus.GetComponent<csBLGlobal>();
	}
	/// <summary>
	/// Called from Update when a job ends or times out; SetAllButtonDisable does the reverse when a
	/// Facebook job starts.
	/// </summary>
	public void SetAllButtonEnable()
	{
		btnInvite.isEnabled = true;
		btnSubmitGoogle.isEnabled = true;
		btnFBLogin.isEnabled = true;
		btnPostWall.isEnabled = true;
		btnTwitter.isEnabled = true;
		btnTwitterLogin.isEnabled = true;
	}
	public void SetAllButtonDisable()
	{
		btnSubmitGoogle.isEnabled = false;
		btnFBLogin.isEnabled = false;
		btnTwitter.isEnabled = false;
		btnPostWall.isEnabled = false;
		btnInvite.isEnabled = false;
		btnTwitterLogin.isEnabled = false;
	}
}
