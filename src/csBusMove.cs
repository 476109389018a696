/*
 * Drives a four-wheeled vehicle from the shared csGlobal component on each physics step. InitStart
 * finds the wheel colliders, wheel meshes, mesh markers and back lights under this object and sets
 * the centre of mass. FixedUpdate then turns csGlobal's Motor, Brake, AutoBrake and steering
 * values into wheel torques and steer angles. It writes speed, rpm, grounding and ground tags back
 * into csGlobal, and a whole-vehicle surface result and progress flags into the static Global.
 * Nothing runs until InitStart has been called, and either record view flag pauses the whole step.
 */
using System;
using UnityEngine;

public class csBusMove : MonoBehaviour {

    public csGlobal gValue;
    
    public Transform target;
    
    /// <summary>
    /// Each wheel has four parts: a collider, the collider's transform (rotated for steering), a
    /// visible mesh that is spun and placed every step, and a marker child whose x and z decide
    /// where a grounded mesh is placed.
    /// </summary>
    private WheelCollider FL_Wheel,FR_Wheel,BL_Wheel,BR_Wheel;
    private Transform FL_Pos,FR_Pos,BL_Pos,BR_Pos;
    private Transform FL_Mesh,FR_Mesh,BL_Mesh,BR_Mesh;
    
    private Transform FL_Abs_Pos, FR_Abs_Pos, BL_Abs_Pos, BR_Abs_Pos;
    
    /// <summary>
    /// Its local position becomes the rigidbody's centre of mass in InitStart, and FixedUpdate
    /// zeroes its world roll every step.
    /// </summary>
    public Transform CenterOfMass;
    
    public float max_Steer = 45.0f;
    public float max_Torque = 20.0f;
    public float max_Brake = 100.0f;

    private GameObject BackLightL;
    private GameObject BackLightR;
    
    Vector3 prevEuler = Vector3.zero;
    
    float motor;
    float brake;
    float forward;
    float back;
    float current_speed;
    float steer;
    bool Inited;
    
    void Start () {
    }

