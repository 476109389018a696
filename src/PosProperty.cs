/*
 * Holds static road-generation state and tuning values, plus methods that draw random parameters
 * for the next road piece and record its kind in curRoadType.
 */
using UnityEngine;

public class PosProperty
{
	public PosProperty()
	{
	}

	public static float CRoadWidth = 20;
	
	public static float CCliffH = 3;				// Cliff H range
	
	public static float CYellowWidth = 0.2f;
	
	/// <summary>
	/// Static fields initialize in textual order, so this uses CRoadWidth's starting value:
	/// 20*0.5*0.8 = 8. Later changes to CRoadWidth do not update it.
	/// </summary>
	public static float CMainRoadWidth = CRoadWidth * 0.5f * 0.8f;
	public static float CYellowHeight = 0.01f;
	
	public static float CMaxSlopeA = 60;		// Max Side Angle
	
	//Slope
	public static float nextH = 1;
	
	//Fall
	public static float curH = 1;					// set once here if fall
	
	public static float hStep = 0.001f;
	

	//Cos
	public static int ffall = 0;
	public static float fallH = 1;
	public static float fallStepH = 0.1f;
	public static float fallCosPrevH = fallH*1;
	public static float fallCosA = 0;
	public static float fallCosStepA = 3;
	
	public static int fallCounts = 10;
	public static int fallCurCount = 0;
	
	public static int CMaxFallCounts = 30;
	public static int CMinFallCounts = 15;
	
	public static float CMinFallH = 10;
	public static float CMaxFallH = 10;
	
	public static float sinCurA = 0;
	public static float sinIncAStep = 1;
	public static float CsinMaxA = 360;
	public static float sinCurStep = 5;
	public static float sinNStep = 5;
	
	public static float sinCurH = 1;
	public static float sinNH = 1;
	public static float sinIncHStep = 0.1f;
	
	
	public static int sinSpringStep = 0;
	public static int CsinSpringStepMax = 30;
	
	public static float sideCurA = 0;
	public static float sideMaxA = 360;
	
	public static int straightStep = 10;
	public static int curStraightStep = 20;
	
	public static int CstraightMax = 70;
	public static int CstraightMin = 10;
	
	public static float sideR = 0;
	public static int fsideLOR = 1;
	public static float Cstep = 3.0f;
	
	public static int CLeftCurve = 10;
	public static int CRightCurve = 20;
	
	public static int CRoadStraightType = 0;
	public static int CShortCosType = 1;
	public static int CMiddleCosType = 2;
	public static int CLongCosType = 3;
	public static int CRoadFallType = 4;
	
	public static int prevRoadType = -1;
	public static int curRoadType = CRoadStraightType;
	
	public static void GetFallCos()
	{
		// CMinFallH and CMaxFallH are both 10, so this float Range returns 10.
		fallH = UnityEngine.Random.Range(CMinFallH, CMaxFallH);
		
		fallCosA = 0;
		
		fallCosPrevH = 1*fallH;
		
		if (Global.fBonusMode)
		{
			// Int bounds exclude the top, so the step is 1 to 5 in bonus mode and 3 to 5
			// otherwise.
			fallCosStepA = UnityEngine.Random.Range(1, 6);
		}
		else
		{
			fallCosStepA = UnityEngine.Random.Range(3, 6);
		}
		
		curRoadType = CRoadFallType;
	}
	
	
	
	// to Straight
	public static void GetStraightCos()
	{
		// Gives 10 to 69, since the upper bound is exclusive.
		straightStep = UnityEngine.Random.Range(CstraightMin, CstraightMax);
		
		curRoadType = CRoadStraightType;
	}
	
	// Getside Cos Car
	public static void GetShortCos(int sideLOR)
	{
		// Short and middle curves both delegate to GetLongCos, so all three set CLongCosType.
		GetLongCos(sideLOR);
	}
	
	// Getside Cos Car
	public static void GetMiddleCos(int sideLOR)
	{
		GetLongCos(sideLOR);
	}
	
	// Getside Cos Car
	public static void GetLongCos(int sideLOR)
	{
		if (sideLOR == 0)				// no sidecos
		{
			// A side value of 0 returns early and leaves sideR, sideMaxA and curRoadType
			// unchanged.
			return;
		}
		
		int c = UnityEngine.Random.Range(10, 50);
		
		// c runs from 10 to 49, so sideR runs from 100 to 490.
		sideR = c*10;
		
		if (Global.fBonusMode)
		{
			int a = UnityEngine.Random.Range(1, 18);
			// With a from 1 to 17, the int Range yields 10 up to a*10-1. When a is 1, both bounds
			// are 10 and the call returns 10.
			sideMaxA =  UnityEngine.Random.Range(10, a*10);
		}
		else
		{
			// Float bounds are inclusive, giving 60 to 180.
			sideMaxA = UnityEngine.Random.Range(60.0f, 180.0f);
		}
		
		curRoadType = CLongCosType;
		
		
	}
}
