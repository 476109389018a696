/*
 * Keeps the static world state for the road: building lists and vehicle spawn positions in three
 * map slots (previous, current, next), pools of live and hidden cars and buses, and references to
 * the active road and park maps. PlaceVehicles pulls hidden vehicles onto spawn positions and tags
 * each with a FindVPos holding its slot and index. GettargetVPos and GetNextFindVPos then resolve
 * and advance those tags. When the road moves on, RefreshVehicles recycles vehicles in the
 * previous slot and shifts tags and position lists back one slot, and RemovePrevBuildings does the
 * same for buildings.
 */
using UnityEngine;
using System.Collections;

// Buildings
public class Global : MonoBehaviour
{
	
	public static Object[] build1Objs = null;
	public static Object[] build2Objs = null;
	public static Object[] build3Objs = null;
	
	public static Object[] buildSpec2Objs = null;
	public static Object[] buildSpec3Objs = null;
	
	// size
	public static float[] build1Sizes = null;
	public static float[] build2Sizes = null;
	public static float[] build3Sizes = null;
	
	// build Lists
	public static ArrayList prevBuildList = new ArrayList();
	public static ArrayList curBuildList = new ArrayList();
	public static ArrayList nextBuildList = new ArrayList();
	
	public static int gColor = -1;
	public static int gCurLevel = 0;
	
	public static ArrayList liveBusList = new ArrayList();						// liveCarlist
	public static ArrayList liveCarList = new ArrayList();
	public static ArrayList hideBusList = new ArrayList();						// hide car list
	public static ArrayList hideCarList = new ArrayList();
	
	public static ArrayList prevcarPosList = new ArrayList();					// spwan Pos info
	public static ArrayList curcarPosList = new ArrayList();
	public static ArrayList nextcarPosList = new ArrayList();
	
	public static ArrayList prevbusPosList = new ArrayList();					// spwan Pos info
	public static ArrayList curbusPosList = new ArrayList();
	public static ArrayList nextbusPosList = new ArrayList();
	
	public static bool fParkingStart = false;			// check start state
	public static bool fDrivingStart = false;			// check start state
	
	public static bool fRightScore = true;
	
	public static string curOnRoad = string.Empty;
	public static int curRoadCount = 0;
	
	public static csMapManager gMapManager = null;		// Use this for way point
	public static csPieceRoad gRoadManager = null;					// only one road manager
	
	public static CPiece prevRoad = null;
	public static CPiece nextRoad = null;
	public static CPiece curRoad = null;						// auto direct
	
	public static CParkMap startMap = null;
	public static CParkMap endMap = null;
	
	public static GameObject gCutBackGO = null;
	public static GameObject gMiddleGO = null;
	
	public static bool fBonusMode = false;
	
	// Sort the VPos
	public static void SortVPos()
	{
		Vector3 a, b, c, d, e, f, g, h;
	}

