/*
 * Moves one background car or bus along waypoints held in Global. findVPos names the current
 * waypoint by map slot, index and type, where type true selects the car lists. The manager calls
 * MoveVehicle once per FixedUpdate after CheckCollision. It asks Global for the next waypoint,
 * steps position and yaw toward it at curSpeed_h and spins the wheels. Stop and Brake save the
 * cruising speed and set flags the next MoveVehicle consumes, after which speed climbs back to the
 * saved value. Update only mirrors fBackLight onto the two light objects.
 */
using System;
using UnityEngine;

public class csVehicleMove1 : MonoBehaviour 
{

    /// <summary>
    /// Set by Hide; while set, Update leaves the lights alone.
    /// </summary>
    public bool fHide;

    /// <summary>
    /// Set by Stop and cleared by the next MoveVehicle, which then skips motion for that step.
    /// </summary>
    private bool fStop;

    /// <summary>
    /// mapnum below zero, zero or above zero selects the prev, cur or next position list. posnum
    /// indexes into that list.
    /// </summary>
    public FindVPos findVPos;

    private Transform tempCalcPos;
    private Transform tempTargetPos;

	// Use this for initialization
	void Start()
    {
        myTransform = transform;

        // Private helper, unlike the manager's: tempCalcPos is laid on this vehicle and its target
        // child on the next waypoint.
        GameObject temp1 = Instantiate(Resources.Load("Prefabs/tempCalcPos")) as GameObject;
        tempCalcPos = temp1.transform;
        tempTargetPos = tempCalcPos.FindChild("target");

        // Front wheel pivots are turned to the waypoint heading. All four meshes are spun.
        Wheel_FL = myTransform.FindChild("Graphics/Wheel_FL");
        Wheel_FR = myTransform.FindChild("Graphics/Wheel_FR");
        Wheel_FL_Mesh = myTransform.FindChild("Graphics/Wheel_FL/Wheel_FL_Mesh");
        Wheel_FR_Mesh = myTransform.FindChild("Graphics/Wheel_FR/Wheel_FR_Mesh");
        Wheel_BL_Mesh = myTransform.FindChild("Graphics/Wheel_BL_Mesh");
        Wheel_BR_Mesh = myTransform.FindChild("Graphics/Wheel_BR_Mesh");

        BackLightL = myTransform.FindChild("BackLightL").gameObject;
        BackLightR = myTransform.FindChild("BackLightR").gameObject;


        // Lights start off, and MoveVehicle decides them from then on.
        BackLightL.SetActive(false);
        BackLightR.SetActive(false);

	}


    public void InitStart(int no)
    {
        Inited = true;

    }




    void Update()
    {
        if (fHide) return;

        if (fBackLight)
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


    }