    /// <summary>
    /// Must run once before FixedUpdate does any work, because it fills every wheel, mesh and light
    /// reference and only then sets Inited; each FindChild path below has to exist in the
    /// hierarchy.
    /// </summary>
    public void InitStart()
    {
        gValue = GetComponent<csGlobal>();
        
        FL_Wheel = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").transform.collider as WheelCollider;
        FR_Wheel = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").transform.collider as WheelCollider;
        BL_Wheel = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").transform.collider as WheelCollider;
        BR_Wheel = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider").transform.collider as WheelCollider;
        
        FL_Pos = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider").transform;
        FR_Pos = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider").transform;
        BL_Pos = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider").transform;
        BR_Pos = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider").transform;
        
        FL_Mesh = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Mesh").transform;
        FR_Mesh = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Mesh").transform;
        BL_Mesh = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Mesh").transform;
        BR_Mesh = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Mesh").transform;
        
        FL_Abs_Pos = transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Pos").transform;
        FR_Abs_Pos = transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Pos").transform;
        BL_Abs_Pos = transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Pos").transform;
        BR_Abs_Pos = transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Pos").transform;
        
        BackLightL = transform.FindChild("BackLightL").gameObject;
        BackLightL.SetActive(false);

        BackLightR = transform.FindChild("BackLightR").gameObject;
        BackLightR.SetActive(false);

        // localPosition is measured in the parent's space, so it lines up with the rigidbody's
        // local space when CenterOfMass is a direct child of this object.
        rigidbody.centerOfMass = CenterOfMass.localPosition;

        gValue.curRpm = 0;

        Inited = true;
    }
    // Update is called once per frame
    void Update () {
    }
    void FixedUpdate () {

        if( !Inited )   return;
        
        // While either record view flag is set, the step ends here, so nothing in csGlobal or
        // Global is refreshed and the torques last written stay on the colliders.
        if (gValue.fRecordView)
        {
            return;
        }
        
        if (gValue.fRecordViewStarted)
        {
            return;
        }

        // Speed comes from the front-left wheel alone: circumference times revolutions per second,
        // made positive so that reversing counts the same. For example, radius 0.5 and 120 rpm
        // give 0.5·2π·2 ≈ 6.28.
        gValue.curSpeed_s = Mathf.Abs(FL_Wheel.radius * 2 * Mathf.PI * FL_Wheel.rpm / 60);
        
        float maxspeed;
        if( gValue.fIsForward )
        {
            maxspeed = gValue.MaxSpeed_s;
        }
        else
        {
            maxspeed = gValue.MaxBackSpeed_s;
        }
        // Going over the cap for the current direction zeroes the shared Motor value itself, so no
        // torque is applied below and Motor stays zero until something else writes it.
        if ( gValue.curSpeed_s > maxspeed)
        {
            gValue.Motor = 0;
        }
        
        // Only the front wheels are driven; in reverse the same torque is applied with its sign
        // flipped.
        if( gValue.fIsForward )
        {
            FL_Wheel.motorTorque = gValue.MaxTorque * gValue.Motor;
            FR_Wheel.motorTorque = gValue.MaxTorque * gValue.Motor;
        }
        else
        {
            FL_Wheel.motorTorque = -gValue.MaxTorque * gValue.Motor;
            FR_Wheel.motorTorque = -gValue.MaxTorque * gValue.Motor;
        }
        
        // Only the rear wheels brake. With neither Motor nor Brake set, the AutoBrake fraction
        // holds the bus; otherwise the Brake fraction is used, which is zero while only
        // accelerating.
        if (gValue.Motor == 0 && gValue.Brake == 0)
        {
            BL_Wheel.brakeTorque = gValue.MaxBrake * gValue.AutoBrake;
            BR_Wheel.brakeTorque = gValue.MaxBrake * gValue.AutoBrake;
        }
        else
        {
            BL_Wheel.brakeTorque = gValue.MaxBrake * gValue.Brake;
            BR_Wheel.brakeTorque = gValue.MaxBrake * gValue.Brake;
            
        }
        
        if ( gValue.fIsForward == false || gValue.Brake > 0 )
        {
            gValue.fBackLight = true;
        }
        else
        {
            gValue.fBackLight = false;
        }
        // The lights are switched only when the flag differs from the left light's state, and the
        // right light is set alongside it without its own check.
        if (BackLightL.activeSelf != gValue.fBackLight)
        {
            BackLightL.SetActive(gValue.fBackLight);
            BackLightR.SetActive(gValue.fBackLight);
        }
        
        // The front collider transforms are turned and carry their mesh children with them;
        // curWheelSteer 0.5 with MaxSteer 45 gives a 22.5 degree yaw.
        FL_Pos.localEulerAngles = new Vector3(0,gValue.curWheelSteer * gValue.MaxSteer, 0);
        FR_Pos.localEulerAngles = new Vector3(0,gValue.curWheelSteer * gValue.MaxSteer, 0);
        
        // Five times the wheel rpm is reported as curRpm and also used as degrees per second of
        // mesh spin; 60 wheel rpm with a 0.02 s step turns each mesh 6 degrees.
        float rpm = FL_Wheel.rpm * 5;
        gValue.curRpm = rpm;
        FL_Mesh.Rotate( rpm * Time.deltaTime,0,0);
        FR_Mesh.Rotate( rpm * Time.deltaTime,0,0);
        BL_Mesh.Rotate( rpm * Time.deltaTime,0,0);
        BR_Mesh.Rotate( rpm * Time.deltaTime,0,0);
        
        // A grounded mesh keeps its marker's x and z but is lifted to one radius above the contact
        // point so that it rests on the surface.
        WheelHit fl_hit;
        gValue.groundedFL = FL_Wheel.GetGroundHit(out fl_hit);
        if (gValue.groundedFL)
        {
            FL_Mesh.position = new Vector3(FL_Abs_Pos.position.x, fl_hit.point.y + FL_Wheel.radius, FL_Abs_Pos.position.z);
        }
        
        WheelHit fr_hit;
        gValue.groundedFR = FR_Wheel.GetGroundHit(out fr_hit);
        if (gValue.groundedFR)
        {
            FR_Mesh.position = new Vector3(FR_Abs_Pos.position.x, fr_hit.point.y + FR_Wheel.radius, FR_Abs_Pos.position.z);
        }
        

        WheelHit bl_hit;
        gValue.groundedBL = BL_Wheel.GetGroundHit(out bl_hit);
        if (gValue.groundedBL)
        {
            BL_Mesh.position = new Vector3(BL_Abs_Pos.position.x, bl_hit.point.y + BL_Wheel.radius, BL_Abs_Pos.position.z);
        }
        
        WheelHit br_hit;
        gValue.groundedBR = BR_Wheel.GetGroundHit(out br_hit);
        if (gValue.groundedBR)
        {
            BR_Mesh.position = new Vector3(BR_Abs_Pos.position.x, br_hit.point.y + BR_Wheel.radius, BR_Abs_Pos.position.z);
        }
        
        // An airborne wheel gets an empty tag, which matches none of the tags tested below.
        if( gValue.groundedFL )
        {
            gValue.groundtypeFL = fl_hit.collider.gameObject.tag;
        }else
        {
            gValue.groundtypeFL = string.Empty;
        }
        if( gValue.groundedFR )
        {
            gValue.groundtypeFR = fr_hit.collider.gameObject.tag;
        }else
        {
            gValue.groundtypeFR = string.Empty;
        }
        if( gValue.groundedBL )
        {
            gValue.groundtypeBL = bl_hit.collider.gameObject.tag;
        }else
        {
            gValue.groundtypeBL = string.Empty;
        }
        if( gValue.groundedBR )
        {
            gValue.groundtypeBR = br_hit.collider.gameObject.tag;
        }else
        {
            gValue.groundtypeBR = string.Empty;
        }
        
        // A side is reported only when all four wheels are on that side's road or grass tags.
        // Three ROADL wheels and one GrassL give ROADL, but one ROADR wheel among ROADL wheels
        // gives an empty result.
        if( (gValue.groundtypeFL == "ROADL" || gValue.groundtypeFL == "GrassL") && 
           (gValue.groundtypeFR == "ROADL" || gValue.groundtypeFR == "GrassL") &&
           (gValue.groundtypeBL == "ROADL" || gValue.groundtypeBL == "GrassL") &&
           (gValue.groundtypeBR == "ROADL" || gValue.groundtypeBR == "GrassL") )
        {
            Global.curOnRoad = "ROADL";
        }else if( (gValue.groundtypeFL == "ROADR" || gValue.groundtypeFL == "GrassR") && 
                 (gValue.groundtypeFR == "ROADR" || gValue.groundtypeFR == "GrassR") &&
                 (gValue.groundtypeBL == "ROADR" || gValue.groundtypeBL == "GrassR") &&
                 (gValue.groundtypeBR == "ROADR" || gValue.groundtypeBR == "GrassR") )
        {
            Global.curOnRoad = "ROADR";
        }else if( gValue.groundtypeFL == "ParkGround" &&
                  gValue.groundtypeFR == "ParkGround" &&
                 gValue.groundtypeBL == "ParkGround" &&
                 gValue.groundtypeBR == "ParkGround" )
        {
            Global.curOnRoad = "ParkGround";
        }else
        {
            Global.curOnRoad = string.Empty;
        }
        // Driving starts when the bus first stands on the road, and parking when it stands on a
        // lot after that.
        if (Global.curOnRoad == "ROADL" || Global.curOnRoad == "ROADR")
        {
            Global.fDrivingStart = true;
        }
        else if (Global.fDrivingStart && Global.curOnRoad == "ParkGround")
        {
            Global.fParkingStart = true;
        }

        CenterOfMass.eulerAngles = new Vector3(CenterOfMass.eulerAngles.x, CenterOfMass.eulerAngles.y, 0);
        
        float restAlign = Vector3.Angle(CenterOfMass.up, transform.up);
        
        bool isOnAir =false;
        // A single ungrounded wheel is enough to count as airborne, since it breaks either the
        // FL/BL pair or the FR/BR pair.
        if (  !(gValue.groundedFL && gValue.groundedBL) || !(gValue.groundedFR && gValue.groundedBR) )
        {
            isOnAir = true;
        }
        
        if( isOnAir )
        {
            if (rigidbody.velocity.sqrMagnitude < 1500.0f)
            {
                return;
            }
            
            // The spin keeps its axis but its magnitude is set to the share of speed headroom
            // left, with a floor of 0.1. MaxSpeed_s 20 and curSpeed_s 15 give 5/20 = 0.25 rad/s;
            // at the cap it is 0.1/20 = 0.005.
            float controlSpeed = gValue.MaxSpeed_s - gValue.curSpeed_s;
            if (controlSpeed < 0.1f)
            {
                controlSpeed = 0.1f;
            }
            
            Vector3 tempVelocity = rigidbody.angularVelocity;
            tempVelocity.Normalize();
            rigidbody.angularVelocity = tempVelocity * ( controlSpeed/gValue.MaxSpeed_s );
        }
        
    }
}