	/// <summary>
	/// Gives runs of consecutive car positions, then bus positions, in the chosen slot a shared
	/// acceleration from GetRandomAcceler. Each position uses up one from the run's count, or three
	/// when the value is negative. A new value and count are drawn once the count drops below zero.
	/// Example: value -50 with count 30 covers 11 positions (30-33 = -3 after the 11th), while
	/// value 30 with count 30 covers 31.
	/// </summary>
	public static void SetAccelerV(int mapnum)
	{
		// find the map num -> current mapnum
		ArrayList curcarList = null;
		ArrayList curbusList = null;
		// A negative mapnum picks the previous slot, a positive one the next slot, and 0 the
		// current slot; PlaceVehicles and GettargetVPos use the same rule.
		if (mapnum < 0)
		{
			curcarList = prevcarPosList;
			curbusList = prevbusPosList;
		}
		else if (mapnum > 0)
		{
			curcarList = nextcarPosList;
			curbusList = nextbusPosList;
		}
		else
		{
			curcarList = curcarPosList;
			curbusList = curbusPosList;
		}
		
		if (curcarList != null)
		{
			int curVal = GetRandomAcceler();
			int curAdjustCount = GetRandomAdjustCount();
			for (int i = 0; i < curcarList.Count; i++)
			{
				((VehicleVPos)curcarList[i]).accelV = curVal;
				
				if (curVal < 0)
				{
					curAdjustCount -= 3;
				}
				else
				{
					curAdjustCount--;
				}
				
				if (curAdjustCount < 0)
				{
					curVal = GetRandomAcceler();
					curAdjustCount = GetRandomAdjustCount();
				}
			}
			
			curVal = GetRandomAcceler();
			curAdjustCount = GetRandomAdjustCount();
			for (int i = 0; i < curbusList.Count; i++)
			{
				((VehicleVPos)curbusList[i]).accelV = curVal;
				if (curVal < 0)		// brake accel
				{
					curAdjustCount -= 3;
				}
				else
				{
					curAdjustCount--;
				}
				
				if (curAdjustCount < 0)
				{
					curVal = GetRandomAcceler();
					curAdjustCount = GetRandomAdjustCount();
				}
			}
		}
		
	}
	
	// Place Car and Bus
	public static void PlaceVehicles(int mapnum)
	{
		
		
		// find the map num -> current mapnum
		ArrayList curcarList = null;
		ArrayList curbusList = null;
		if (mapnum < 0)
		{
			curcarList = prevcarPosList;
			curbusList = prevbusPosList;
		}
		else if (mapnum > 0)
		{
			curcarList = nextcarPosList;
			curbusList = nextbusPosList;
		}
		else
		{
			curcarList = curcarPosList;
			curbusList = curbusPosList;
		}
		
		if (curcarList != null)
		{
			for (int i = 0; i < curcarList.Count; i++)
			{
				VehicleVPos vehiclevpos = (VehicleVPos)curcarList[i];
				// Only positions flagged fSpwanpos are candidates. Each gets a vehicle with even
				// odds, because Random.Range(0, 2) returns 0 or 1. Nothing is placed when the
				// hidden pool is empty.
				if (vehiclevpos.fSpwanpos)
				{
					// get Vehicle
					int rannum = UnityEngine.Random.Range(0, 2);
					
					if (rannum  == 0)
					{
						if (hideCarList.Count > 0)
						{
							int hideCarNum = UnityEngine.Random.Range(0, hideCarList.Count);
							GameObject obj = (GameObject)hideCarList[hideCarNum];
							
							FindVPos findvpos = new FindVPos();
							// The tag records slot and list index so GettargetVPos can find this
							// position again; type true marks a car and false a bus.
							findvpos.mapnum = mapnum;
							findvpos.posnum = i;
							findvpos.type = true;
							
							obj.GetComponent<csVehicleMove1>().findVPos = findvpos;
							obj.GetComponent<csVehicleMove1>().curSpeed_h = GetVehicleRandomSpeed_h(true);
							obj.GetComponent<csVehicleMove1>().fHide = false;
							
							hideCarList.RemoveAt(hideCarNum);			// move car to liveCarList
							liveCarList.Add(obj);
							
							// Place Car
							obj.transform.position = vehiclevpos.pos;
							obj.transform.eulerAngles = vehiclevpos.euler;
							
						}
					}
				}
			}
			
			
			for (int i = 0; i < curbusList.Count; i++)
			{
				VehicleVPos vehiclevpos = (VehicleVPos)curbusList[i];
				if (vehiclevpos.fSpwanpos)
				{
					// get Vehicle
					int rannum = UnityEngine.Random.Range(0, 2);
					
					if (rannum  == 0)
					{
						if (hideBusList.Count > 0)
						{
							int hideBusNum = UnityEngine.Random.Range(0, hideBusList.Count);
							GameObject obj = (GameObject)hideBusList[hideBusNum];
							
							FindVPos findvpos = new FindVPos();
							findvpos.mapnum = mapnum;
							findvpos.posnum = i;
							findvpos.type = false;
							
							obj.GetComponent<csVehicleMove1>().findVPos = findvpos;
							obj.GetComponent<csVehicleMove1>().curSpeed_h = GetVehicleRandomSpeed_h(false);
							obj.GetComponent<csVehicleMove1>().fHide = false;
							
							hideBusList.RemoveAt(hideBusNum);			// move bus to liveBusList
							liveBusList.Add(obj);
							
							// Place Car
							obj.transform.position = vehiclevpos.pos;
							obj.transform.eulerAngles = vehiclevpos.euler;
						}
					}
				}
			}
		}
	}
	