    public void MoveVehicle()
    {
        // After Stop the vehicle stays put for this step with its lights on. The manager calls
        // Stop again each step while the danger persists.
        if (fStop)
        {
            fBackLight = true;
            fStop = false;
            return;
        }


        // targetVPos is the current waypoint, whose accelV drives acceleration. nextVPos is the
        // waypoint the vehicle steers toward.
        FindVPos nextfindpos = Global.GetNextFindVPos(findVPos);
        VehicleVPos targetVPos = Global.GettargetVPos(findVPos);
        VehicleVPos nextVPos = Global.GettargetVPos(nextfindpos);


        // Once within ConstValue.neardist of the next waypoint, it becomes the current one.
        if (Vector3.Distance(myTransform.position, nextVPos.pos) < ConstValue.neardist)
        {
            findVPos = nextfindpos;

            //get next
            nextfindpos = Global.GetNextFindVPos(findVPos);
            // If the waypoint after that lies in a lower map slot, the vehicle is set straight
            // onto it instead of driving there.
            if (nextfindpos.mapnum < findVPos.mapnum)
            {
                fBackLight = false;
                if (findVPos.type)
                {
                    findVPos = nextfindpos;
                    if (findVPos.mapnum < 0)
                    {
                        targetVPos = (VehicleVPos)Global.prevcarPosList[findVPos.posnum];
                    }
                    else if (findVPos.mapnum > 0)
                    {
                        targetVPos = (VehicleVPos)Global.nextcarPosList[findVPos.posnum];
                    }
                    else
                    {
                        targetVPos = (VehicleVPos)Global.curcarPosList[findVPos.posnum];
                    }
                    myTransform.position = targetVPos.pos;
                    myTransform.eulerAngles = targetVPos.euler;

                }
                else
                {
                    findVPos = nextfindpos;
                    if (findVPos.mapnum < 0)
                    {
                        targetVPos = (VehicleVPos)Global.prevbusPosList[findVPos.posnum];
                    }
                    else if (findVPos.mapnum > 0)
                    {
                        targetVPos = (VehicleVPos)Global.nextbusPosList[findVPos.posnum];
                    }
                    else
                    {
                        targetVPos = (VehicleVPos)Global.curbusPosList[findVPos.posnum];
                    }
                    myTransform.position = targetVPos.pos;
                    myTransform.eulerAngles = targetVPos.euler;
                }

                // While parking is under way, a vehicle making this jump is hidden and Global is
                // asked to remove it.
                if (Global.fParkingStart)
                {
                    Hide();
                    Global.RemoveHidedVehicle(findVPos.mapnum, findVPos.type);
                }

                //calc next
                nextfindpos = findVPos;
                nextfindpos.posnum = nextfindpos.posnum + 1;
            }


        }
        else
        {

            // The same jump happens when the immediate next waypoint is already in a lower slot,
            // even before it is reached.
            if (nextfindpos.mapnum < findVPos.mapnum)
            {

                fBackLight = false;
                if (findVPos.type)
                {
                    findVPos = nextfindpos;
                    if (findVPos.mapnum < 0)
                    {
                        targetVPos = (VehicleVPos)Global.prevcarPosList[findVPos.posnum];
                    }
                    else if (findVPos.mapnum > 0)
                    {
                        targetVPos = (VehicleVPos)Global.nextcarPosList[findVPos.posnum];
                    }
                    else
                    {
                        targetVPos = (VehicleVPos)Global.curcarPosList[findVPos.posnum];
                    }
                    myTransform.position = targetVPos.pos;
                    myTransform.eulerAngles = targetVPos.euler;

                }
                else
                {
                    findVPos = nextfindpos;
                    if (findVPos.mapnum < 0)
                    {
                        targetVPos = (VehicleVPos)Global.prevbusPosList[findVPos.posnum];
                    }
                    else if (findVPos.mapnum > 0)
                    {
                        targetVPos = (VehicleVPos)Global.nextbusPosList[findVPos.posnum];
                    }
                    else
                    {
                        targetVPos = (VehicleVPos)Global.curbusPosList[findVPos.posnum];
                    }
                    myTransform.position = targetVPos.pos;
                    myTransform.eulerAngles = targetVPos.euler;
                }

                if (Global.fParkingStart)
                {
                    Hide();
                    Global.RemoveHidedVehicle(findVPos.mapnum, findVPos.type);
                }


                //calc next
                nextfindpos = findVPos;
                nextfindpos.posnum = nextfindpos.posnum + 1;

            }
            else
            {


                //accel to min,max speed.

                curSpeed_h = curSpeed_h + (curSpeed_h * targetVPos.accelV * Time.deltaTime);

                // Speed above was scaled by 1 + accelV·dt, e.g. 50 km/h with accelV 0.2 and dt
                // 0.02 gives 50.2. Clamping to the type's limits also restarts a vehicle left at 0
                // by Stop, since scaling 0 stays 0.
                if (findVPos.type)
                {
                    if (curSpeed_h > ConstValue.CMaxCarSpeed_h)
                    {
                        curSpeed_h = ConstValue.CMaxCarSpeed_h;
                    }
                    if (curSpeed_h < ConstValue.CMinCarSpeed_h)
                    {
                        curSpeed_h = ConstValue.CMinCarSpeed_h;
                    }
                }
                else
                {
                    if (curSpeed_h > ConstValue.CMaxBusSpeed_h)
                    {
                        curSpeed_h = ConstValue.CMaxBusSpeed_h;
                    }
                    if (curSpeed_h < ConstValue.CMinBusSpeed_h)
                    {
                        curSpeed_h = ConstValue.CMinBusSpeed_h;
                    }
                }

                // While braking, speed shrinks by a factor of 1 − CMaxBusSpeed_h·dt per step and
                // is floored at the requested target speed.
                if (fBrake)
                {
                    fBackLight = true;

                    curSpeed_h = curSpeed_h - (curSpeed_h  * ConstValue.CMaxBusSpeed_h * Time.deltaTime);

                    if (curSpeed_h < targetspeed_h)
                    {
                        curSpeed_h = targetspeed_h;
                    }
                }
                else
                {
                    // Without braking, the lights show only where the waypoint decelerates.
                    if (targetVPos.accelV < 0)
                    {

                        fBackLight = true;
                    }
                    else
                    {

                        fBackLight = false;
                    }
                }


                // With the target child on the next waypoint in the vehicle's frame, a negative
                // localPosition.z means the waypoint is behind.
                tempCalcPos.position = myTransform.position;
                tempCalcPos.eulerAngles = myTransform.eulerAngles;

                tempTargetPos.position = nextVPos.pos;
                tempTargetPos.eulerAngles = nextVPos.euler;


                // If a waypoint within 1 unit is already behind, it counts as passed. The vehicle
                // advances to it without moving this step.
                if (Vector3.Distance(tempCalcPos.position, tempTargetPos.position) < 1)
                {
                    if (tempTargetPos.localPosition.z < 0)
                    {
                        findVPos = nextfindpos;
                        return;


                    }
                }



                float ftempSecondSpeed = GetSecondSpeed(curSpeed_h);
                Vector3 offset = moveOffset(myTransform.position, nextVPos.pos, ftempSecondSpeed, Time.deltaTime);

                // Height is forced to 0, so vehicles run on the y = 0 plane whatever the waypoint
                // heights.
                myTransform.position = new Vector3(myTransform.position.x + offset.x,
                                                    0,
                                                    myTransform.position.z + offset.z);

                // EulerOffset zeroes the helpers' positions, so it must come after the distance
                // check above.
                float eulerOffset = EulerOffset(tempCalcPos, tempTargetPos, ftempSecondSpeed, Time.deltaTime);
                myTransform.eulerAngles = new Vector3(0,
                                        myTransform.eulerAngles.y + eulerOffset,
                                        0);



                // World-space yaw is set to the waypoint heading, not to a steering angle relative
                // to the body.
                Wheel_FL.eulerAngles = new Vector3(0, nextVPos.euler.y, 0);
                Wheel_FR.eulerAngles = new Vector3(0, nextVPos.euler.y, 0);


                // 50 km/h is 13.9 m/s, and with radius 0.5 that gives about 265.
                curRpm = GetRPM_s(wheelRadius, ftempSecondSpeed);

                Wheel_FL_Mesh.Rotate(curRpm * Time.deltaTime, 0, 0);
                Wheel_FR_Mesh.Rotate(curRpm * Time.deltaTime, 0, 0);
                Wheel_BL_Mesh.Rotate(curRpm * Time.deltaTime, 0, 0);
                Wheel_BR_Mesh.Rotate(curRpm * Time.deltaTime, 0, 0);


            }



        }


        // fBrake is cleared after each step, so braking needs a fresh request every step.
        if (fBrake)
        {
            fBrake = false;
        }

        else
        {
            // savedspeed_h of -1 marks no saved speed; while one is saved the vehicle regains
            // speed by CMaxAcceler per step until it reaches it.
            if (savedspeed_h >= 0)
            {
                // This runs only in steps without a brake request. For example, 30 km/h with
                // CMaxAcceler 0.1 rises to 33.
                curSpeed_h = curSpeed_h + (curSpeed_h * ConstValue.CMaxAcceler);


                // Overshooting the saved speed clamps to it and restores the −1 marker.
                if (curSpeed_h > savedspeed_h)
                {
                    curSpeed_h = savedspeed_h;
                    savedspeed_h = -1;
                }
            }
        }
        


        
        
        
    }

