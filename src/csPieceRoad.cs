/*
 * Builds the road ahead in pieces and places buildings along both sides. Each CreateOneStep call
 * walks a set of marker transforms forward ConstValue.CRoadStepCount steps and records every
 * step's edge poses into a new CPiece. The same walk adds car and bus lane poses to the Global
 * position lists and adds spawned buildings to a Global build list. Steering state lives in
 * PosProperty statics (fsideLOR, sideCurA, fallCosA, prevRoadType) and in curPos, and it carries
 * over between calls, so each piece starts where the previous one ended. Start must run first: it
 * loads the prefabs, resets markers and steering, and builds the first pieces. In bonus mode,
 * Update then rolls the road on by one piece at a time.
 */
using System.Collections;
using UnityEngine;

public class csPieceRoad : MonoBehaviour
{
    /// <summary>
    /// The building already instantiated and waiting to be placed next on each side. Once it is
    /// placed it goes into a build list and a new one is instantiated at once, so after the first
    /// call one is always pending.
    /// </summary>
    public GameObject curBuildGOL;
    public GameObject curBuildGOR;
    /// <summary>
    /// Buildings left before the low (build2Objs) or high (build3Objs) prefab index for that side
    /// is rerolled. Each count is in 1..MaxNCount, so one prefab repeats over a stretch of up to
    /// nine buildings.
    /// </summary>
    int curNCountLowL;
    int curNCountLowR;
    int curNCountHighL;
    int curNCountHighR;
    /// <summary>
    /// Prefab indices: Low ones index build2Objs and High ones index build3Objs, for each side.
    /// </summary>
    int curBuildNumLowL;
    int curBuildNumHighL;
    int curBuildNumLowR;
    int curBuildNumHighR;
    /// <summary>
    /// Near1 buildings are only considered on steps that are multiples of this value.
    /// </summary>
    int Near1Step = 15;
    /// <summary>
    /// With both values at 1, t % SpecStep is always 0, so picking a special prefab rests on
    /// rndBuild alone.
    /// </summary>
    int SpecStep2 = 1;
    int SpecStep3 = 1;

    /// <summary>
    /// Random.Range with ints excludes its upper bound, so MaxNCount + 1 yields counts 1..9.
    /// </summary>
    int MaxNCount = 9;
    
    public GameObject cutBackGo;
    public GameObject middleGo;

    /// <summary>
    /// Left and right edge positions from the last step CreateOneStep processed.
    /// </summary>
    public Vector3 prevLPos;
    public Vector3 prevRPos;


    public Transform tBuildStartPos;
    public Transform tLBuildPos;
    public Transform tRBuildPos;

    public Transform templePos;
    public Transform tSlope;
    public Transform targetPos;
	public Transform LPos;
	public Transform RPos;
	public Transform LMPos;
	public Transform RMPos;
	public Transform LCPos;
	public Transform RCPos;
	public Transform LTPos;
	public Transform RTPos;
	public Transform LWPos;
	public Transform RWPos;
	public Transform LFPos;
	public Transform RFPos;
	public Transform LB1Pos;
	public Transform LB2Pos;
	public Transform LB3Pos;
	public Transform RB1Pos;
	public Transform RB2Pos;
	public Transform RB3Pos;
	public Transform CarPos;
	public Transform BusPos;
	public Transform curPos;

    bool Inited = false;

	/// <summary>
	/// Offsets written as world positions while templePos sits at the origin with no rotation, all
	/// one Cstep ahead on z. When templePos then moves to the previous step's pose, the markers are
	/// meant to follow it, so each default becomes an offset from that pose. For example,
	/// LB1/LB2/LB3 lie 3, 20 and 40 units beyond half the road width, and LF lies five road widths
	/// out.
	/// </summary>
	Vector3 defaultStep = new Vector3 (0, 0, PosProperty.Cstep);
	Vector3 zeroPos = Vector3.zero;
	Vector3 defaultLPos = new Vector3 (-PosProperty.CRoadWidth / 2, 0, PosProperty.Cstep);
	Vector3 defaultRPos = new Vector3 (PosProperty.CRoadWidth / 2, 0, PosProperty.Cstep);		
	Vector3 defaultLMPos = new Vector3 (-PosProperty.CMainRoadWidth, 0, PosProperty.Cstep);
	Vector3 defaultRMPos = new Vector3 (PosProperty.CMainRoadWidth, 0, PosProperty.Cstep);		
	Vector3 defaultLCPos = new Vector3 (-PosProperty.CYellowWidth / 2, 0, PosProperty.Cstep);
	Vector3 defaultRCPos = new Vector3 (PosProperty.CYellowWidth / 2, 0, PosProperty.Cstep);
    Vector3 defaultLTPos = new Vector3(-PosProperty.CRoadWidth * 0.5f, PosProperty.CCliffH, PosProperty.Cstep);
    Vector3 defaultRTPos = new Vector3(PosProperty.CRoadWidth * 0.5f, PosProperty.CCliffH, PosProperty.Cstep);	    
    Vector3 defaultLWPos = new Vector3(-PosProperty.CMainRoadWidth - PosProperty.CYellowWidth, 0, PosProperty.Cstep);
	Vector3 defaultRWPos = new Vector3 (PosProperty.CMainRoadWidth + PosProperty.CYellowWidth, 0, PosProperty.Cstep);
	Vector3 defaultLFPos = new Vector3 (-PosProperty.CRoadWidth * 5, 0, PosProperty.Cstep);
	Vector3 defaultRFPos = new Vector3 (PosProperty.CRoadWidth * 5, 0, PosProperty.Cstep);