	// Get target VPos
	public static VehicleVPos GettargetVPos(FindVPos findVPos)
	{
		// The tag's posnum must lie within the chosen list, or the ArrayList indexer throws
		// ArgumentOutOfRangeException.
		VehicleVPos ret = new VehicleVPos();
		if (findVPos.type)		// is car
		{
			if (findVPos.mapnum < 0)
			{
				return (VehicleVPos)prevcarPosList[findVPos.posnum];
			}
			else if (findVPos.mapnum > 0)
			{
				return (VehicleVPos)nextcarPosList[findVPos.posnum];
			}
			else if (findVPos.mapnum == 0)
			{
				return (VehicleVPos)curcarPosList[findVPos.posnum];
			}
		}
		else
		{
			if (findVPos.mapnum < 0)
			{
				return (VehicleVPos)prevbusPosList[findVPos.posnum];
			}
			else if (findVPos.mapnum > 0)
			{
				return (VehicleVPos)nextbusPosList[findVPos.posnum];
			}
			else if (findVPos.mapnum == 0)
			{
				return (VehicleVPos)curbusPosList[findVPos.posnum];
			}
		}
		
		return ret;
	}
	
	
	
	// Get Next Onstandby vpos's posnum
	public static FindVPos GetNextFindVPos(FindVPos curFindVPos)
	{
		// Returns a new tag one index further along the same list and leaves the argument
		// unchanged. At a list's last index it moves to index 0 of another slot: previous goes to
		// current, current to next, and next back to previous. Example: with three current car
		// positions, mapnum 0 posnum 2 becomes mapnum 1 posnum 0. An empty list also counts as
		// being at its end, since Count-1 is -1.
		FindVPos nextFindVPos = new FindVPos();
		nextFindVPos.mapnum = curFindVPos.mapnum;
		nextFindVPos.posnum = curFindVPos.posnum;
		nextFindVPos.type = curFindVPos.type;
		
		if (curFindVPos.type)		// is car
		{
			if (curFindVPos.mapnum < 0)
			{
				if (curFindVPos.posnum >= prevcarPosList.Count-1)
				{
					nextFindVPos.mapnum = 0;
					nextFindVPos.posnum = 0;
				}
				else
				{
					nextFindVPos.mapnum = curFindVPos.mapnum;
					nextFindVPos.posnum = curFindVPos.posnum+1;
				}
			}
			else if (curFindVPos.mapnum > 0)
			{
				if (curFindVPos.posnum >= nextcarPosList.Count-1)
				{
					nextFindVPos.mapnum = -1;
					nextFindVPos.posnum = 0;
				}
				else
				{
					nextFindVPos.mapnum = curFindVPos.mapnum;
					nextFindVPos.posnum = curFindVPos.posnum+1;
				}
			}
			else if (curFindVPos.mapnum == 0)
			{
				if (curFindVPos.posnum >= curcarPosList.Count-1)
				{
					nextFindVPos.mapnum = 1;
					nextFindVPos.posnum = 0;
				}
				else
				{
					nextFindVPos.mapnum = curFindVPos.mapnum;
					nextFindVPos.posnum = curFindVPos.posnum+1;
				}
			}
		}
		else
		{
			if (curFindVPos.mapnum < 0)
			{
				if (curFindVPos.posnum >= prevbusPosList.Count-1)
				{
					nextFindVPos.mapnum = 0;
					nextFindVPos.posnum = 0;
				}
				else
				{
					nextFindVPos.mapnum = curFindVPos.mapnum;
					nextFindVPos.posnum = curFindVPos.posnum+1;
				}
			}
			else if (curFindVPos.mapnum > 0)
			{
				
				if (curFindVPos.posnum >= nextbusPosList.Count-1)
				{
					
					nextFindVPos.mapnum = -1;
					nextFindVPos.posnum = 0;
				}
				else
				{
					nextFindVPos.mapnum = curFindVPos.mapnum;
					nextFindVPos.posnum = curFindVPos.posnum+1;
				}
			}
			else if (curFindVPos.posnum >= curbusPosList.Count-1)
			{
				nextFindVPos.mapnum = 1;
				nextFindVPos.posnum = 0;
			}
			else
			{
				nextFindVPos.mapnum = curFindVPos.mapnum;
				nextFindVPos.posnum = curFindVPos.posnum+1;
			}
		}
		
		return nextFindVPos;
	}
	
