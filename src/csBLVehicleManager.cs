/*
 * Spawns and steers the background traffic around the player's bus. On the first Update or
 * FixedUpdate it instantiates ConstValue.CMaxVehicleCount random bus prefabs and as many car
 * prefabs, hides them into Global's hide lists and passes placement to Global. On each physics
 * step CheckCollision tells every live car and bus to stop or brake, based on the player's bus and
 * the vehicle ahead of it in its list; MoveVehicle is then called on each. One helper object,
 * tempCalcPos, is reused to express the bus and the leading vehicle in the local frame of the
 * vehicle being checked.
 */
using UnityEngine;
using System.Collections;

public class csBLVehicleManager : MonoBehaviour {
	
	/// <summary>
	/// Instantiated helper whose children "target" and "target1" are placed on the bus and on the
	/// leading vehicle, so their localPosition.z tells whether each lies ahead of the checked
	/// vehicle.
	/// </summary>
	Transform tempCalcPos;
	Transform tempMainTargetPos;
	Transform tempForwardTargetPos;
	
	
	int curDataNum = -1;
	int prevDataNum = -1;
	
	bool CalcEnded = true;
	
	int vehicleCount;
	/// <summary>
	/// Guards InitStart so traffic is spawned once; whichever of Update or FixedUpdate runs first
	/// does the spawning and skips the rest of that call.
	/// </summary>
	bool fInited;
	
	csBLGlobal gValue;
	csBLSound gSound;
	csBLScore gScore;
	
	Transform tempFRect;
	Transform usedTempT;
	
	Transform targetpos1;
	Transform targetpos2;
	Transform targetpos3;
	Transform targetpos4;
	Transform targetpos5;
	Transform targetpos6;
	
	Transform realtargetpos;
	Transform calctargetpos;
	
	float movetimes;
	float gMoveTimes;
	
	
	bool fCalcOrder;
	
	
	
	int curMainDataNum;
	
	
	ArrayList curMainDataList;
	csVehicleRecordData curData;
	
	int minNearCarNum;
	int minNearBusNum;
	
	/// <summary>
	/// The GameObject holding this component, used as the player's bus in every distance check.
	/// </summary>
	GameObject MainBusGO;
	
	
	
	
	
	
	
	
	
	// Use this for initialization
	void Start () {
		
		gValue = this.GetComponent<csBLGlobal>();
		gSound = this.GetComponent<csBLSound>();
		gScore = this.GetComponent<csBLScore>();
		
		MainBusGO = transform.gameObject;
		
		GameObject obj = (Instantiate(Resources.Load("Prefabs/tempCalcPos")) as GameObject);
		tempCalcPos = obj.transform;
		tempMainTargetPos = tempCalcPos.FindChild("target");
		tempForwardTargetPos = tempCalcPos.FindChild("target1");
		
	}

	public void InitStart()
	{
		
		if ( fInited)
			return;
		fInited = true;
		
		
		
		gValue = this.GetComponent<csBLGlobal>();
		gSound = this.GetComponent<csBLSound>();
		gScore = this.GetComponent<csBLScore>();
		
		Object[] BackBusPrefs = Resources.LoadAll("BackBuses");
		Object[] BackCarPrefs = Resources.LoadAll("BackCars");
		
		Global.liveBusList.Clear();
		Global.liveCarList.Clear();
		
		Global.hideBusList.Clear();
		Global.hideCarList.Clear();
		
		// Random.Range with int bounds excludes the upper bound, so with 4 prefabs in BackBuses
		// the index runs 1 to 4 and loads Bus1 to Bus4; prefab names must be numbered from 1
		// without gaps.
		for (int i = 0 ; i < ConstValue.CMaxVehicleCount ; i ++ )
		{
			int vehiclenum = UnityEngine.Random.Range(0, BackBusPrefs.Length)+1;
			GameObject obj = (Instantiate(Resources.Load("BackBuses/Bus" + vehiclenum.ToString())) as GameObject);
			obj.GetComponent<csVehicleMove1>().Hide();
			Global.hideBusList.Add(obj);
			
			
			vehiclenum = UnityEngine.Random.Range(0, BackCarPrefs.Length)+1;
			GameObject carObj = (Instantiate(Resources.Load("BackCars/Car" + vehiclenum.ToString())) as GameObject);
			carObj.GetComponent<csVehicleMove1>().Hide();
			Global.hideCarList.Add(carObj);
			
		}
		
		Global.SortVPos();

		Global.SetAccelerV(-1);
		
		Global.SetAccelerV(0);
		Global.SetAccelerV(1);
			
			
		Global.PlaceVehicles(-1);
		Global.PlaceVehicles(0);
		Global.PlaceVehicles(1);
	}
	
	public void InitRecordVehicles()
	{
		
	}
	
