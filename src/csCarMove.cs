/*
 * Runs background traffic: InitVehicles spawns cars and buses from Resources on randomly chosen
 * route points, then each cycle decides for each vehicle whether to follow its route, follow a
 * vehicle ahead or stop, and moves it. Route points are tagged scene objects whose transforms
 * carry data: localScale.z is the point number, localScale.y a turn code, position.y a speed in
 * km/h, and a localEulerAngles.x of exactly 1 marks a spawn point. Each vehicle's EndPos child
 * holds its next route point, current speed and turn code. Its TempPos child holds the decision
 * that MoveVehicles writes and CalcAndMoveVehicle reads. InitVehicles must run before Update does
 * anything; Update then starts MoveVehicles as a coroutine that spreads the look-ahead over
 * frames, and CalcAndMoveVehicle hands arrivals to CheckAndMoveNext.
 */
using UnityEngine;
using System.Collections;

public class csCarMove : MonoBehaviour
{

	private csGlobal gValue;
	/// <summary>
	/// Filled in InitVehicles in order of point number, so CheckAndMoveNext can use a point number
	/// directly as a list index.
	/// </summary>
	private ArrayList CarPosList = new ArrayList ();			//存储车辆位置客车
	private ArrayList BusPosList = new ArrayList ();			//存储车辆位置大客车
	private int vehicleCount;									//车辆数量
	/// <summary>
	/// Index i pairs with CarObjList[i].
	/// </summary>
	private ArrayList CarPosNumList = new ArrayList ();		//存储客车行进点位置编号
	private ArrayList BusPosNumList = new ArrayList ();		//存储大客车行进点位置编号

	/// <summary>
	/// Spawn-eligible point numbers; entries are removed as they are handed out, so each can be
	/// used once.
	/// </summary>
	private ArrayList EnableCarSpwanPosNumList = new ArrayList ();
	private ArrayList EnableBusSpwanPosNumList = new ArrayList ();

	private ArrayList CarTypeNumList = new ArrayList ();		//小车小人类型编号
	private ArrayList BusTypeNumList = new ArrayList ();		//大车小人类型编号
	/// <summary>
	/// Car i and bus i are handled together in each pass of MoveVehicles.
	/// </summary>
	private ArrayList CarObjList = new ArrayList ();			//小车小人对象
	private ArrayList BusObjList = new ArrayList ();			//大车小人对象
	private bool VehiclesInited;
	private float wheelRadius = 0.5f;							//轮子半径
	private GameObject MainBusGO;
	/// <summary>
	/// Cleared by MoveVehicles when a cycle starts and set again when it ends; Update uses it to
	/// choose between starting a cycle and only adding time.
	/// </summary>
	private bool CalcEnded = true;								//角色转向计算结束
	/// <summary>
	/// Shared probe object; its children serve as scratch points for converting positions into a
	/// vehicle's frame.
	/// </summary>
	private Transform tempFRect;								//相遇检测矩形
	private Transform usedTempT;
	private float movetimes;
	/// <summary>
	/// Time elapsed over the current cycle, used for every vehicle's move at the end of that cycle.
	/// </summary>
	private float gMoveTimes;

	// Use this for initialization
	void Start ()
	{
		gValue = GetComponent<csGlobal> ();
	}