	// Refresh all Vehicls
	public static void RefreshVehicles()
	{
		// remove all the Vehicles
		bool fbreak = false;
		// Every vehicle still tagged with the previous slot is hidden and returned to its pool.
		// RemoveAt shifts later entries down while i still advances, so one pass can step over a
		// vehicle. The outer loop therefore repeats until a full pass removes nothing.
		while (!fbreak)
		{
			fbreak = true;
			
			for (int i = 0; i < liveCarList.Count; i++)
			{
				GameObject Vehicle = (GameObject)liveCarList[i];
				if (Vehicle.GetComponent<csVehicleMove1>().findVPos.mapnum < 0)
				{
					fbreak = false;
					
					// remove car from it
					Vehicle.GetComponent<csVehicleMove1>().Hide();
					hideCarList.Add(Vehicle);
					liveCarList.RemoveAt(i);
				}
			}
		}
		
		fbreak = false;
		while (!fbreak)
		{
			fbreak = true;
			
			for (int i = 0; i < liveBusList.Count; i++)
			{
				GameObject Vehicle = (GameObject)liveBusList[i];
				if (Vehicle.GetComponent<csVehicleMove1>().findVPos.mapnum < 0)
				{
					fbreak = false;
					
					// remove car from it
					Vehicle.GetComponent<csVehicleMove1>().Hide();
					hideBusList.Add(Vehicle);
					liveBusList.RemoveAt(i);
				}
			}
		}
		
		// change maps
		for (int i = 0; i < liveCarList.Count; i++)
		{
			GameObject Vehicle = (GameObject)liveCarList[i];
			// Recycling runs first, so only vehicles from the current and next slots remain here.
			// After the decrement, their tags point at the slot their positions are moved into
			// below.
			Vehicle.GetComponent<csVehicleMove1>().findVPos.mapnum--;
			
			if (Vehicle.GetComponent<csVehicleMove1>().findVPos.mapnum < -1)
			{
				Vehicle.GetComponent<csVehicleMove1>().findVPos.mapnum = -1;
			}
		}
		
		for (int i = 0; i < liveBusList.Count; i++)
		{
			GameObject Vehicle = (GameObject)liveBusList[i];
			Vehicle.GetComponent<csVehicleMove1>().findVPos.mapnum--;
			
			if (Vehicle.GetComponent<csVehicleMove1>().findVPos.mapnum < -1)
			{
				Vehicle.GetComponent<csVehicleMove1>().findVPos.mapnum = -1;
			}
		}
		
		// refresh posListManager
		prevcarPosList.Clear();
		// Position entries move in their original order, current into previous and next into
		// current, so each retagged vehicle's posnum still indexes the same entry. The next lists
		// are left empty for new positions.
		for (int i = 0; i < curcarPosList.Count; i++)
		{
			VehicleVPos vehicleVPos = (VehicleVPos)curcarPosList[i];
			prevcarPosList.Add(vehicleVPos);
		}
		curcarPosList.Clear();
		for (int i = 0; i < nextcarPosList.Count; i++)
		{
			VehicleVPos vehicleVPos = (VehicleVPos)nextcarPosList[i];
			curcarPosList.Add(vehicleVPos);
		}
		nextcarPosList.Clear();
		
		prevbusPosList.Clear();
		for (int i = 0; i < curbusPosList.Count; i++)
		{
			VehicleVPos vehicleVPos = (VehicleVPos)curbusPosList[i];
			prevbusPosList.Add(vehicleVPos);
		}
		curbusPosList.Clear();
		for (int i = 0; i < nextbusPosList.Count; i++)
		{
			VehicleVPos vehicleVPos = (VehicleVPos)nextbusPosList[i];
			curbusPosList.Add(vehicleVPos);
		}
		nextbusPosList.Clear();
	}
	
