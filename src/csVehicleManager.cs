/*
 * Drives the background traffic around the player's bus and records or replays that bus's motion.
 * The first FixedUpdate or Update fills Global's hidden bus and car pools with random prefabs,
 * then has Global sort positions, set accelerations and place vehicles. Each physics step follows
 * one of three paths. During replay it applies the next record from gValue.recordArray to the main
 * bus. Otherwise, while Global.fParkingStart is set, it appends a snapshot of the bus. Then
 * CheckCollision sets Stop or Brake on every live vehicle, and only after that does MoveVehicle
 * advance each one, so the flags take effect in the same step.
 */
using System;
using System.Collections;
using UnityEngine;

public class csVehicleManager : MonoBehaviour 
{
    /// <summary>
    /// Helper transforms from the tempCalcPos prefab. tempCalcPos is placed on the vehicle being
    /// checked and a child on another object, so the child's localPosition is in that vehicle's
    /// frame and localPosition.z &gt; 0 means the other object lies in front of it.
    /// </summary>
    private Transform tempCalcPos;
    private Transform tempMainTargetPos;
    private Transform tempForwardTargetPos;

    private ArrayList prevshowedCarList = new ArrayList();
    private ArrayList prevshowedBusList = new ArrayList();

    private ArrayList CarPosList = new ArrayList();
    private ArrayList BusPosList = new ArrayList();

    private ArrayList CarPosNumList = new ArrayList();
    private ArrayList BusPosNumList = new ArrayList();

    private ArrayList EnableCarSpwanPosNumList = new ArrayList();
    private ArrayList EnableBusSpwanPosNumList = new ArrayList();

    private ArrayList CarTypeNumList = new ArrayList();
    private ArrayList BusTypeNumList = new ArrayList();

    private ArrayList CarObjList = new ArrayList();
    private ArrayList BusObjList = new ArrayList();

    /// <summary>
    /// Guards InitStart so the vehicle pools are built once. FixedUpdate and Update both call
    /// InitStart until this is set.
    /// </summary>
    private bool fInited;
    private csGlobal gValue;
    private csSound gSound;
    private csScore gScore;

    private int vehicleCount;

    private bool VehiclesCreated;

    private bool VehiclesInited;

    private Transform tempFRect;

    private Transform usedTempT;

    private Transform targetpos1;
    private Transform targetpos2;
    private Transform targetpos3;
    private Transform targetpos4;
    private Transform targetpos5;
    private Transform targetpos6;
    private Transform realtargetpos;

    private Transform calctargetpos;

    private float movetimes = 2.9f;

    private float gMoveTimes = 2.9f;

    private bool fCalcOrder;

    private int curMainDataNum;

    private ArrayList curMainDataList;

    private csVehicleRecordData curData;

    private float wheelRadius = 0.5f;

    private bool CalcEnded = true;

    /// <summary>
    /// Index of the next record DisplayVehicles applies. It starts at -1 and InitRecordVehicles
    /// sets it to 0.
    /// </summary>
    private int curDataNum = -1;
    private int prevDataNum = -1;

    private int minNearCarNum;
    private int minNearBusNum;


	// Use this for initialization
	void Start () {
        gValue = GetComponent<csGlobal>();
        gSound = GetComponent<csSound>();
        gScore = GetComponent<csScore>();

        // The manager sits on the main bus itself, so every wheel and light lookup below searches
        // its own hierarchy.
        MainBusGO = this.transform.gameObject;


        GameObject temp1 = Instantiate(Resources.Load("Prefabs/tempCalcPos")) as GameObject;
        tempCalcPos = temp1.transform;
        tempMainTargetPos = tempCalcPos.FindChild("target");
        tempForwardTargetPos = tempCalcPos.FindChild("target1");


        // Each wheel is found three ways. The collider gives ground hits, the *_Pos pivot (front
        // only) takes steering yaw, and the mesh is spun and lifted, with *_Abs_Pos as the mesh's
        // rest position when not grounded. The paths are fixed, so renaming a child in the prefab
        // breaks these lookups.
        FL_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").collider as WheelCollider;
        FR_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").collider as WheelCollider;
        BL_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").collider as WheelCollider;
        BR_Wheel = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider").collider as WheelCollider;

        FL_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider");
        FR_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider");
        FL_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Mesh");
        FR_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Mesh");
        BL_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Mesh");
        BR_Mesh = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Mesh");
        FL_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Pos");
        FR_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Pos");
        BL_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Pos");
        BR_Abs_Pos = MainBusGO.transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Pos");
        // The back lights are toggled during replay from the recorded flag.
        BackLightL = MainBusGO.transform.FindChild("BackLightL").gameObject;
        BackLightR = MainBusGO.transform.FindChild("BackLightR").gameObject;



	}