	public void InitVehicles ()
	{
		// Fetched here as well, so this method works even when called before Start.
		gValue = GetComponent<csGlobal> ();
		vehicleCount = gValue.VehicleCount;							//获取车辆数量
		// The loops below use this fixed count of 5 for both cars and buses, not the value just
		// read.
		vehicleCount = 5;
		// Only the first object tagged MainBus is kept; with none, MainBusGO stays null and the
		// look-ahead skips it.
		GameObject[] mgos = GameObject.FindGameObjectsWithTag ("MainBus");		//获取大客车
		if (mgos.Length > 0) {
			MainBusGO = mgos [0];
		}
		Object[] carres = Resources.LoadAll ("BackCars");
		int carrescount = carres.Length;
		Object[] busres = Resources.LoadAll ("BackBuses");
		int busrescount = busres.Length;
		for (int i=0; i<vehicleCount; i++) {
			// Picks a prefab number from 1 to carrescount. For example, 3 car resources, a random
			// 2 and clock second 40 give (2+40)%3+1 = 1, so BackCars/Car1 is loaded. With no
			// resources, the integer modulo by zero throws.
			int cartype = (Random.Range (0, carrescount) + System.DateTime.Now.Second) % carrescount + 1;
			CarTypeNumList.Add (cartype);
			Debug.Log ("CarName:BackCars/Car" + cartype.ToString ());
			// Each vehicle starts at the origin and is moved onto its spawn point further down.
			GameObject gocar = Instantiate (Resources.Load ("BackCars/Car" + cartype.ToString ()), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
			CarObjList.Add (gocar);

			int bustype = (Random.Range (0, busrescount) + System.DateTime.Now.Second) % busrescount + 1;
			Debug.Log ("BusName:BackBuses/Bus" + bustype.ToString ());
			BusTypeNumList.Add (bustype);
			GameObject gobus = Instantiate (Resources.Load ("BackBuses/Bus" + bustype.ToString ()), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
			BusObjList.Add (gobus);
		}

		GameObject[] goCarPos = GameObject.FindGameObjectsWithTag ("CarPos");			//获取到所有车辆的Pos参数
		// Orders the points: pass i takes the first object whose localScale.z truncates to i. The
		// list index therefore equals the point number as long as each number from 0 to N-1 occurs
		// once; a missing number shifts later entries down.
		for (int i=0; i<goCarPos.Length; i++) {
			foreach (GameObject go in goCarPos) {
				if ((int)go.transform.localScale.z == i) {
					CarPosList.Add (go);
					break;
				}
			}
		}
		GameObject[] goBusPos = GameObject.FindGameObjectsWithTag ("BusPos");			//获取到所有大车的Pos参数
		for (int i=0; i<goBusPos.Length; i++) {
			foreach (GameObject go in goBusPos) {
				if ((int)go.transform.localScale.z == i) {
					BusPosList.Add (go);
					break;
				}
			}
		}

		foreach (GameObject go in CarPosList) {
			// Exact float comparison, so only points whose x rotation is exactly 1 can spawn
			// vehicles.
			if (go.transform.localEulerAngles.x == 1) {
				EnableCarSpwanPosNumList.Add ((int)go.transform.localScale.z);					//添加随机生成点
			}
		}
		foreach (GameObject go in BusPosList) {
			if (go.transform.localEulerAngles.x == 1) {
				EnableBusSpwanPosNumList.Add ((int)go.transform.localScale.z);				//添加随机生成大客车点
			}
		}

		// Draws spawn points without replacement, so no two cars and no two buses start on the
		// same point. With fewer than 5 eligible points the list empties, and the next modulo
		// divides by zero and throws.
		for (int i=0; i<vehicleCount; i++) {					//生成随机的可用点					
			int tempnum = (Random.Range (0, EnableCarSpwanPosNumList.Count) + System.DateTime.Now.Second) % EnableCarSpwanPosNumList.Count;
			CarPosNumList.Add (EnableCarSpwanPosNumList [tempnum]);
			EnableCarSpwanPosNumList.RemoveAt (tempnum);

			tempnum = (Random.Range (0, EnableBusSpwanPosNumList.Count) + System.DateTime.Now.Second) % EnableBusSpwanPosNumList.Count;
			BusPosNumList.Add (EnableBusSpwanPosNumList [tempnum]);
			EnableBusSpwanPosNumList.RemoveAt (tempnum);
		}

		// Declared outside the vehicle loop, so when no point matches, a value left from the
		// previous vehicle is written into EndPos.
		float startspeed = 0;
		float turncode = 0;
		for (int i=0; i<vehicleCount; i++) {
			GameObject cargo = (GameObject)CarObjList [i];
			int carposnum = (int)CarPosNumList [i];
			foreach (GameObject go in goCarPos) {
				// The next index is carposnum + 1. For the last point this index has no matching
				// object, so only the scale is written.
				int nextnum = carposnum + 1;
				// The vehicle is placed on its spawn point at height 0, facing the point's yaw.
				// The point's height is taken as its starting speed in km/h.
				if ((int)go.transform.localScale.z == carposnum) {
					cargo.transform.position = new Vector3 (go.transform.position.x, 0, go.transform.position.z);
					cargo.transform.eulerAngles = new Vector3 (0, go.transform.eulerAngles.y, 0);
					startspeed = go.transform.position.y;
				}
				// EndPos local fields serve as storage rather than as an offset: localPosition
				// holds the next point's world position (whose y is the target speed), and
				// localEulerAngles holds that point's heading.
				if ((int)go.transform.localScale.z == carposnum + 1) {
					cargo.transform.FindChild ("EndPos").localPosition = go.transform.position;
					cargo.transform.FindChild ("EndPos").localEulerAngles = go.transform.eulerAngles;
					turncode = go.transform.localScale.y;
				}
				// Written on every iteration, so the value left after the loop is (start speed,
				// turn code, next point number), the layout that CalcAndMoveVehicle and
				// MoveVehicles read back.
				cargo.transform.FindChild ("EndPos").localScale = new Vector3 (startspeed, turncode, nextnum);
			}

			GameObject busgo = (GameObject)BusObjList [i];
			int busposnum = (int)BusPosNumList [i];
			foreach (GameObject go in goBusPos) {
				int nextnum = busposnum + 1;
				if ((int)go.transform.localScale.z == busposnum) {
					busgo.transform.position = new Vector3 (go.transform.position.x, 0, go.transform.position.z);
					busgo.transform.eulerAngles = new Vector3 (0, go.transform.eulerAngles.y, 0);
					startspeed = go.transform.position.y;
				}
				if ((int)go.transform.localScale.z == busposnum + 1) {
					busgo.transform.FindChild ("EndPos").localPosition = go.transform.position;
					busgo.transform.FindChild ("EndPos").localEulerAngles = go.transform.eulerAngles;
					turncode = go.transform.localScale.y;
				}
				busgo.transform.FindChild ("EndPos").localScale = new Vector3 (startspeed, turncode, nextnum);
			}
		}
		// One shared probe; MoveVehicles and CalcAndMoveVehicle move its child points around as
		// scratch positions.
		GameObject tempcolrect = Instantiate (Resources.Load ("CollitionRect/ForwardRect"), new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		tempFRect = tempcolrect.transform;
		// Only from here on does Update start running cycles.
		VehiclesInited = true;
	}

	void Update ()
	{
		if (!VehiclesInited) {
			return;
		}

		// While a cycle is running, the call below only adds this frame's time to gMoveTimes. A
		// new cycle starts once the previous one has set CalcEnded.
		if (CalcEnded) {
			StartCoroutine (CalcVehiclesMoving (Time.deltaTime));
		} else {
			CalcVehiclesMoving (Time.deltaTime);
		}
	}

	/// <summary>
	/// Not an iterator (it uses return, not yield), so its body runs at once on every call. With
	/// five pairs and 0.02 s frames, frame 1 starts the cycle with 0.02 and frames 2 to 6 add 0.02
	/// each. The move in frame 6 then uses 0.12 s, so each frame's time is counted exactly once.
	/// </summary>
	IEnumerator CalcVehiclesMoving (float deltaTime)
	{
		if (CalcEnded) {
			gMoveTimes = deltaTime;
			// Calling the iterator only creates it; StartCoroutine in Update then runs it up to
			// its first yield within this frame.
			return MoveVehicles ();
		} else {
			gMoveTimes += deltaTime;
		}
		return null;
	}

	/// <summary>
	/// 移动所有车辆
	/// </summary>
	/// <returns>The vehicles.</returns>
	IEnumerator MoveVehicles ()
	{
		// Cleared first so that Update stops starting new cycles until this one finishes.
		CalcEnded = false;
		// One car and one bus per frame: the yield at the end of each pass spreads the look-ahead
		// over vehicleCount frames. All moves happen together in the frame after the last pass.
		for (int i=0; i<vehicleCount; i++) {
			// Only vehicles closer than 30 units in the x-z plane can become the leader, and the
			// nearest one found wins.
			float mindist = 30.0f;
		
			float dist = mindist;
			float verticaldist = 0;
			GameObject targetgo = null;
			bool result = false;
			int rotDirect = 0;
			Vector3 vecTempPos = new Vector3 (0, 0, 0);

			Transform targetpos1, targetpos2, targetpos3, targetpos4, targetpos5, targetpos6, realtargetpos, calctargetpos;
			targetpos1 = tempFRect.FindChild ("Target1");
			targetpos2 = tempFRect.FindChild ("Target2");
			targetpos3 = tempFRect.FindChild ("Target3");
			targetpos4 = tempFRect.FindChild ("Target4");
			targetpos5 = tempFRect.FindChild ("Target5");
			targetpos6 = tempFRect.FindChild ("Target6");
			realtargetpos = tempFRect.FindChild ("RealTarget");
			calctargetpos = tempFRect.FindChild ("CalcTarget");
			GameObject cargo = (GameObject)CarObjList [i];
			// Turn code minus 1: a code of 0 gives -1, 1 gives 0 and 2 gives +1.
			rotDirect = (int)(cargo.transform.FindChild ("EndPos").localScale.y - 1);									//获取旋转方向
			// Probe frame: the car's front-left collision point, using the car's yaw.
			tempFRect.position = cargo.transform.FindChild ("CollFLPos").position;
			tempFRect.eulerAngles = new Vector3 (0, cargo.transform.eulerAngles.y, 0);
			if (MainBusGO) {
				Transform FLpos = MainBusGO.transform.FindChild ("FLPos");
				Transform FRpos = MainBusGO.transform.FindChild ("FRPos");
				Transform BLpos = MainBusGO.transform.FindChild ("BLPos");
				Transform BRpos = MainBusGO.transform.FindChild ("BRPos");
				Transform CFPos = MainBusGO.transform.FindChild ("CFPos");
				Transform CBPos = MainBusGO.transform.FindChild ("CBPos");
				targetpos1.position = FLpos.position;
				targetpos2.position = FRpos.position;
				targetpos3.position = BLpos.position;
				targetpos4.position = BRpos.position;
				targetpos5.position = CFPos.position;
				targetpos6.position = CBPos.position;
				realtargetpos.position = MainBusGO.transform.position;
				// Moving the parent to the origin unrotated carries its children along. Their
				// world positions now read as coordinates in the frame the parent held when they
				// were set, which PosInForwardRect and verticaldist rely on.
				tempFRect.eulerAngles = new Vector3 (0, 0, 0);
				tempFRect.position = new Vector3 (0, 0, 0);
				// The other vehicle counts as ahead if any corner, its front or back centre, or
				// its pivot lies inside the rectangle.
				if (PosInForwardRect (targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)) {
					dist = Mathf.Sqrt ((cargo.transform.position.x - MainBusGO.transform.position.x) * (cargo.transform.position.x - MainBusGO.transform.position.x) + (cargo.transform.position.z - MainBusGO.transform.position.z) * (cargo.transform.position.z - MainBusGO.transform.position.z));
					if (mindist > dist) {
						targetgo = MainBusGO;
						mindist = dist;
						// Forward distance of the other vehicle's pivot, read in the probe frame.
						verticaldist = realtargetpos.position.z;
						result = true;
					}
				}
			}
		
			for (int j=0; j<vehicleCount; j++) {
				GameObject go = (GameObject)CarObjList [j];
				// Skips the car itself, which is recognised by having the same tag and the same
				// position.
				if (go.tag == cargo.tag && go.transform.position == cargo.transform.position) {
					continue;
				}
				Transform FLpos = go.transform.FindChild ("FLPos");
				Transform FRpos = go.transform.FindChild ("FRPos");
				Transform BLpos = go.transform.FindChild ("BLPos");
				Transform BRpos = go.transform.FindChild ("BRPos");
				Transform CFPos = go.transform.FindChild ("CFPos");
				Transform CBPos = go.transform.FindChild ("CBPos");
				targetpos1.position = FLpos.position;
				targetpos2.position = FRpos.position;
				targetpos3.position = BLpos.position;
				targetpos4.position = BRpos.position;
				targetpos5.position = CFPos.position;
				targetpos6.position = CBPos.position;
				realtargetpos.position = go.transform.position;
				tempFRect.eulerAngles = new Vector3 (0, 0, 0);
				tempFRect.position = new Vector3 (0, 0, 0);

				if (PosInForwardRect (targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)) {
					dist = Mathf.Sqrt ((cargo.transform.position.x - go.transform.position.x) * (cargo.transform.position.x - go.transform.position.x) + (cargo.transform.position.z - go.transform.position.z) * (cargo.transform.position.z - go.transform.position.z));
					if (mindist > dist) {
						targetgo = go;
						mindist = dist;
						verticaldist = realtargetpos.position.z;
						result = true;
					}
				}
			}
			for (int j=0; j<vehicleCount; j++) {
				GameObject go = (GameObject)BusObjList [j];
				Transform FLpos = go.transform.FindChild ("FLPos");
				Transform FRpos = go.transform.FindChild ("FRPos");
				Transform BLpos = go.transform.FindChild ("BLPos");
				Transform BRpos = go.transform.FindChild ("BRPos");
				Transform CFPos = go.transform.FindChild ("CFPos");
				Transform CBPos = go.transform.FindChild ("CBPos");
				targetpos1.position = FLpos.position;
				targetpos2.position = FRpos.position;
				targetpos3.position = BLpos.position;
				targetpos4.position = BRpos.position;
				targetpos5.position = CFPos.position;
				targetpos6.position = CBPos.position;
				realtargetpos.position = go.transform.position;
				tempFRect.eulerAngles = new Vector3 (0, 0, 0);
				tempFRect.position = new Vector3 (0, 0, 0);
				if (PosInForwardRect (targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)) {
					dist = Mathf.Sqrt ((cargo.transform.position.x - go.transform.position.x) * (cargo.transform.position.x - go.transform.position.x) + (cargo.transform.position.z - go.transform.position.z) * (cargo.transform.position.z - go.transform.position.z));
					if (mindist > dist) {
						targetgo = go;
						mindist = dist;
						verticaldist = realtargetpos.position.z;
						result = true;
					}
				}
			}

			// The decision goes into TempPos. Zero means keep following the route. The car's own
			// x-z with y 0 means stop. Anything else is a point to drive to, with the leader's
			// speed in y.
			if (result) {
				// A leader 15 units ahead or closer makes the car stop.
				if (verticaldist > 15) {
					if (rotDirect != 0) {
						vecTempPos = new Vector3 (0, 0, 0);
					}

					// If the route point comes before the gap would close, the car keeps following
					// its route. With a leader 25 ahead, a route point 8 away gives 8 < 10, so the
					// route is kept; 12 away gives a follow point 10 ahead.
					if (GetToEndDistance (cargo) < verticaldist - 15) {

						vecTempPos = new Vector3 (0, 0, 0);
					} else {
						// Set while the probe sits at the origin unrotated, then the probe is
						// moved onto the car. The child therefore ends up 2 to the right of the
						// car's collision point and verticaldist - 15 ahead of it, in world space.
						calctargetpos.position = new Vector3 (2, 0, verticaldist - 15);
						tempFRect.position = cargo.transform.FindChild ("CollFLPos").position;
						tempFRect.eulerAngles = cargo.transform.eulerAngles;
						if (targetgo) {
							if (targetgo.tag == "MainBus") {
								// The follow speed is the main bus's current speed from its
								// csGlobal; for any other leader it is that leader's current speed
								// from its EndPos scale x. Both are in km/h.
								vecTempPos = new Vector3 (calctargetpos.position.x, targetgo.GetComponent<csGlobal> ().curSpeed_h, calctargetpos.position.z);
							} else {
								vecTempPos = new Vector3 (calctargetpos.position.x, targetgo.transform.FindChild ("EndPos").localScale.x, calctargetpos.position.z);
							}
						}
					}
				} else {
					vecTempPos = new Vector3 (cargo.transform.position.x, 0, cargo.transform.position.z);
				}
			}
			// Always written, so a car with no leader gets zero and follows its route.
			cargo.transform.FindChild ("TempPos").localPosition = vecTempPos;
			// Reset for the bus pass; verticaldist is only read again once result has been set
			// anew.
			vecTempPos = new Vector3 (0, 0, 0);
			targetgo = null;
			result = false;
			mindist = 30.0f;
			GameObject busgo = (GameObject)BusObjList [i];
			rotDirect = (int)(busgo.transform.FindChild ("EndPos").localScale.y - 1);									//获取旋转方向
			tempFRect.position = busgo.transform.FindChild ("CollFLPos").position;
			tempFRect.eulerAngles = new Vector3 (0, busgo.transform.eulerAngles.y, 0);
			if (MainBusGO) {
				Transform FLpos = MainBusGO.transform.FindChild ("FLPos");
				Transform FRpos = MainBusGO.transform.FindChild ("FRPos");
				Transform BLpos = MainBusGO.transform.FindChild ("BLPos");
				Transform BRpos = MainBusGO.transform.FindChild ("BRPos");
				Transform CFPos = MainBusGO.transform.FindChild ("CFPos");
				Transform CBPos = MainBusGO.transform.FindChild ("CBPos");
				targetpos1.position = FLpos.position;
				targetpos2.position = FRpos.position;
				targetpos3.position = BLpos.position;
				targetpos4.position = BRpos.position;
				targetpos5.position = CFPos.position;
				targetpos6.position = CBPos.position;
				realtargetpos.position = MainBusGO.transform.position;
				tempFRect.eulerAngles = new Vector3 (0, 0, 0);
				tempFRect.position = new Vector3 (0, 0, 0);
				if (PosInForwardRect (targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)) {
					dist = Mathf.Sqrt ((busgo.transform.position.x - MainBusGO.transform.position.x) * (busgo.transform.position.x - MainBusGO.transform.position.x) + (busgo.transform.position.z - MainBusGO.transform.position.z) * (busgo.transform.position.z - MainBusGO.transform.position.z));
					if (mindist > dist) {
						targetgo = MainBusGO;
						mindist = dist;
						verticaldist = realtargetpos.position.z;
						result = true;
					}
				}
			}
			for (int j=0; j<vehicleCount; j++) {
				GameObject go = (GameObject)CarObjList [j];
				Transform FLpos = go.transform.FindChild ("FLPos");
				Transform FRpos = go.transform.FindChild ("FRPos");
				Transform BLpos = go.transform.FindChild ("BLPos");
				Transform BRpos = go.transform.FindChild ("BRPos");
				Transform CFPos = go.transform.FindChild ("CFPos");
				Transform CBPos = go.transform.FindChild ("CBPos");
				targetpos1.position = FLpos.position;
				targetpos2.position = FRpos.position;
				targetpos3.position = BLpos.position;
				targetpos4.position = BRpos.position;
				targetpos5.position = CFPos.position;
				targetpos6.position = CBPos.position;
				realtargetpos.position = go.transform.position;
				tempFRect.eulerAngles = new Vector3 (0, 0, 0);
				tempFRect.position = new Vector3 (0, 0, 0);
				if (PosInForwardRect (targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)) {
					dist = Mathf.Sqrt ((busgo.transform.position.x - go.transform.position.x) * (busgo.transform.position.x - go.transform.position.x) + (busgo.transform.position.z - go.transform.position.z) * (busgo.transform.position.z - go.transform.position.z));
					if (mindist > dist) {
						targetgo = go;
						mindist = dist;
						verticaldist = realtargetpos.position.z;
						result = true;
					}
				}
			}
			for (int j=0; j<vehicleCount; j++) {
				GameObject go = (GameObject)BusObjList [j];
				if (go.tag == busgo.tag && go.transform.position == busgo.transform.position) {
					continue;
				}
				Transform FLpos = go.transform.FindChild ("FLPos");
				Transform FRpos = go.transform.FindChild ("FRPos");
				Transform BLpos = go.transform.FindChild ("BLPos");
				Transform BRpos = go.transform.FindChild ("BRPos");
				Transform CFPos = go.transform.FindChild ("CFPos");
				Transform CBPos = go.transform.FindChild ("CBPos");
				targetpos1.position = FLpos.position;
				targetpos2.position = FRpos.position;
				targetpos3.position = BLpos.position;
				targetpos4.position = BRpos.position;
				targetpos5.position = CFPos.position;
				targetpos6.position = CBPos.position;
				realtargetpos.position = go.transform.position;
				tempFRect.eulerAngles = new Vector3 (0, 0, 0);
				tempFRect.position = new Vector3 (0, 0, 0);
				if (PosInForwardRect (targetpos1.position, targetpos2.position, targetpos3.position, targetpos4.position, targetpos5.position, targetpos6.position, realtargetpos.position)) {
					dist = Mathf.Sqrt ((busgo.transform.position.x - go.transform.position.x) * (busgo.transform.position.x - go.transform.position.x) + (busgo.transform.position.z - go.transform.position.z) * (busgo.transform.position.z - go.transform.position.z));
					Debug.Log ("Busdist:" + dist.ToString ());
					if (mindist > dist) {
						targetgo = go;
						mindist = dist;
						verticaldist = realtargetpos.position.z;
						result = true;
					}
				}
			}
			if (result) {
				if (verticaldist > 15) {
					if (rotDirect != 0) {
						vecTempPos = new Vector3 (0, 0, 0);
					}

					if (GetToEndDistance (busgo) < verticaldist - 15) {

						vecTempPos = new Vector3 (0, 0, 0);
					} else {
						calctargetpos.position = new Vector3 (2, 0, verticaldist - 15);
						tempFRect.position = busgo.transform.FindChild ("CollFLPos").position;
						tempFRect.eulerAngles = busgo.transform.eulerAngles;
						if (targetgo) {
							if (targetgo.tag == "MainBus") {
								vecTempPos = new Vector3 (calctargetpos.position.x, targetgo.GetComponent<csGlobal> ().curSpeed_h, calctargetpos.position.z);
							} else {
								vecTempPos = new Vector3 (calctargetpos.position.x, targetgo.transform.FindChild ("EndPos").localScale.x, calctargetpos.position.z);
							
							}
						}
					}
				} else {
					vecTempPos = new Vector3 (busgo.transform.position.x, 0, busgo.transform.position.z);
				}
			}
			busgo.transform.FindChild ("TempPos").localPosition = vecTempPos;
		
			// Hands control back to Unity; the loop resumes in the next frame.
			yield return null;
		}
		// Moves every vehicle using the full time accumulated over the cycle.
		for (int i=0; i<vehicleCount; i++) {
			CalcAndMoveVehicle ((GameObject)CarObjList [i], gMoveTimes);
			CalcAndMoveVehicle ((GameObject)BusObjList [i], gMoveTimes);
		}
		CalcEnded = true;
	}

	/// <summary>
	/// Works in three modes chosen from TempPos. If it equals the vehicle's own x-z, the vehicle
	/// stops. If it is zero, the vehicle drives along the route to EndPos, turning and possibly
	/// advancing to the next point. Otherwise it drives straight to TempPos at the speed stored in
	/// its y.
	/// </summary>
	void CalcAndMoveVehicle (GameObject go, float movedtime)
	{
		bool brakeLightOn = false;
		float mv_s = 0;
		float startv_s = 0;
		float acc_s = 0;
		float mvangle = go.transform.eulerAngles.y;
		Vector3 TempPos = go.transform.FindChild ("TempPos").localPosition;
		Vector3 tempgoposv2 = new Vector3 (TempPos.x, 0, TempPos.z);
		Vector3 vecgopos = new Vector3 (go.transform.position.x, 0, go.transform.position.z);
		// Stop mode: mv_s stays 0, so the wheels do not spin, and the speed stored in EndPos is
		// left unchanged.
		if (vecgopos == tempgoposv2) {
			brakeLightOn = true;
		} else if (TempPos == new Vector3 (0, 0, 0)) {					//暂时位置为原点
			Vector3 startpos = new Vector3 (go.transform.position.x, 0, go.transform.position.z);
			// The current speed in km/h is kept in EndPos scale x; the target speed at the next
			// point is EndPos position y.
			float startspeed = go.transform.FindChild ("EndPos").localScale.x;
			Vector3 endpos = go.transform.FindChild ("EndPos").localPosition;
			float endspeed = endpos.y;
			endpos.y = 0;
			int nextnum = (int)go.transform.FindChild ("EndPos").localScale.z;
			mvangle = go.transform.FindChild ("EndPos").localEulerAngles.y;											//获取目标位置的朝向角度
			int rotDirect = (int)go.transform.FindChild ("EndPos").localScale.y - 1;								//获取旋转方向

			float traveltime = 0;
			float turnRate = 0;
			if (startpos == endpos) {
				brakeLightOn = true;
			} else {
				float dist = Mathf.Sqrt ((startpos.x - endpos.x) * (startpos.x - endpos.x) + (startpos.z - endpos.z) * (startpos.z - endpos.z));			//计算前后两点作用距离
				// Constant-acceleration time, where distance equals average speed times time. For
				// example, 20 m, 36 km/h now and 72 km/h at the point give 2*20/(108/3.6) = 1.33
				// s.
				traveltime = 2 * dist / GetSecondSpeed (endspeed + startspeed);																				//计算角色到达目标的时间
				// Infinite when the start and end speeds sum to zero. The vehicle is then treated
				// as stopped.
				if (traveltime == 0 || float.IsInfinity (traveltime)) {
					brakeLightOn = true;
				} else {
					acc_s = GetSecondSpeed (endspeed - startspeed) / traveltime;																				//计算加速度(米/s²)
					startv_s = GetSecondSpeed (startspeed);
					// Target1 on the shared probe is reused as a scratch transform to get a
					// forward vector for the heading mvangle.
					Transform targetT = tempFRect.FindChild ("Target1");
					targetT.position = new Vector3 (0, 0, 0);
					targetT.eulerAngles = new Vector3 (0, mvangle, 0);
					// Vector3.Angle is unsigned (0 to 180), so the turn direction comes only from
					// rotDirect, and a code of 1 means no turning. For example, 30 degrees left to
					// turn over 1.5 s gives 20 degrees per second.
					float turnAngle = Vector3.Angle (go.transform.forward, targetT.forward);
					turnRate = turnAngle / traveltime;
					turnRate *= rotDirect;
			
					// Continuing the example above: (72-36)/3.6/1.33 is 7.5 m/s², so with 0.12 s
					// elapsed mv_s = 7.5*0.12 + 10 = 10.9 m/s.
					mv_s = acc_s * movedtime + startv_s;
					// The brake lights show whenever the new speed is above the target speed, as
					// happens when slowing down for the point.
					if (mv_s > GetSecondSpeed (endspeed)) {
						brakeLightOn = true;
					}
					// Moves along the straight line from start to end, whatever the current yaw,
					// with the height pinned to 0.
					Vector3 tempOffsetpos = moveOffset (startpos, endpos, mv_s, movedtime);
					go.transform.position = new Vector3 (go.transform.position.x + tempOffsetpos.x, 0, go.transform.position.z + tempOffsetpos.z);
					float angleoffset = turnRate * movedtime;
					go.transform.eulerAngles = new Vector3 (0, go.transform.eulerAngles.y + angleoffset, 0);
					// Stores the new speed back in km/h; rotDirect + 1 restores the turn code.
					go.transform.FindChild ("EndPos").localScale = new Vector3 (GetHourSpeed (mv_s), rotDirect + 1, nextnum);
					// mv_s is the speed after this step, which ReachTarget uses for its near-stop
					// check.
					CheckAndMoveNext (startpos, endpos, go, nextnum, mv_s);
				}
			}
		} else {
			Vector3 startpos = new Vector3 (go.transform.position.x, 0, go.transform.position.z);
			float startspeed = go.transform.FindChild ("EndPos").localScale.x;

			// Follow mode: TempPos gives the point and its y gives the leader's speed. There is no
			// turning and no route advance; only EndPos scale x is updated, so the turn code and
			// next point number are kept.
			Vector3 endpos = go.transform.FindChild ("TempPos").localPosition;
			float endspeed = endpos.y;
			endpos.y = 0;
			float traveltime = 0;
			if (startpos == endpos) {
				brakeLightOn = true;
			} else {
				float dist = Mathf.Sqrt ((startpos.x - endpos.x) * (startpos.x - endpos.x) + (startpos.z - endpos.z) * (startpos.z - endpos.z));			//计算前后两点作用距离
				traveltime = 2 * dist / GetSecondSpeed (endspeed + startspeed);																				//计算角色到达目标的时间
				if (traveltime == 0 || float.IsInfinity (traveltime)) {
					brakeLightOn = true;
				} else {
					acc_s = GetSecondSpeed (endspeed - startspeed) / traveltime;																				//计算加速度(米/s²)
					startv_s = GetSecondSpeed (startspeed);
					mv_s = acc_s * movedtime + startv_s;
					if (mv_s > GetSecondSpeed (endspeed)) {
						brakeLightOn = true;
					}
					Vector3 tempOffsetpos = moveOffset (startpos, endpos, mv_s, movedtime);
					go.transform.position = new Vector3 (go.transform.position.x + tempOffsetpos.x, 0, go.transform.position.z + tempOffsetpos.z);
					Vector3 bvec = go.transform.FindChild ("EndPos").localScale;
					bvec.x = GetHourSpeed (mv_s);
					go.transform.FindChild ("EndPos").localScale = bvec;
				}
			}
		}
		// Front wheels point along mvangle. That is the vehicle's own yaw except when it follows the
		// route, where it is the heading at the next point.
		go.transform.FindChild ("Wheel_FL").eulerAngles = new Vector3 (0, mvangle, 0);
		go.transform.FindChild ("Wheel_FR").eulerAngles = new Vector3 (0, mvangle, 0);
		// The spin each frame is the GetRPM_s value times this frame's deltaTime, passed to Rotate
		// as degrees about local x. For example, 10 m/s with radius 0.5 gives about 191 times
		// 0.02, or about 3.8 degrees.
		go.transform.FindChild ("Wheel_FL/Wheel_FL_Mesh").Rotate (GetRPM_s (wheelRadius, mv_s) * Time.deltaTime, 0, 0);
		go.transform.FindChild ("Wheel_FR/Wheel_FR_Mesh").Rotate (GetRPM_s (wheelRadius, mv_s) * Time.deltaTime, 0, 0);
		go.transform.FindChild ("Wheel_BL_Mesh").Rotate (GetRPM_s (wheelRadius, mv_s) * Time.deltaTime, 0, 0);
		go.transform.FindChild ("Wheel_BR_Mesh").Rotate (GetRPM_s (wheelRadius, mv_s) * Time.deltaTime, 0, 0);
		// The three back-light children are switched on or off together.
		if (brakeLightOn) {
			go.transform.FindChild ("BackLightL").gameObject.SetActive (true);
			go.transform.FindChild ("BackLightR").gameObject.SetActive (true);
			go.transform.FindChild ("BackLightR1").gameObject.SetActive (true);
		} else {
			go.transform.FindChild ("BackLightL").gameObject.SetActive (false);
			go.transform.FindChild ("BackLightR").gameObject.SetActive (false);
			go.transform.FindChild ("BackLightR1").gameObject.SetActive (false);
		}
	}

	//判断目标点是否在前方检测矩形内
	bool PosInForwardRect (Vector3 pos1, Vector3 pos2, Vector3 pos3, Vector3 pos4, Vector3 pos5, Vector3 pos6, Vector3 pos7)
	{
		//车辆的相遇检测矩形		x 范围 0~4			 z 范围 0~30
		if (pos1.x > 0 && pos1.x < 4 && pos1.z > 0 && pos1.z < 30) {
			return true;
		}
		if (pos2.x > 0 && pos2.x < 4 && pos2.z > 0 && pos2.z < 30) {
			return true;
		}
		if (pos3.x > 0 && pos3.x < 4 && pos3.z > 0 && pos3.z < 30) {
			return true;
		}
		if (pos4.x > 0 && pos4.x < 4 && pos4.z > 0 && pos4.z < 30) {
			return true;
		}
		if (pos5.x > 0 && pos5.x < 4 && pos5.z > 0 && pos5.z < 30) {
			return true;
		}
		if (pos6.x > 0 && pos6.x < 4 && pos6.z > 0 && pos6.z < 30) {
			return true;
		}
		if (pos7.x > 0 && pos7.x < 4 && pos7.z > 0 && pos7.z < 30) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 根据轮子半径和速度计算轮子转速
	/// </summary>
	/// <returns>The RP.</returns>
	/// <param name="radius">Radius.</param>
	/// <param name="v_s">V_s.</param>
	public float GetRPM_s (float radius, float v_s)											//传入轮子半径和当前速度计算轮子转速
	{
		// Dividing by the circumference 2πr gives revolutions per second, and times 60 gives per
		// minute. Radius 0.5 gives a circumference of 3.14 m, so 10 m/s gives about 191.
		return v_s * 60 / (2 * Mathf.PI * radius);
	}

	/// <summary>
	/// 获取每小时速度
	/// </summary>
	/// <returns>The hour speed.</returns>
	/// <param name="secondspeed">Secondspeed.</param>
	float GetHourSpeed (float secondspeed)										//传入每秒速度(米/s)，返回每小时速度(km/h)
	{
		// One m/s is 3.6 km/h, so 10 m/s gives 36.
		return secondspeed * 3.6f;
	}

	float GetSecondSpeed (float hourspeed)										//传入角色每小时速度，返回每秒速度(米/s)
	{
		// Inverse of GetHourSpeed: 36 km/h gives 10 m/s. Callers also pass sums and differences of
		// km/h values, which convert the same way since the scaling is linear.
		return hourspeed / 3.6f;
	}

	/// <summary>
	/// 判断是否到达目标
	/// </summary>
	/// <returns><c>true</c>, if target was reached, <c>false</c> otherwise.</returns>
	/// <param name="startpos">Startpos.</param>
	/// <param name="endpos">Endpos.</param>
	/// <param name="go">Go.</param>
	public bool ReachTarget (Vector3 startpos, Vector3 endpos, GameObject go, float curV_s)
	{
		// Arrival is detected as passing the point. Movement runs along the start-to-end line, so
		// the unit direction to the end stays the same until the vehicle goes past it, when it
		// flips.
		Vector3 targetVec = endpos - startpos;
		targetVec.Normalize ();
		Vector3 tarVec = endpos - go.transform.position;
		tarVec.Normalize ();
		// The vehicle is exactly on the end point; Normalize leaves a zero vector here.
		if (tarVec.x == 0 && tarVec.z == 0) {
			return true;
		}
		// Unity's vector inequality allows only very tiny differences, so a flipped direction
		// counts as reached.
		if (targetVec != tarVec) {
			return true;
		}

		// Near-stopped fallback: a speed below 0.01 m/s within ConstValue.neardist of the end in
		// x-z also counts as arrival.
		if (curV_s < 0.01f) {
			float dist;
			Vector3 gopos = go.transform.position;
			Vector3 topos = endpos;
			dist = Mathf.Sqrt ((gopos.x - topos.x) * (gopos.x - topos.x) + (gopos.z - topos.z) * (gopos.z - topos.z));
			if (dist < ConstValue.neardist) {

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 测试是否到达目标位置，到达则前往下一个目标
	/// </summary>
	public void CheckAndMoveNext (Vector3 startpos, Vector3 endpos, GameObject go, int endposnum, float curV_s)
	{
		// endposnum is the number of the point just reached, so +1 selects the following point.
		// Because the lists are indexed by point number, that number is used directly as the
		// index.
		int tempnextnum = endposnum;
		if (!ReachTarget (startpos, endpos, go, curV_s)) {
			return;
		}
		// Snaps the yaw to the heading stored for the point just reached.
		go.transform.eulerAngles = new Vector3 (0, go.transform.FindChild ("EndPos").localEulerAngles.y, 0);				//大概可以省略掉

		tempnextnum += 1;
		// Only the BackCar tag selects the car route; any other tag uses the bus route.
		if (go.tag == "BackCar") {
			if (tempnextnum < CarPosList.Count) {
				// Keeps the current speed; the next point's position y becomes the new target
				// speed.
				go.transform.FindChild ("EndPos").localPosition = ((GameObject)CarPosList [tempnextnum]).transform.position;
				go.transform.FindChild ("EndPos").localEulerAngles = ((GameObject)CarPosList [tempnextnum]).transform.eulerAngles;
				go.transform.FindChild ("EndPos").localScale = new Vector3 (GetHourSpeed (curV_s), ((GameObject)CarPosList [tempnextnum]).transform.localScale.y, ((GameObject)CarPosList [tempnextnum]).transform.localScale.z);
			} else {
				// Past the last point, the vehicle is moved to point 0 and heads for point 1, so a
				// route needs at least two points.
				go.transform.position = new Vector3 (((GameObject)CarPosList [0]).transform.position.x, 0, ((GameObject)CarPosList [0]).transform.position.z);
				go.transform.eulerAngles = new Vector3 (0, ((GameObject)CarPosList [0]).transform.eulerAngles.y, 0);
				go.transform.FindChild ("EndPos").localPosition = ((GameObject)CarPosList [1]).transform.position;
				go.transform.FindChild ("EndPos").localEulerAngles = ((GameObject)CarPosList [1]).transform.eulerAngles;
				go.transform.FindChild ("EndPos").localScale = new Vector3 (GetHourSpeed (curV_s), ((GameObject)CarPosList [1]).transform.localScale.y, ((GameObject)CarPosList [1]).transform.localScale.z);
			}
		} else {
			if (tempnextnum < BusPosList.Count) {
				go.transform.FindChild ("EndPos").localPosition = ((GameObject)BusPosList [tempnextnum]).transform.position;
				go.transform.FindChild ("EndPos").localEulerAngles = ((GameObject)BusPosList [tempnextnum]).transform.eulerAngles;
				go.transform.FindChild ("EndPos").localScale = new Vector3 (GetHourSpeed (curV_s), ((GameObject)BusPosList [tempnextnum]).transform.localScale.y, ((GameObject)BusPosList [tempnextnum]).transform.localScale.z);
			} else {
				go.transform.position = new Vector3 (((GameObject)BusPosList [0]).transform.position.x, 0, ((GameObject)BusPosList [0]).transform.position.z);
				go.transform.eulerAngles = new Vector3 (0, ((GameObject)BusPosList [0]).transform.eulerAngles.y, 0);
				go.transform.FindChild ("EndPos").localPosition = ((GameObject)BusPosList [1]).transform.position;
				go.transform.FindChild ("EndPos").localEulerAngles = ((GameObject)BusPosList [1]).transform.eulerAngles;
				go.transform.FindChild ("EndPos").localScale = new Vector3 (GetHourSpeed (curV_s), ((GameObject)BusPosList [1]).transform.localScale.y, ((GameObject)BusPosList [1]).transform.localScale.z);
			}
		}
	}
	/// <summary>
	/// 获取对应速度下 依据当前位置和方向下一步应该移动的偏移值
	/// </summary>
	/// <returns>The offset.</returns>
	/// <param name="start">Start.</param>
	/// <param name="target">Target.</param>
	/// <param name="V_s">V_s.</param>
	Vector3 moveOffset (Vector3 start, Vector3 target, float V_s, float movedtime)
	{
		// The step is speed times time along the unit direction from start to target. For example,
		// 10.9 m/s over 0.12 s is 1.31 units. Equal start and target give a zero direction and no
		// move.
		float tempdis = V_s * movedtime;
		Vector3 offsetpos = target - start;
		offsetpos.Normalize ();
		offsetpos *= tempdis;
		return offsetpos;
	}

	float GetToEndDistance (GameObject go)
	{
		Transform gotargetRT = go.transform.FindChild ("EndPos");
		Vector3 gopos = go.transform.position;
		// EndPos localPosition holds a world position; its y (the speed) is dropped to get the x-z
		// distance.
		Vector3 topos = gotargetRT.localPosition;
		topos.y = 0;
		return Mathf.Sqrt ((gopos.x - topos.x) * (gopos.x - topos.x) + (gopos.z - topos.z) * (gopos.z - topos.z));
	}

	void MyThread ()
	{
		while (true) {
			for (int i=0; i<10000000000; i++) {
				Debug.Log ("Thread");
			}
		}
	}

	void OnApplicationQuit ()
	{
		
	}
}
