/*
 * Drives the screen shown after a level is finished: it loads the saved player data, fills in
 * current, previous-record and next licence widgets, and shows whether the current score beats the
 * last recorded one. Buttons start Facebook or Google leaderboard requests; Update then polls
 * static flags on GameFacebook and GLeaderboard each frame, shows a countdown, and gives up after
 * ConstValue.SocialMaxTime seconds. The exit handler stores a new record if one was made, promotes
 * the licence, resets per-level values, saves and returns to level selection.
 */
using UnityEngine;
using System.Globalization;

public class csBLDoneLevel : MonoBehaviour {

	UISprite spriteCurLicence;
	UILabel lblCurLicence;
	
	UISprite spriteReceiveLicence;
	UILabel lblReceiveLicence;

	UISprite spriteLastLicence;
	UILabel lblLastLicence;

	UILabel lblScore;
	UILabel lblLastUpdateScore;
	UIButton btnFBPostScreen;
	UIButton btnFBInvite;
	UIButton btnFBSubmitScore;
	UIButton btnGSubmitScore;
	UILabel lblSocialResult;

	/// <summary>
	/// Separate in-flight flags let a Facebook request and a Google submission run at the same
	/// time; each has its own timer below.
	/// </summary>
	bool fButtonProcess;
	bool fGButtonProcess;

	float processingTime;
	float gProcessingTime;

	int nextLicence;

	/// <summary>
	/// Holds the fractional digits of the score as an integer, set in btnGSubmitScoreClick and
	/// submitted as a second leaderboard score after the first succeeds.
	/// </summary>
	int SkillSpeed;

	csUserData UserData = new csUserData();

	/// <summary>
	/// Prefix for the result message; both request paths write it, so the last button pressed
	/// decides the text for either result.
	/// </summary>
	string ButtonState = string.Empty;

	// Use this for initialization
	void Start () {
		csSaveLoad sl = new csSaveLoad();
		// Data must be loaded before any widget is filled, since every label below reads from it.
		UserData = sl.LoadXML();

		spriteCurLicence = transform.FindChild("spriteCurLicence").GetComponent<UISprite>();
		lblCurLicence = transform.FindChild("lblCurLicence").GetComponent<UILabel>();

		spriteLastLicence = transform.FindChild("spriteLastLicence").GetComponent<UISprite>();
		lblLastLicence = transform.FindChild("lblLastLicence").GetComponent<UILabel>();

		spriteReceiveLicence = transform.FindChild("spriteReceiveLicence").GetComponent<UISprite>();
		lblReceiveLicence =transform.FindChild("lblReceiveLicence").GetComponent<UILabel>();

		lblLastUpdateScore = transform.FindChild("lblLastScore").GetComponent<UILabel>();		

		spriteCurLicence.spriteName = ConstValue.GetLicenceSpriteName(UserData.Licence);
		
		lblScore = transform.FindChild("lblScore").GetComponent<UILabel>();
		
		lblCurLicence.text = UserData.Licence.ToString();
		// With no recorded previous score, the whole previous-record group, including its caption
		// label, is hidden instead of showing zeros.
		if(UserData.LastUpdateScore <= 0f)
		{
			transform.FindChild("spriteLastLicence").gameObject.SetActive(false);
			transform.FindChild("lblLastLicence").gameObject.SetActive(false);
			transform.FindChild("lblLastScore").gameObject.SetActive(false);
			transform.FindChild("lblstrLastScore").gameObject.SetActive(false);
		}
		else
		{
			spriteLastLicence.spriteName = ConstValue.GetLicenceSpriteName(UserData.LastUpdateLicence);
			lblLastLicence.text = UserData.LastUpdateLicence.ToString();
			
			lblLastUpdateScore.text = UserData.LastUpdateScore.ToString();
		}
		lblScore.text = UserData.CurrentScore.ToString();
		
		btnFBPostScreen = transform.FindChild("btnFBPostScreen").GetComponent<UIButton>();
		btnFBInvite = transform.FindChild("btnFBInvite").GetComponent<UIButton>();
		btnFBSubmitScore = transform.FindChild("btnFBSubmitScore").GetComponent<UIButton>();
		btnGSubmitScore = transform.FindChild("btnGSubmitScore").GetComponent<UIButton>();
		lblSocialResult = transform.FindChild("lblSocialResult").GetComponent<UILabel>();

		// An equal score counts as no new record.
		if(UserData.CurrentScore > UserData.LastUpdateScore)
		{
		transform.FindChild("lblNewRecord").gameObject.SetActive(true);
		transform.FindChild("lblNotUpdate").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("lblNewRecord").gameObject.SetActive(false);
			transform.FindChild("lblNotUpdate").gameObject.SetActive(true);
		}

		fButtonProcess = false;
		ButtonState = string.Empty;

		// The next licence is capped at 19; for example Licence 18 gives 19, and Licence 19 also
		// gives 19.
		nextLicence = UserData.Licence + 1;
		if(nextLicence >= 19)
			nextLicence = 19;
		spriteReceiveLicence.spriteName = ConstValue.GetLicenceSpriteName(nextLicence);
		lblReceiveLicence.text = nextLicence.ToString();

		transform.FindChild("SpriteProgress").gameObject.SetActive(false);

		ConstValue.AdTime = ConstValue.limitAdTime;
	}
	