    /// <summary>
    /// Only the first Stop or Brake saves the speed. Later calls keep it, so the restored speed is
    /// the one from before the first interruption.
    /// </summary>
    public void Stop()
    {
        if (savedspeed_h < 0)
        {
            savedspeed_h = curSpeed_h;
        }

        fStop = true;

        curSpeed_h = 0;
    }


    private bool fBrake;
    private float targetspeed_h;
    private float savedspeed_h = -1;


    /// <summary>
    /// The target speed applies only to the next MoveVehicle, which clears fBrake.
    /// </summary>
    public void Brake(float targetspeed_h)
    {
        if (savedspeed_h < 0)
        {
            savedspeed_h = curSpeed_h;
        }

        this.targetspeed_h = targetspeed_h;
        fBrake = true;
    }


    /// <summary>
    /// Turn step toward the target's heading. With target a child of start,
    /// target.localEulerAngles.y is the heading difference. It is wrapped to ±180, so 350 becomes
    /// −10. For example, 20° at V 10 and dt 0.02 gives 20 × 1.3 × 0.02 = 0.52° this step.
    /// </summary>
    private float EulerOffset(Transform start, Transform target, float V, float deltatime)
    {

        start.position = Vector3.zero;
        target.position = Vector3.zero;


        float tempEulerOffset = target.localEulerAngles.y;

        if (tempEulerOffset > 180)
        {
            tempEulerOffset -= 360;
        }
        if (tempEulerOffset < -180)
        {
            tempEulerOffset += 360;
        }

        return tempEulerOffset * (V * 0.13f) * deltatime;
    }