	void FixedUpdate()
	{
	
		if ( !fInited)
		{
			InitStart();
			return;
		}
		// Once the bonus level is done, neither collision checks nor movement run, so the traffic
		// freezes.
		if (gValue.fBonousLevelDone )
			return;
		
		CheckCollision();
		
		// Movement runs after CheckCollision, so each vehicle moves with the stop or brake decided
		// in this same step.
		for ( int i = 0 ; i < Global.liveCarList.Count ; i ++ )
		{
			GameObject obj =
				(GameObject)Global.liveCarList[i];
			obj.GetComponent<csVehicleMove1>().MoveVehicle();
		}
		for ( int i = 0 ; i < Global.liveBusList.Count ; i ++ )
		{
			GameObject obj =
				(GameObject)Global.liveBusList[i];
			obj.GetComponent<csVehicleMove1>().MoveVehicle();
		}
	}
	
	void Update () {
		if ( !fInited)
		{
			InitStart();
			return;
		}
	
		
	}
	
	/// <summary>
	/// For each vehicle the rules are tried in a fixed order, and the first match wins via
	/// continue: overlapping the bus or the leader stops it, then stop distance is checked, then
	/// brake distance. Cars react to the bus only on ROADL and buses only on ROADR. Both react on
	/// ParkGround, where only the stop rule applies.
	/// </summary>
	void CheckCollision()
	{
		for ( int i = 0 ;i < Global.liveCarList.Count ; i ++ )
		{
			GameObject obj =
				(GameObject)Global.liveCarList[i];
			// The vehicle ahead is the next list entry, wrapping around: with 5 cars, car 4
			// follows car 0. With one car the vehicle is its own leader, hence the Count > 1
			// checks below.
			int forwardobjnum = (i + 1 + Global.liveCarList.Count) % Global.liveCarList.Count;
			
			GameObject forwardobj =
				(GameObject)Global.liveCarList[forwardobjnum];
			
			Vector3 lastpos = obj.transform.position;
			Vector3 forwardpos = forwardobj.transform.position;
			
			Vector3 mainPos = MainBusGO.transform.position;
			
			
			// The parent's pose is set first and the children's world poses after it, so the
			// children's local coordinates relate the bus and the leader to this vehicle.
			tempCalcPos.position = obj.transform.position;
			tempCalcPos.eulerAngles = obj.transform.eulerAngles;
			tempMainTargetPos.position = MainBusGO.transform.position;
			tempMainTargetPos.eulerAngles = MainBusGO.transform.eulerAngles;
			tempForwardTargetPos.position = forwardobj.transform.position;
			tempForwardTargetPos.eulerAngles = forwardobj.transform.eulerAngles;
			
			if ( InSameDist(lastpos, mainPos))
			{
				obj.GetComponent<csVehicleMove1>().Stop();
				continue;
			}
			if ( Global.liveCarList.Count > 1 && InSameDist(lastpos, forwardpos))
			{
				obj.GetComponent<csVehicleMove1>().Stop();
				continue;
			}
			
			
			if ( Global.curOnRoad == "ROADL")
			{
				
				// localPosition.z > 0 means the bus is in front of this vehicle along its forward
				// axis; a bus behind it is ignored.
				if ( tempMainTargetPos.localPosition.z > 0.0f )
				{
					if ( InStopDist(lastpos, MainBusGO.transform.position) )
					{
						obj.GetComponent<csVehicleMove1>().Stop();
						continue;
					}
				}
			}
			if ( Global.liveCarList.Count > 1 )
			{
				if ( InStopDist(lastpos, forwardpos))
				{
					if ( tempForwardTargetPos.localPosition.z  > 0.0f )
					{
						
						obj.GetComponent<csVehicleMove1>().Stop();
						continue;
					}
				}
			}
			if ( Global.curOnRoad == "ParkGround")
			{
				
				if ( tempMainTargetPos.localPosition.z > 0.0f )
				{
					if ( InStopDist(lastpos, MainBusGO.transform.position) )
					{
						obj.GetComponent<csVehicleMove1>().Stop();
						continue;
					}
				}
			}
			if ( Global.curOnRoad == "ROADL")
			{
				
				if ( tempMainTargetPos.localPosition.z > 0.0f )
				{
					if ( InBrakeDist(lastpos, MainBusGO.transform.position) )
					{
						// Brake receives the speed of whatever the vehicle is closing on: the
						// bus's curSpeed_h here, the leader's curSpeed_h in the forward check
						// below.
						obj.GetComponent<csVehicleMove1>().Brake(gValue.curSpeed_h);
						continue;
					}
				}
			}
			if ( Global.liveCarList.Count > 1 )
			{
				if ( InBrakeDist(lastpos, forwardpos))
				{
					if ( tempForwardTargetPos.localPosition.z > 0.0f )
					{
						obj.GetComponent<csVehicleMove1>().Brake(forwardobj.GetComponent<csVehicleMove1>().curSpeed_h);
					}
				}
			}
		}
		
		for ( int i = 0 ;i < Global.liveBusList.Count ; i ++ )
		{
			GameObject obj =
				(GameObject)Global.liveBusList[i];
			int forwardobjnum = (i + 1 + Global.liveBusList.Count) % Global.liveBusList.Count;
			
			GameObject forwardobj =
				(GameObject)Global.liveBusList[forwardobjnum];
			Vector3 lastpos = obj.transform.position;
			Vector3 forwardpos = forwardobj.transform.position;
			Vector3 mainPos = MainBusGO.transform.position;
			
			tempCalcPos.position = obj.transform.position;
			tempCalcPos.eulerAngles = obj.transform.eulerAngles;
			tempMainTargetPos.position = MainBusGO.transform.position;
			tempMainTargetPos.eulerAngles = MainBusGO.transform.eulerAngles;
			tempForwardTargetPos.position = forwardobj.transform.position;
			tempForwardTargetPos.eulerAngles = forwardobj.transform.eulerAngles;
			
			if ( InSameDist(lastpos, mainPos))
			{
				obj.GetComponent<csVehicleMove1>().Stop();
				continue;
			}
			if ( Global.liveBusList.Count > 1 && InSameDist(lastpos, forwardpos))
			{
				obj.GetComponent<csVehicleMove1>().Stop();
				continue;
			}
			
			
			if ( Global.curOnRoad == "ROADR")
			{
				
				if ( tempMainTargetPos.localPosition.z > 0.0f )
				{
					if ( InStopDist(lastpos, MainBusGO.transform.position) )
					{
						obj.GetComponent<csVehicleMove1>().Stop();
						continue;
					}
				}
			}
			if ( Global.liveBusList.Count > 1 )
			{
				if ( InStopDist(lastpos, forwardpos))
				{
					if ( tempForwardTargetPos.localPosition.z  > 0.0f )
					{
						
						obj.GetComponent<csVehicleMove1>().Stop();
						continue;
					}
				}
			}
			
			if ( Global.curOnRoad == "ParkGround")
			{
				
				if ( tempMainTargetPos.localPosition.z > 0.0f )
				{
					if ( InStopDist(lastpos, MainBusGO.transform.position) )
					{
						obj.GetComponent<csVehicleMove1>().Stop();
						continue;
					}
				}
			}
			if ( Global.curOnRoad == "ROADR")
			{
				
				if ( tempMainTargetPos.localPosition.z > 0.0f )
				{
					if ( InBrakeDist(lastpos, MainBusGO.transform.position) )
					{
						obj.GetComponent<csVehicleMove1>().Brake(gValue.curSpeed_h);
						continue;
					}
				}
			}
			if ( Global.liveBusList.Count > 1 )
			{
				if ( InBrakeDist(lastpos, forwardpos))
				{
					if ( tempForwardTargetPos.localPosition.z > 0.0f )
					{
						obj.GetComponent<csVehicleMove1>().Brake(forwardobj.GetComponent<csVehicleMove1>().curSpeed_h);
					}
				}
			}
		}
	}
	bool InSameDist(Vector3 orgin, Vector3 target)
	{
		float dist = Vector3.Distance( orgin, target);
		
		// Under 0.1 units the two positions count as overlapping, which stops the vehicle whatever
		// its direction.
		if ( dist < 0.1f )
		{
			return true;
		}
		return false;
	
	}
	bool InStopDist(Vector3 origin, Vector3 target)
	{
		float dist = Vector3.Distance( origin, target);
		if ( dist < ConstValue.StopDist )
		{
			return true;
		}
		return false;
	}
	
	bool InBrakeDist(Vector3 origin, Vector3 target)
	{
		float dist = Vector3.Distance(origin, target);
		if ( dist < ConstValue.BrakeDist)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Revolutions per minute for a wheel of the given radius, computed as v / (2πr) revolutions
	/// per second times 60. For example, r = 0.5 and v = 10 give about 3.18 per second, or 191 rpm.
	/// </summary>
	public float GetRPM_s(float radius, float v_s)
	{
		float per_s = v_s / (Mathf.PI * 2.0f * radius);
		float rpm_s = per_s * 60.0f;
		return rpm_s;
	}
	
	/// <summary>
	/// The factor 3.6 converts metres per second to kilometres per hour, so 10 becomes 36;
	/// GetSecondSpeed divides by it to convert back.
	/// </summary>
	float GetHourSpeed(float secondspeed)
	{
		return secondspeed * 3.6f;
	}
	
	float GetSecondSpeed(float hourspeed)
	{
		return hourspeed / 3.6f;
	}
}