	// Update is called once per frame
	void Update () {
		// Fades the result message by 0.005 per frame, so from full opacity it takes 200 frames to
		// vanish; the clamp keeps alpha from going negative.
		if(lblSocialResult.alpha > 0f)
		{
			lblSocialResult.alpha -= 0.005f;
			if(lblSocialResult.alpha < 0f)
				lblSocialResult.alpha = 0f;
		}
		
		if(fButtonProcess)
		{
			// GameFacebook clears fProcessing when its request ends; only then is fProcessResult
			// read as the outcome.
			if(GameFacebook.fProcessing == false)
			{
				fButtonProcess = false;
				if(GameFacebook.fProcessResult)
				{
					lblSocialResult.text = ButtonState + " Success!";
				}
				else
				{
					lblSocialResult.text = ButtonState + " Failed!\nTry again";
				}
				SetAllButtonEnable();
				lblSocialResult.alpha = 1f;
				transform.FindChild("SpriteProgress").gameObject.SetActive(false);
			}
			else
			{
				processingTime += Time.deltaTime;
				// On timeout the static flags are reset here so a later request starts clean, and
				// the buttons are enabled again.
				if(processingTime >= ConstValue.SocialMaxTime)
				{
					fButtonProcess = false;
					processingTime = 0f;
					GameFacebook.fProcessing = false;
					GameFacebook.fProcessResult = false;
					lblSocialResult.text = "Try again!";
					SetAllButtonEnable();
					transform.FindChild("SpriteProgress").gameObject.SetActive(false);
				}
				else
				{
					// Shows whole seconds left, truncated; with SocialMaxTime 10 and 3.4 seconds
					// elapsed it shows 6.
					int i = (int)(ConstValue.SocialMaxTime - processingTime);
					lblSocialResult.text = i.ToString();
					lblSocialResult.alpha = 1f;
				}
			}
		}
		if(fGButtonProcess)
		{
			if(GLeaderboard.fProcessing == false)
			{
				fGButtonProcess = false;
				if(GLeaderboard.fProcessSuccess)
				{
					lblSocialResult.text = ButtonState + "Success!";
					// After the main score succeeds, SkillSpeed goes to a second leaderboard; its
					// result is not polled here.
					GLeaderboard.SubmitScore(ConstValue.GetLeaderboardID(-1), SkillSpeed);
				}
				else
				{
					lblSocialResult.text = ButtonState + "Failed!";
				}
				// Buttons stay disabled while a Facebook request is still running, so finishing
				// one path does not unlock the other.
				if(!fButtonProcess)
					SetAllButtonEnable();
				lblSocialResult.alpha = 1f;
				transform.FindChild("SpriteProgress").gameObject.SetActive(false);
			}
			else
			{
				gProcessingTime += Time.deltaTime;
				if(gProcessingTime >= ConstValue.SocialMaxTime)
				{
					fGButtonProcess = false;
					gProcessingTime = 0f;
					GLeaderboard.fProcessing = false;
					GLeaderboard.fProcessSuccess = false;
					lblSocialResult.text = "Try again!";
					transform.FindChild("SpriteProgress").gameObject.SetActive(false);
				}
				else
				{
					int i = (int)(ConstValue.SocialMaxTime - gProcessingTime);
					lblSocialResult.text = i.ToString();
					lblSocialResult.alpha = 1f;
				}
			}
		}
		
	}