    /// <summary>
    /// Builds the background vehicle pools once and hands them to Global for placement. Start is
    /// not relied on here, so the components are fetched again in case this runs first.
    /// </summary>
    public void InitStart()
    {
        if (fInited) return;

        fInited = true;

        gValue = GetComponent<csGlobal>();
        gSound = GetComponent<csSound>();
        gScore = GetComponent<csScore>();

        VehiclesInited = true;


        // LoadAll is used only for the asset counts. The prefabs must be named Bus1..BusN and
        // Car1..CarN, where N is the folder's asset count. For example, with 3 bus assets,
        // Range(0, 3) gives 0..2 (max exclusive), and +1 makes 1..3.
        UnityEngine.Object[] busPrefs = Resources.LoadAll("BackBuses");
        UnityEngine.Object[] carPrefs = Resources.LoadAll("BackCars");


        // The four shared lists are emptied so that afterwards they hold only the vehicles created
        // below.
        Global.liveBusList.Clear();
        Global.liveCarList.Clear();
        Global.hideBusList.Clear();
        Global.hideCarList.Clear();
        // Each iteration makes one bus and one car, so each hidden pool ends with
        // ConstValue.CMaxVehicleCount entries.
        for (int i = 0; i < ConstValue.CMaxVehicleCount; i++)
        {
            int randnum = UnityEngine.Random.Range(0, busPrefs.Length) + 1;


            GameObject tempgo = Instantiate(Resources.Load("BackBuses/Bus" + randnum.ToString())) as GameObject;
            // Hide drops the new vehicle 100 units below its place and sets fHide until Global
            // places it.
            tempgo.GetComponent<csVehicleMove1>().Hide();
            Global.hideBusList.Add(tempgo);

            randnum = UnityEngine.Random.Range(0, carPrefs.Length) + 1;



            tempgo = Instantiate(Resources.Load("BackCars/Car" + randnum.ToString())) as GameObject;
            tempgo.GetComponent<csVehicleMove1>().Hide();
            Global.hideCarList.Add(tempgo);

        }

        // Positions are sorted first. Accelerations are then set for -1, 0 and 1 before any
        // vehicles are placed for those same arguments.
        Global.SortVPos();

        Global.SetAccelerV(-1);
        Global.SetAccelerV(0);
        Global.SetAccelerV(1);
        Global.PlaceVehicles(-1);
        Global.PlaceVehicles(0);
        Global.PlaceVehicles(1);

    }

    /// <summary>
    /// Rewinds replay to the first record and forgets shown vehicles. Call it before a replay
    /// starts so DisplayVehicles begins at record 0.
    /// </summary>
    public void InitRecordVehicles()
    {

        prevshowedCarList.Clear();
        prevshowedBusList.Clear();
        curDataNum = 0;

    }