    Vector3 defaultCarPos = new Vector3(-PosProperty.CMainRoadWidth * 0.5f, 0, PosProperty.Cstep);
	Vector3 defaultBusPos = new Vector3 (PosProperty.CMainRoadWidth * 0.5f, 0, PosProperty.Cstep);
	Vector3 defaultLB1Pos = new Vector3 (-PosProperty.CRoadWidth * 0.5f - 3f, 0, PosProperty.Cstep);
	Vector3 defaultRB1Pos = new Vector3 (PosProperty.CRoadWidth * 0.5f + 3f, 0, PosProperty.Cstep);

    Vector3 defaultLB2Pos = new Vector3(-PosProperty.CRoadWidth * 0.5f - 20, 0, PosProperty.Cstep);
	Vector3 defaultRB2Pos = new Vector3 (PosProperty.CRoadWidth * 0.5f + 20, 0, PosProperty.Cstep);
	Vector3 defaultLB3Pos = new Vector3 (-PosProperty.CRoadWidth * 0.5f - 40, 0, PosProperty.Cstep);
	Vector3 defaultRB3Pos = new Vector3 (PosProperty.CRoadWidth * 0.5f + 40, 0, PosProperty.Cstep);
	Vector3 settingPos = Vector3.zero;
    Vector3 zeroEuler = Vector3.zero;
    Vector3 targetEuler = Vector3.zero;

