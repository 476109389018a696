/*
 * Drives the bus's wheel physics every fixed step from values held in a shared csBLGlobal. It
 * reads wheel speed, caps it by the gear or reverse limit, applies forward or reverse torque to
 * the front wheels, and applies brake torque to the rear. It then steers the front colliders,
 * spins the wheel meshes and snaps them to the ground, records each wheel's surface tag and sets
 * Global.curOnRoad. Nothing runs until InitStart has been called or after the level is flagged
 * done. When a wheel leaves the ground at high speed, the body's spin is damped.
 */
using UnityEngine;

public class csBLBusMove : MonoBehaviour {
	private float maxssss;	
	

	// Use this for initialization
	void Start ()
	{
	}
	public float   max_Steer = 45;
	public float   max_Torque = 50;
	public float   max_Brake = 100;	
	public csBLGlobal gValue;
	
	// Wheel Collider Component
	private WheelCollider   FL_Wheel;
	private WheelCollider   FR_Wheel;
	private WheelCollider   BL_Wheel;
	private WheelCollider   BR_Wheel;	
	
	private Transform       FL_Pos;
	private Transform       FR_Pos;
	private Transform       BL_Pos;
	private Transform       BR_Pos;
	
	// Wheel Mesh
	private Transform       FL_Mesh;
	private Transform       FR_Mesh;
	private Transform       BL_Mesh;
	private Transform       BR_Mesh;
	
	// Wheel Mesh Abs Position
	private Transform       FL_Abs_Pos;
	private Transform       FR_Abs_Pos;
	private Transform       BL_Abs_Pos;
	private Transform       BR_Abs_Pos;		
	
	public  Transform      CenterOfMass;
	
	// Value
	private float   motor;
	private float   brake;	
	private float   forward;
	private float   back;	
	private float   current_speed;  // [km/h]
	private float   steer;  // [Unity unit]	
	private float   current_HandleAngle;
	private float   decreaseAngleStep;
	private float   exportValue1;
	private float   exportValue2;
	private float   exportValue3;
	private float   exportValue4;
	
	private bool    isSteering;
	private bool    Inited;			
	
	public void InitStart()
	{			
		// This replaces any csBLGlobal set in the inspector with the one on the same object.
		gValue = GetComponent<csBLGlobal>();
		
		current_HandleAngle = 0;
		decreaseAngleStep = 5.0f;
		isSteering = false;

		// FindChild returns null for a missing path, so any absent wheel child makes these lines
		// throw.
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
		
		FL_Abs_Pos= transform.FindChild("Wheel/Wheel_FL/Wheel_FL_Collider/Wheel_FL_Pos").transform;
		FR_Abs_Pos= transform.FindChild("Wheel/Wheel_FR/Wheel_FR_Collider/Wheel_FR_Pos").transform;
		BL_Abs_Pos= transform.FindChild("Wheel/Wheel_BL/Wheel_BL_Collider/Wheel_BL_Pos").transform;
		BR_Abs_Pos= transform.FindChild("Wheel/Wheel_BR/Wheel_BR_Collider/Wheel_BR_Pos").transform;		
		
		// The marker's local position is used as the rigidbody's local center of mass, which
		// matches only when the marker's parent is the bus root.
		this.rigidbody.centerOfMass = CenterOfMass.localPosition;
		gValue.curRpm = 0;			
		Inited = true;	
	}
	// Update is called once per frame
	void Update () 
	{		
		
	}