	// Remove Hided Vehicle
	public static void RemoveHidedVehicle(int mapnum, bool type)
	{
		// Moves at most one live vehicle per call, the first whose fHide is set, into the matching
		// hidden pool. It does not call Hide itself.
		if (type)		// is car
		{
			for (int i = 0; i < liveCarList.Count; i++)
			{
				GameObject Vehicle = (GameObject)liveCarList[i];
				if (Vehicle.GetComponent<csVehicleMove1>().fHide)
				{
					hideCarList.Add(Vehicle);
					liveCarList.RemoveAt(i);
					break;
				}
			}
		}
		else			// is Bus
		{
			for (int i = 0; i < liveBusList.Count; i++)
			{
				GameObject Vehicle = (GameObject)liveBusList[i];
				if (Vehicle.GetComponent<csVehicleMove1>().fHide)
				{
					hideBusList.Add(Vehicle);
					liveBusList.RemoveAt(i);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so cars get 10 to 170 and buses 10 to
	/// 110, always in multiples of 10.
	/// </summary>
	public static float GetVehicleRandomSpeed_h(bool type)
	{
		// random speed
		int curspeed = 1;
		if (type)		// car
		{
			curspeed = UnityEngine.Random.Range(1, 18);
		}
		else
		{
			curspeed = UnityEngine.Random.Range(1, 12);
		}
		
		return curspeed*10f;
	}
	
	/// <summary>
	/// Returns 5, 10, 15, 20 or 25.
	/// </summary>
	public static float GetRandomMaxScoreTime()
	{
		return UnityEngine.Random.Range(1, 6)*5f;
	}
	
	
	// Get Random Acceler
	public static int GetRandomAcceler()
	{
		// Values -10 to 10 times 10 give -100 to 100 in steps of 10, the same span as CMinAcceler
		// and CMaxAcceler.
		return UnityEngine.Random.Range(-10, 11)*10;
	}
	
	public static int GetRandomAdjustCount()
	{
		int count = 1;
		// Range(1, 3) yields 1 or 2, so with CVSpwanCount at 30 the run length is 30 or 60.
		count = UnityEngine.Random.Range(1, 3);
		return count*ConstValue.CVSpwanCount;
	}
	
	// remove Prevbuilding list
	public static void RemovePrevBuildings()
	{
		// Destroys the old previous buildings, then rotates the three lists: current becomes
		// previous, next becomes current, and the now empty list object is reused as next.
		for (int i = 0; i < prevBuildList.Count; i++)
		{
			Destroy((GameObject)prevBuildList[i]);
		}
		prevBuildList.Clear();
		
		ArrayList buildList = prevBuildList;
		prevBuildList = curBuildList;
		curBuildList = nextBuildList;
		nextBuildList = buildList;
	}
}