    // Use this for initialization
    public void Start ()
    {
        // Prefab arrays are loaded only while the Global field is null, so later instances reuse
        // what the first one loaded.
        if (Global.build1Objs == null)
        {
            Global.build1Objs = Resources.LoadAll("Buildings/Near1");
        }
        if (Global.build2Objs == null)
        {
            Global.build2Objs = Resources.LoadAll("Buildings/Near2");
        }
        if (Global.build3Objs == null)
        {
            Global.build3Objs = Resources.LoadAll("Buildings/Near3");
        }
        if (Global.buildSpec2Objs == null)
        {
            Global.buildSpec2Objs = Resources.LoadAll("Buildings/Special2");
        }
        if (Global.buildSpec3Objs == null)
        {
            Global.buildSpec3Objs = Resources.LoadAll("Buildings/Special3");
        }


        // Counts fall in 1..9 and indices in 0..Length-1, as in the rerolls inside CreateOneStep.
        curNCountLowL = Random.Range(1, MaxNCount + 1 );
        curNCountLowR = Random.Range(1, MaxNCount + 1);

        curNCountHighL = Random.Range(1, MaxNCount + 1);
        curNCountHighR = Random.Range(1, MaxNCount + 1);
        
        curBuildNumLowL = Random.Range(0, Global.build2Objs.Length);
        curBuildNumLowR = Random.Range(0, Global.build2Objs.Length);

        curBuildNumHighL = Random.Range(0, Global.build3Objs.Length);
        curBuildNumHighR = Random.Range(0, Global.build3Objs.Length);

        // Steering starts straight: arc radius 100, no curve angle accumulated, and fsideLOR 0,
        // which is the non-curving case in the step loop.
        PosProperty.sideR = 100;
        PosProperty.sideCurA = 0;
		curPos.position = zeroPos;
		curPos.eulerAngles = new Vector3 (ConstValue.ActorSlopA, 0, 0);

		PosProperty.GetFallCos ();
        PosProperty.fsideLOR = 0;

		templePos.position = zeroPos;
		templePos.eulerAngles = zeroEuler;

		targetPos.position = defaultStep;
        targetPos.eulerAngles = zeroEuler;

		tSlope.position = this.targetPos.position;
		tSlope.eulerAngles = this.targetPos.eulerAngles;

        LPos.position = defaultLPos;
        RPos.position = defaultRPos;
        LMPos.position = defaultLMPos;
        RMPos.position = defaultRMPos;
        LCPos.position = defaultLCPos;
        RCPos.position = defaultRCPos;
        LTPos.position = defaultLTPos;
        RTPos.position = defaultRTPos;
        LWPos.position = defaultLWPos;
        RWPos.position = defaultRWPos;
        LFPos.position = defaultLFPos;
        RFPos.position = defaultRFPos;

		LB1Pos.position = defaultLB1Pos;
		LB2Pos.position = defaultLB2Pos;
		LB3Pos.position = defaultLB3Pos;
		RB1Pos.position = defaultRB1Pos;
		RB2Pos.position = defaultRB2Pos;
		RB3Pos.position = defaultRB3Pos;

		CarPos.position = defaultCarPos;
		BusPos.position = defaultBusPos;

		CarPos.eulerAngles = zeroEuler;
		BusPos.eulerAngles = zeroEuler;

        LPos.eulerAngles = zeroEuler;
        RPos.eulerAngles = zeroEuler;
        LMPos.eulerAngles = zeroEuler;
        RMPos.eulerAngles = zeroEuler;
        LCPos.eulerAngles = zeroEuler;
        RCPos.eulerAngles = zeroEuler;
        LTPos.eulerAngles = zeroEuler;
        RTPos.eulerAngles = zeroEuler;
        LWPos.eulerAngles = zeroEuler;
        RWPos.eulerAngles = zeroEuler;
        LFPos.eulerAngles = zeroEuler;
        RFPos.eulerAngles = zeroEuler;

		LB1Pos.eulerAngles = zeroEuler;
		LB2Pos.eulerAngles = zeroEuler;
		LB3Pos.eulerAngles = zeroEuler;
		RB1Pos.eulerAngles = zeroEuler;
		RB2Pos.eulerAngles = zeroEuler;
		RB3Pos.eulerAngles = zeroEuler;

		// curPos starts one Cstep behind the origin with pitch ActorSlopA. The first loop step of
		// the first piece builds from this pose, so it lands one step ahead of it, near the
		// origin.
		curPos.position = new Vector3 (0, 0, -PosProperty.Cstep);
		templePos.position = curPos.position;
		templePos.eulerAngles = curPos.eulerAngles;

        prevLPos = LPos.position;
        prevRPos = RPos.position;

        Inited = false;
        
        Global.gRoadManager = this;
        // 첫번째 타일
        // Global.curRoad 에 할당 

        Global.prevcarPosList.Clear();
        Global.prevbusPosList.Clear();

        Global.curcarPosList.Clear();
        Global.curbusPosList.Clear();

        Global.nextcarPosList.Clear();
        Global.nextbusPosList.Clear();

        // Pieces are built in order -1, 0, 1 because each one continues from the pose and steering
        // state the previous call left behind. The sign of the argument picks which Global lists
        // receive that piece's vehicles and buildings.
        if (Global.fBonusMode)
        {
            Global.prevRoad = CreateOneStep(-1);
            Global.curRoad = CreateOneStep(0);
            Global.nextRoad = CreateOneStep(1);
        }
        else
        {
            Global.curRoad = CreateOneStep(0);
            Global.nextRoad = CreateOneStep(1);
        }

        // Starts at 2 in both modes; each roll in Update adds one.
        Global.curRoadCount = 2;
        Global.gCutBackGO = cutBackGo;
        Global.gMiddleGO = middleGo;
        // gMiddleGO marks the current piece's MiddlePos; Update compares the bus against it to
        // decide when to roll.
        Global.gMiddleGO .transform.position= Global.curRoad.MiddlePos;
        Global.gMiddleGO.transform.eulerAngles = Global.curRoad.MiddleEuler;
        if (Global.fBonusMode)
        {
            // gCutBackGO is only placed in bonus mode, at the previous piece's MiddlePos.
            Global.gCutBackGO.transform.position = Global.prevRoad.MiddlePos;
            Global.gCutBackGO.transform.eulerAngles = Global.prevRoad.MiddleEuler;
        }                    
	}