	/// <summary>
	/// The first call only initialises and returns, so vehicles first move on the following step.
	/// </summary>
	void FixedUpdate () 
    {
        


        if (!fInited) 
        {
            InitStart();
            return;
        }

        // In replay the main bus is posed from records, and no new snapshot is taken.
        if (gValue.fRecordViewStarted || gValue.fRecordView)
        {
            DisplayVehicles();
        }
        else
        {

            if (Global.fParkingStart)
            {
                // One snapshot per physics step while parking is under way, so replay steps
                // through one record per FixedUpdate.
                csVehicleRecordData tempdata = new csVehicleRecordData();
                tempdata.mainpos = MainBusGO.transform.position;
                tempdata.maineularAngles = MainBusGO.transform.eulerAngles;
                tempdata.mainrpm = gValue.curRpm;
                tempdata.mainspeed_h = gValue.curSpeed_h;
                tempdata.mainsteer = gValue.curWheelSteer;
                tempdata.mainBackLight = gValue.fBackLight;

                gValue.recordArray.Add(tempdata);
            }

        }

        // Collision checks must come before the moves. Stop and Brake set flags that the
        // MoveVehicle calls below consume in this same step.
        CheckCollision();

        // Cars move before buses, and only vehicles in the live lists move; hidden ones stay put.
        for (int i = 0; i < Global.liveCarList.Count; i++)
        {
            GameObject go = (GameObject)Global.liveCarList[i];
            csVehicleMove1 script = go.GetComponent<csVehicleMove1>();
            script.MoveVehicle();

        }

        for (int i = 0; i < Global.liveBusList.Count; i++)
        {
            GameObject go = (GameObject)Global.liveBusList[i];
            csVehicleMove1 script = go.GetComponent<csVehicleMove1>();
            script.MoveVehicle();

        }

    }

    /// <summary>
    /// Only makes sure initialisation happens if Update runs before FixedUpdate.
    /// </summary>
    void Update()
    {
        if (!fInited) 
        {
            InitStart();
            return;
        }
       

        

    }