	// FixedUpdate is called 50 times/sec
	/* FOR PHYSICS VALUE & CALCUALTION & UPDATE */
	void FixedUpdate()
	{		
		
		if(!Inited)
		{
			return;
		};		
		
		if(gValue.fBonousLevelDone)
		{
			return;
		}
		
		// Motor is reset to full each step, so the bus drives on its own unless the speed cap
		// below zeroes it.
		gValue.Motor = 1.0f;
		
		
		// Road speed in m/s comes from the front-left wheel: radius 0.5 at 300 rpm gives 0.5 * 2π
		// * 5 ≈ 15.7.
		gValue.curSpeed_s = Mathf.Abs(FL_Wheel.radius * 2 * Mathf.PI * FL_Wheel.rpm/60f);

		// The cap is built in km/h and then converted: with MinSpeed_s 20, GearLevel 2 and
		// GearStep 10 it is 40 km/h, about 11.1 m/s.
		gValue.MaxSpeed_h = gValue.MinSpeed_s + gValue.GearLevel * gValue.GearStep;
		gValue.MaxSpeed_s = gValue.MaxSpeed_h / 3.6f;		
		float CurMaxSpeed_s;
		if(gValue.fIsForward)
		{ 		
			CurMaxSpeed_s =  gValue.MaxSpeed_s;			
		}
		else
		{
			CurMaxSpeed_s =  gValue.MaxBackSpeed_s;						
		}
		
		// Over the cap, torque is cut for this step only; the next step sets Motor back to 1.
		if(gValue.curSpeed_s > CurMaxSpeed_s)
		{	
			gValue.Motor = 0;
		}				
		
		if(gValue.fIsForward)
		{
			FL_Wheel.motorTorque = gValue.MaxTorque * gValue.Motor;
			FR_Wheel.motorTorque = gValue.MaxTorque * gValue.Motor;
		}
		else
		{
			FL_Wheel.motorTorque = -gValue.MaxTorque * gValue.Motor;
			FR_Wheel.motorTorque = -gValue.MaxTorque * gValue.Motor;			
		}
		
		// With no torque and no brake input the rear wheels get AutoBrake instead, so they slow
		// the bus whenever it is over the cap and unbraked.
		if(gValue.Motor == 0 && gValue.Brake == 0)
		{
			BL_Wheel.brakeTorque = gValue.MaxBrake * gValue.AutoBrake;
			BR_Wheel.brakeTorque = gValue.MaxBrake * gValue.AutoBrake;
		}
		else
		{
			BL_Wheel.brakeTorque = gValue.MaxBrake * gValue.Brake;
			BR_Wheel.brakeTorque = gValue.MaxBrake * gValue.Brake;			
		}
		
		if(!gValue.fIsForward  || gValue.Brake > 0)
		{
			gValue.curBackLight = true;				
		}
		else
		{
			gValue.curBackLight = false;
		}						
		
		// 车轮的偏移角度
		FL_Pos.localEulerAngles = new Vector3(0,gValue.curWheelSteer * gValue.MaxSteer,0);
		FR_Pos.localEulerAngles = new Vector3(0,gValue.curWheelSteer * gValue.MaxSteer,0);	
		
		// Mesh spin in degrees per second is five times rpm; at a 0.02 s fixed step, 120 rpm turns
		// each mesh 12 degrees.
		float RPM = FL_Wheel.rpm * 5;
		
		gValue.curRpm = RPM;		
		FL_Mesh.Rotate(RPM * Time.deltaTime,0f,0f);
		FR_Mesh.Rotate(RPM * Time.deltaTime,0f,0f);
		BL_Mesh.Rotate(RPM * Time.deltaTime,0f,0f);
		BR_Mesh.Rotate(RPM * Time.deltaTime,0f,0f);												
		
		WheelHit FL_Wheelhit;
		// Each grounded mesh is placed one radius above the hit point, keeping the x and z of its
		// Abs_Pos marker.
		gValue.groundedFL = FL_Wheel.GetGroundHit(out FL_Wheelhit);		
		if(gValue.groundedFL)
		{
			FL_Mesh.position = new Vector3(FL_Abs_Pos.position.x,FL_Wheelhit.point.y + FL_Wheel.radius,FL_Abs_Pos.position.z);
		}
		
		WheelHit FR_Wheelhit;
		gValue.groundedFR = FR_Wheel.GetGroundHit(out FR_Wheelhit);
		if(gValue.groundedFR)
		{
			FR_Mesh.position = new Vector3(FR_Abs_Pos.position.x,FR_Wheelhit.point.y + FR_Wheel.radius,FR_Abs_Pos.position.z);
		}		
		
		WheelHit BL_Wheelhit;
		gValue.groundedBL = BL_Wheel.GetGroundHit(out BL_Wheelhit);
		if(gValue.groundedBL)
		{
			BL_Mesh.position = new Vector3(BL_Abs_Pos.position.x,BL_Wheelhit.point.y + BL_Wheel.radius,BL_Abs_Pos.position.z);			
		}
		
		WheelHit BR_Wheelhit;
		gValue.groundedBR = BR_Wheel.GetGroundHit(out BR_Wheelhit);
		if(gValue.groundedBR)
		{
			BR_Mesh.position = new Vector3(BR_Abs_Pos.position.x,BR_Wheelhit.point.y + BR_Wheel.radius,BR_Abs_Pos.position.z);
		}	

		// An airborne wheel gets an empty tag, which fails every surface test below and leaves
		// curOnRoad empty.
		if(gValue.groundedFL)
		{
			gValue.groundtypeFL = FL_Wheelhit.collider.gameObject.tag;	
		}
		else
		{
			gValue.groundtypeFL = string.Empty;						
		}

		if(gValue.groundedFR)
		{
			gValue.groundtypeFR = FR_Wheelhit.collider.gameObject.tag;	
		}
		else
		{
			gValue.groundtypeFR = string.Empty;						
		}
		
		if(gValue.groundedBL)
		{
			gValue.groundtypeBL = BL_Wheelhit.collider.gameObject.tag;	
		}
		else
		{
			gValue.groundtypeBL = string.Empty;						
		}

		if(gValue.groundedBR)
		{
			gValue.groundtypeBR = BR_Wheelhit.collider.gameObject.tag;	
		}
		else
		{
			gValue.groundtypeBR = string.Empty;						
		}
		
		// All four wheels must be on one side's tags, with road and grass mixed freely; ROADL is
		// tested first, and ParkGround needs every wheel on it.
		if( (gValue.groundtypeFL == "ROADL" || gValue.groundtypeFL == "GrassL") && 
		   (gValue.groundtypeFR == "ROADL" || gValue.groundtypeFR == "GrassL") &&
		 	(gValue.groundtypeBL == "ROADL" || gValue.groundtypeBL == "GrassL") &&
		 	(gValue.groundtypeBR == "ROADL" || gValue.groundtypeBR == "GrassL"))
		{		
			Global.curOnRoad = "ROADL";
		}
		else if((gValue.groundtypeFL == "ROADR" || gValue.groundtypeFL == "GrassR") && 
				     (gValue.groundtypeFR == "ROADR" || gValue.groundtypeFR == "GrassR") &&
				  	(gValue.groundtypeBL == "ROADR" || gValue.groundtypeBL == "GrassR") &&
				  	(gValue.groundtypeBR == "ROADR" || gValue.groundtypeBR == "GrassR"))
		{				
			Global.curOnRoad = "ROADR";
		}
		else if((gValue.groundtypeFL == "ParkGround" && 
				     gValue.groundtypeFR == "ParkGround" &&
				  	gValue.groundtypeBL == "ParkGround" &&
				  	gValue.groundtypeBR == "ParkGround" ))
		{			
			Global.curOnRoad = "ParkGround";
		}			
		else
		{			
			Global.curOnRoad = string.Empty;
		}						
		
		// Keeps the pivot's z rotation at zero.
		CenterOfMass.eulerAngles = new Vector3(CenterOfMass.eulerAngles.x, CenterOfMass.eulerAngles.y, 0);

		// A side counts as lifted when either of its wheels is off the ground.
		bool fLeftLifted = !(gValue.groundedFL && gValue.groundedBL);
		bool fRightLifted = !(gValue.groundedFR && gValue.groundedBR);
		// Runs when any wheel is off the ground.
		if(fLeftLifted || fRightLifted)		
		{
			// Below sqrt(1500), about 38.7 m/s of body speed, the spin is left alone.
			if(rigidbody.velocity.sqrMagnitude < 1500f)
			{			
				return;
			}
			
			float dampTopSpeed_s = 250f/3.6f;

			float speedBelowTop_s = dampTopSpeed_s - gValue.curSpeed_s;
			// The floor also keeps the factor positive above the top speed, so spin is never
			// zeroed or reversed.
			if(speedBelowTop_s < 0.1f)
			{
				speedBelowTop_s = 0.1f;
			}

			// Spin is scaled down as speed approaches about 69.4 m/s (250 km/h). At 30 m/s the
			// spin keeps about 0.57 of itself, and the factor never drops below 0.1/69.4.
			rigidbody.angularVelocity *= speedBelowTop_s/dampTopSpeed_s;
		}
	}	
		
	void OnGUI()
	{			
	}	
}
