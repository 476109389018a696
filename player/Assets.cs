/*
 * Builds the placeholder prefabs the game scripts load from Resources, and hands each one to
 * Host.Asset under its Resources path. Host.MakingAssets is held true for the whole build. Setup
 * drives the build: three bus skins and three main and bonus bus pairs, then the parking lots,
 * traffic, buildings and the leaderboard row. Both kinds of bus start from Body, which makes the
 * shared hierarchy, then get their own scripts and finally Wire. Wire sets every public field
 * whose name is a key of parts to the matching child, so it must run after all scripts are added
 * and all children made.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static Build;

/// <summary>
/// The assets the scripts load from Resources, as blank placeholders: the objects, children,
/// components, tags and references the scripts look up, and no art.
/// </summary>
public static class Assets
{
	/// <summary>
	/// Order matters here. Index i % 2 picks the side (even is left, x -1.1) and i &lt; 2 picks the
	/// front axle (z 3.5). MainBus pairs indices 0,1 and 2,3 as the front and back anti-roll bars.
	/// </summary>
	static readonly string[] wheelIds = { "FL", "FR", "BL", "BR" };

	/// <summary>
	/// The bus's part that each script's Inspector field of that name points at.
	/// </summary>
	static readonly Dictionary<string, string> parts = new Dictionary<string, string>
	{
		{ "CenterOfMass", "CenterOfMass" }, { "Handler", "SteeringColumn/SteeringWheel" }, { "HandlerUpDown", "SteeringColumn" },
		{ "SndEngineGO", "SndEngine" }, { "SndAccelerGO", "SndAcceler" }, { "SndBrakeGO", "SndBrake" }, { "SndGo", "SndCrash" }, { "SndCrashGO", "SndCrash" },
		{ "Forward", "Forward" }, { "Left", "Left" }, { "Right", "Right" }, { "BackL", "BackL" }, { "BackR", "BackR" },
		{ "HeadBack", "HeadBack" }, { "RightTop", "RightTop" }, { "LeftTop", "LeftTop" }
	};

	public static void Setup()
	{
		// Set only while the asset objects below are built and registered, and cleared once the
		// last one is done.
		Host.MakingAssets = true;
		// Bus names count from 1 while skins count from 0, so pass i = 0 makes BusSkin0,
		// MainBuses/MainBus1 and BMainBuses/MainBus1.
		for (int i = 0; i < 3; i++)
		{
			Host.Asset("SharedMaterial/BusSkin" + i, Skin("Diffuse"));
			Host.Asset("MainBuses/MainBus" + (i + 1), MainBus("MainBus" + (i + 1)));
			Host.Asset("BMainBuses/MainBus" + (i + 1), BonusBus("MainBus" + (i + 1)));
		}
		Lots();
		Traffic();
		Buildings();
		Host.Asset("Prefabs/Item", Item());
		Host.MakingAssets = false;
	}

	/// <summary>
	/// What both buses have: wheels with their colliders, meshes and positions, back lights,
	/// centre of mass, steering wheel, engine sounds and cameras.
	/// </summary>
	static GameObject Body(string name, out Transform[] colliders)
	{
		// The MainBus tag is how Commands.Bus and the AutoCar link in Scenes.MainGame find the bus
		// once a scene runs.
		GameObject bus = Tagged(name, "MainBus", null);
		bus.AddComponent<Rigidbody>();
		bus.AddComponent<Collider>();
		// Commands.Wheels relies on the path Wheel/Wheel_XX/Wheel_XX_Collider built under this
		// plain Wheel parent.
		Transform wheel = Make("Wheel", bus.transform).transform;
		colliders = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			string id = wheelIds[i];
			// For i = 0 (FL) this gives -1.1, 0.5, 3.5; for i = 3 (BR) it gives 1.1, 0.5, -3.5.
			Transform w = Make("Wheel_" + id, wheel, i % 2 == 0 ? -1.1f : 1.1f, 0.5f, i < 2 ? 3.5f : -3.5f).transform;
			GameObject col = Make("Wheel_" + id + "_Collider", w);
			col.AddComponent<WheelCollider>().suspensionSpring.spring = 20000f;
			Children(col.transform, "Wheel_" + id + "_Mesh", "Wheel_" + id + "_Pos");
			// The caller gets the collider's transform, not the wheel's, so the anti-roll bars and
			// csWheelState in MainBus sit on the collider objects.
			colliders[i] = col.transform;
		}
		Make("BackLightL", bus.transform, -1f, 1f, -5f);
		Make("BackLightR", bus.transform, 1f, 1f, -5f);
		Make("CenterOfMass", bus.transform, 0f, 0.5f, 0f);
		Transform column = Make("SteeringColumn", bus.transform, -0.8f, 1.5f, 4f).transform;
		Make("SteeringWheel", column);
		// Wire maps SndEngineGO, SndAccelerGO and SndBrakeGO to these three objects. The crash
		// sound below gets only an AudioSource, and both SndGo and SndCrashGO point at it.
		foreach (string snd in new string[] { "SndEngine", "SndAcceler", "SndBrake" })
		{
			GameObject go = Make(snd, bus.transform);
			go.AddComponent<AudioSource>();
			go.AddComponent<csSoundController>();
		}
		Make("SndCrash", bus.transform).AddComponent<AudioSource>();
		// Wire maps fields named Forward, Left and so on to these eight objects, and MainBus later
		// gives four of them csFlipCamera.
		foreach (string cam in new string[] { "Forward", "Left", "Right", "BackL", "BackR", "HeadBack", "RightTop", "LeftTop" })
		{
			Cam(cam, null, bus.transform);
		}
		return bus;
	}

	/// <summary>
	/// The path is relative to the bus root and may go through several levels, as in
	/// SteeringColumn/SteeringWheel. A name that is not there gives null.
	/// </summary>
	static Transform Find(GameObject go, string path)
	{
		return go.transform.FindChild(path);
	}

	/// <summary>
	/// Points the scripts' Inspector fields at the bus's parts, as the prefab does.
	/// </summary>
	static void Wire(GameObject bus)
	{
		// GetFields with no flags returns only public instance fields, so only those are matched.
		// A match goes by exact field name, whichever script declares it.
		foreach (Component c in Host.Components(bus))
		{
			foreach (FieldInfo f in c.GetType().GetFields())
			{
				string path;
				if (parts.TryGetValue(f.Name, out path))
				{
					Transform part = Find(bus, path);
					// A field typed Camera gets the part's camera; any other matched field is
					// handed the Transform itself.
					f.SetValue(c, f.FieldType == typeof(Camera) ? (object)part.camera : part);
				}
			}
		}
	}

	static GameObject MainBus(string name)
	{
		Transform[] wheels;
		GameObject bus = Body(name, out wheels);
		bus.AddComponent<csGlobal>();
		bus.AddComponent<csMapManager>();
		bus.AddComponent<csVehicleManager>();
		bus.AddComponent<csCamera>();
		bus.AddComponent<csMotorController>();
		bus.AddComponent<csEngineController>();
		bus.AddComponent<csDirectController>();
		bus.AddComponent<csHeadViewController>();
		bus.AddComponent<csHandleController>();
		bus.AddComponent<csScore>();
		bus.AddComponent<csBusMove>();
		bus.AddComponent<csSound>();
		bus.AddComponent<csCrashSound>();
		bus.AddComponent<csBloodController>();
		bus.AddComponent<csTopViewController>();
		// Axle 0 joins wheels 0 and 1 (FL, FR), and axle 1 joins wheels 2 and 3 (BL, BR).
		for (int axle = 0; axle < 2; axle++)
		{
			AntiRollBar bar = bus.AddComponent<AntiRollBar>();
			bar.WheelL = wheels[axle * 2];
			bar.WheelR = wheels[axle * 2 + 1];
		}
		foreach (Transform w in wheels)
		{
			w.gameObject.AddComponent<csWheelState>();
		}
		// The corner markers sit at x ±1.2 and z ±4.5, a little outside the wheels at ±1.1 and
		// ±3.5.
		Make("FLPos", bus.transform, -1.2f, 0f, 4.5f);
		Make("FRPos", bus.transform, 1.2f, 0f, 4.5f);
		Make("BLPos", bus.transform, -1.2f, 0f, -4.5f);
		Make("BRPos", bus.transform, 1.2f, 0f, -4.5f);
		Hidden("UnVisible", Make("BusBody", bus.transform).transform);

		// Wire runs after every script above is added, so each one's fields are set. csFlipCamera
		// goes on only afterwards, so Wire never sees it.
		Wire(bus);
		foreach (string mirror in new string[] { "BackL", "BackR", "RightTop", "LeftTop" })
		{
			Find(bus, mirror).gameObject.AddComponent<csFlipCamera>();
		}
		return bus;
	}

	/// <summary>
	/// Same body as MainBus, with the BL scripts. No anti-roll bars, csWheelState, corner markers,
	/// BusBody or mirror scripts are added. csBloodController is the one script both buses share.
	/// </summary>
	static GameObject BonusBus(string name)
	{
		Transform[] wheels;
		GameObject bus = Body(name, out wheels);
		bus.AddComponent<csBLGlobal>();
		bus.AddComponent<csBLVehicleManager>();
		bus.AddComponent<csBLCamera>();
		bus.AddComponent<csBLMotorController>();
		bus.AddComponent<csBLEngineController>();
		bus.AddComponent<csBLDirectController>();
		bus.AddComponent<csBLBusMove>();
		bus.AddComponent<csBLHandleController>();
		bus.AddComponent<csBLScore>();
		bus.AddComponent<csBLSound>();
		bus.AddComponent<csBloodController>();
		Wire(bus);
		return bus;
	}

	/// <summary>
	/// The start and end lots with their ground, the level layouts, the parked buses, the lot
	/// vehicle points and the parking check.
	/// </summary>
	static void Lots()
	{
		GameObject start = Make("ParkingStart", null);
		// CenterPos lies 40 behind the start lot's origin here and 40 ahead of it in the end lot.
		Make("CenterPos", start.transform, 0f, 0f, -40f);
		// The ParkGround tag lets Commands.Ground pick this collider with "ground ParkGround".
		Tagged("Ground", "ParkGround", start.transform).AddComponent<Collider>();
		Host.Asset("ParkSet/ParkingStart", start);

		GameObject end = Make("ParkingEnd", null);
		Make("CenterPos", end.transform, 0f, 0f, 40f);
		Make("RecordCameraPos", end.transform, 20f, 15f, 40f);
		Tagged("Ground", "ParkGround", end.transform).AddComponent<Collider>();
		Host.Asset("ParkSet/ParkingEnd", end);

		// Each level gets 1 + level % 3 park spots: level 1 gets 2, level 2 gets 3 and level 3
		// gets 1.
		for (int level = 1; level <= ConstValue.CMaxLevelCount; level++)
		{
			GameObject set = Make("Level" + level, null);
			Make("MainParkRect", set.transform);
			Transform spots = Make("ParkPositions", set.transform).transform;
			for (int i = 0; i < 1 + level % 3; i++)
			{
				// Spots alternate between x 5 and -5 and move 14 in z every two. ParkPos0 is at
				// (5, 0, 0), ParkPos1 at (-5, 0, 0) and ParkPos2 at (5, 0, 14).
				Tagged("ParkPos" + i, "ParkPos", spots).transform.localPosition = new Vector3(i % 2 == 0 ? 5f : -5f, 0f, (i / 2) * 14f);
			}
			Host.Asset("ParkSet/Levels/Level" + level, set);
		}

		Host.Asset("ParkBuildings/Start/StartBuilding", Make("StartBuilding", null));
		Host.Asset("ParkBuildings/End/EndBuilding", Make("EndBuilding", null));
		for (int i = 1; i <= 2; i++)
		{
			GameObject bus = Tagged("Bus" + i, "ParkBus", null);
			bus.AddComponent<Collider>();
			Host.Asset("ParkBuses/Bus" + i, bus);
		}

		// Each set runs four points 15 apart. The start points go from z -60 to -15 and the end
		// points from 3 to 48.
		Host.Asset("BackVehiclePos/VehicleStartPos", VehiclePoints("VehicleStartPos", -60f));
		Host.Asset("BackVehiclePos/VehicleEndPos", VehiclePoints("VehicleEndPos", 3f));

		GameObject calc = Make("ParkCalcData", null);
		Children(calc.transform, "Target0", "Target1", "Target2", "Target3", "Target4");
		Host.Asset("ParkSet/ParkCalcData", calc);

		GameObject temp = Make("tempCalcPos", null);
		Children(temp.transform, "target", "target1");
		Host.Asset("Prefabs/tempCalcPos", temp);
	}

	/// <summary>
	/// Four bus points on the right lane and four car points on the left, 15 apart; every other
	/// one is a spawn point (local y scale 1).
	/// </summary>
	static GameObject VehiclePoints(string name, float z)
	{
		GameObject points = Make(name, null);
		// Count sits at local (4, 4, 0), the same four as each row of points made below.
		Make("Count", points.transform, 4f, 4f, 0f);
		for (int i = 0; i < 4; i++)
		{
			// Buses go at plus half of PosProperty.CMainRoadWidth and cars at minus half, level
			// with each other in z.
			GameObject bus = Make("BusPos" + i, points.transform, PosProperty.CMainRoadWidth * 0.5f, 0f, z + i * 15f);
			GameObject car = Make("CarPos" + i, points.transform, -PosProperty.CMainRoadWidth * 0.5f, 0f, z + i * 15f);
			// Points i = 0 and 2 get a y scale of 1; points 1 and 3 get 0.5.
			bus.transform.localScale = car.transform.localScale = new Vector3(1f, i % 2 == 0 ? 1f : 0.5f, 1f);
		}
		return points;
	}

	static void Traffic()
	{
		for (int i = 1; i <= 2; i++)
		{
			Host.Asset("BackBuses/Bus" + i, Vehicle("Bus" + i, "BackBus"));
			Host.Asset("BackCars/Car" + i, Vehicle("Car" + i, "BackCar"));
		}
	}

	static GameObject Vehicle(string name, string tag)
	{
		GameObject v = Tagged(name, tag, null);
		v.AddComponent<Collider>();
		v.AddComponent<csVehicleMove1>();
		Transform graphics = Make("Graphics", v.transform).transform;
		// Only the front wheel meshes sit under their own Wheel_FL and Wheel_FR objects. The back
		// meshes hang straight from Graphics.
		Make("Wheel_FL_Mesh", Make("Wheel_FL", graphics).transform);
		Make("Wheel_FR_Mesh", Make("Wheel_FR", graphics).transform);
		Children(graphics, "Wheel_BL_Mesh", "Wheel_BR_Mesh");
		Children(v.transform, "BackLightL", "BackLightR");
		return v;
	}

	/// <summary>
	/// Two buildings a row; the local x of the child Size is the width.
	/// </summary>
	static void Buildings()
	{
		string[] rows = { "Near1", "Near2", "Near3", "Special2", "Special3" };
		for (int r = 0; r < rows.Length; r++)
		{
			for (int i = 1; i <= 2; i++)
			{
				GameObject b = Make(rows[r] + "_" + i, null);
				// The width is 15 + 5r + 5i: Near1_1 is 20, Near1_2 is 25 and Special3_2 is 45.
				Make("Size", b.transform, 15f + 5f * r + 5f * i, 0f, 0f);
				Host.Asset("Buildings/" + rows[r] + "/" + b.name, b);
			}
		}
	}

	/// <summary>
	/// One row of the friends leaderboard.
	/// </summary>
	static GameObject Item()
	{
		GameObject item = Make("Item", null);
		Children<UILabel>(item.transform, "lblRank", "lblName", "lblSkillScore", "lblScore", "lblLicence");
		Children<UISprite>(item.transform, "spriteLicence", "spriteAvatar", "spritCellBack");
		Child<UITexture>(item.transform, "texAvatar");
		return item;
	}
}