    /// <summary>
    /// Applies one record to the main bus, its wheels, gValue's speed and ground state and the back
    /// lights, then advances curDataNum.
    /// </summary>
    private void DisplayVehicles()
    {
        // With fRecordView set but fRecordViewStarted clear, FixedUpdate still calls this, but
        // nothing is shown or advanced.
        if (!gValue.fRecordViewStarted) return;

        // Past the end, the index is held on the last record. For example, with 100 records, 100
        // becomes 99. The bus then stays on the final pose while the increment and clamp repeat
        // each step.
        if (curDataNum > gValue.recordArray.Count - 1)
        {

            curDataNum = gValue.recordArray.Count - 1;

        }

        //pause
        if (curDataNum == prevDataNum) return;
        //End
        if (gValue.recordArray.Count <= 0) return;
        // Kept in a field so the last applied record stays available after this call.
        curData = (csVehicleRecordData)gValue.recordArray[curDataNum];

        gValue.curSpeed_h = curData.mainspeed_h;
        // km/h to m/s: 36 km/h gives 10 m/s.
        gValue.curSpeed_s = gValue.curSpeed_h / 3.6f;


        MainBusGO.transform.position = curData.mainpos;
        MainBusGO.transform.eulerAngles = curData.maineularAngles;

        // Recorded steering is a fraction of MaxSteer. For example, 0.5 with MaxSteer 30 yaws both
        // front pivots 15 degrees.
        FL_Pos.localEulerAngles = new Vector3(0, curData.mainsteer * gValue.MaxSteer, 0);
        FR_Pos.localEulerAngles = new Vector3(0, curData.mainsteer * gValue.MaxSteer, 0);

        // Each mesh spins about its local x axis by the recorded rpm times the frame time, in
        // degrees.
        FL_Mesh.Rotate(curData.mainrpm * Time.deltaTime, 0, 0);
        FR_Mesh.Rotate(curData.mainrpm * Time.deltaTime, 0, 0);
        BL_Mesh.Rotate(curData.mainrpm * Time.deltaTime, 0, 0);
        BR_Mesh.Rotate(curData.mainrpm * Time.deltaTime, 0, 0);


        // For each wheel, the tag of the collider it touches goes into gValue.groundtype*, or an
        // empty string when airborne. A grounded mesh is set one radius above the hit point: a hit
        // at y 0.2 with radius 0.5 puts the mesh at y 0.7.
        WheelHit wheelhit;
        gValue.groundedFL = FL_Wheel.GetGroundHit(out wheelhit);
        if (gValue.groundedFL)
        {
            gValue.groundtypeFL = wheelhit.collider.gameObject.tag;
            FL_Mesh.position = new Vector3(FL_Abs_Pos.position.x, wheelhit.point.y + FL_Wheel.radius, FL_Abs_Pos.position.z);
        }
        else
        {
            gValue.groundtypeFL = string.Empty;
            FL_Mesh.position = FL_Abs_Pos.position;
        }

        gValue.groundedFR = FR_Wheel.GetGroundHit(out wheelhit);
        if (gValue.groundedFR)
        {
            gValue.groundtypeFR = wheelhit.collider.gameObject.tag;
            FR_Mesh.position = new Vector3(FR_Abs_Pos.position.x, wheelhit.point.y + FR_Wheel.radius, FR_Abs_Pos.position.z);
        }
        else
        {
            gValue.groundtypeFR = string.Empty;
            FR_Mesh.position = FR_Abs_Pos.position;
        }

        gValue.groundedBL = BL_Wheel.GetGroundHit(out wheelhit);
        if (gValue.groundedBL)
        {
            gValue.groundtypeBL = wheelhit.collider.gameObject.tag;
            BL_Mesh.position = new Vector3(BL_Abs_Pos.position.x, wheelhit.point.y + BL_Wheel.radius, BL_Abs_Pos.position.z);
        }
        else
        {
            gValue.groundtypeBL = string.Empty;
            BL_Mesh.position = BL_Abs_Pos.position;
        }

        gValue.groundedBR = BR_Wheel.GetGroundHit(out wheelhit);
        if (gValue.groundedBR)
        {
            gValue.groundtypeBR = wheelhit.collider.gameObject.tag;
            BR_Mesh.position = new Vector3(BR_Abs_Pos.position.x, wheelhit.point.y + BR_Wheel.radius, BR_Abs_Pos.position.z);
        }
        else
        {
            gValue.groundtypeBR = string.Empty;
            BR_Mesh.position = BR_Abs_Pos.position;
        }

        // Lights change only when their state differs. The left light's state stands for both.
        if (curData.mainBackLight)
        {
            if (!BackLightL.activeSelf)
            {
                BackLightL.SetActive(true);
                BackLightR.SetActive(true);
            }
        }
        else
        {
            if (BackLightL.activeSelf)
            {
                BackLightL.SetActive(false);
                BackLightR.SetActive(false);
            }
        }

        curDataNum++;

    }


