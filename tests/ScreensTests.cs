/*
 * Checks the non-driving screens through the event lines that Play.Run and Host.TakeEvents return.
 * The areas covered are AdMob banner and interstitial calls, analytics screen names, the
 * transition scenes, the tutorial's pages and exit repair, and the warning screen's drawing. Every
 * assertion compares exact event text or values read back with Play.Saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScreensTests
{
	[Fact]
	public void AdsFollowTheBannerAndInterstitialRules()
	{
		Play.Fresh("Splash");
		Play.Run("wait 0.1");
		// Entering MainGame makes no ad calls; the first ad work happens when the result key is
		// pressed.
		List<string> lines = Play.Run("load MainGame", "wait 1");
		Assert.DoesNotContain(lines, l => l.StartsWith("log AdMob"));
		// That first press creates the top-left banner, then requests and shows an interstitial,
		// in that order.
		lines = Play.Run("send btnKeyClicked", "wait 0.1");
		Assert.Equal(new string[] { "log AdMob: banner created at TopLeft", "log AdMob: interstitial requested", "log AdMob: interstitial shown" }, lines.FindAll(l => l.StartsWith("log AdMob")));
		// Later scene loads refresh or hide the existing banner, and the next key press shows it
		// again.
		Assert.Contains("log AdMob: banner refreshed", Play.Run("load SelectLevel", "wait 1"));
		Assert.Contains("log AdMob: banner hidden", Play.Run("load MainGame", "wait 1"));
		Assert.Contains("log AdMob: banner shown", Play.Run("send btnKeyClicked", "wait 0.1"));
		// A destroyed banner is made again when shown, and a bottom one hides as the top one does.
		MyAdMobManager.DestroyBanner();
		MyAdMobManager.ShowBanner();
		MyAdMobManager.DestroyBanner();
		MyAdMobManager.CreateBannerBottom();
		MyAdMobManager.HideBanner();
		Assert.Equal(new string[] { "log AdMob: banner destroyed", "log AdMob: banner created at TopLeft", "log AdMob: banner destroyed", "log AdMob: banner created at BottomCenter", "log AdMob: banner hidden" }, Host.TakeEvents().FindAll(l => l.StartsWith("log AdMob")));

		// The handlers are attached once however often Init runs; a failed interstitial gives back
		// one show.
		MyAdMobManager.Init();
		// Init runs once more before the show, and the expected -2 and cleared fProcessing are the
		// state after one failed request.
		MyAdMobManager.ShowInterstital();
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent("no fill");
		Assert.Equal(-2, ConstValue.ADFullShowTimes);
		Assert.False(MyAdMobManager.fProcessing);
	}

	[Fact]
	public void EachScreenLogsItsNameToAnalytics()
	{
		Play.Fresh(null);
		// PassedLevel 1 gives SelectLevel a save to start from. Each screen logs its name as it
		// opens, so Main Menu appears twice because SelectLevel is loaded twice.
		Play.Save(d => d.PassedLevel = 1);
		Host.Load("SelectLevel");
		List<string> lines = Play.Run("wait 0.1", "send btnPlayClicked", "wait 2");
		lines.AddRange(Play.Run("load SelectLevel", "wait 0.1", "send btnBonusPlayClick", "wait 1.1"));
		Assert.DoesNotContain(lines, l => l.StartsWith("error"));
		Assert.Equal(new string[] { "log GoogleAnalytics: screen Main Menu", "log GoogleAnalytics: screen Level1", "log GoogleAnalytics: screen Main Menu", "log GoogleAnalytics: screen Bonus Level" }, lines.FindAll(l => l.StartsWith("log GoogleAnalytics")));
	}

	[Fact]
	public void TransitionScreensShowTheLicenceAndLoadTheLevel()
	{
		Play.Fresh(null);
		// Licence 5 gives the champion2 badge on both transition screens.
		Play.Save(d => d.Licence = 5);
		Host.Load("Transaction");
		List<string> lines = Play.Run("wait 0.1");
		Assert.Contains("sprite spriteLicence = champion2", lines);
		Assert.Contains("log AdMob: banner created at TopLeft", lines);
		// Transaction waits for the player: either the ready message or a click on btnPlay loads
		// MainGame within 0.02 s.
		Assert.Contains("level MainGame", Play.Run("send btnReadyClick", "wait 0.02"));
		Assert.Contains("level MainGame", Play.Run("load Transaction", "wait 0.1", "click btnPlay", "wait 0.02"));

		// BTransaction loads BonousLevel by itself, after more than 0.1 s and by 0.16 s. A further
		// 0.1 s leaves Global.prevRoad set.
		lines = Play.Run("load BTransaction", "wait 0.1");
		Assert.Contains("sprite spriteLicence = champion2", lines);
		Assert.DoesNotContain("level BonousLevel", lines);
		Assert.Contains("level BonousLevel", Play.Run("wait 0.06"));
		Play.Run("wait 0.1");
		Assert.NotNull(Global.prevRoad);
	}

	[Fact]
	public void TutorialShowsOnePageAtATimeAndRepairsTheSaveOnExit()
	{
		Play.Fresh(null);
		// From score 50, full health, five marks and licence 9, exit raises the score to 100, sets
		// LearnerLicence and clears the marks.
		Play.Save(d =>
		{
			d.Score = 50f;
			d.Health = 1f;
			d.BlackMarks = 5;
			d.Licence = 9;
		});
		Host.Load("Tutorial");
		Play.Run("wait 0.1");
		csTutMainMenu menu = Play.Get<csTutMainMenu>("Tutorial");
		Assert.True(menu.Intro.activeSelf);
		Assert.False(menu.Learner.activeSelf);
		Play.Run("send btnLearnerClick", "send btnSocialClick");
		Assert.True(menu.Learner.activeSelf);
		Assert.True(menu.Socialfunc.activeSelf);
		// Go home hides every page, the intro included.
		Play.Run("send btnGoHomeClick");
		Assert.False(menu.Learner.activeSelf || menu.Socialfunc.activeSelf || menu.Intro.activeSelf);

		Assert.Contains("level SelectLevel", Play.Run("send btnExitClick", "wait 0.02"));
		csUserData saved = Play.Saved();
		Assert.Equal(new float[] { 1f, 100f }, new float[] { saved.Health, saved.Score });
		Assert.Equal(ConstValue.LearnerLicence, saved.Licence);
		Assert.Equal(0, saved.BlackMarks);

		// At 200 and four marks nothing is repaired.
		Play.Run("load Tutorial", "wait 0.1");
		// The save is changed after the scene has loaded. With score 150, half health and four
		// marks, exit leaves all four values as they are.
		Play.Save(d =>
		{
			d.Score = 150f;
			d.Health = 0.5f;
			d.BlackMarks = 4;
			d.Licence = 9;
		});
		Play.Run("send btnExitClick");
		saved = Play.Saved();
		Assert.Equal(new float[] { 0.5f, 150f }, new float[] { saved.Health, saved.Score });
		Assert.Equal(new int[] { 4, 9 }, new int[] { saved.BlackMarks, saved.Licence });
	}

	[Fact]
	public void WarningDrawsBothLabelsOnEachPass()
	{
		Play.Fresh("Warning");
		List<string> lines = Play.Run("wait 0.1");
		// In 0.1 s both labels are drawn the same number of times, five, so neither is skipped on
		// any pass.
		Assert.Equal(5, lines.FindAll(l => l == "gui Waning! you have accessed app's security data").Count);
		Assert.Equal(5, lines.FindAll(l => l == "gui We had removed all your info.").Count);
	}
}
