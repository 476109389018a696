/*
 * Tests of the bonus level. Each test drives the level through Play command scripts and Host frame
 * steps, then checks four things: the static Global road and vehicle state, the csBLGlobal
 * component on the object tagged MainBus, the UI labels, and the user data saved through
 * Play.Saved. Every test begins with Play.Fresh, because the road lists and counters live in
 * static Global fields that would otherwise carry over between tests. The helpers give the bus
 * commands in the same way across tests: Place puts it at a pose, Lane picks the scoring ground,
 * and DriveAndCrash runs a whole level to its end.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class BonusTests
{
	/// <summary>
	/// The bonus level as SelectLevel's Bonus button starts it: the flag first, then the scene.
	/// </summary>
	static csBLGlobal Bonus()
	{
		Play.Fresh(null);
		Global.fBonusMode = true;
		Host.Load("BonousLevel");
		// The short wait lets the scene's first frames run, so the bus and the roads exist before
		// Bus looks them up.
		Play.Run("wait 0.1");
		return Bus();
	}

	static csBLGlobal Bus()
	{
		// Takes the first object tagged MainBus. With no such object the array index throws.
		return GameObject.FindGameObjectsWithTag("MainBus")[0].GetComponent<csBLGlobal>();
	}

	static WheelCollider Wheel(csBLGlobal g, string id)
	{
		// For id "FL" the path is "Wheel/Wheel_FL/Wheel_FL_Collider". A missing child makes
		// FindChild return null, so reading collider throws, and the cast throws if the collider
		// is not a WheelCollider.
		return (WheelCollider)g.transform.FindChild("Wheel/Wheel_" + id + "/Wheel_" + id + "_Collider").collider;
	}

	static List<string> Place(Vector3 p, float yaw)
	{
		// InvariantCulture keeps dots as decimal points in the command whatever the machine's
		// culture, so p (12.5, 0, 3) with yaw 90 gives "place 12.5 0 3 90". The trailing wait lets
		// the placement take effect, and the lines of both commands are returned.
		return Play.Run(string.Format(CultureInfo.InvariantCulture, "place {0} {1} {2} {3}", p.x, p.y, p.z, yaw), "wait 0.1");
	}

	static string Lane(bool right)
	{
		// Gives the ground command for the side that Global.fRightScore marks as scoring, so the
		// callers put the wheels on the lane that earns distance.
		return right ? "ground ROADR" : "ground ROADL";
	}

	/// <summary>
	/// Drives on the scoring lane, then hits a bus each second until the level is done.
	/// </summary>
	static void DriveAndCrash(csBLGlobal g)
	{
		Play.Run("rpm 600", "wait 1.2");
		Play.Run(Lane(Global.fRightScore), "wait 2", "rpm 3000");
		// Hits come 1.1 s apart, a gap the crash test shows is long enough for each hit to count.
		// The loop stops at 30 hits, or earlier once fBonousLevelDone is set.
		for (int i = 0; i < 30 && !g.fBonousLevelDone; i++)
		{
			Play.Run("wait 1.1", "hit BackBus");
		}
		Play.Run("wait 0.1");
	}

	static float Packed(csBLGlobal g)
	{
		// Joins the integer parts as "score.speed". A ResultScore of 1234.7 with a ScoreSpeed of
		// 56.9 gives the text "1234.56", parsed as 1234.56f, the form the tests expect in
		// CurrentScore.
		return float.Parse((int)g.ResultScore + "." + (int)g.ScoreSpeed, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void BonusFromSelectLevelBuildsTheRoadAndRollsItOnAsTheBusDrives()
	{
		Play.Fresh("SelectLevel");
		Assert.Contains("scene BonousLevel", Play.Run("wait 0.1", "send btnBonusPlayClick", "wait 1.1"));
		Assert.Equal(2, Global.curRoadCount);
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("ROADR").Length);
		Assert.Equal(ConstValue.CRoadStepCount + 1, Global.prevbusPosList.Count);
		Assert.Equal(ConstValue.CRoadStepCount + 1, Global.curcarPosList.Count);
		Assert.Contains(Global.nextbusPosList.ToArray(), p => ((VehicleVPos)p).fSpwanpos);
		Transform bus = Bus().transform;
		// Counts the buildings within 80 units of the bus on each side, using the sign of x in the
		// bus's local space: negative is left.
		int left = 0, right = 0;
		foreach (GameObject b in Global.curBuildList)
		{
			if (Vector3.Distance(b.transform.position, bus.position) < 80f)
			{
				if (bus.InverseTransformPoint(b.transform.position).x < 0)
				{
					left++;
				}
				else
				{
					right++;
				}
			}
		}
		Assert.True(left > 0 && right > 0);

		GameObject oldBuilding = (GameObject)Global.prevBuildList[0];
		CPiece next = Global.nextRoad;
		// Putting the bus at the current piece's last point, with its yaw, rolls the road on. The
		// count goes from 2 to 3, nextRoad becomes curRoad, the middle marker moves to that piece,
		// and the oldest building compares equal to null once it is destroyed.
		Place(Global.curRoad.LastPos, Global.curRoad.LastEuler.y);
		Assert.Equal(3, Global.curRoadCount);
		Assert.Same(next, Global.curRoad);
		Assert.True(Global.gMiddleGO.transform.position == next.MiddlePos);
		Assert.True(oldBuilding == null);
		Assert.Equal(ConstValue.CRoadStepCount + 1, Global.nextcarPosList.Count);
		Assert.Contains(Global.nextcarPosList.ToArray(), p => ((VehicleVPos)p).accelV != 0);
		Assert.Contains(Global.liveCarList.ToArray(), c => ((GameObject)c).GetComponent<csVehicleMove1>().findVPos.mapnum == 1);

		List<string> lines = Play.Run("rpm 600");
		// Each pass puts the bus at the end of the current piece and lets a second run, so
		// curRoadCount climbs from 4 to 11.
		for (int i = 4; i < 12; i++)
		{
			lines.AddRange(Place(Global.curRoad.LastPos, Global.curRoad.LastEuler.y));
			lines.AddRange(Play.Run("wait 1"));
			Assert.Equal(i, Global.curRoadCount);
		}
		// Past a bend of more than 90° the bus is in front of the next marker too, far from it.
		Transform middle = Global.gMiddleGO.transform;
		// A point 300 units straight ahead of the middle marker is in front of it but far away,
		// and the count must stay at 11.
		Place(middle.position + middle.forward * 300f, middle.eulerAngles.y);
		Assert.Equal(11, Global.curRoadCount);
		Assert.DoesNotContain(lines, l => l.StartsWith("error"));
		// Vehicles only move between the live and hidden lists, so their sum stays at
		// CMaxVehicleCount.
		Assert.Equal(ConstValue.CMaxVehicleCount, Global.liveCarList.Count + Global.hideCarList.Count);
	}

	[Fact]
	public void SosCostsALifeAndPutsTheBusBackAtRest()
	{
		csBLGlobal g = Bonus();
		Assert.True(g.transform.position == Global.prevRoad.LastPos);
		Play.Run("place 30 0 40 90");
		// The bus is moved and given speed first, so the checks after SOS prove that position, yaw
		// and velocity were all put back.
		g.rigidbody.velocity = new Vector3(0f, 0f, 20f);
		Play.Run("send btnSOSClicked", "wait 0.1");
		Assert.True(g.transform.position == Global.prevRoad.LastPos);
		Assert.Equal(Global.prevRoad.LastEuler.y, g.transform.eulerAngles.y, 3);
		Assert.True(g.rigidbody.velocity == Vector3.zero);
		Assert.Equal(0f, g.UserData.Health);
		// After the first press the label still reads X10. The second press drops it to X9 and
		// leaves a score of 900, with health 0 both times.
		Assert.Equal("X10", Play.Label("lblRemainScore"));
		Play.Run("send btnSOSClicked", "wait 0.1");
		Assert.Equal(900f, g.UserData.Score);
		Assert.Equal(0f, g.UserData.Health);
		Assert.Equal("X9", Play.Label("lblRemainScore"));
	}

	[Fact]
	public void TheThrottleIsCutAtTheGearSpeedAndTheDriverBrakesTurnsBackAndSteers()
	{
		csBLGlobal g = Bonus();
		WheelCollider fl = Wheel(g, "FL"), bl = Wheel(g, "BL");
		Play.Run("rpm 1000", "wait 0.1");
		Assert.Equal(0f, fl.motorTorque);
		Assert.Equal(10f, bl.brakeTorque);
		// The needle's local z angle is 360 minus curSpeed_h plus 3: a curSpeed_h of 40 gives 323,
		// checked to 2 decimal places.
		Assert.Equal(360f - g.curSpeed_h + 3f, Play.Named("spriteVNiddle").transform.localEulerAngles.z, 2);
		Play.Run("send btnGearUpClick", "wait 0.1");
		Assert.Equal(20f, fl.motorTorque);
		Assert.Equal("2", Play.Label("lblGearLevel"));
		Play.Run("send btnGearDownClick");
		Assert.Equal(1, g.GearLevel);
		// Gear changes clamp. Extra downs stop at MinGearLevel, and nine ups stop at MaxGearLEvel.
		Play.Run("send btnGearDownClick", "send btnGearDownClick");
		Assert.Equal(g.MinGearLevel, g.GearLevel);
		for (int i = 0; i < 9; i++)
		{
			Play.Run("send btnGearUpClick");
		}
		Assert.Equal(g.MaxGearLEvel, g.GearLevel);

		Play.Run("key DownArrow", "wait 0.1");
		Assert.Equal(50f, bl.brakeTorque);
		Assert.True(g.curBackLight);
		Play.Run("keyup DownArrow", "mouse 1050 180", "wait 0.1");
		// A mouse press at (1050, 180) sets Brake to 0.5. Releasing and pressing at (1270, 180)
		// leaves it at 0.5.
		Assert.Equal(0.5f, g.Brake, 3);
		Play.Run("release", "wait 0.02", "mouse 1270 180", "wait 0.1");
		Assert.Equal(0.5f, g.Brake, 3);

		// At low rpm, a drag from y 450 up to y 350 at x 1200 flips the direction. Torque becomes
		// -20 and only the backward bar sprite remains.
		Play.Run("release", "rpm 100", "mouse 1200 450", "wait 0.1", "mouse 1200 350", "wait 0.1", "release", "wait 0.1");
		Assert.False(g.fIsForward);
		Assert.Equal(-20f, fl.motorTorque);
		Assert.Null(Play.Named("spriteDirectionBarF"));
		Assert.NotNull(Play.Named("spriteDirectionBarB"));

		// Dragging on the wheel from (700, 144) to (576, 260), then holding for a second, settles
		// the handle at -90 and the wheel steer at -0.125.
		Play.Run("mouse 700 144", "wait 0.05", "mouse 576 260", "wait 1");
		Assert.Equal(-90f, g.curHandleSteer);
		Assert.Equal(-0.125f, g.curWheelSteer, 3);
		// Fast with a side off the ground, a small spin is cut, not raised.
		Play.Run("release", "ground none", "rpm 800");
		g.rigidbody.angularVelocity = new Vector3(0f, 0.1f, 0f);
		Play.Run("wait 0.02");
		// With no ground and rpm 800, one 0.02 s frame must bring a yaw spin of 0.1 into the range
		// 0.01 to 0.09.
		Assert.InRange(g.rigidbody.angularVelocity.y, 0.01f, 0.09f);
		// Held on the brake at rest, the engine plays on at full volume.
		AudioSource engine = g.GetComponent<csBLSound>().SndEngineGO.audio;
		Play.Run("ground ROADR", "rpm 0", "key DownArrow", "wait 0.3");
		Assert.True(engine.isPlaying);
		Assert.Equal(1f, engine.volume);
		// A finger lifted in the wheel's centre lets it go too, while another finger stays down.
		Play.Run("keyup DownArrow", "platform Android", "touch 1 676 144", "wait 0.02", "touch 1 576 244", "touch 2 100 100", "wait 0.02", "touch 1 576 150", "wait 0.02", "lift 1", "wait 0.02");
		Assert.Equal(-1, g.HandleId);
	}

	[Fact]
	public void TrafficDrivesTheBonusRoadAndStopsForTheBusAhead()
	{
		Bonus();
		GameObject v = null;
		foreach (GameObject b in Global.liveBusList)
		{
			FindVPos f = b.GetComponent<csVehicleMove1>().findVPos;
			// Picks a traffic bus on map 0 with posnum below 200. When several match, the last one
			// in liveBusList wins, and with none, v stays null and the next line throws.
			if (f.mapnum == 0 && f.posnum < 200)
			{
				v = b;
			}
		}
		Vector3 start = v.transform.position;
		Play.Run("wait 1");
		Assert.True(Vector3.Distance(start, v.transform.position) > 5f);

		// Puts the player's bus 8 units ahead of v, facing the same way. v must then stop dead
		// with its back light on, and move again once the bus has no ground.
		Place(v.transform.position + v.transform.forward * 8f, v.transform.eulerAngles.y);
		Play.Run("rpm 100", "ground ROADR", "wait 0.1");
		start = v.transform.position;
		Play.Run("wait 0.5");
		Assert.True(start == v.transform.position);
		Assert.Equal(0f, v.GetComponent<csVehicleMove1>().curSpeed_h);
		Assert.True(v.transform.FindChild("BackLightL").gameObject.activeSelf);
		Play.Run("ground none", "wait 0.5");
		Assert.False(start == v.transform.position);
	}

	[Fact]
	public void LaneDistanceScoresCrashesTradeScoreForLivesAndTheGameSaves()
	{
		csBLGlobal g = Bonus();
		Play.Run("rpm 600", "wait 1.2");
		Play.Run(Lane(Global.fRightScore), "wait 1");
		Assert.True(g.fScoreUp);
		Assert.NotNull(Play.Named("ScoreUpFlash"));
		Assert.True(g.AllDist > 20f);
		// 3.6 turns metres per second into km/h. AllDist 30 over AllTime 1.5 gives a ScoreSpeed of
		// 72 and a ResultScore of 30 × 0.1 × 72 / 180 × 2 = 2.4.
		Assert.Equal(g.AllDist / g.AllTime * 3.6f, g.ScoreSpeed, 3);
		Assert.Equal(g.AllDist * 0.1f * g.ScoreSpeed / 180f * 2f, g.ResultScore, 3);
		// Grounding one back wheel on the other lane's road ends the scoring: after a frame,
		// fScoreUp is off, the flash is gone and AllDist stops growing.
		Host.Ground(Wheel(g, "BR"), GameObject.FindGameObjectsWithTag(Global.fRightScore ? "ROADL" : "ROADR")[0].GetComponent<Collider>(), Vector3.zero);
		Play.Run("wait 0.02");
		float dist = g.AllDist;
		Play.Run("wait 0.5");
		Assert.False(g.fScoreUp);
		Assert.Null(Play.Named("ScoreUpFlash"));
		Assert.Equal(dist, g.AllDist);

		Play.Run("hit BackBus");
		// The first hit costs curSpeed_s × constCollW of health: a speed of 10 with constCollW
		// 0.02 leaves 0.8.
		float health = 1f - g.curSpeed_s * g.constCollW;
		Assert.Equal(health, g.UserData.Health, 4);
		// The hits inside the next 0.5 s change nothing. The hit after "wait 0.6" counts, being
		// 1.1 s after the first counted hit though only 0.6 s after the last ignored one.
		Play.Run("hit BackBus", "hit BackCar", "wait 0.5", "hit BackCar");
		Assert.Equal(health, g.UserData.Health, 4);
		Play.Run("wait 0.6", "hit BackBus", "wait 0.02");
		Assert.Equal(900f, g.UserData.Score);
		Assert.Equal(2f * health, g.UserData.Health, 4);
		Assert.Equal("X9", Play.Label("lblRemainScore"));

		Play.Run("wait 25");
		Assert.Equal(0f, Play.Saved().CurrentScore);
		int frames = 0;
		// CurrentScore is still 0 after 25 s. It must then appear within 40 to 70 frames, capped
		// at 100 tries.
		for (; frames < 100 && Play.Saved().CurrentScore == 0f; frames++)
		{
			Host.Step();
		}
		Assert.InRange(frames, 40, 70);
		Assert.Equal(Packed(g), Play.Saved().CurrentScore);
		Assert.Equal(900f, Play.Saved().Score);
	}

	[Fact]
	public void TheResultShowsTheRunAndItsExitsSaveAndGoToSelectLevel()
	{
		csBLGlobal g = Bonus();
		DriveAndCrash(g);
		float best = g.ResultScore;
		int licence = ConstValue.GetLicence(best);
		Assert.Null(Play.Named("Board"));
		// The result shows the best as an integer and the speed with two decimals plus "km/h". A
		// new record has lblResult at full alpha, and the save takes the best and its licence at
		// once.
		Assert.Equal(((int)best).ToString(), Play.Label("lblSkillScore"));
		Assert.Equal(g.ScoreSpeed.ToString("F2") + "km/h", Play.Label("lblSkillSpeed"));
		Assert.Equal(licence.ToString(), Play.Label("lblLicence"));
		Assert.Equal(1f, Play.Get<UILabel>("lblResult").alpha);
		Assert.Equal(best, Play.Saved().LastUpdateScore);
		Assert.Equal(licence, Play.Saved().Licence);
		Assert.Equal(licence.ToString(), Play.Label("lblCurLicence"));
		Assert.Equal("0", Play.Label("lblLastLicence"));
		Assert.Equal((licence + 1).ToString(), Play.Label("lblReceiveLicence"));

		// Exiting raises the saved licence by one, clears CurrentScore and leaves Score at 100.
		Assert.Contains("level SelectLevel", Play.Run("send btnExitClicked"));
		csUserData saved = Play.Saved();
		Assert.Equal(licence + 1, saved.Licence);
		Assert.Equal(0f, saved.CurrentScore);
		Assert.Equal(100f, saved.Score);
	}

	[Fact]
	public void AHigherBestIsKeptWithItsLicence()
	{
		Play.Fresh(null);
		Play.Save(d => { d.LastUpdateScore = 5000f; d.Licence = 7; d.Score = 150f; });
		Global.fBonusMode = true;
		Host.Load("BonousLevel");
		Play.Run("wait 0.1");
		csBLGlobal g = Bus();
		DriveAndCrash(g);
		// A saved best of 5000 beats this run, so there is no record: the alpha is 0, the licence
		// stays 7, and the save keeps 5000. The run's packed score is still saved on exit.
		Assert.False(g.fNewRecord);
		Assert.Equal(0f, Play.Get<UILabel>("lblResult").alpha);
		Assert.Equal("7", Play.Label("lblLicence"));
		Assert.Equal(5000f, Play.Saved().LastUpdateScore);
		Assert.Equal(7, Play.Saved().Licence);
		Assert.Equal("5000", Play.Label("lblLastScore"));
		Assert.Contains("level SelectLevel", Play.Run("send btnExitClick"));
		Assert.Equal(Packed(g), Play.Saved().CurrentScore);
		// A best past 19000 gets the top licence the save holds, and the bus stays.
		Play.Fresh(null);
		Play.Save(d => d.BusType = 1);
		Global.fBonusMode = true;
		Host.Load("BonousLevel");
		Play.Run("wait 0.1");
		g = Bus();
		// Setting the score and the done flag directly skips the driving. A best of 20000 gives
		// licence 19, and the saved BusType of 1 survives.
		g.ResultScore = 20000f;
		g.fBonousLevelDone = true;
		Play.Run("wait 0.1");
		Assert.Equal(19, Play.Saved().Licence);
		Assert.Equal(1, Play.Saved().BusType);
	}

	[Fact]
	public void PausingSavesTheRunAndTheNextBonusStartsAFreshRoad()
	{
		Play.Fresh("SelectLevel");
		Play.Run("wait 0.1", "send btnBonusPlayClick", "wait 1.1", "rpm 600", "wait 1.2");
		Play.Run(Lane(Global.fRightScore), "wait 1");
		csBLGlobal g = Bus();
		Assert.True(g.ResultScore > 0f);
		// Exiting mid-run saves the packed score. A new bonus run after it starts again from road
		// count 2 with full position lists.
		Assert.Contains("level SelectLevel", Play.Run("send btnExitClicked"));
		Assert.Equal(Packed(g), Play.Saved().CurrentScore);
		Play.Run("wait 0.5", "send btnBonusPlayClick", "wait 1.1");
		Assert.Equal(2, Global.curRoadCount);
		Assert.Equal(ConstValue.CRoadStepCount + 1, Global.prevcarPosList.Count);
		Assert.Equal(ConstValue.CRoadStepCount + 1, Global.prevbusPosList.Count);
	}
}