    /// <summary>
    /// Each live vehicle is compared with the main bus and with the next vehicle in its own list.
    /// Within 0.1 of either it stops. Otherwise rules run in order: stop for the main bus on the
    /// vehicle's road, stop for the vehicle ahead, stop for the main bus on ParkGround, brake to
    /// the main bus's speed, then brake to the speed of the vehicle ahead. Each continue skips the
    /// lower rules.
    /// </summary>
    private void CheckCollision()
    {

        for (int i = 0; i < Global.liveCarList.Count; i++)
        {
            GameObject curgo = (GameObject)Global.liveCarList[i];
            
            // The forward index wraps: with 4 cars, i = 3 compares against 0. With one car the
            // forward vehicle is itself, which is why every forward check also needs Count > 1.
            int forwardnum = (i + 1 + Global.liveCarList.Count) % Global.liveCarList.Count;

            GameObject forwardgo = (GameObject)Global.liveCarList[forwardnum];

            Vector3 curpos = curgo.transform.position;
            Vector3 forwardpos = forwardgo.transform.position;
            Vector3 mainpos = MainBusGO.transform.position;

            // The helper sits on the current car so the localPosition.z tests below tell whether
            // the main bus or forward car is ahead of it.
            tempCalcPos.position = curgo.transform.position;
            tempCalcPos.eulerAngles = curgo.transform.eulerAngles;

            tempMainTargetPos.position = MainBusGO.transform.position;
            tempMainTargetPos.eulerAngles = MainBusGO.transform.eulerAngles;

            tempForwardTargetPos.position = forwardgo.transform.position;
            tempForwardTargetPos.eulerAngles = forwardgo.transform.position;


            if (InSameDist(curpos, mainpos))
            {
                curgo.GetComponent<csVehicleMove1>().Stop();
                
            }
            else if (Global.liveCarList.Count > 1 && InSameDist(curpos, forwardpos))
            {
                curgo.GetComponent<csVehicleMove1>().Stop();

            }
            else
            {
                // Cars react to the main bus only when Global.curOnRoad is "ROADL" or
                // "ParkGround". Buses use "ROADR" instead.
                if (Global.curOnRoad == "ROADL")
                {
                    if (tempMainTargetPos.localPosition.z > 0 && InStopDist(curpos, MainBusGO.transform.position))
                    {
                        curgo.GetComponent<csVehicleMove1>().Stop();
                        continue;
                    }
                }

                if (Global.liveCarList.Count > 1 && InStopDist(curpos, forwardpos))
                {
                    if (tempForwardTargetPos.localPosition.z > 0)
                    {
                        curgo.GetComponent<csVehicleMove1>().Stop();
                        continue;
                    }
                }

                if (Global.curOnRoad == "ParkGround")
                {
                    if (tempMainTargetPos.localPosition.z > 0 && InStopDist(curpos, MainBusGO.transform.position))
                    {
                        curgo.GetComponent<csVehicleMove1>().Stop();
                        continue;
                    }
                }

                if (Global.curOnRoad == "ROADL")
                {
                    if (tempMainTargetPos.localPosition.z > 0 && InBrakeDist(curpos, MainBusGO.transform.position))
                    {
                        // The brake target is the main bus's current speed in km/h, so the car
                        // slows to match it.
                        curgo.GetComponent<csVehicleMove1>().Brake(gValue.curSpeed_h);
                        continue;
                    }
                }

                // This is the last rule, so it needs no continue. A car that meets none of the
                // rules is left unflagged and cruises.
                if (Global.liveCarList.Count > 1 && InBrakeDist(curpos, forwardpos))
                {
                    if (tempForwardTargetPos.localPosition.z > 0)
                    {
                        curgo.GetComponent<csVehicleMove1>().Brake(forwardgo.GetComponent<csVehicleMove1>().curSpeed_h);
                    }
                }

            }

        }



        // Same rules as the car loop, except that buses react to the main bus on "ROADR".
        for (int i = 0; i < Global.liveBusList.Count; i++)
        {
            GameObject curgo = (GameObject)Global.liveBusList[i];
            int forwardnum = (i + 1 + Global.liveBusList.Count) % Global.liveBusList.Count;

            GameObject forwardgo = (GameObject)Global.liveBusList[forwardnum];

            Vector3 curpos = curgo.transform.position;
            Vector3 forwardpos = forwardgo.transform.position;
            Vector3 mainpos = MainBusGO.transform.position;

            tempCalcPos.position = curgo.transform.position;
            tempCalcPos.eulerAngles = curgo.transform.eulerAngles;

            tempMainTargetPos.position = MainBusGO.transform.position;
            tempMainTargetPos.eulerAngles = MainBusGO.transform.eulerAngles;

            tempForwardTargetPos.position = forwardgo.transform.position;
            tempForwardTargetPos.eulerAngles = forwardgo.transform.position;


            if (InSameDist(curpos, mainpos))
            {
                curgo.GetComponent<csVehicleMove1>().Stop();
            }
            else if (Global.liveBusList.Count > 1 && InSameDist(curpos, forwardpos))
            {
                curgo.GetComponent<csVehicleMove1>().Stop();
            }
            else
            {
                if (Global.curOnRoad == "ROADR")
                {
                    if (tempMainTargetPos.localPosition.z > 0 && InStopDist(curpos, MainBusGO.transform.position))
                    {
                        curgo.GetComponent<csVehicleMove1>().Stop();
                        continue;
                    }
                }

                if (Global.liveBusList.Count > 1 && InStopDist(curpos, forwardpos))
                {
                    if (tempForwardTargetPos.localPosition.z > 0)
                    {
                        curgo.GetComponent<csVehicleMove1>().Stop();
                        continue;
                    }
                }

                if (Global.curOnRoad == "ParkGround")
                {
                    if (tempMainTargetPos.localPosition.z > 0 && InStopDist(curpos, MainBusGO.transform.position))
                    {
                        curgo.GetComponent<csVehicleMove1>().Stop();
                        continue;
                    }
                }

                if (Global.curOnRoad == "ROADR")
                {
                    if (tempMainTargetPos.localPosition.z > 0 && InBrakeDist(curpos, MainBusGO.transform.position))
                    {
                        // The bus slows to the main bus's current km/h speed.
                        curgo.GetComponent<csVehicleMove1>().Brake(gValue.curSpeed_h);
                        continue;
                    }
                }

                if (Global.liveBusList.Count > 1 && InBrakeDist(curpos, forwardpos))
                {
                    if (tempForwardTargetPos.localPosition.z > 0)
                    {
                        curgo.GetComponent<csVehicleMove1>().Brake(forwardgo.GetComponent<csVehicleMove1>().curSpeed_h);
                    }
                }

            }


        }


    }