	/// <summary>
	/// In the bonus level the road rolls on a piece once the bus passes the middle marker:
	/// vehicles and buildings move back a piece, the next piece is built and peopled, and the
	/// markers move as Start places them. The marker sits a tenth of a piece before the end, so a
	/// bus further than a fifth of a piece from it is in front of a later bend, not past it.
	/// </summary>
	void Update ()
	{	
		if (!Global.fBonusMode)
		{
			return;
		}
		// Only the first object found with the MainBus tag is checked.
		GameObject[] buses = GameObject.FindGameObjectsWithTag("MainBus");
		// A negative local z from InverseTransformPoint means the bus is still behind the marker
		// along its forward axis.
		if (buses.Length == 0 || Global.gMiddleGO.transform.InverseTransformPoint(buses[0].transform.position).z < 0
			|| Vector3.Distance(Global.gMiddleGO.transform.position, buses[0].transform.position) > ConstValue.CRoadStepCount * PosProperty.Cstep / 5)
		{
			return;
		}
		// The Global calls run before CreateOneStep(1), which appends to nextBuildList and the
		// next vehicle lists, so they act on the lists before the new piece's entries are added.
		Global.RefreshVehicles();
		Global.RemovePrevBuildings();
		Global.prevRoad = Global.curRoad;
		Global.curRoad = Global.nextRoad;
		Global.nextRoad = CreateOneStep(1);
		Global.SetAccelerV(1);
		Global.PlaceVehicles(1);
		Global.curRoadCount++;
		Global.gMiddleGO.transform.position = Global.curRoad.MiddlePos;
		Global.gMiddleGO.transform.eulerAngles = Global.curRoad.MiddleEuler;
		Global.gCutBackGO.transform.position = Global.prevRoad.MiddlePos;
		Global.gCutBackGO.transform.eulerAngles = Global.prevRoad.MiddleEuler;
	}