    /// <summary>
    /// Horizontal step toward target of V·dt, capped at the remaining distance so the waypoint is
    /// not overshot. For example, V 10 and dt 0.02 gives 0.2, or 0.1 if only 0.1 is left. With
    /// start equal to target, Normalize yields zero, and so does the offset.
    /// </summary>
    private Vector3 moveOffset(Vector3 start, Vector3 target, float V, float deltatime)
    {
        Vector3 ret = new Vector3(0, 0, 0);

        float tempdist = V * deltatime;

        if (tempdist > Vector3.Distance(start, target))
        {
            tempdist = Vector3.Distance(start, target);
        }

        ret = target - start;

        ret.Normalize();

        ret *= tempdist;
        ret.y = 0;

        return ret;


    }

    public float GetRPM_s(float radius, float v_s)
    {

        return (v_s * 60) / (2 * 3.1415926f * radius);
    }

    private float GetHourSpeed(float secondspeed)
    {

        return secondspeed * 3.6f;
    }

    private float GetSecondSpeed(float hourspeed)
    {

        return hourspeed / 3.6f;
    }

    /// <summary>
    /// Translate works in the vehicle's own axes, so it drops 100 units along its local down
    /// direction.
    /// </summary>
    public void Hide()
    {
        fHide = true;
        transform.Translate(new Vector3(0, -100, 0));
    }


    #region private calc properties
    private float CBrakeAccel = 100.0f;

    /// <summary>
    /// Starting speed in km/h.
    /// </summary>
    public float curSpeed_h = 50;



    Vector3 temp = Vector3.zero;
    /// <summary>
    /// Used with the m/s speed to derive curRpm.
    /// </summary>
    public float wheelRadius = 0.5f;

    #endregion

    public float curRpm;

    public Transform Wheel_FL;
    public Transform Wheel_FR;
    public Transform Wheel_FL_Mesh;
    public Transform Wheel_FR_Mesh;
    public Transform Wheel_BL_Mesh;
    public Transform Wheel_BR_Mesh;
    public GameObject goGraphics;
    public GameObject goBackLight;
    public Transform lookTarget;
    public bool fOverlap;

    /// <summary>
    /// Set by MoveVehicle and applied to the lights in Update.
    /// </summary>
    public bool fBackLight;

    private GameObject BackLightL;
    private GameObject BackLightR;


    #region class properties

    public GameObject MainBus;

    public bool Inited;

    private csMapManager gMapManager;
    private csGlobal gValue;

    private csVehicleManager gVehicleManager;

    private Transform myTransform;

    #endregion
}