    /// <summary>
    /// Positions under 0.1 units apart count as overlapping, which forces an immediate Stop.
    /// </summary>
    private bool InSameDist(Vector3 orgin, Vector3 target)
    {
        if (Vector3.Distance(orgin, target) < 0.1)
        {
            return true;
        }
       
        return false;
    }


    /// <summary>
    /// Strictly closer than ConstValue.StopDist. CheckCollision tests this before InBrakeDist, so
    /// inside both bands a vehicle stops rather than brakes.
    /// </summary>
    private bool InStopDist(Vector3 origin, Vector3 target)
    {
        float tempdist = Vector3.Distance(origin, target);

        if (tempdist < ConstValue.StopDist)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Strictly closer than ConstValue.BrakeDist. A vehicle in this band but not within StopDist
    /// brakes toward the other's speed.
    /// </summary>
    private bool InBrakeDist(Vector3 origin, Vector3 target)
    {
        float tempdist = Vector3.Distance(origin, target);

        if (tempdist < ConstValue.BrakeDist)
        {
            return true;
        }
        return false;
    }

    public float GetRPM_s(float radius, float v_s)
    {

        // Revolutions per minute: 10 m/s with radius 0.5 gives 10*60/(2*3.1415926*0.5) ≈ 191.
        return (v_s * 60) / (2 * 3.1415926f * radius);
    }

    /// <summary>
    /// m/s to km/h: 10 m/s gives 36 km/h.
    /// </summary>
    private float GetHourSpeed(float secondspeed)
    {

        return secondspeed * 3.6f;
    }

    private float GetSecondSpeed(float hourspeed)
    {

        return hourspeed / 3.6f;
    }




    #region properties for WheelCollider
    /// <summary>
    /// Filled in Start from the main bus hierarchy and used by DisplayVehicles.
    /// </summary>
    private WheelCollider FL_Wheel;
    private WheelCollider FR_Wheel;
    private WheelCollider BL_Wheel;
    private WheelCollider BR_Wheel;
    private GameObject MainBusGO;
    private Transform FL_Pos;
    private Transform FR_Pos;
    private Transform FL_Mesh;
    private Transform FR_Mesh;
    private Transform BL_Mesh;
    private Transform BR_Mesh;
    private Transform FL_Abs_Pos;
    private Transform FR_Abs_Pos;
    private Transform BL_Abs_Pos;
    private Transform BR_Abs_Pos;
    private GameObject BackLightL;
    private GameObject BackLightR;

    #endregion


}
