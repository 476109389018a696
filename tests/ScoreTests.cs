using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScoreTests
{
	static GameObject Bus()
	{
		return GameObject.FindGameObjectsWithTag("MainBus")[0];
	}

	static csGlobal G()
	{
		return Bus().GetComponent<csGlobal>();
	}

	/// <summary>
	/// A fresh level driven 3 s on the road scored now, then onto the lot, moved there (self
	/// space, degrees) from the end spot, stood still for the given seconds and ended by the key,
	/// with the levels passed before.
	/// </summary>
	static csGlobal Finish(string road, Vector3 off, float turn, float park, int passed = 0)
	{
		Play.Fresh(null);
		Play.Save(d => d.PassedLevel = passed);
		Host.Load("MainGame");
		Play.Run("wait 0.5");
		Global.fRightScore = true;
		Play.Run("ground " + road, "rpm 100", "wait 3", "ground ParkGround", "place park", "rpm 0");
		Bus().transform.Translate(off);
		Bus().transform.Rotate(0, turn, 0);
		Play.Run("wait " + park, "send btnKeyClicked", "wait 0.02");
		return G();
	}

	[Fact]
	public void TheScoringSideFlipsAndOnlyItsWheelsCountWithTheirParticles()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.5", "rpm 100", "wait 0.5");
		csScore score = Bus().GetComponent<csScore>();
		Assert.Equal(0f, G().RoadingTime);
		Play.Run("ground ROADR");
		Assert.Equal(0f, score.flTime);
		List<int> flips = new List<int>();
		for (int i = 0; i < 4000; i++)
		{
			bool side = Global.fRightScore;
			float before = score.brTime;
			Host.Step();
			if (Global.fRightScore != side)
			{
				flips.Add(i);
			}
			Assert.Equal(Global.fRightScore ? 0.02f : 0f, score.brTime - before, 3);
			Assert.Equal(Global.fRightScore, score.BRPart.activeSelf);
			// The dashboard reads the side before csScore picks, so it follows a frame later.
			Assert.Equal(side, Play.Named("spriteRightRoadMark") != null);
			Assert.Equal(!side, Play.Named("spriteLeftRoadMark") != null);
		}
		// Each pick lasts 5, 10, 15, 20 or 25 s, so flips come whole multiples of 5 s apart.
		Assert.True(flips.Count >= 2);
		for (int i = 1; i < flips.Count; i++)
		{
			Assert.True((flips[i] - flips[i - 1]) % 250 == 0, "flip gap " + (flips[i] - flips[i - 1]));
		}
		Assert.Equal(80f, G().RoadingTime, 1);
		// At speed 1 or less the time counts but the particle stays off.
		Global.fRightScore = true;
		float road = score.frTime;
		Play.Run("rpm 10", "wait 0.1");
		Assert.False(score.FLPart.activeSelf);
		Assert.Equal(road + 0.1f, score.frTime, 3);
		road = score.frTime;
		Play.Run("ground ParkGround", "wait 1");
		Assert.True(Global.fParkingStart);
		Assert.Equal(road, score.frTime);
		Assert.Equal(1f, G().ParkingTime, 1);
		Assert.Equal(80.1f, G().RoadingTime, 1);
	}

	[Fact]
	public void CrashesAndHardBrakingCostHealthAndAFastHitAddsABlackMark()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.5", "ground ROADR", "rpm 3000", "wait 0.1");
		csGlobal g = G();
		Material blood = GameObject.FindGameObjectsWithTag("BloodView")[0].transform.renderer.material;
		float speed = 0.5f * 2 * Mathf.PI * 3000 / 60;
		Play.Run("hit BackCar", "hit BackCar", "hit BackBus", "wait 0.02");
		Assert.Equal(1f - speed * g.constCollW, Play.Saved().Health, 4);
		Assert.Equal(1, Play.Saved().BlackMarks);
		Assert.True(Bus().transform.FindChild("SndCrash").audio.isPlaying);
		Assert.Equal(new Color(0, 0, 0, 0.94f).ToString(), blood.color.ToString());
		// A slow hit on a bus is no accident: health and the red tint only.
		Play.Run("rpm 100", "wait 1.1", "hit BackBus", "wait 0.02");
		float health = 1f - speed * g.constCollW - 5.236f * g.constCollW;
		Assert.Equal(health, Play.Saved().Health, 4);
		Assert.Equal(1, Play.Saved().BlackMarks);
		Assert.Equal(new Color(1, 0, 0, 0.94f).ToString(), blood.color.ToString());
		Play.Run("wait 1.1", "hit ParkBus");
		health -= 4 * 5.236f * g.constCollW;
		Assert.Equal(health, Play.Saved().Health, 4);
		// Braking hard at 47 m/s costs health every frame; each 0.07 of it the tint and a save.
		Play.Run("rpm 900", "wait 0.1", "key DownArrow", "wait 1");
		Assert.InRange(g.UserData.Health, health - 0.036f, health - 0.035f);
		Assert.Equal(new Color(1, 0, 0, 0).ToString(), blood.color.ToString());
		Play.Run("wait 1");
		Assert.Equal(new Color(1, 0, 0, 0.24f).ToString(), blood.color.ToString());
		Assert.Equal(g.UserData.Health, Play.Saved().Health);
		Play.Run("wait 0.1");
		Assert.True(Play.Saved().Health > g.UserData.Health);
		Assert.False(g.fRecordView);
	}

	[Fact]
	public void NoHealthEndsTheLevelAsADestroyedBusAndFiveBlackMarksAsALostLicence()
	{
		// Braking hard drains the last health without a save of its own; a fast hit on a car
		// gives the fifth black mark.
		string[] ends = { "key DownArrow", "hit BackCar" };
		string[] results = { "Failed", "You lost licence!" };
		for (int i = 0; i < 2; i++)
		{
			Play.Fresh(null);
			Play.Save(d => { d.Health = i == 0 ? 0.01f : 1f; d.BlackMarks = 4; });
			Host.Load("MainGame");
			Play.Run("wait 0.5", "ground ROADR", "rpm " + (i == 0 ? 900 : 3000), "wait 0.1");
			Assert.False(G().fRecordView);
			Play.Run(ends[i], "wait 0.5");
			Assert.True(G().fRecordView);
			Assert.Equal(results[i], Play.Label("lblResult"));
			Assert.True(Play.Named("RecordCam").transform.camera.enabled);
			csUserData saved = Play.Saved();
			Assert.Equal(i == 0 ? 0f : 1f - 157.08f * G().constCollW, saved.Health, 4);
			Assert.Equal(i == 0 ? 4 : 5, saved.BlackMarks);
			Assert.Equal(1000f, saved.Score);
			Assert.Equal(0, saved.PassedLevel);
		}
	}

	[Fact]
	public void ParkedOnTheSpotTheLevelPassesWithBothScoresAndTheirBonuses()
	{
		Finish("ROADR", Vector3.zero, 0, 1.5f);
		Assert.Equal("Success!\nCongratulation!\nLevel Passed!", Play.Label("lblResult"));
		Assert.Equal("50", Play.Label("lblRoadingScore"));
		Assert.Equal("+30", Play.Label("lblRoadingBonousScore"));
		Assert.Equal("50", Play.Label("lblParkingScore"));
		Assert.Equal("+50", Play.Label("lblParkingBonousScore"));
		Assert.Equal("180", Play.Label("lblScore"));
		Assert.Equal("1180", Play.Label("lblAllScore"));
		Assert.NotNull(Play.Named("spriteBonousOn"));
		Assert.Equal(1180f, Play.Saved().Score);
		Assert.Equal(1, Play.Saved().PassedLevel);
		// Passed again, a level below the highest reached unlocks none.
		Finish("ROADR", Vector3.zero, 0, 1.5f, 3);
		Assert.Equal(3, Play.Saved().PassedLevel);
	}

	[Fact]
	public void OnlyWheelsInsideTheLotHeadingItsWayAfterASecondScoreTheParking()
	{
		// x offset, z offset, turn, parking time, park score, park bonus
		float[][] cases =
		{
			new float[] { 0.7f, 0, 0, 1.5f, 50, 32.5f },
			new float[] { 0.9f, 0, 0, 1.5f, 0, 0 },
			new float[] { 0, 1.4f, 0, 1.5f, 50, 25 },
			new float[] { 0, -1.6f, 0, 1.5f, 0, 0 },
			new float[] { 0, 0, 180, 1.5f, 0, 0 },
			new float[] { 0, 0, 0, 0.9f, 0, 0 },
		};
		foreach (float[] c in cases)
		{
			csGlobal g = Finish("ROADR", new Vector3(c[0], 0, c[1]), c[2], c[3]);
			Assert.Equal(c[4], g.ParkScore);
			Assert.Equal(c[5], g.ParkBonousScore, 3);
			Assert.Equal(c[4] > 0, g.fSuccessLevel);
			Assert.Equal(c[4] > 0 ? "Success!\nCongratulation!\nLevel Passed!" : "Failed", Play.Label("lblResult"));
			Assert.Equal(1000f + g.LevelScore, Play.Saved().Score, 3);
			Assert.Equal(c[4] > 0 ? 1 : 0, Play.Saved().PassedLevel);
		}
		// Driven on the side not scored, the level fails on the road score alone.
		csGlobal left = Finish("ROADL", Vector3.zero, 0, 1.5f);
		Assert.Equal(0f, left.RoadScore);
		Assert.Equal(50f, left.ParkScore);
		Assert.Equal("Failed", Play.Label("lblResult"));
		Assert.Equal(1100f, Play.Saved().Score);
		Assert.Equal(0, Play.Saved().PassedLevel);
	}

	[Fact]
	public void TheRecordViewReplaysTheParkingStepsWithTheRecordCameraAndAgainOnTap()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.5", "ground ROADR", "rpm 100", "wait 1", "ground ParkGround", "place 5 0 7 30", "key DownArrow", "wait 0.5");
		Play.Run("keyup DownArrow", "place park", "rpm 0", "wait 1.5", "send btnKeyClicked");
		csGlobal g = G();
		GameObject lamp = Bus().transform.FindChild("BackLightL").gameObject;
		int steps = g.recordArray.Count;
		for (int again = 0; again < 2; again++)
		{
			Play.Run("wait 0.04");
			Assert.Equal(new Vector3(5, 0, 7), Bus().transform.position);
			Assert.Equal(30f, Bus().transform.eulerAngles.y, 3);
			Assert.True(lamp.activeSelf);
			Assert.True(Play.Named("RecordCam").transform.camera.enabled);
			Assert.False(Play.Named("Forward").transform.camera.enabled);
			Play.Run("wait 1");
			Assert.Equal(g.MainBusEndPos, Bus().transform.position);
			Assert.False(lamp.activeSelf);
			Assert.Equal(steps, g.recordArray.Count);
			Play.Run("send btnRecordViewClicked");
		}
	}

	[Fact]
	public void LeavingTheLevelSavesAndShowsTheResultAtSelectLevel()
	{
		Finish("ROADR", Vector3.zero, 0, 1.5f);
		List<string> lines = Play.Run("send btnLevelExitClicked", "wait 0.1");
		Assert.Contains("scene SelectLevel", lines);
		Assert.Equal("1180", Play.Label("lblScore"));
		Assert.Equal("2", Play.Label("lblLevel"));
	}
}
