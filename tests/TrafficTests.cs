/*
 * Tests of MainGame traffic: the pools of twenty cars and buses, spawning on spawn points, speed
 * set by each point's acceleration, moving across map pieces -1, 0 and 1 and wrapping round,
 * hiding once parking has started, and stopping or braking behind the bus or the vehicle ahead.
 * The helpers place a vehicle on a lane point and move the bus relative to a vehicle. Input is
 * given through Play.Run commands such as "ground", "rpm" and "wait", or through single Host
 * steps.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class TrafficTests
{
	/// <summary>
	/// Takes the csGlobal of the first object tagged MainBus, whose curSpeed_h is compared with a
	/// following car's speed.
	/// </summary>
	static csGlobal Bus()
	{
		return GameObject.FindGameObjectsWithTag("MainBus")[0].GetComponent<csGlobal>();
	}

	static csVehicleMove1 Move(IList list, int i)
	{
		return ((GameObject)list[i]).GetComponent<csVehicleMove1>();
	}

	static IList[] Points()
	{
		// The lists run previous, current and next, first for cars and then for buses, matching
		// map numbers -1, 0 and 1 as used in the piece-to-piece test.
		return new IList[] { Global.prevcarPosList, Global.curcarPosList, Global.nextcarPosList, Global.prevbusPosList, Global.curbusPosList, Global.nextbusPosList };
	}

	/// <summary>
	/// Puts the vehicle on a point of its lane, as Global.PlaceVehicles does.
	/// </summary>
	static void Put(csVehicleMove1 v, int mapnum, int posnum)
	{
		// The type is carried over so the vehicle stays on its own kind of lane. findVPos is set
		// first because GettargetVPos reads it to find the position.
		v.findVPos = new FindVPos { mapnum = mapnum, posnum = posnum, type = v.findVPos.type };
		v.transform.position = Global.GettargetVPos(v.findVPos).pos;
	}

	/// <summary>
	/// Moves the bus, facing as the vehicle does, the distance ahead of it (behind if negative).
	/// </summary>
	static void BusAhead(csVehicleMove1 v, float distance)
	{
		Transform bus = GameObject.FindGameObjectsWithTag("MainBus")[0].transform;
		// The vehicle's forward axis is used, so a positive distance puts the bus ahead of it and
		// a negative one behind.
		bus.position = v.transform.position + v.transform.forward * distance;
		bus.rotation = v.transform.rotation;
	}

	[Fact]
	public void FirstStepMakesTwentyOfEachHiddenAndAboutHalfTheSpawnPointsGetOneThatDrivesOn()
	{
		Play.Fresh("MainGame");
		Host.Step();
		Assert.Equal(20, Global.liveBusList.Count + Global.hideBusList.Count);
		Assert.Equal(20, Global.liveCarList.Count + Global.hideCarList.Count);
		Assert.All(Global.hideCarList.Cast<GameObject>(), v => Assert.True(v.GetComponent<csVehicleMove1>().fHide && v.transform.position.y == -100f));
		int spawns = Points().Sum(l => l.Cast<VehicleVPos>().Count(p => p.fSpwanpos));
		int live = Global.liveCarList.Count + Global.liveBusList.Count;
		// About half, as a range: with 30 spawn points, between 10 and 20 vehicles must be live.
		Assert.InRange(live, spawns / 3, spawns * 2 / 3);
		foreach (GameObject go in Global.liveCarList.Cast<GameObject>().Concat(Global.liveBusList.Cast<GameObject>()))
		{
			csVehicleMove1 v = go.GetComponent<csVehicleMove1>();
			VehicleVPos p = Global.GettargetVPos(v.findVPos);
			Assert.True(p.fSpwanpos && !v.fHide);
			Assert.Equal(p.pos, go.transform.position);
		}
		Assert.All(Global.liveBusList.Cast<GameObject>(), go => Assert.InRange(go.GetComponent<csVehicleMove1>().curSpeed_h, 10f, 110f));
		Assert.Equal(new[] { -1, 0, 1 }, Global.liveCarList.Cast<GameObject>().Select(go => go.GetComponent<csVehicleMove1>().findVPos.mapnum).Distinct().OrderBy(m => m));
		csVehicleMove1 car = Move(Global.liveCarList, 0);
		Vector3 start = car.transform.position;
		FindVPos at = car.findVPos;
		Play.Run("wait 1");
		Assert.True(Vector3.Distance(start, car.transform.position) > 5f);
		// Progress means either a later map piece or a later point on the same piece.
		Assert.True(car.findVPos.mapnum > at.mapnum || car.findVPos.posnum > at.posnum);
	}

	[Fact]
	public void SpeedIsChangedByThePointsAccelerationWithinTheCarOrBusLimits()
	{
		Play.Fresh("MainGame");
		// Zero stop and brake distances mean no vehicle holds back for another, so only the point
		// acceleration changes speed.
		ConstValue.StopDist = 0f;
		ConstValue.BrakeDist = 0f;
		foreach (int accel in new[] { 10, -10 })
		{
			// The first wait lets the scene spawn its vehicles before accelV is overwritten. The
			// loop runs +10 and then -10, and each time the speeds must reach the limits: 180 and
			// 80 for cars, 120 and 50 for buses.
			Play.Run("wait 0.1");
			foreach (IList list in Points())
			{
				foreach (VehicleVPos p in list)
				{
					p.accelV = accel;
				}
			}
			Play.Run("wait 0.2");
			Assert.All(Global.liveCarList.Cast<GameObject>(), v => Assert.Equal(accel > 0 ? 180f : 80f, v.GetComponent<csVehicleMove1>().curSpeed_h));
			Assert.All(Global.liveBusList.Cast<GameObject>(), v => Assert.Equal(accel > 0 ? 120f : 50f, v.GetComponent<csVehicleMove1>().curSpeed_h));
		}
	}

	[Fact]
	public void VehiclesGoFromPieceToPieceAndRoundAndOnceParkingStartedOneThatComesRoundIsHidden()
	{
		Play.Fresh("MainGame");
		ConstValue.StopDist = 0f;
		ConstValue.BrakeDist = 0f;
		Play.Run("wait 0.1");
		csVehicleMove1 car = Move(Global.liveCarList, 0);
		for (int map = -1; map <= 0; map++)
		{
			// Placed on the last point of its piece, the car must reach point 0 of the next piece
			// within 100 steps.
			Put(car, map, (map < 0 ? Global.prevcarPosList : Global.curcarPosList).Count - 1);
			for (int i = 0; i < 100 && car.findVPos.mapnum == map; i++)
			{
				Host.Step();
			}
			Assert.Equal(map + 1, car.findVPos.mapnum);
			Assert.Equal(0, car.findVPos.posnum);
		}
		// From the last point of piece 1, the car goes round to the first point of piece -1 and
		// stays live while parking has not started.
		Put(car, 1, Global.nextcarPosList.Count - 1);
		Host.Step();
		Assert.Equal(-1, car.findVPos.mapnum);
		Assert.Equal(((VehicleVPos)Global.prevcarPosList[0]).pos, car.transform.position);
		Assert.Contains(car.gameObject, Global.liveCarList.Cast<GameObject>());
		Global.fParkingStart = true;
		Put(car, 1, Global.nextcarPosList.Count - 1);
		Host.Step();
		Assert.True(car.fHide);
		Assert.Equal(-100f, car.transform.position.y);
		Assert.Contains(car.gameObject, Global.hideCarList.Cast<GameObject>());
		Assert.DoesNotContain(car.gameObject, Global.liveCarList.Cast<GameObject>());
	}

	[Fact]
	public void AVehicleStopsOrBrakesBehindTheBusInItsLaneOrTheVehicleAheadWithItsBrakeLampsOn()
	{
		Play.Fresh("MainGame");
		Play.Run("wait 0.5");
		csVehicleMove1 car = Move(Global.liveCarList, 0), ahead = Move(Global.liveCarList, 1), bus = Move(Global.liveBusList, 0);
		// With the bus 12 units ahead and ground ROADL, the car must hold its place at zero speed
		// with its brake lamp lit.
		BusAhead(car, 12f);
		Play.Run("ground ROADL", "wait 0.04");
		Vector3 held = car.transform.position;
		Play.Run("wait 0.2");
		Assert.Equal(held, car.transform.position);
		Assert.Equal(0f, car.curSpeed_h);
		Assert.True(car.fBackLight && car.transform.FindChild("BackLightL").gameObject.activeSelf);
		// At 25 units, with the bus moving at rpm 300, the car takes the bus speed instead of
		// stopping.
		BusAhead(car, 25f);
		Play.Run("rpm 300", "wait 0.04");
		Assert.Equal(Bus().curSpeed_h, car.curSpeed_h);
		Assert.True(car.fBackLight);
		Play.Run("rpm 0");
		// With the bus behind on ROADL, or ahead on ROADR, the car keeps moving, and at every step
		// its speed stays between zero and CMaxCarSpeed_h.
		foreach (float distance in new[] { -12f, 12f })
		{
			BusAhead(car, distance);
			Play.Run(distance < 0 ? "ground ROADL" : "ground ROADR", "wait 0.04");
			held = car.transform.position;
			for (int i = 0; i < 5; i++)
			{
				Host.Step();
				Assert.InRange(car.curSpeed_h, 0f, ConstValue.CMaxCarSpeed_h);
			}
			Assert.NotEqual(held, car.transform.position);
		}
		// The same rule holds for a bus vehicle: with the main bus 12 units ahead of it, it stops.
		BusAhead(bus, 12f);
		Play.Run("wait 0.04");
		Assert.Equal(0f, bus.curSpeed_h);
		// With the ground set to none, only the vehicle ahead matters: at 10 units the car stops,
		// and at 20 units it takes the speed of the vehicle ahead.
		Play.Run("ground none");
		ahead.transform.position = car.transform.position + car.transform.forward * 10f;
		Host.Step();
		Assert.Equal(0f, car.curSpeed_h);
		ahead.transform.position = car.transform.position + car.transform.forward * 20f;
		float speed = ahead.curSpeed_h;
		Host.Step();
		Assert.Equal(speed, car.curSpeed_h);
	}
}
