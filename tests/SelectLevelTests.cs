/*
 * Drives the level select panel through its button messages and checks what it leaves behind: the
 * save, Global fields, labels, sprites, button states and camera position. Open loads the scene on
 * a changed save and runs one frame, so the panel's start-up changes are already saved when a test
 * reads Play.Saved. Tests that set Global fields do so before the first frame, because the panel
 * reads them when it starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SelectLevelTests
{
	/// <summary>
	/// The level select screen after its first frame, on a save changed as an earlier run left it.
	/// </summary>
	static csSelectPanel Open(Action<csUserData> change)
	{
		Play.Fresh(null);
		Play.Save(change);
		Host.Load("SelectLevel");
		// One 0.02 s step is enough for the panel to start and save.
		Play.Run("wait 0.02");
		return Play.Get<csSelectPanel>("SelectPanel");
	}

	/// <summary>
	/// Whether the named button currently accepts clicks.
	/// </summary>
	static bool Enabled(string button)
	{
		return Play.Get<UIButton>(button).isEnabled;
	}

	[Fact]
	public void StartSavesTheResetValuesAndShowsThem()
	{
		// Worn values are reset and saved: health 0.25 to 1, four marks to 0, licence 0 to 1 and
		// score 120 to 500.
		Open(d =>
		{
			d.Health = 0.25f;
			d.BlackMarks = 4;
			d.Licence = 0;
			d.Score = 120f;
			d.PassedLevel = 3;
			d.BusType = 1;
		});
		csUserData saved = Play.Saved();
		Assert.Equal(new float[] { 1f, 0f, 1f, 500f }, new float[] { saved.Health, saved.BlackMarks, saved.Licence, saved.Score });
		// gCurLevel takes the passed level 3, which the label shows as 4. Bus 1 puts the camera at
		// x 100, and licence 1 shows champion3.
		Assert.Equal(3, Global.gCurLevel);
		Assert.Equal("500", Play.Label("lblScore"));
		Assert.Equal("1", Play.Label("lblLicence"));
		Assert.Equal("4", Play.Label("lblLevel"));
		Assert.Equal("Medium: Driving score 20%+", Play.Label("lblBusProperty"));
		Assert.Equal("champion3", Play.Get<UISprite>("spriteLicence").spriteName);
		Assert.Equal(100f, Camera.main.transform.position.x);

		// A save above these floors keeps licence 9 and score 800, and licence 9 shows champion1.
		Open(d =>
		{
			d.Licence = 9;
			d.Score = 800f;
		});
		Assert.Equal(9, Play.Saved().Licence);
		Assert.Equal("800", Play.Label("lblScore"));
		Assert.Equal("champion1", Play.Get<UISprite>("spriteLicence").spriteName);
	}

	[Fact]
	public void BusChoiceGoesRoundSavesMovesTheCameraAndLocksShortOfTheLicence()
	{
		// From bus 0, Next goes to 1, then 2, then wraps to 0, and the camera sits at x = bus ×
		// 100.
		Open(d => d.Licence = 1);
		string[] texts = { "Small: Normal", "Medium: Driving score 20%+", "Large: Parking score 40%+" };
		string[] needs = { null, "5", "9" };
		string[] badges = { null, "champion2", "champion1" };
		foreach (int bus in new int[] { 1, 2, 0 })
		{
			Play.Run("send btnNextClicked", "wait 0.02");
			Assert.Equal(bus, Play.Saved().BusType);
			Assert.Equal(bus * 100f, Camera.main.transform.position.x);
			Assert.Equal(texts[bus], Play.Label("lblBusProperty"));
			// At licence 1, buses 1 and 2 are locked: the lock mark and label show and both play
			// buttons are disabled. The label gives the licence each bus needs, 5 or 9, with its
			// badge.
			Assert.Equal(bus == 0 ? 0f : 1f, Play.Get<UISprite>("spriteLockedMark").alpha);
			Assert.Equal(bus == 0 ? 0f : 1f, Play.Get<UILabel>("lblLocked").alpha);
			Assert.Equal(bus == 0, Enabled("btnPlay"));
			Assert.Equal(bus == 0, Enabled("btnBonusPlay"));
			if (bus > 0)
			{
				Assert.Equal(needs[bus], Play.Label("lblLocked"));
				Assert.Equal(badges[bus], Play.Get<UISprite>("spriteTargetLicence").spriteName);
			}
		}
		// Prev wraps the other way, from 0 to 2, and two more presses bring it back to 0.
		Play.Run("send btnPrevClicked", "wait 0.02");
		Assert.Equal(2, Play.Saved().BusType);
		Assert.Equal(200f, Camera.main.transform.position.x);
		Play.Run("send btnPrevClicked", "send btnPrevClicked");
		Assert.Equal(0, Play.Saved().BusType);
	}

	[Fact]
	public void EachBusUnlocksAtItsLicence()
	{
		// Each row is bus, licence and expected unlock: bus 1 opens at licence 5 and bus 2 at
		// licence 9, and one licence below stays locked.
		foreach (int[] c in new int[][] { new int[] { 1, 4, 0 }, new int[] { 1, 5, 1 }, new int[] { 2, 8, 0 }, new int[] { 2, 9, 1 } })
		{
			Open(d =>
			{
				d.BusType = c[0];
				d.Licence = c[1];
			});
			Assert.Equal(c[2] == 1, Enabled("btnPlay"));
			Assert.Equal(c[2] == 1, Enabled("btnBonusPlay"));
			// The lock mark's alpha is 1 when the bus is locked and 0 when it is open.
			Assert.Equal(1f - c[2], Play.Get<UISprite>("spriteLockedMark").alpha);
		}
	}

	[Fact]
	public void ColourWrapsAndEveryBusFollows()
	{
		Play.Fresh("SelectLevel");
		// The colour is set before the first frame. Prev from 0 wraps to 6, and two Nexts from 6
		// wrap through 0 to 1.
		Global.gColor = 0;
		Play.Run("wait 0.02", "send btnColPrevClick", "wait 0.02");
		Assert.Equal(6, Global.gColor);
		Assert.Equal("color6", Play.Get<UISprite>("spriteColor").spriteName);
		csSelectPanel panel = Play.Get<csSelectPanel>("SelectPanel");
		// Every bus material takes ConstValue.GetColor of the chosen index.
		Assert.All(panel.matBus, m => Assert.Equal(ConstValue.GetColor(6), m.color));
		Play.Run("send btnColNextClick", "send btnColNextClick", "wait 0.02");
		Assert.Equal(1, Global.gColor);
		Assert.Equal("color1", Play.Get<UISprite>("spriteColor").spriteName);
		Assert.All(panel.matBus, m => Assert.Equal(ConstValue.GetColor(1), m.color));
	}

	[Fact]
	public void LevelStaysWithinThePassedLevels()
	{
		// With PassedLevel 2, Next cannot go past 2. Three Prevs go to 1, then 0, then stay at 0,
		// and the label shows the level plus one.
		Open(d => d.PassedLevel = 2);
		Play.Run("send btnLevelNextClick", "wait 0.02");
		Assert.Equal(2, Global.gCurLevel);
		Play.Run("send btnLevelPrevClick", "wait 0.02");
		Assert.Equal("2", Play.Label("lblLevel"));
		Play.Run("send btnLevelPrevClick", "send btnLevelPrevClick", "wait 0.02");
		Assert.Equal(0, Global.gCurLevel);
		Assert.Equal("1", Play.Label("lblLevel"));
	}

	[Fact]
	public void PlayAndBonusLoadTheirLevelAfterATenthOfASecondAndExitQuits()
	{
		// Each row is the button message and the scene it loads.
		foreach (string[] c in new string[][] { new string[] { "btnPlayClicked", "MainGame" }, new string[] { "btnBonusPlayClick", "BonousLevel" } })
		{
			Play.Fresh("SelectLevel");
			Play.Run("wait 0.02", "send " + c[0]);
			// The loading object shows and fBonusMode is set at once. The scene itself has not
			// loaded 0.08 s after the click but has by 0.12 s.
			Assert.True(Play.Get<csSelectPanel>("SelectPanel").LoadingGO.activeSelf);
			Assert.Equal(c[1] == "BonousLevel", Global.fBonusMode);
			Assert.DoesNotContain("level " + c[1], Play.Run("wait 0.08"));
			Assert.Contains("level " + c[1], Play.Run("wait 0.04"));
		}
		Play.Fresh("SelectLevel");
		Assert.Contains("quit", Play.Run("wait 0.02", "send btnExitClicked"));
	}

	[Fact]
	public void RatePromptShowsFromLicenceTwoWhileReserve1IsZero()
	{
		// Rows are licence, Reserve1 and expected prompt: the prompt shows only at licence 2 with
		// Reserve1 at 0.
		foreach (int[] c in new int[][] { new int[] { 1, 0, 0 }, new int[] { 2, 0, 1 }, new int[] { 2, 1, 0 } })
		{
			csSelectPanel panel = Open(d =>
			{
				d.Licence = c[0];
				d.Reserve1 = c[1];
			});
			Assert.Equal(c[2] == 1, panel.RateUIGo.activeSelf);
		}
	}

	[Fact]
	public void ASaveWithLevelMarkQuitsTheGameHere()
	{
		Play.Fresh(null);
		// A save with LevelMark 1 makes the game quit on the first frame.
		Play.Save(d => d.LevelMark = 1);
		Host.Load("SelectLevel");
		Assert.Contains("quit", Play.Run("wait 0.02"));
	}

	[Fact]
	public void GoogleLeaderboardShowsTheSpinnerACountdownAndTheAnswer()
	{
		Play.Fresh("SelectLevel");
		// While the request runs the spinner shows, both leaderboard buttons are disabled, and
		// lblMessage counts down starting from 19.
		Play.Run("wait 0.02", "send btnGLeaderboardClick");
		Assert.Equal(1f, Play.Get<UISprite>("SpriteProgress").alpha);
		Assert.False(Enabled("btnGLeaderBoard"));
		Assert.False(Enabled("btnFBLeaderboard"));
		Assert.Contains("label lblMessage = 19", Play.Run("wait 0.02"));
		Assert.Contains("label lblMessage = Google Leaderboard show success!", Play.Run("wait 0.02"));
		Assert.True(Enabled("btnGLeaderBoard"));
		Assert.True(Enabled("btnFBLeaderboard"));
		Assert.Equal(0f, Play.Get<UISprite>("SpriteProgress").alpha);

		Play.Fresh("SelectLevel");
		Play.Run("wait 0.02", "send btnGLeaderboardClick");
		// A failed sign-in shows the failure text and enables the button again.
		Prime31.GPGManager.authenticationFailedEvent("cancelled");
		Assert.Contains("label lblMessage = Google Leaderboard show failed!\\nTry again", Play.Run("wait 0.02"));
		Assert.True(Enabled("btnGLeaderBoard"));

		Play.Fresh("SelectLevel");
		// With SocialMaxTime cut to 0.01 s and no answer, only the timeout message appears and the
		// spinner hides.
		ConstValue.SocialMaxTime = 0.01f;
		Play.Run("wait 0.02", "send btnGLeaderboardClick");
		List<string> lines = Play.Run("wait 0.1");
		Assert.Equal(new List<string> { "label lblMessage = Try again!" }, lines.FindAll(l => l.Contains("lblMessage")));
		Assert.True(Enabled("btnGLeaderBoard"));
		Assert.Equal(0f, Play.Get<UISprite>("SpriteProgress").alpha);
	}
}