	void btnFBLoginClick()
	{
		GameFacebook.FBLogin();
	}
	void btnFBPostScreenClick()
	{
			// Login is checked before the busy flag, so the message shows even while a request is
			// running.
			if(GameFacebook.Avaliable == false || GameFacebook.fLogined == false)
			{
				lblSocialResult.text = "Not Logined!\nYou have to try again after login";
				lblSocialResult.alpha = 1f;
				return;
			}
			if(fButtonProcess)
				return ;
			fButtonProcess = true;
			processingTime = 0f;
			ButtonState = "Posting screen ";
			SetAllButtonDisable();
			GameFacebook.PostScreen();
			transform.FindChild("SpriteProgress").gameObject.SetActive(true);
	}
	void btnFBInviteClick()
	{
			if(GameFacebook.Avaliable == false || GameFacebook.fLogined == false)
			{
				lblSocialResult.text = "Not Logined!\nYou have to try again after login";
				lblSocialResult.alpha = 1f;
				lblSocialResult.alpha = 1f;
				return;
			}
			if(fButtonProcess)
				return ;
			fButtonProcess = true;
			processingTime = 0f;
			ButtonState = "Inviting friends ";
			SetAllButtonDisable();
			
			transform.FindChild("SpriteProgress").gameObject.SetActive(true);
			GameFacebook.InvitePlayer();
	}
	void btnFBSubmitScoreClick()
	{
			if(GameFacebook.Avaliable == false || GameFacebook.fLogined == false)
			{
				lblSocialResult.text = "Not Logined!\nYou have to try again after login";
				lblSocialResult.alpha = 1f;
				return;
			}
			if(fButtonProcess)
				return ;
			fButtonProcess = true;
			processingTime = 0f;
			ButtonState = "Submitting to Facebook ";
			
			// Builds a combined number: whole part of the best score times 100000, plus the next
			// licence's last digit times 10000, plus 100, plus 5000 when that licence is 10 or
			// more; best 12.7 with nextLicence 12 gives 1200000 + 20000 + 100 + 5000 = 1225100.
			uint score = 0;
			float lastscore;
			if(UserData.CurrentScore > UserData.LastUpdateScore)
			{
				lastscore = UserData.CurrentScore;
			}
			else
				lastscore = UserData.LastUpdateScore;
			uint icalscore = (uint)lastscore;
			score = icalscore * 100000;
			icalscore = (uint)nextLicence;
			uint practiceValue = 0;
			if(icalscore >= 10)
			{
				icalscore %= 10;
				practiceValue = 5000;
			}
			score += icalscore * 10000;
			icalscore = 100 + practiceValue ;

			score += icalscore;
			SetAllButtonDisable();
			transform.FindChild("SpriteProgress").gameObject.SetActive(true);
			GameFacebook.SaveScore(score);
	}

	/// <summary>
	/// The Google button needs no login check here and does not disable the other buttons.
	/// </summary>
	void btnGSubmitScoreClick()
	{
			if(fGButtonProcess)
				return ;
			fGButtonProcess = true;
			gProcessingTime = 0f;
			ButtonState = "Submitting to Google Leaderboard ";
			
			string strData = string.Empty;
			string strData2 = string.Empty;
			
			// Joins the whole part with the fractional digits left-padded to three; 12.5 splits
			// into "12" and "5", SkillSpeed becomes 5, "5" pads to "005", and 12005 is submitted;
			// a score with no '.' gets "000".
			strData = UserData.CurrentScore.ToString(CultureInfo.InvariantCulture);
			string[] strData2s = strData.Split(new char[]{'.'});
			strData = strData2s[0];
			strData2 = "0";
			if(strData2s.Length >= 2)
			{
				strData2 = strData2s[1];
			}
			if(int.TryParse( strData2 , out SkillSpeed) == false)
				SkillSpeed = 0;
			
			while(strData2.Length < 3)
				strData2 = "0" + strData2;
			string strSum = strData + strData2;
			int iData = 0;
			if(int.TryParse(strSum, out iData ) == false)
				iData = 0;
			
			transform.FindChild("SpriteProgress").gameObject.SetActive(true);
			GLeaderboard.SubmitScore(ConstValue.GetLeaderboardID(0), iData);
	}

	void btnExitClicked()
	{
		// A new record is stored with the licence it was earned under, before that licence is
		// advanced.
		if(UserData.LastUpdateScore < UserData.CurrentScore)
		{
			UserData.LastUpdateLicence = UserData.Licence;
			UserData.LastUpdateScore = UserData.CurrentScore;
		}
			// The licence always advances to nextLicence on exit, whether or not a record was set.
			UserData.Licence = nextLicence;

			UserData.CurrentScore = 0f;
			UserData.Health = 1f;
			UserData.BlackMarks = 0;
			UserData.Score = 100f;
		

		// Saving must happen before the scene change, since Application.LoadLevel destroys this
		// screen.
		csSaveLoad sl = new csSaveLoad();
		sl.CreateXML(UserData);

	   Application.LoadLevel("SelectLevel");
	}
	
	void SetAllButtonEnable()
	{
		btnFBPostScreen.isEnabled = true;
		btnFBInvite.isEnabled = true;
		btnFBSubmitScore.isEnabled = true;
		btnGSubmitScore.isEnabled = true;
	}
	void SetAllButtonDisable()
	{
		btnFBPostScreen.isEnabled = false;
		btnFBInvite.isEnabled = false;
		btnFBSubmitScore.isEnabled = false;
		btnGSubmitScore.isEnabled = false;
	}
}
