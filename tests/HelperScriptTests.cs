/*
 * Tests of the smaller scene scripts. Each test loads one scene with Play.Fresh, drives it with
 * Play commands or Host steps, and then checks labels, components, camera matrices or world
 * positions. Positions are compared with Near, which allows 0.01 units. The numbers asserted are
 * the ones the scripts must produce after the given waits.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelperScriptTests
{
	static void Near(Vector3 want, Vector3 got)
	{
		// Passes when the two points are under 0.01 units apart, and prints both when they are
		// not.
		Assert.True(Vector3.Distance(want, got) < 0.01f, "want " + want + ", got " + got);
	}

	static Vector3 At(string name)
	{
		// Play.Named can give null, and then this throws before any position is read.
		return Play.Named(name).transform.position;
	}

	[Fact]
	public void CharacterStartsEquippedAndRandomItemsRollInRange()
	{
		Play.Fresh("Equipment");
		Play.Run("wait 0.02");
		Assert.EndsWith(" Sword", Play.Label("WeaponLabel"));
		Assert.EndsWith(" Armour", Play.Label("BodyLabel"));
		Assert.Equal("", Play.Label("ShieldLabel"));
		// After start the EquipItems component is no longer found on Character. Its items are on
		// InvEquipment instead.
		Assert.Null(Play.Get<EquipItems>("Character"));
		InvEquipment eq = Play.Get<InvEquipment>("Character");
		List<InvBaseItem> db = Play.Get<InvDatabase>("ItemDatabase").items;
		// Thirty random rolls, each checked slot by slot. An equipped item must be the database
		// entry at its id, have a quality below Handmade, and have a level within its base item's
		// range.
		for (int i = 0; i < 30; i++)
		{
			Play.Run("click RandomItem");
			foreach (InvBaseItem.Slot slot in new[] { InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield, InvBaseItem.Slot.Body })
			{
				InvGameItem item = eq.GetItem(slot);
				if (item != null)
				{
					Assert.Same(db[item.id], item.baseItem);
					Assert.True(item.quality < InvGameItem.Quality.Handmade);
					Assert.InRange(item.itemLevel, item.baseItem.minItemLevel, item.baseItem.maxItemLevel);
				}
			}
		}
	}

	[Fact]
	public void UnknownStartIdIsSkippedWithAWarningAndTheRestEquipped()
	{
		Play.Fresh("Equipment");
		// Id 9 cannot be resolved, so it is logged and skipped. Id 1 still equips a shield, and
		// the weapon slot stays empty.
		Play.Get<EquipItems>("Character").itemIDs = new int[] { 9, 1 };
		List<string> lines = Play.Run("wait 0.04");
		Assert.Contains("log Can't resolve the item ID of 9", lines);
		Assert.EndsWith(" Shield", Play.Label("ShieldLabel"));
		Assert.Equal("", Play.Label("WeaponLabel"));
	}

	[Fact]
	public void AutoCarStartsAtItsSpeedOnTheGroundOnceTheBusIsWithin20OnXZAndTheCameraFollows()
	{
		Play.Fresh("MainGame");
		// The car waits at z 60. A bus at z 39.9 is 20.1 away, so nothing moves. At z 40.1 it is
		// 19.9 away on XZ even at y 30, and the car moves 0.2 in one 0.02 s frame, which is 10
		// units a second. That speed takes it to 70.2 one second later, though the bus is then far
		// away.
		Play.Run("wait 0.1", "place 12 0 39.9 0", "wait 0.1");
		Near(new Vector3(12f, 0f, 60f), At("AutoCar"));
		Play.Run("place 12 30 40.1 0", "wait 0.02");
		Near(new Vector3(12f, 0f, 60.2f), At("AutoCar"));
		Play.Run("place 0 0 -40 0", "wait 1");
		Near(new Vector3(12f, 0f, 70.2f), At("AutoCar"));
		Transform cam = Play.Named("CarCam").transform;
		// The camera's forward must point from the camera to the car.
		Near((At("AutoCar") - cam.position).normalized, cam.forward);
	}

	[Fact]
	public void GroundSquaresJumpUnderTheBusOnlyWhenItLeavesThem()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.1", "place 89 0 0 0", "wait 0.02");
		Near(new Vector3(0f, -0.9f, 0f), At("Ground"));
		Near(new Vector3(0f, -0.8f, 0f), At("NearGround"));
		// At x 95 only NearGround jumps under the bus, and only at x 460 does Ground jump too.
		// Each keeps its own y of -0.8 or -0.9.
		Play.Run("place 95 0 -3 0", "wait 0.02");
		Near(new Vector3(0f, -0.9f, 0f), At("Ground"));
		Near(new Vector3(95f, -0.8f, -3f), At("NearGround"));
		Play.Run("place 460 0 -3 0", "wait 0.02");
		Near(new Vector3(460f, -0.9f, -3f), At("Ground"));
		Near(new Vector3(460f, -0.8f, -3f), At("NearGround"));
	}

	[Fact]
	public void ShowBusesTurnHalfADegreeAFrame()
	{
		Play.Fresh("SelectLevel");
		Play.Run("wait 1");
		// Half a degree a frame gives 25 degrees after one second, which is 50 frames of 0.02 s.
		Near(new Vector3(0f, 25f, 0f), Play.Named("ShowBus1").transform.localEulerAngles);
		Near(new Vector3(0f, 25f, 0f), Play.Named("ShowBus3").transform.localEulerAngles);
	}

	[Fact]
	public void BoardIsKeptBetween100And220()
	{
		Play.Fresh("FBLeaderBoard");
		Transform grid = Play.Named("Grid").transform;
		Play.Run("wait 0.02");
		Near(new Vector3(0f, 100f, 0f), grid.localPosition);
		grid.localPosition = new Vector3(5f, 300f, 0f);
		Play.Run("wait 0.02");
		// Past the top, y is clamped to 220 and x is reset to 0. Inside the range, y 150 keeps x
		// at 5 as well.
		Near(new Vector3(0f, 220f, 0f), grid.localPosition);
		grid.localPosition = new Vector3(5f, 150f, 0f);
		Play.Run("wait 0.02");
		Near(new Vector3(5f, 150f, 0f), grid.localPosition);
	}

	[Fact]
	public void BonusFlashPulsesThenPlaysItsParticleOnceAndStaysOpaque()
	{
		Play.Fresh("BonousLevel");
		UISprite sprite = Play.Get<UISprite>("BonousFlash");
		ParticleSystem particles = Play.Get<ParticleSystem>("BonousFlash");
		float min = 2f, max = 0f;
		for (int i = 0; i < 40; i++)
		{
			Host.Step();
			min = System.Math.Min(min, sprite.alpha);
			max = System.Math.Max(max, sprite.alpha);
		}
		// Over 40 frames the alpha must dip to about 0.43 to 0.51 and rise to about 1, with the
		// particles not yet playing.
		Assert.InRange(min, 0.43f, 0.51f);
		Assert.InRange(max, 0.99f, 1.05f);
		Assert.False(Host.Playing(particles));
		Play.Run("send SetStopAndFlash", "wait 0.02");
		Assert.True(Host.Playing(particles));
		Assert.Equal(1f, sprite.alpha);
		// Stopped by hand, the particles stay stopped and the alpha stays at 1, so the flash plays
		// only once.
		particles.Stop();
		Play.Run("wait 0.1");
		Assert.False(Host.Playing(particles));
		Assert.Equal(1f, sprite.alpha);
	}

	[Fact]
	public void AntiRollBarPushesEachAxleByItsTravelDifference()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.1");
		GameObject bus = GameObject.FindGameObjectsWithTag("MainBus")[0];
		Collider ground = GameObject.FindGameObjectsWithTag("ParkGround")[0].GetComponent<Collider>();
		Dictionary<string, WheelCollider> wheels = new Dictionary<string, WheelCollider>();
		foreach (string id in new string[] { "FL", "FR", "BL" })
		{
			wheels[id] = (WheelCollider)bus.transform.FindChild("Wheel/Wheel_" + id + "/Wheel_" + id + "_Collider").collider;
		}
		// Travel 0.2 left, 0.6 right on the front; on the back the left is fully compressed and
		// the right in the air (travel 1).
		foreach (KeyValuePair<string, float> w in new Dictionary<string, float> { { "FL", 0.56f }, { "FR", 0.68f }, { "BL", 0.5f } })
		{
			Transform t = wheels[w.Key].transform;
			Host.Ground(wheels[w.Key], ground, t.position - t.up * w.Value);
		}
		Host.Forces(bus.rigidbody);
		Host.Step();
		Vector3[][] forces = Host.Forces(bus.rigidbody);
		// Only three forces are recorded, because the back right wheel has no ground and gives
		// none. The front travels differ by 0.6 − 0.2 = 0.4 and the back by 1 − 0 = 1, and 8000
		// and 20000 both equal 20000 times the difference. Each force is applied at its wheel's
		// position.
		Assert.Equal(3, forces.Length);
		Near(new Vector3(0f, 8000f, 0f), forces[0][0]);
		Near(bus.transform.FindChild("Wheel/Wheel_FL").position, forces[0][1]);
		Near(new Vector3(0f, -8000f, 0f), forces[1][0]);
		Near(bus.transform.FindChild("Wheel/Wheel_FR").position, forces[1][1]);
		Near(new Vector3(0f, 20000f, 0f), forces[2][0]);
		Near(bus.transform.FindChild("Wheel/Wheel_BL").position, forces[2][1]);
	}

	[Fact]
	public void WheelKeepsTheLastTagHitAndMirrorsStayFlippedOnce()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.1");
		GameObject wheel = Play.Named("Wheel_BR_Collider");
		Host.Collide(wheel, Build.Tagged("a", "Car", null));
		// The wheel touches Car and then ParkGround, and it must report ParkGround, the later one.
		Host.Collide(wheel, Build.Tagged("b", "ParkGround", null));
		Play.Run("wait 0.1");
		Assert.Equal("ParkGround", wheel.GetComponent<csWheelState>().State);
		foreach (string mirror in new string[] { "BackL", "BackR", "RightTop", "LeftTop" })
		{
			// An m00 of -1 mirrors a camera horizontally. After several frames it is still -1, not
			// flipped back, while the forward camera keeps 1.
			Assert.Equal(-1f, Play.Get<Camera>(mirror).projectionMatrix.m00);
		}
		Assert.Equal(1f, Play.Get<Camera>("Forward").projectionMatrix.m00);
	}

	[Fact]
	public void TestObjectMovesByTheKeyboardAxes()
	{
		Play.Fresh("Equipment");
		// Horizontal drives x and Vertical drives z. Over 0.1 s, Test must reach (20, 0, -5).
		Play.Run("axis Horizontal 1", "axis Vertical -0.5", "wait 0.1");
		Near(new Vector3(20f, 0f, -5f), At("Test"));
	}
}
