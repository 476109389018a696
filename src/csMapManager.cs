/*
 * Builds and tears down the start and end parking lots of a level. CParkMap.CreateMap instantiates
 * a lot prefab and places the current level's parking set and a building at the lot's CenterPos
 * child. It copies vehicle positions from a position prefab into the Global bus and car lists and
 * puts a random bus on each ParkPos the lot owns. csMapManager.InitStart creates the start lot at
 * the origin and moves its own object to that lot's MainParkRect. It then creates the end lot at
 * Global.gRoadManager.curPos, so the road manager must be set up first.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Holds one lot. The created objects are kept so RemoveMap can destroy them, and recordcampos is
/// set only for an end lot.
/// </summary>
public class CParkMap
{
	public GameObject map; 	
	public GameObject building;
	public GameObject parkset;
		
	public Vector3 recordcampos = Vector3.zero;

	public ArrayList parkbusArray = new ArrayList();

	public void CreateMap(Vector3 pos, Vector3 euler, bool fStart)
	{		

		if(fStart)
		{
			map = UnityEngine.Object.Instantiate(Resources.Load("ParkSet/ParkingStart")) as GameObject;
			map.transform.position = pos;	map.transform.eulerAngles = euler;

			Vector3 centerPos = map.transform.FindChild("CenterPos").position;
			Vector3 centerEuler = map.transform.FindChild("CenterPos").eulerAngles;
	
			// Level prefabs are numbered from 1 while Global.gCurLevel counts from 0, so a
			// gCurLevel of 2 loads Level3.
			parkset = UnityEngine.Object.Instantiate(Resources.Load("ParkSet/Levels/Level" + (Global.gCurLevel+1)) )as GameObject;
			parkset.transform.position = centerPos;
			parkset.transform.eulerAngles = centerEuler;
	
			building = UnityEngine.Object.Instantiate(Resources.Load("ParkBuildings/Start/StartBuilding")) as GameObject;
			building.transform.position = centerPos;
			building.transform.eulerAngles = centerEuler;

			// The start lot refills the prev lists from scratch; the end branch below appends to
			// the next lists without clearing them.
			Global.prevcarPosList.Clear();
			Global.prevbusPosList.Clear();
			
			GameObject posmap = UnityEngine.Object.Instantiate(Resources.Load("BackVehiclePos/VehicleStartPos")) as GameObject;
			// The Count child stores the counts in its local position: x is the number of BusPos
			// children and y the number of CarPos children, each cast to int.
			int nbus = (int)posmap.transform.FindChild("Count").localPosition.x;
			for(int n=0; n<nbus; n++)
			{
				VehicleVPos vehiclePos = new VehicleVPos();

				Transform child = posmap.transform.FindChild("BusPos"+n);			
				// Positions are flattened to the ground by zeroing y.
				vehiclePos.pos   = child.transform.position;	vehiclePos.pos.y = 0;
				vehiclePos.euler = child.transform.eulerAngles;

				// A child whose local y scale truncates to 1 is flagged as a spawn position; a
				// scale of 1.9 also counts, 0.9 does not.
				if((int)child.transform.localScale.y == 1)
				{
					vehiclePos.fSpwanpos = true;
				}
				
				Global.prevbusPosList.Add(vehiclePos);
			}
	
			int ncar  = (int)posmap.transform.FindChild("Count").localPosition.y;
			for(int n=0; n<ncar; n++)
			{
				VehicleVPos vehiclePos = new VehicleVPos();
				Transform child = posmap.transform.FindChild("CarPos"+n);			
				vehiclePos.pos   = child.transform.position;	vehiclePos.pos.y = 0;
				vehiclePos.euler = child.transform.eulerAngles;

				if((int)child.transform.localScale.y == 1)
				{
					vehiclePos.fSpwanpos = true;
				}

				Global.prevcarPosList.Add(vehiclePos);
			}	
			UnityEngine.Object.Destroy(posmap);
		}
		else
		{
			map = UnityEngine.Object.Instantiate(Resources.Load("ParkSet/ParkingEnd")) as GameObject;
			map.transform.position = pos;map.transform.eulerAngles = euler;
			Vector3 centerPos = map.transform.FindChild("CenterPos").position;
			Vector3 centerEuler = map.transform.FindChild("CenterPos").eulerAngles;

			recordcampos = map.transform.FindChild("RecordCameraPos").position;
			parkset = UnityEngine.Object.Instantiate(Resources.Load("ParkSet/Levels/Level" + (Global.gCurLevel+1))) as GameObject;
			parkset.transform.position = centerPos;
			parkset.transform.eulerAngles = centerEuler;

			building = UnityEngine.Object.Instantiate(Resources.Load("ParkBuildings/End/EndBuilding")) as GameObject;
			building.transform.position = centerPos;
			building.transform.eulerAngles = centerEuler;

			GameObject posmap = UnityEngine.Object.Instantiate(Resources.Load("BackVehiclePos/VehicleEndPos")) as GameObject;
			// Unlike the start position prefab, this one is placed at the lot's pose before its
			// children are read, so their world positions follow the end lot.
			posmap.transform.position = pos;posmap.transform.eulerAngles = euler;
			int nbus = (int)posmap.transform.FindChild("Count").localPosition.x;
			for(int n=0; n<nbus; n++)
			{
				VehicleVPos vehiclePos = new VehicleVPos();

				Transform child = posmap.transform.FindChild("BusPos"+n);			
				vehiclePos.pos   = child.transform.position;	vehiclePos.pos.y = 0;
				vehiclePos.euler = child.transform.eulerAngles;

				if((int)child.transform.localScale.y == 1)
				{
					vehiclePos.fSpwanpos = true;
				}
				
				Global.nextbusPosList.Add(vehiclePos);
			}
	
			int ncar  = (int)posmap.transform.FindChild("Count").localPosition.y;
			for(int n=0; n<ncar; n++)
			{
				VehicleVPos vehiclePos = new VehicleVPos();
				Transform child = posmap.transform.FindChild("CarPos"+n);			
				vehiclePos.pos   = child.transform.position;	vehiclePos.pos.y = 0;
				vehiclePos.euler = child.transform.eulerAngles;

				if((int)child.transform.localScale.y == 1)
				{
					vehiclePos.fSpwanpos = true;
				}

				Global.nextcarPosList.Add(vehiclePos);
			}	
			UnityEngine.Object.Destroy(posmap);

		}

		UnityEngine.Object[] buses = Resources.LoadAll("ParkBuses");
		// Finds every ParkPos in the scene and keeps this map's own, so an already loaded map gets
		// no buses again.
		GameObject[] ParkPos = GameObject.FindGameObjectsWithTag("ParkPos");

		for(int n = 0; n<ParkPos.Length; n++)
		{
			if(!ParkPos[n].transform.IsChildOf(map.transform) && !ParkPos[n].transform.IsChildOf(parkset.transform))
				continue;
			// Random.Range with int arguments excludes the upper bound, so with 3 assets under
			// ParkBuses bindex is 1, 2 or 3, matching Bus1 to Bus3.
			int bindex = UnityEngine.Random.Range(0, buses.Length) + 1;

			GameObject newbus = UnityEngine.Object.Instantiate(Resources.Load("ParkBuses/Bus" + bindex)) as GameObject;		
			newbus.transform.position = ParkPos[n].transform.position; newbus.transform.eulerAngles = ParkPos[n].transform.eulerAngles;

			parkbusArray.Add(newbus);
		}
			 
	}

	/// <summary>
	/// Destroys everything CreateMap made and empties parkbusArray.
	/// </summary>
	public void RemoveMap()			
	{
		UnityEngine.Object.Destroy(map);
		UnityEngine.Object.Destroy(parkset);
		UnityEngine.Object.Destroy(building);

		for(int n=0; n<parkbusArray.Count; n++)
		{
			GameObject bus = (GameObject)parkbusArray[n];
			UnityEngine.Object.Destroy(bus);
		}

		parkbusArray.Clear();
	}

	public Vector3 GetParkPos()
	{
		// Needs CreateMap to have run, since the main parking rectangle is looked up as a child of
		// the level parking set.
		return parkset.transform.FindChild("MainParkRect").transform.position;
	}

	public Vector3 GetParkEuler()
	{
		return parkset.transform.FindChild("MainParkRect").transform.eulerAngles;
	}
}


public class csMapManager : MonoBehaviour 
{
	
	csGlobal gValue;

	void Start () 
	{
		// Registers this instance globally in Start, before InitStart is called.
		Global.gMapManager = this;
	}
	
	public void InitStart()
	{	
		gValue = this.GetComponent<csGlobal>();
		Global.startMap = new CParkMap();
		Global.startMap.CreateMap(Vector3.zero, Vector3.zero, true);
		gValue.MainBusStartPos   = Global.startMap.GetParkPos();
		gValue.MainBusStartEuler = Global.startMap.GetParkEuler();
		this.transform.position  = gValue.MainBusStartPos;
		this.transform.eulerAngles = gValue.MainBusStartEuler;
		// The end lot goes where the road ends.
		CreateEndMap(Global.gRoadManager.curPos.position, Global.gRoadManager.curPos.eulerAngles);
	}
	 
	
	public void CreateEndMap(Vector3 pos, Vector3 euler)
	{
		// Stores the new lot in Global.endMap and records its parking pose as the main bus's end
		// position.
		Global.endMap = new CParkMap();
		Global.endMap.CreateMap(pos, euler, false);
			
		gValue.MainBusEndPos   = Global.endMap.GetParkPos();
		gValue.MainBusEndEuler = Global.endMap.GetParkEuler();
	}
}
