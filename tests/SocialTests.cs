/*
 * Checks the social buttons on the main and bonus result panels and the friends leaderboard.
 * Results are read from labels, button states, spinners, GameFacebook's lists and the event lines
 * Play.Run returns. A Facebook score packs into one number: a leading value × 100000, plus the
 * licence's last digit × 10000, plus 5000 for a licence of 10 or more, plus the score; the board
 * unpacks the same form. The friends test serves the Facebook hosts from a local HttpListener on a
 * free loopback port, so the board can load rows and avatars.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class SocialTests
{
	const string NotLogined = "Not Logined!\nYou have to try again after login";

	/// <summary>
	/// One second of play and then the result key bring up the main result panel; the bus's
	/// csGlobal is returned so tests can set LevelScore.
	/// </summary>
	static csGlobal MainResult()
	{
		Play.Run("wait 1", "send btnKeyClicked", "wait 0.1");
		return GameObject.FindGameObjectsWithTag("MainBus")[0].GetComponent<csGlobal>();
	}

	/// <summary>
	/// Returns the text of lblSocialResult under the named panel, since each bonus panel has its
	/// own.
	/// </summary>
	static string Result(string panel)
	{
		return Play.Named(panel).transform.FindChild("lblSocialResult").GetComponent<UILabel>().text;
	}

	/// <summary>
	/// Whether the spinner under the named panel is active.
	/// </summary>
	static bool Spinner(string panel)
	{
		return Play.Named(panel).transform.FindChild("SpriteProgress").gameObject.activeSelf;
	}

	[Fact]
	public void MainResultPanelAnswersEachButton()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 1");
		// Invite stays disabled until the result panel is up.
		Assert.False(Play.Get<UIButton>("btnInvite").isEnabled);
		csGlobal g = MainResult();
		Assert.True(Play.Get<UIButton>("btnInvite").isEnabled);
		g.LevelScore = 345f;

		// After login, the screenshot post answers with the NotLogined text, and Invite stays
		// enabled.
		Play.Run("send btnFBLoginClick", "wait 0.1", "send btnPostScreenClick");
		Assert.True(GameFacebook.fLogined);
		Assert.Equal(NotLogined, Play.Label("lblSocialResult"));
		Assert.True(Play.Get<UIButton>("btnInvite").isEnabled);

		Play.Run("send btnTwitterLoginClick");
		List<string> lines = Play.Run("send btnTwitterClick", "wait 0.1");
		// Posts carry the rounded LevelScore and level 0.
		Assert.Contains("log Twitter: posted \"I scored 345 at level 0!\"", lines);

		// Google submit shows the spinner and a countdown starting at 19, then sends 345 to
		// LEADERBOARD_ID_LEVEL_1 and reports success.
		lines = Play.Run("send btnSubmitGoogleClick", "wait 0.02");
		Assert.True(Spinner("SocialPanel"));
		Assert.Contains("label lblSocialResult = 19", lines);
		lines.AddRange(Play.Run("wait 0.1"));
		Assert.Contains("log PlayGameServices: score 345 for LEADERBOARD_ID_LEVEL_1", lines);
		Assert.Equal("Submitting to Google Leaderboard Success!", Play.Label("lblSocialResult"));
		Assert.False(Spinner("SocialPanel"));
	}

	[Fact]
	public void FacebookRequestsHoldTheButtonsUntilTheAnswerOrTheTimeout()
	{
		Play.Fresh(null);
		Play.Save(d =>
		{
			d.LastUpdateScore = 3f;
			d.Licence = 12;
			d.Score = 800f;
		});
		Host.Load("MainGame");
		csGlobal g = MainResult();
		GameFacebook.Avaliable = true;
		Play.Run("send btnFBLoginClick", "wait 0.1");

		// Packed: 3 * 100000 + (12 % 10) * 10000 + 800 + 5000 for a licence of 10 or more.
		Play.Run("send btnSubmitFacebookClick");
		// During the request Invite and Google submit are disabled and the spinner shows, until
		// the answer enables them again.
		Assert.False(Play.Get<UIButton>("btnInvite").isEnabled);
		Assert.False(Play.Get<UIButton>("btnSubmitGoogle").isEnabled);
		Assert.True(Spinner("SocialPanel"));
		Assert.Contains("label lblSocialResult = 19", Play.Run("wait 0.02"));
		Play.Run("wait 0.1");
		Assert.Equal("Submitting to Facebook Success!", Play.Label("lblSocialResult"));
		Assert.True(Play.Get<UIButton>("btnInvite").isEnabled);
		Assert.False(Spinner("SocialPanel"));
		// Here 300000 + 20000 + 800 + 5000 = 325800.
		Assert.Equal(new uint[] { 325800 }, GameFacebook.userListScores);

		// Without a licence the level's own score is packed.
		Play.Save(d => d.Licence = 0);
		g.LevelScore = 345f;
		Play.Run("send btnSubmitFacebookClick", "wait 0.1");
		// 3 · 100000 + 345 = 300345, with no licence digit and no 5000.
		Assert.Equal(new uint[] { 300345 }, GameFacebook.userListScores);

		// The wall post text uses LevelScore, and the label reports success.
		List<string> lines = Play.Run("send btnPostWallClick", "wait 0.1");
		Assert.Contains("log Facebook: posted message \"I scored 345 at level 0!\"", lines);
		Assert.Equal("Posting score... Success!", Play.Label("lblSocialResult"));

		ConstValue.SocialMaxTime = 0.01f;
		// With SocialMaxTime at 0.01 s a single frame passes the timeout. The label asks to try
		// again, the buttons come back and fProcessing clears.
		Play.Run("send btnInviteClick");
		Host.Step();
		Assert.Equal("Try again!", Play.Label("lblSocialResult"));
		Assert.True(Play.Get<UIButton>("btnInvite").isEnabled);
		Assert.False(Spinner("SocialPanel"));
		Assert.False(GameFacebook.fProcessing);
	}

	[Fact]
	public void BonusResultPanelsAnswerEachButton()
	{
		Play.Fresh("BonousLevel");
		Play.Run("wait 1");
		csBLGlobal g = GameObject.FindGameObjectsWithTag("MainBus")[0].GetComponent<csBLGlobal>();
		// Setting fBonousLevelDone with a result score of 12 and speed 5 opens the bonus result
		// panels on the next frames.
		g.ResultScore = 12f;
		g.ScoreSpeed = 5f;
		g.fBonousLevelDone = true;
		Play.Run("wait 0.1");
		Assert.True(Play.Get<UIButton>("btnBLInvite").isEnabled);

		// Both panels answer a screenshot post after login with the NotLogined text.
		Play.Run("send btnFBLoginClick", "wait 0.1", "send btnPostScreenClick", "send btnFBPostScreenClick");
		Assert.Equal(NotLogined, Result("SocialPanel"));
		Assert.Equal(NotLogined, Result("DonePanel"));
		List<string> lines = Play.Run("send btnTwitterLoginClick", "send btnTwitterClick", "send btnSubmitGoogleClick", "wait 0.1");
		// The bonus level posts as level 20 and submits to LEADERBOARD_ID_LEVEL_0.
		Assert.Contains("log Twitter: posted \"I scored 12 at level 20!\"", lines);
		Assert.Contains("log PlayGameServices: score 12 for LEADERBOARD_ID_LEVEL_0", lines);
		Assert.Equal("Submitting to Google Leaderboard Success!", Result("SocialPanel"));

		// The done panel sends 12.5 as 12005, then the speed to the bonus board.
		lines = Play.Run("send btnGSubmitScoreClick", "wait 0.1");
		Assert.Contains("log PlayGameServices: score 12005 for LEADERBOARD_ID_LEVEL_0", lines);
		Assert.Contains("log PlayGameServices: score 5 for LEADERBOARD_ID_BONUS", lines);
		// The same on a machine that writes decimals with a comma.
		CultureInfo machine = CultureInfo.CurrentCulture;
		// Under de-DE the same 12005 must be sent.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		lines = Play.Run("send btnGSubmitScoreClick", "wait 0.1");
		CultureInfo.CurrentCulture = machine;
		Assert.Contains("log PlayGameServices: score 12005 for LEADERBOARD_ID_LEVEL_0", lines);

		// Best 12.5 and next licence 2: 1200000 + 20000 + 100.
		GameFacebook.Avaliable = true;
		lines = Play.Run("send btnPostWallClick", "wait 0.1", "send btnFBSubmitScoreClick");
		Assert.Contains("log Facebook: posted message \"I scored 12 at level 20!\"", lines);
		// Invite is held while the Facebook submit runs and comes back once it answers.
		Assert.False(Play.Get<UIButton>("btnFBInvite").isEnabled);
		Play.Run("wait 0.1");
		Assert.True(Play.Get<UIButton>("btnFBInvite").isEnabled);
		Assert.Equal(new uint[] { 1220100 }, GameFacebook.userListScores);
	}

	[Fact]
	public void FriendsBoardOpensFromTheLevelSelectWithUnpackedRowsAndScrollsToMine()
	{
		Play.Fresh("SelectLevel");
		Play.Run("wait 0.1", "send btnFBLeaderboardClick");
		// Before any site is reachable, the board refuses with this message.
		Assert.Equal("Not Logined!\nFacebook is not reachable", Play.Label("lblMessage"));

		// The site and its avatars answer from this machine.
		HttpListener site = new HttpListener();
		// Port finds a free loopback port, and the listener answers every path under it.
		site.Prefixes.Add("http://127.0.0.1:" + Port() + "/");
		site.Start();
		// BeginGetContext starts the Answer chain, which handles one request at a time and re-arms
		// itself.
		site.BeginGetContext(Answer, site);
		// Both Facebook hosts point at the local site. The user's own entry is 325800, and nine
		// friends share 1237512.
		Play.Run("web www.facebook.com " + site.Prefixes.First(), "web graph.facebook.com " + site.Prefixes.First(), "friend " + Environment.UserName + " 325800");
		for (int i = 0; i < 9; i++)
		{
			Play.Run("friend friend" + i + " 1237512");
		}
		// Splash is given 5.1 s, after which GameFacebook.Avaliable is true.
		Play.Run("load Splash", "wait 5.1");
		Assert.True(GameFacebook.Avaliable);
		Play.Run("send btnFBLeaderboardClick");
		Assert.False(Play.Get<UIButton>("btnGLeaderBoard").isEnabled);
		Assert.Equal(1f, Play.Get<UISprite>("SpriteProgress").alpha);
		Assert.Contains("level FBLeaderBoard", Play.Run("wait 0.1"));
		Play.Run("wait 0.5");
		site.Stop();
		// There are ten rows, with the user's own last. 1237512 unpacks as 12, then 37512 = 3 ·
		// 10000 + 5000 + 2512, giving licence 13; 325800 gives 3, licence 12 and 800.
		GameObject[] rows = Host.Objects.Where(o => o.name == "Item(Clone)").ToArray();
		Assert.Equal(10, rows.Length);
		string[] labels = { "lblRank", "lblName", "lblSkillScore", "lblScore", "lblLicence" };
		Assert.Equal(new string[] { "1", "friend0", "12", "2512", "13" }, labels.Select(l => rows[0].transform.FindChild(l).GetComponent<UILabel>().text));
		Assert.Equal(new string[] { "10", Environment.UserName, "3", "800", "12" }, labels.Select(l => rows[9].transform.FindChild(l).GetComponent<UILabel>().text));
		// Licence 13 shows the expert badge. The user's row is blue and the others white, and its
		// loaded avatar texture replaces the placeholder sprite.
		Assert.Equal("expert", rows[0].transform.FindChild("spriteLicence").GetComponent<UISprite>().spriteName);
		Assert.Equal(new Color(0f, 0f, 1f, 1f), rows[9].transform.FindChild("spritCellBack").GetComponent<UISprite>().color);
		Assert.Equal(new Color(1f, 1f, 1f, 1f), rows[0].transform.FindChild("spritCellBack").GetComponent<UISprite>().color);
		Assert.NotNull(rows[9].transform.FindChild("texAvatar").GetComponent<UITexture>().material.mainTexture);
		Assert.Equal(0f, rows[9].transform.FindChild("spriteAvatar").GetComponent<UISprite>().alpha);

		// My row starts below the bottom marker; Show Me brings it between the markers.
		Assert.True(rows[9].transform.position.y < -300f);
		Play.Run("send btnShowMeClick", "wait 0.1");
		Assert.InRange(rows[9].transform.position.y, -300f, 300f);

		// Leaving the board empties the friend name and score lists.
		Assert.Contains("level SelectLevel", Play.Run("send btnExitClick", "wait 0.02"));
		Assert.Empty(GameFacebook.userListNames);
		Assert.Empty(GameFacebook.userListScores);
	}

	/// <summary>
	/// Binding port 0 on loopback makes the system pick a free port, which is read and then
	/// released for the HttpListener to take.
	/// </summary>
	static int Port()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		return port;
	}

	/// <summary>
	/// Each call ends one request, asks for the next before answering, and writes a three-byte
	/// body. Once the listener has been stopped, the pending request throws and the empty catch
	/// ends the chain.
	/// </summary>
	static void Answer(IAsyncResult request)
	{
		HttpListener site = (HttpListener)request.AsyncState;
		try
		{
			HttpListenerContext context = site.EndGetContext(request);
			site.BeginGetContext(Answer, site);
			context.Response.OutputStream.Write(new byte[] { 1, 2, 3 });
			context.Response.Close();
		}
		catch (Exception)
		{
		}
	}
}
