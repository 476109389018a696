/*
 * Drives the MainGame scene frame by frame through Play and Host, and checks the bus's own
 * components: setup from the save, pedal torque and brake, steering, direction, dashboard, cameras
 * and sound. Bus, Wheel, On and Lamps read state from the first object tagged MainBus. Each test
 * must therefore load MainGame, through Play.Fresh or Host.Load, and let at least one wait pass
 * before calling them. Play.Fresh and Play.Save shape the saved player first, and Global fields
 * set before Host.Load are the values the scene reads as it starts. Turn feeds the steering test a
 * circular drag, one frame per step.
 */
using UnityEngine;
using Xunit;

public class MainGameTests
{
	/// <summary>
	/// Indexes the first object tagged MainBus, so it only works once MainGame has started and the
	/// bus exists.
	/// </summary>
	static csGlobal Bus()
	{
		return GameObject.FindGameObjectsWithTag("MainBus")[0].GetComponent<csGlobal>();
	}

	/// <summary>
	/// Finds a wheel's collider by path under the bus; for example, "FL" gives
	/// Wheel/Wheel_FL/Wheel_FL_Collider.
	/// </summary>
	static WheelCollider Wheel(string id)
	{
		return (WheelCollider)Bus().transform.FindChild("Wheel/Wheel_" + id + "/Wheel_" + id + "_Collider").collider;
	}

	/// <summary>
	/// True when Play.Named returns an object for the name; the tests use it to see which dashboard
	/// sprites are showing.
	/// </summary>
	static bool On(string name)
	{
		return Play.Named(name) != null;
	}

	/// <summary>
	/// True only when both back lights are active; the tests below expect this while braking and in
	/// reverse.
	/// </summary>
	static bool Lamps()
	{
		return Bus().transform.FindChild("BackLightL").gameObject.activeSelf && Bus().transform.FindChild("BackLightR").gameObject.activeSelf;
	}

	/// <summary>
	/// Drags the mouse round the wheel's centre (screen 576, 144) from one eighth of a turn to
	/// another, a frame a step.
	/// </summary>
	static void Turn(int from, int to)
	{
		// The loop has no exit test of its own: k moves one step toward to on each pass, and the
		// return below fires when k reaches it, so from == to gives a single frame at that angle.
		for (int k = from; ; k += to > from ? 1 : -1)
		{
			// Angles are in eighths of a turn: k = 2 is π/2, which puts the mouse 100 pixels from
			// the centre at (576, 244).
			float a = k * Mathf.PI / 4f;
			Host.Mouse(576f + 100f * Mathf.Cos(a), 144f + 100f * Mathf.Sin(a));
			// One frame per position, so the steering code sees each eighth as a separate step of
			// the drag.
			Host.Step();
			if (k == to)
			{
				return;
			}
		}
	}

	[Fact]
	public void SetUpMakesTheSavedBusOnTheStartLotWithTheEndLotWhereTheRoadEnds()
	{
		Play.Fresh(null);
		Play.Save(d => { d.Licence = 0; d.BusType = 2; });
		// Colour and level are set on Global before the load, because the scene reads them as it
		// starts.
		Global.gColor = 2;
		Global.gCurLevel = 3;
		Host.Load("MainGame");
		Play.Run("wait 0.1");
		csGlobal g = Bus();
		// Bus type 2 loads MainBus3, and a saved licence of 0 is raised to 1 both in memory and in
		// the file.
		Assert.Equal("MainBus3(Clone)", g.name);
		Assert.Equal(1, g.UserData.Licence);
		Assert.Equal(1, Play.Saved().Licence);
		Assert.Equal(new Color(1f, 0f, 0f, 1f), ((Material)Resources.Load("SharedMaterial/BusSkin2")).color);
		// For level 3 the start lot is built from Level4, and each lot holds two parked buses.
		Assert.Equal("Level4(Clone)", Global.startMap.parkset.name);
		Assert.Equal(2, Global.startMap.parkbusArray.Count);
		Assert.Equal(2, Global.endMap.parkbusArray.Count);
		// The bus begins on the start lot's park position. Its end target is the end lot's park
		// position, and that lot sits at the road manager's current position.
		Assert.Equal(Global.startMap.GetParkPos(), g.transform.position);
		Assert.Equal(Global.gRoadManager.curPos.position, Global.endMap.map.transform.position);
		Assert.Equal(Global.endMap.GetParkPos(), g.MainBusEndPos);
		Assert.NotEqual(Vector3.zero, g.MainBusEndPos);
	}