	/// <summary>
	/// Builds one piece of CRoadStepCount steps and returns it; mapnum &lt; 0, &gt; 0 or 0 selects
	/// the prev, next or cur Global lists. It records stepcnt + 1 poses: one before the loop and
	/// one per step. If CRoadStepCount were 100, CutBackPos would be taken at step 10 and MiddlePos
	/// at step 90.
	/// </summary>
	public CPiece CreateOneStep(int mapnum )
	{
        // Each building row runs from where its last building ended. Every call starts both sides
        // on the low row (LB2/RB2), from the marker position the previous piece left.
        Vector3 prevBuildLPos = LB2Pos.position;
        Vector3 prevBuildLEuler = LB2Pos.eulerAngles;
        Vector3 prevBuildRPos = RB2Pos.position;
        Vector3 prevBuildREuler = RB2Pos.eulerAngles;

        bool fLowL = true;
        bool fLowR = true;

        // Only on the first call: the pending building is a random build2Objs prefab.
        if (curBuildGOL == null)
        {
            Destroy(curBuildGOL);
            int num = Random.Range(0, Global.build2Objs.Length);
            curBuildGOL = Instantiate(Global.build2Objs[num]) as GameObject;
        }

        if (curBuildGOR == null)
        {
            Destroy(curBuildGOR);
            int num = Random.Range(0, Global.build2Objs.Length);
            curBuildGOR = Instantiate(Global.build2Objs[num]) as GameObject;
        }
    
        CPiece PieceNewLink = new CPiece ();
		// This first pose is where the previous piece's last step ended, so consecutive pieces
		// share a seam pose.
		PieceNewLink.AddStepPoses (
			targetPos.position, 
			LPos.position, RPos.position, 
			LMPos.position, RMPos.position, 
			LCPos.position, RCPos.position,
			LWPos.position, RWPos.position,
			LFPos.position, RFPos.position, 
			targetPos.eulerAngles);

		// The seam pose never spawns a vehicle.
		AddVehicleVPos ( mapnum, CarPos.position, CarPos.eulerAngles, BusPos.position, BusPos.eulerAngles, false);

		int stepcnt = ConstValue.CRoadStepCount;

		int t = 0;
        int breakPointStart = stepcnt / 10;
        int breakPointEnd = stepcnt - breakPointStart;

        while (t < stepcnt )
		{
            
			t++;
			 
			// Every step resets the helper transforms to their default offsets while templePos is
			// at the origin, before moving templePos to the previous step's pose.
			templePos.position = zeroPos;
            templePos.eulerAngles = zeroEuler;
			targetPos.position = defaultStep;
            targetPos.eulerAngles = zeroEuler;
			tSlope.position = this.targetPos.position;
			tSlope.eulerAngles = this.targetPos.eulerAngles;

			LPos.position = defaultLPos;
			RPos.position = defaultRPos;
			LMPos.position = defaultLMPos;
			RMPos.position = defaultRMPos;
			LCPos.position = defaultLCPos;
			RCPos.position = defaultRCPos;

			LTPos.position = defaultLTPos;
			RTPos.position = defaultRTPos;

			LWPos.position = defaultLWPos;
			RWPos.position = defaultRWPos;

			LFPos.position = defaultLFPos;
			RFPos.position = defaultRFPos;

			CarPos.position = defaultCarPos;
			BusPos.position = defaultBusPos;

			CarPos.eulerAngles = zeroEuler;
			BusPos.eulerAngles = zeroEuler;

			LB1Pos.transform.position = defaultLB1Pos;
			LB2Pos.transform.position = defaultLB2Pos;
			LB3Pos.transform.position = defaultLB3Pos;
			RB1Pos.transform.position = defaultRB1Pos;
			RB2Pos.transform.position = defaultRB2Pos;
			RB3Pos.transform.position = defaultRB3Pos;

			LB1Pos.transform.eulerAngles = zeroEuler;
			LB2Pos.transform.eulerAngles = zeroEuler;
			LB3Pos.transform.eulerAngles = zeroEuler;
			RB1Pos.transform.eulerAngles = zeroEuler;
			RB2Pos.transform.eulerAngles = zeroEuler;
			RB3Pos.transform.eulerAngles = zeroEuler;

			LPos.eulerAngles = zeroEuler;
			RPos.eulerAngles = zeroEuler;
			LMPos.eulerAngles = zeroEuler;
			RMPos.eulerAngles = zeroEuler;
			LCPos.eulerAngles = zeroEuler;
			RCPos.eulerAngles = zeroEuler;

			LTPos.eulerAngles = zeroEuler;
			RTPos.eulerAngles = zeroEuler;

			LWPos.eulerAngles = zeroEuler;
			RWPos.eulerAngles = zeroEuler;

			LFPos.eulerAngles = zeroEuler;
			RFPos.eulerAngles = zeroEuler;

			// curPos holds the pose of the last step, or the pose set in Start before the first
			// piece.
			Vector3 prevpos = this.curPos.position;
			Vector3 prevangle = this.curPos.eulerAngles;

			// While fsideLOR is 0, the step is pitched to ACtorFallA and fallCosA advances by
			// fallCosStepA. During a curve the pitch is ActorSlopA. Roll is always zeroed.
			if (PosProperty.fsideLOR == 0) 
			{
				PosProperty.fallCosA += PosProperty.fallCosStepA;
				prevangle.x = ConstValue.ACtorFallA;
			}
			else
			{
				prevangle.x = ConstValue.ActorSlopA;
			}
			prevangle.z = 0;

			this.templePos.position = prevpos;
			this.templePos.eulerAngles = prevangle;

			float stepA = 0;
			// Yaw per step for an arc of radius sideR: atan(Cstep / sideR) converted to degrees,
			// signed by fsideLOR. For example, Cstep 5 and sideR 100 give atan(0.05) ≈ 2.86°, so
			// fsideLOR 1 adds +2.86° of yaw, which turns right in Unity, and -1 turns left.
			if (Mathf.Abs (PosProperty.fsideLOR) > 0) 
			{
				stepA = GetNormalAngle (Mathf.Atan (PosProperty.Cstep / PosProperty.sideR));
				stepA *= PosProperty.fsideLOR;
			}
							
			targetEuler = targetPos.eulerAngles;
			targetEuler.y += stepA;
			targetEuler.z = 0;

            // sideCurA only accumulates while curving, so the sideMaxA test below ends curves and
            // the fallCosA test ends straights.
            if (Mathf.Abs(PosProperty.fsideLOR) > 0)
            {
                PosProperty.sideCurA += stepA;
            }

			targetPos.eulerAngles = targetEuler;

			// The next step starts from this pose.
			curPos.position = targetPos.position;
			curPos.eulerAngles = targetPos.eulerAngles;

			PieceNewLink.AddStepPoses (
				targetPos.position, 
				LPos.position, RPos.position,
				LMPos.position, RMPos.position, 
				LCPos.position, RCPos.position,
				LWPos.position, RWPos.position,
				LFPos.position, RFPos.position, 
				targetPos.eulerAngles);

			// Spawn points fall on every CVSpwanCount-th step, skipping the first and last
			// CVSpwanCount steps. With CVSpwanCount 10 and stepcnt 100, steps 10, 20, …, 90 spawn,
			// while step 100 is excluded because it is greater than 90.
			bool fspwan = t % ConstValue.CVSpwanCount == 0;
            if (t < ConstValue.CVSpwanCount || t > stepcnt - ConstValue.CVSpwanCount)
            {
                fspwan = false;
            }
			AddVehicleVPos ( mapnum, CarPos.position, CarPos.eulerAngles, BusPos.position, BusPos.eulerAngles, fspwan);

            // These two poses are what Update and Start copy onto gCutBackGO and gMiddleGO.
            if (t == breakPointStart) 
            {
                PieceNewLink.CutBackPos = curPos.position;
                PieceNewLink.CutBackEuler = curPos.eulerAngles;
            }

            if (t == breakPointEnd) 
            {
                PieceNewLink.MiddlePos = curPos.position;
                PieceNewLink.MiddleEuler = curPos.eulerAngles;
            }
            		
			prevLPos = LPos.position;
			prevRPos = RPos.position;

			// A segment ends when the curve angle passes sideMaxA either way, or when fallCosA
			// passes 180 on a straight. Both accumulators reset, and the next segment is drawn so
			// that two curves in the same direction never follow each other, even with a straight
			// between them.
			if ( Mathf.Abs(PosProperty.sideCurA) > PosProperty.sideMaxA || PosProperty.fallCosA > 180 )
			{
                int prevPieceDir = PosProperty.fsideLOR;
				PosProperty.sideCurA = 0;
				PosProperty.fallCosA = 0;

                int rnd = 0;

				if (PosProperty.fsideLOR == 0) 
				{
                    // After a left curve, a straight can only be followed by another straight or a
                    // right curve (50/50), and after a right curve by a straight or a left curve.
                    // With no curve recorded yet, -1, 0 and 1 each have a 1/3 chance.
                    if (PosProperty.prevRoadType == PosProperty.CLeftCurve) 
                    {
                        rnd = Random.Range(0, 2);
                        if (rnd == 0)
                        {
                            PosProperty.fsideLOR = 0;
                        }
                        else
                        {
                            PosProperty.fsideLOR = 1;
                        }
                    }
                    else if (PosProperty.prevRoadType == PosProperty.CRightCurve) 
                    {
                        rnd = Random.Range(0, 2);
                        if (rnd == 0)
                        {
                            PosProperty.fsideLOR = 0;
                        }
                        else
                        {
                            PosProperty.fsideLOR = -1;
                        }
                    }
                    else 
                    {
                        rnd = UnityEngine.Random.Range(-1, 2);
                        PosProperty.fsideLOR = rnd;                        
                    }
				} 
				else if (PosProperty.fsideLOR == -1) 
				{
                    rnd = UnityEngine.Random.Range(0, 2);
                    if (rnd == 0)
                    {
                        PosProperty.fsideLOR = 0;
                    }
                    else
                    {
                        PosProperty.fsideLOR = 1;
                    }
				} 
				else 
				{
                    rnd = UnityEngine.Random.Range(0, 2);
                    if (rnd == 0)
                    {
                        PosProperty.fsideLOR = 0;
                    }
                    else
                    {
                        PosProperty.fsideLOR = -1;
                    }
				}

                // prevRoadType changes only when the finished segment was a curve, so it remembers
                // the last curve across straights.
                if (prevPieceDir == -1)
                {
                    PosProperty.prevRoadType = PosProperty.CLeftCurve;
                }
                else if (prevPieceDir == 1)
                {
                    PosProperty.prevRoadType = PosProperty.CRightCurve;
                }

                if (PosProperty.fsideLOR == 0) 
				{
					PosProperty.GetFallCos ();
				}
				else
				{
					PosProperty.GetLongCos ( PosProperty.fsideLOR );
				}
			}


            // One draw per step, shared by every building decision below, so those decisions are
            // correlated. For example, 78 satisfies both 78 % 13 == 0 and 78 % 7 == 1, so near1
            // buildings appear on both sides.
            int rndBuild = Random.Range(0, 10000);
            


			// Buildings go to the list matching mapnum, the same selection AddVehicleVPos uses for
			// vehicles.
			ArrayList curBuildList = null;
			if (mapnum < 0) 
			{
				curBuildList = Global.prevBuildList;
			} 
			else if (mapnum >0) 
			{
				curBuildList = Global.nextBuildList;
			} 
			else 
			{
				curBuildList = Global.curBuildList;
			}


            // near1 building
            if (t % Near1Step == 0 && t > Near1Step && t < stepcnt - Near1Step)
            {
                if (rndBuild % 13 == 0)
                {
                    int rnd1 = rndBuild % Global.build1Objs.Length;
                    GameObject go1 = Instantiate(Global.build1Objs[rnd1], LB1Pos.position, LB1Pos.rotation) as GameObject;
                    curBuildList.Add(go1);
                }
                if (rndBuild % 7 == 1)
                {
                    int rnd2 = rndBuild % Global.build1Objs.Length;
                    GameObject go2 = Instantiate(Global.build1Objs[rnd2], RB1Pos.position, RB1Pos.rotation) as GameObject;
                    curBuildList.Add(go2);
                }
            }

            // low build generate
            if (fLowL)
            {
                float size = curBuildGOL.transform.FindChild("Size").localPosition.x;
                if (Vector3.Distance(prevBuildLPos, LB2Pos.position) > size)
                {
                    // tLBuildPos is set half the footprint ahead of tBuildStartPos. Moving
                    // tBuildStartPos to the row start and aiming it at the marker is meant to
                    // bring tLBuildPos along, centred on the gap, facing sideways.
                    ResetBuildStartPos(size);

                    tBuildStartPos.position = prevBuildLPos;
                    tBuildStartPos.LookAt(LB2Pos);

                    curBuildGOL.transform.position = tLBuildPos.position;
                    curBuildGOL.transform.eulerAngles = tLBuildPos.eulerAngles;
                    curBuildList.Add(curBuildGOL);

                    // When the count runs out, a new low count and prefab index are drawn, and
                    // that index is used the next time a low building is instantiated.
                    curNCountLowL--;
                    if (curNCountLowL <= 0)
                    {
                        curNCountLowL = UnityEngine.Random.Range(1, MaxNCount + 1);
                        curBuildNumLowL = UnityEngine.Random.Range(0, Global.build2Objs.Length);
                    }

                    // 포인트 전환
                    if (t % SpecStep3 == 0 && rndBuild % 5 == 0)
                    {
                        curBuildGOL = Instantiate(Global.buildSpec3Objs[Random.Range(0, Global.buildSpec3Objs.Length)]) as GameObject;
                    }
                    else
                    {
                        curBuildGOL = Instantiate(Global.build3Objs[curBuildNumHighL]) as GameObject;
                    }
                                        

                    // The high row's run restarts at the current LB3 position, so rows switch
                    // after every building.
                    prevBuildLPos = LB3Pos.position;
                    prevBuildLEuler = LB3Pos.eulerAngles;
                    fLowL = false;
                }
            }
            else
            {
                float size = curBuildGOL.transform.FindChild("Size").localPosition.x;
                if (Vector3.Distance(prevBuildLPos, LB3Pos.position) > size)
                {
                    ResetBuildStartPos(size);

                    tBuildStartPos.position = prevBuildLPos;
                    tBuildStartPos.LookAt(LB3Pos);

                    curBuildGOL.transform.position = tLBuildPos.position;
                    curBuildGOL.transform.eulerAngles = tLBuildPos.eulerAngles;
                    curBuildList.Add(curBuildGOL);

                    curNCountHighL--;
                    if (curNCountHighL <= 0)
                    {
                        curNCountHighL = Random.Range(1, MaxNCount + 1);
                        curBuildNumHighL = UnityEngine.Random.Range(0, Global.build3Objs.Length);
                        
                    }

                    // 포인트 전환
                    if (t % SpecStep2 == 0 && rndBuild % 3 == 0 )
                    {
                        curBuildGOL = Instantiate(Global.buildSpec2Objs[Random.Range(0, Global.buildSpec2Objs.Length)]) as GameObject;
                    }
                    else
                    {
                        curBuildGOL = Instantiate(Global.build2Objs[curBuildNumLowL]) as GameObject;
                    }

                    prevBuildLPos = LB2Pos.position;
                    prevBuildLEuler = LB2Pos.eulerAngles;
                    fLowL = true;
                }
            }

            // Mirrors the left side using RB2/RB3, tRBuildPos and the right-hand counters and
            // indices.
            if (fLowR)
            {
                float size = curBuildGOR.transform.FindChild("Size").localPosition.x;
                if (Vector3.Distance(prevBuildRPos, RB2Pos.position) > size)
                {
                    ResetBuildStartPos(size);

                    tBuildStartPos.position = prevBuildRPos;
                    tBuildStartPos.LookAt(RB2Pos);

                    curBuildGOR.transform.position = tRBuildPos.position;
                    curBuildGOR.transform.eulerAngles = tRBuildPos.eulerAngles;
                    curBuildList.Add(curBuildGOR);

                    curNCountLowR--;
                    if (curNCountLowR <= 0)
                    {
                        curNCountLowR = UnityEngine.Random.Range(1, MaxNCount + 1);
                        curBuildNumLowR = UnityEngine.Random.Range(0, Global.build2Objs.Length);
                    }

                    // 포인트 전환
                    if (t % SpecStep3 == 0 && rndBuild % 5 == 0)
                    {
                        curBuildGOR = Instantiate(Global.buildSpec3Objs[Random.Range(0, Global.buildSpec3Objs.Length)]) as GameObject;
                    }
                    else
                    {
                        curBuildGOR = Instantiate(Global.build3Objs[curBuildNumHighR]) as GameObject;
                    }
                                        

                    prevBuildRPos = RB3Pos.position;
                    prevBuildREuler = RB3Pos.eulerAngles;
                    fLowR = false;
                }
            }
            else
            {
                float size = curBuildGOR.transform.FindChild("Size").localPosition.x;
                if (Vector3.Distance(prevBuildRPos, RB3Pos.position) > size)
                {
                    ResetBuildStartPos(size);
                    tBuildStartPos.position = prevBuildRPos;
                    tBuildStartPos.LookAt(RB3Pos);

                    curBuildGOR.transform.position = tRBuildPos.position;
                    curBuildGOR.transform.eulerAngles = tRBuildPos.eulerAngles;
                    curBuildList.Add(curBuildGOR);


                    curNCountHighR--;
                    if (curNCountHighR <= 0)
                    {
                        curNCountHighR = Random.Range(1, MaxNCount + 1);
                        curBuildNumHighR = Random.Range(0, Global.build3Objs.Length);
                        
                    }

                    // 포인트 전환
                    if (t % SpecStep2 == 0 && rndBuild % 3 == 0)                    
                    {
                        curBuildGOR = Instantiate(Global.buildSpec2Objs[Random.Range(0, Global.buildSpec2Objs.Length)] ) as GameObject;

                    }
                    else
                    {
                        curBuildGOR = Instantiate(Global.build2Objs[curBuildNumLowR]) as GameObject;

                    }
                    
                    prevBuildRPos = RB2Pos.position;
                    prevBuildREuler = RB2Pos.eulerAngles;
                    fLowR = true;
                }
            }
		}	    
		// Runs once, after all stepcnt + 1 poses have been added.
		PieceNewLink.GenerateMesh (  );
		return PieceNewLink;
	}

	/// <summary>
	/// Appends one car and one bus entry with the same spawn flag to the lists chosen by mapnum's
	/// sign, so each car list stays as long as its bus list. A call to CreateOneStep adds stepcnt +
	/// 1 entries to each.
	/// </summary>
	public void AddVehicleVPos ( int mapnum, Vector3 carpos, Vector3 careuler, Vector3 buspos, Vector3 buseuler, bool fspwan)
	{
		VehicleVPos carVPos = new VehicleVPos ();
		carVPos.pos = carpos;
		carVPos.euler = careuler;
		carVPos.fSpwanpos = fspwan;
		VehicleVPos busVPos = new VehicleVPos ();
		busVPos.pos = buspos;
		busVPos.euler = buseuler;
		busVPos.fSpwanpos = fspwan;

		if (mapnum < 0) 
		{
			Global.prevcarPosList.Add (carVPos);
			Global.prevbusPosList.Add (busVPos);
		} 
		else if (mapnum > 0) 
		{
			Global.nextcarPosList.Add (carVPos);
			Global.nextbusPosList.Add (busVPos);
		} 
		else 
		{
			Global.curcarPosList.Add (carVPos);
			Global.curbusPosList.Add (busVPos);
		}
	}


	void GetNextPos()
	{
		templePos.position = this.zeroPos;
    	templePos.eulerAngles = this.zeroEuler;
		targetPos.localPosition = this.defaultStep;
    	targetPos.localEulerAngles = this.zeroEuler;
			
		float stepA = Mathf.Atan (PosProperty.Cstep / PosProperty.sideR);

		stepA = (stepA / Mathf.PI) * 360;


		targetEuler.y = stepA;

		templePos.eulerAngles = targetEuler;

		// Saves targetPos's world pose after templePos turns, then straightens templePos and
		// writes the saved pose back, so targetPos keeps the turned pose while its reference frame
		// is upright again.
		Vector3 a = targetPos.position;
		Vector3 b = targetPos.eulerAngles;

		templePos.eulerAngles = zeroEuler;
		targetPos.position =a;
		targetPos.eulerAngles = b;
	}

	/// <summary>
	/// Degrees to radians: 180 gives π.
	/// </summary>
	float GetRadian( float angle )
	{
		return angle * Mathf.PI / 180;
	}

	/// <summary>
	/// Radians to degrees, used on the Atan result: π/2 gives 90.
	/// </summary>
	float GetNormalAngle( float rad)
	{
		return ( rad / Mathf.PI ) * 180;
	}
    
	/// <summary>
	/// Puts the placement helpers in their starting pose before each building is placed. Both build
	/// positions sit half the width ahead on z and are turned a quarter turn in opposite
	/// directions, +90° for the left side and -90° for the right.
	/// </summary>
	void ResetBuildStartPos(float width )
    {
       tBuildStartPos.position = Vector3.zero;
       tBuildStartPos.eulerAngles = Vector3.zero;

       tLBuildPos.position = new Vector3(0f, 0f, width * 0.5f);
       tRBuildPos.position = tLBuildPos.position;
       
       tLBuildPos.eulerAngles = new Vector3(0f, 90f, 0f);
       tRBuildPos.eulerAngles = new Vector3(0f, -90f, 0f);
    }
}