	[Fact]
	public void PadKeysAndTouchGiveFrontTorqueRearBrakeAndTheGroundUnderEachWheel()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.1");
		csGlobal g = Bus();
		WheelCollider fl = Wheel("FL"), fr = Wheel("FR"), bl = Wheel("BL");
		// At idle the rear wheels hold a brake torque of 10 and the lamps are off.
		Assert.Equal(10f, bl.brakeTorque, 3);
		Assert.False(Lamps());
		// A press at (1200, 100) gives front torque of 30 × 220 / 280, about 23.57, the same on
		// both front wheels, and releases the rear brake.
		Play.Run("mouse 1200 100", "wait 0.04");
		Assert.Equal(30f * 220f / 280f, fl.motorTorque, 3);
		Assert.Equal(fl.motorTorque, fr.motorTorque);
		Assert.Equal(0f, bl.brakeTorque);
		// A press at x 1100 drops the torque to zero, raises the rear brake to 37.5 and turns the
		// lamps on.
		Play.Run("mouse 1100 100", "wait 0.04");
		Assert.Equal(0f, fl.motorTorque);
		Assert.Equal(37.5f, bl.brakeTorque, 3);
		Assert.True(Lamps());
		// With the arrow key the torque depends on rpm: none at 1000 and the full 30 at 300.
		Play.Run("release", "key UpArrow", "rpm 1000", "wait 0.04");
		Assert.Equal(0f, fl.motorTorque);
		Play.Run("rpm 300", "wait 0.04");
		Assert.Equal(30f, fl.motorTorque);
		Assert.Equal(15.708f, g.curSpeed_s, 3);
		Assert.Equal(1500f, g.curRpm);
		// The down arrow gives the full 50 of brake.
		Play.Run("keyup UpArrow", "key DownArrow", "wait 0.04");
		Assert.Equal(50f, bl.brakeTorque);
		// On Android a touch at the same spot acts like the mouse, and lifting finger 3 brings
		// back the idle values.
		Play.Run("keyup DownArrow", "platform Android", "touch 3 1200 100", "wait 0.04");
		Assert.Equal(30f * 220f / 280f, fl.motorTorque, 3);
		Play.Run("lift 3", "wait 0.04");
		Assert.Equal(0f, fl.motorTorque);
		Assert.Equal(10f, bl.brakeTorque, 3);
		// The ground under the rear right wheel also becomes Global.curOnRoad. With no ground each
		// wheel reads as ungrounded, with an empty type.
		Play.Run("ground ROADL", "wait 0.04");
		Assert.Equal("ROADL", g.groundtypeBR);
		Assert.Equal("ROADL", Global.curOnRoad);
		Play.Run("ground none", "wait 0.04");
		Assert.False(g.groundedFL);
		Assert.Equal("", g.groundtypeFL);
		Assert.Equal("", Global.curOnRoad);
	}

	[Fact]
	public void WheelTurnsWithTheDragRoundItsCentreUpTo720AndSpringsBackTenAStep()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.1");
		csGlobal g = Bus();
		Transform fl = Wheel("FL").transform;
		Transform handler = g.GetComponent<csEngineController>().Handler;
		// Three frames from angle 0 to a quarter turn give -90 degrees, so the handle angle runs
		// opposite to the drag's angle.
		Turn(0, 2);
		Assert.Equal(-90f, g.curHandleSteer, 2);
		// Eighteen more eighths, 810 more degrees, would reach -900 but stop at the -720 limit.
		// The front wheel's y angle reads as 360 plus 45 times the negative wheel steer because
		// Unity reports it in 0 to 360.
		Turn(2, 20);
		Assert.Equal(-720f, g.curHandleSteer, 2);
		Assert.True(g.curWheelSteer < 0f);
		Assert.Equal(360f + g.curWheelSteer * 45f, fl.localEulerAngles.y, 2);
		// Turning back a quarter turn leaves the handle at -720.
		Turn(20, 18);
		Assert.Equal(-720f, g.curHandleSteer, 2);
		// On release the handle springs back 10 degrees a step, so -720 becomes -710, which the
		// handler's transform shows as 10 once wrapped.
		Play.Run("release", "wait 0.02");
		Assert.Equal(-710f, g.curHandleSteer, 2);
		Assert.Equal(10f, handler.localEulerAngles.y, 2);
		// Two seconds return both the handle and the wheel steer exactly to zero.
		Play.Run("wait 2");
		Assert.Equal(0f, g.curHandleSteer);
		Assert.Equal(0f, g.curWheelSteer);
		// A drag straight across the centre, from angle 0 to angle π, leaves the handle at 0.
		Play.Run("mouse 676 144", "wait 0.02", "mouse 476 144", "wait 0.02");
		Assert.Equal(0f, g.curHandleSteer);
		// A finger lifted in the wheel's centre lets it go too, while another finger stays down.
		Play.Run("release", "platform Android", "touch 1 676 144", "wait 0.02", "touch 1 576 244", "touch 2 100 100", "wait 0.02", "touch 1 576 150", "wait 0.02", "lift 1", "wait 0.02");
		// HandleId goes back to -1 once finger 1 lifts near the centre, even though finger 2 is
		// still down.
		Assert.Equal(-1, g.HandleId);
	}

	[Fact]
	public void SwipeDownOnTheDirectionPadReversesAndSwipeUpGoesForward()
	{
		Play.Fresh("MainGame");
		// The swipe on the pad from y 450 to y 330 selects reverse, which the back bar and back
		// sprite then show.
		Play.Run("wait 0.1", "mouse 1200 450", "wait 0.04", "mouse 1200 330", "wait 0.04", "release", "wait 0.04");
		csGlobal g = Bus();
		Assert.False(g.fIsForward);
		Assert.True(On("spriteDirectionBarB") && On("spriteBack"));
		Assert.False(On("spriteDirectionBarF") || On("spriteForward"));
		// In reverse the torque is negative: -30 at rpm 300 and zero at rpm 400, with the lamps
		// lit.
		Play.Run("key UpArrow", "rpm 300", "wait 0.04");
		Assert.Equal(-30f, Wheel("FL").motorTorque);
		Assert.True(Lamps());
		Play.Run("rpm 400", "wait 0.04");
		Assert.Equal(0f, Wheel("FL").motorTorque);
		// A press and release at one spot, with no move, leaves the bus in reverse.
		Play.Run("keyup UpArrow", "mouse 1200 325", "wait 0.02", "release", "wait 0.04");
		Assert.False(g.fIsForward);
		// The opposite swipe, from y 330 to y 450, returns the bus to forward.
		Play.Run("mouse 1200 330", "wait 0.04", "mouse 1200 450", "wait 0.04", "release", "wait 0.04");
		Assert.True(g.fIsForward);
		Assert.True(On("spriteForward") && !On("spriteBack"));
	}

	[Fact]
	public void DashboardShowsSpeedBarsMarksLicenceLaneAndTheKeyOnlyWhenNearlyStopped()
	{
		Play.Fresh(null);
		// Level 6, a quarter of health, two black marks and licence 5 feed the dashboard readouts
		// checked below.
		Play.Save(d => { d.Health = 0.25f; d.BlackMarks = 2; d.Licence = 5; });
		Global.gCurLevel = 6;
		Host.Load("MainGame");
		// spriteBLMT is hidden before play so the test can see the scene turn it back on.
		Play.Named("spriteBLMT").SetActive(false);
		Play.Run("key UpArrow", "wait 0.02", "rpm 300", "wait 0.1");
		Assert.Equal(360f - 56.5487f + 3f, Play.Named("spriteVNiddle").transform.localEulerAngles.z, 2);
		Assert.Equal(150f, Play.Named("spriteHealthBar").transform.localScale.x, 3);
		Assert.Equal(20f, Play.Named("spriteAccel").transform.localScale.y, 3);
		Assert.Equal(40f, Play.Named("spriteBrake").transform.localScale.y, 3);
		// Marks and licence pick sprites by name: two marks give BlackMark2 and licence 5 gives
		// champion2. The level label shows gCurLevel plus one.
		Assert.Equal("BlackMark2", Play.Get<UISprite>("spriteBlackMark").spriteName);
		Assert.Equal("champion2", Play.Get<UISprite>("spriteLicence").spriteName);
		Assert.Equal("5", Play.Label("lblExpLevel"));
		Assert.Equal("7", Play.Label("lblLevel"));
		Assert.True(On("spriteBLMT") && On("spriteDirectionBarF") && On("spriteForward"));
		Assert.False(On("spriteDirectionBarB") || On("spriteBack"));
		// Until fRightScore is set false the right lane mark shows; once it is false the left one
		// shows instead.
		Assert.True(On("spriteRightRoadMark") && !On("spriteLeftRoadMark"));
		// The key button stays hidden while driving and appears once the bus is braked at rpm 0.
		Assert.False(On("btnKey"));
		Global.fRightScore = false;
		Play.Run("keyup UpArrow", "key DownArrow", "rpm 0", "wait 0.04");
		Assert.True(On("btnKey"));
		Assert.Equal(20f, Play.Named("spriteBrake").transform.localScale.y, 3);
		Assert.True(On("spriteLeftRoadMark") && !On("spriteRightRoadMark"));
	}

	[Fact]
	public void SwipesAndTiltPickTheSideViewCornerTapsTheHeadBackViewAndHoldingShowsTheTop()
	{
		Play.Fresh("MainGame");
		// A swipe from (300, 500) to (600, 520) picks the right side view and leaves the left back
		// view and the forward camera on.
		Play.Run("wait 0.1", "mouse 300 500", "wait 0.04", "mouse 600 520", "wait 0.04", "release", "wait 0.04");
		csCamera c = Bus().GetComponent<csCamera>();
		// The corner camera keeps a fixed viewport in the top-left corner, a tenth of the width by
		// a fifth of the height.
		Assert.Equal(new Rect(0f, 0.8f, 0.1f, 0.2f), c.LeftTop.rect);
		Assert.True(c.Right.enabled && c.BackL.enabled && c.Forward.enabled);
		Assert.False(c.Left.enabled || c.BackR.enabled);
		// A mostly vertical swipe shows both back views instead of a side view.
		Play.Run("mouse 400 450", "wait 0.04", "mouse 410 600", "wait 0.04", "release", "wait 0.04");
		Assert.True(c.BackL.enabled && c.BackR.enabled);
		Assert.False(c.Left.enabled || c.Right.enabled);
		// A corner tap takes effect on release, not on press. It swaps the forward camera for the
		// head-back view and shows the handle sprite, and a second tap swaps them back.
		Play.Run("mouse 50 700", "wait 0.04");
		Assert.False(c.HeadBack.enabled);
		Play.Run("release", "wait 0.04");
		Assert.True(c.HeadBack.enabled && c.BackL.enabled && On("spriteHandler"));
		Assert.False(c.Forward.enabled);
		Play.Run("mouse 50 700", "wait 0.04", "release", "wait 0.04");
		Assert.True(c.Forward.enabled);
		Assert.False(c.HeadBack.enabled || On("spriteHandler"));
		// Holding at (1100, 700) shows the top view from (0, 50, -40) and hides the forward and
		// NGUI board cameras until release.
		Play.Run("mouse 1100 700", "wait 0.04");
		Assert.True(c.TopViewCam.enabled);
		Assert.False(c.Forward.enabled || c.BoardNGUICam.enabled);
		Assert.Equal(new Vector3(0f, 50f, -40f), c.TopViewCam.transform.position);
		Play.Run("release", "wait 0.04");
		Assert.True(c.Forward.enabled);
		Assert.False(c.TopViewCam.enabled);
		// On Android the tilt picks the side: x -0.5 gives the left and right-back views, and x
		// 0.1 clears both sides.
		Play.Run("platform Android");
		Host.Tilt(new Vector3(-0.5f, 0f, 0f));
		Play.Run("wait 0.04");
		Assert.True(c.Left.enabled && c.BackR.enabled);
		Host.Tilt(new Vector3(0.1f, 0f, 0f));
		Play.Run("wait 0.04");
		Assert.False(c.Left.enabled || c.Right.enabled);
	}

	[Fact]
	public void EngineSoundFollowsThrottleBrakeAndIdleAndFadesOutOnStop()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.1");
		csSound s = Bus().GetComponent<csSound>();
		AudioSource engine = s.SndEngineGO.audio, accel = s.SndAccelerGO.audio, brake = s.SndBrakeGO.audio;
		// Throttle plays the acceleration sound at full volume.
		Play.Run("key UpArrow", "wait 0.04");
		Assert.True(accel.isPlaying);
		Assert.Equal(1f, accel.volume);
		// Braking at rpm 300 plays the brake sound while the acceleration sound keeps playing at a
		// lower volume.
		Play.Run("keyup UpArrow", "key DownArrow", "rpm 300", "wait 0.04");
		Assert.True(brake.isPlaying);
		Assert.True(accel.isPlaying && accel.volume < 1f);
		// Once the key is released the engine sound plays at full volume. At rpm 0 it drops to
		// 0.7, and 0.4 s later all three sounds have stopped.
		Play.Run("keyup DownArrow", "wait 0.04");
		Assert.True(engine.isPlaying);
		Assert.Equal(1f, engine.volume);
		Play.Run("rpm 0", "wait 0.1");
		Assert.True(engine.isPlaying);
		Assert.Equal(0.7f, engine.volume, 3);
		Play.Run("wait 0.3");
		Assert.False(engine.isPlaying || accel.isPlaying || brake.isPlaying);
		// Held on the brake at rest, the engine plays on at full volume.
		Play.Run("key DownArrow", "wait 0.3");
		Assert.True(engine.isPlaying && !brake.isPlaying);
		Assert.Equal(1f, engine.volume);
		Play.Run("keyup DownArrow");
		// A hit on BackCar starts the crash sound.
		Play.Run("hit BackCar");
		Assert.True(Bus().GetComponent<csCrashSound>().SndGo.audio.isPlaying);
	}
}
