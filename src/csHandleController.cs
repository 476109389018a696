/*
 * Converts circular drags around a screen point into a steering-wheel angle. Each FixedUpdate
 * measures the signed angle swept between the previous and current pointer positions around
 * handle_CenterPos and adds it to an unclamped total, which is clamped to ±720 degrees. When
 * released, the angle returns toward zero. A second angle trails the first in small steps to give
 * a smoothed road-wheel value, and both are published to csGlobal. On touch devices the finger is
 * claimed through csGlobal.HandleId; InitStart must run first.
 */
using UnityEngine;

public class csHandleController : MonoBehaviour {
	public csGlobal gValue;
	
	Vector2 handle_CenterPos;
	Vector2 handle_StartPos;
	Vector2 handle_PrevPos;
	Vector2 handle_CurPos;
	/// <summary>
	/// (0,0) serves as a marker for "no previous sample", so the next valid point only seeds it.
	/// </summary>
	Vector2 prevPos;
	Rect steerRect;
	
	/// <summary>
	/// This angle lags current_HandleAngle and moves toward it by increaseWheelAngleStep per step.
	/// </summary>
	float real_current_HandleAngle;
	/// <summary>
	/// virtual_HandleAngle is the unclamped sum of swept angles. Because it may exceed ±720,
	/// turning back first unwinds the excess: at 800 the wheel shows 720, and turning back 50 gives
	/// 750 while the wheel still shows 720.
	/// </summary>
	float virtual_HandleAngle;
	
	float current_HandleAngle;
	/// <summary>
	/// decreaseAngleStep is both the return-to-centre rate and the gap at which the trailing angle
	/// snaps to its target.
	/// </summary>
	float decreaseAngleStep;
	float increaseWheelAngleStep;
	
	float limit;
	
	float exportValue1;
	float exportValue2;
	float exportValue3;
	float exportValue4;
	
	bool isSteering;
	
	bool Inited = false;
	
	// Use this for initialization
	void Start () {
	}
	
	public void InitStart()
	{
		gValue = GetComponent<csGlobal>();
		handle_StartPos = new Vector2(0,0);
		handle_PrevPos = new Vector2(0,0);
		prevPos = new Vector2(0,0);
		current_HandleAngle =0;
		virtual_HandleAngle = 0;
		real_current_HandleAngle = 0;
		decreaseAngleStep = 10;
		increaseWheelAngleStep = 3;
		isSteering = false;
		
		// The centre and rectangle are copied once, so later changes to csGlobal are not picked
		// up.
		if(gValue.fControllLeft)
		{
			handle_CenterPos = gValue.HandleCenterPosL;
			steerRect = gValue.SteerRectL;
		}
		else
		{
			handle_CenterPos = gValue.HandleCenterPosR;
			steerRect = gValue.SteerRectR;
		}
		
		// Points closer to the centre than this radius are ignored, because the angle swings
		// wildly there; a height of 900 gives 30 pixels.
		limit = Screen.height/30f;
		Inited = true;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void FixedUpdate()
	{
		if(!Inited)
			return;
		// No steering is read in top view or record view, and the angles keep their last values.
		if(gValue.fTopView || gValue.fRecordView)
			return;
		if(gValue.fRecordView)
			return;
		if(gValue.fRecordViewStarted)
			return;
			
		// Mobild device	
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)		
		{
			// Check touch 
			//Count of current touches
			int touches = Input.touchCount;
			if(touches == 0)
			{
				// With no touches the wheel is released, and the return-to-centre block below
				// runs.
				gValue.HandleId = -1;
			}
			else
			{
				for(int i=0; i< touches; ++i)
				{
					Touch touch = Input.GetTouch(i);
					// Get current touch position
			    	Vector2 curPos = ScreenToGUIPoint(touch.position);
				    float handleAngle = 0;
				    if(GetDistance(handle_CenterPos,curPos) > limit)
					{
					    if(steerRect.Contains(curPos))
		    		    {
							if(gValue.HandleId == -1)
							{
								// When the finger already drives another control, -1 is stored, so
								// the fingerId check below fails and the wheel stays free.
								gValue.HandleId =gValue.Reg_HandleId(touch.fingerId);
							}
							if(touch.fingerId == gValue.HandleId)
					 		{
								if(prevPos.x ==0 && prevPos.y == 0)
								{
									prevPos = ScreenToGUIPoint(touch.position);
								}
								else if (curPos != prevPos)
								{
									// Vector2.Angle is unsigned (0 to 180). The sign of the 2D
									// cross product of a and b decides the direction, and a
									// negative cross makes the step negative.
									Vector2 a = prevPos - handle_CenterPos;
									Vector2 b = curPos - handle_CenterPos;
									handleAngle = Vector2.Angle(a, b);
									//find whether it is cw or ccw
									float cross = a.x * b.y - a.y * b.x;
									// Steps over 90 degrees, such as a jump across the centre, are
									// discarded, but prevPos still moves to the new point.
									if (handleAngle <= 90)
									{
										if (cross < 0) // if counter clock wise then rotate in opposite direction
											handleAngle = -handleAngle;
										virtual_HandleAngle += handleAngle;
										// Only the displayed angle is clamped to ±720.
										if(virtual_HandleAngle > 720)
											current_HandleAngle = 720;
										else if(virtual_HandleAngle < -720)
											current_HandleAngle = -720;
										else
											current_HandleAngle = virtual_HandleAngle;
									}
									prevPos = curPos;
								}
					 		}
						}
					}
					// The release check runs even in the dead zone, so a finger lifted there lets
					// the wheel go.
					if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						if(gValue.HandleId ==touch.fingerId)
						{
							gValue.HandleId = -1;
						}
					}
				}
			}
			// Released: prevPos returns to its marker and the angle moves 10 degrees toward zero
			// per step without overshooting, so 25 becomes 15, then 5, then 0. virtual_HandleAngle
			// is synced so the next grab starts from the shown angle.
			if(gValue.HandleId == -1)
			{
				prevPos = new Vector2(0,0);
				if(current_HandleAngle > 0)
				{
					current_HandleAngle -= decreaseAngleStep;
					if(current_HandleAngle < 0)
						current_HandleAngle = 0;
				}
				else if(current_HandleAngle < 0)
				{
					current_HandleAngle += decreaseAngleStep;
					if(current_HandleAngle > 0)
						current_HandleAngle = 0;
				}
				virtual_HandleAngle = current_HandleAngle;
			}
		}
		else
		{	
			//			Pc			
			float handleAngle = 0;
			// Check mouse button
			if(Input.GetMouseButton(0))
			{
				// Check touch 
				Vector2 curPos = ScreenToGUIPoint(Input.mousePosition);
				// This desktop path uses the same sweep method with mouse button 0, but claims no
				// finger id.
				if(GetDistance(curPos,handle_CenterPos) > limit)
				{
					if(steerRect.Contains(curPos))
					{
						
						if(prevPos.x ==0 && prevPos.y == 0)
						{
							prevPos = ScreenToGUIPoint(Input.mousePosition);
						}
						else if (curPos != prevPos)
						{
							Vector2 a = prevPos - handle_CenterPos;
							Vector2 b = curPos - handle_CenterPos;
							handleAngle = Vector2.Angle(a, b);
							//find whether it is cw or ccw
							float cross = a.x * b.y - a.y * b.x;
							if (handleAngle <= 90)
							{
								if (cross < 0) // if counter clock wise then rotate in opposite direction
									handleAngle = -handleAngle;
								virtual_HandleAngle += handleAngle;
								if(virtual_HandleAngle > 720)
									current_HandleAngle = 720;
								else if(virtual_HandleAngle < -720)
									current_HandleAngle = -720;
								else
									current_HandleAngle = virtual_HandleAngle;
							}
							prevPos = curPos;
						}
					}
				}
			}			
			else
			{
					prevPos = new Vector2(0,0);
				if(current_HandleAngle > 0)
				{
					current_HandleAngle -= decreaseAngleStep;
					if(current_HandleAngle < 0)
						current_HandleAngle = 0;
				}
				else if(current_HandleAngle < 0)
				{
					current_HandleAngle += decreaseAngleStep;
					if(current_HandleAngle > 0)
						current_HandleAngle = 0;
				}
				virtual_HandleAngle = current_HandleAngle;
			}
		}
		// handle steering
		if(real_current_HandleAngle != current_HandleAngle)
		{
			// The trailing angle moves 3 degrees while the gap exceeds 10, then snaps. Chasing 20
			// from 0 gives 3, 6, 9, 12 and then 20.
			if(current_HandleAngle > real_current_HandleAngle)
			{
				if(current_HandleAngle > real_current_HandleAngle + decreaseAngleStep)
					real_current_HandleAngle += increaseWheelAngleStep;
				else
					real_current_HandleAngle = current_HandleAngle;
			}
			else
			{
				if(current_HandleAngle < real_current_HandleAngle - decreaseAngleStep)
					real_current_HandleAngle -= increaseWheelAngleStep;
				else
					real_current_HandleAngle = current_HandleAngle;
			}
		}
		gValue.curHandleSteer = current_HandleAngle;
		// Dividing by 720 scales the trailing angle to -1..1, so 360 degrees becomes 0.5.
		gValue.curWheelSteer = real_current_HandleAngle /720;

	}
	
	Vector2 ScreenToGUIPoint(Vector2 input)
    {
	     // This reduces to Screen.height - y, flipping the origin to the top: with a height of
	     // 800, y = 100 becomes 700.
	     return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
    }
	
	float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax)
	{
		// Maps xVar linearly from the range [xMin, xMax] onto [yMin, yMax].
		return ((xVar - xMin) / (xMax - xMin)) * (yMax - yMin) + yMin;
	}
	
	/// <summary>
	/// Measures the prev and current angles from StartPos's direction, wraps both into 0..360 and
	/// returns their difference; crossing the start direction gives a jump near ±360.
	/// </summary>
	float GetHandleStepAngle(Vector2  CenterPos, Vector2 StartPos, Vector2 PrevPos, Vector2 CurPos)
	{
		float  StartPosAngle; 
		float  PrevPosAngle;
		float  CurPosAngle;
		// calcurate angle between icon and center
		StartPosAngle = GetAngle(CenterPos,StartPos);
		PrevPosAngle = GetAngle(CenterPos,PrevPos);
		CurPosAngle = GetAngle(CenterPos,CurPos);
		
		// control angle by angle
		PrevPosAngle = PrevPosAngle - StartPosAngle;
		if(PrevPosAngle < 0)
			PrevPosAngle = 360 + PrevPosAngle;
		CurPosAngle = CurPosAngle - StartPosAngle;
		if(CurPosAngle < 0)
			CurPosAngle = 360 + CurPosAngle;
		
		return CurPosAngle - PrevPosAngle;
	}
	
	Vector2 GetCurOffsetPos(Vector2  CenterPos, Vector2  StartPos,float PrevAngle)
	{
		// Rotates StartPos about the centre by PrevAngle, wraps the result into 0..360 and places
		// the point at that angle on the same radius using GetAngle's convention, with zero toward
		// -x.
		float curAngle = GetAngle(CenterPos,StartPos) + PrevAngle;
		
		if(curAngle>=360)
			curAngle -= 360;
		else if (curAngle < 0)
			curAngle = 360 + curAngle;
		
		Vector2 curPos = StartPos - CenterPos;
		float radious = Mathf.Sqrt(curPos.x * curPos.x + curPos.y * curPos.y);
		// Get Cur PosX = CenterX - radious * cos(angle * PI/180)
		float curPointX = CenterPos.x - radious * Mathf.Cos(curAngle * Mathf.PI /180);
		// Get Cur PosY = CenterY - radious * sin(angle * PI/180)
		float curPointY = CenterPos.y - radious * Mathf.Sin(curAngle * Mathf.PI /180);
		
		return new Vector2(curPointX, curPointY);
	}
	
	/// <summary>
	/// Returns the angle of CurPos around CenterPos, measured from the -x direction. Points with
	/// greater y are mirrored to 360 minus the angle: with centre (0,0), (0,5) gives 270. Points
	/// level with the centre give 180 to the right and 0 to the left.
	/// </summary>
	float GetAngle(Vector2 CenterPos, Vector2 CurPos)
	{
		float  ItemAngle;
		// get radious of round move for circle
		Vector2 radiousPos = CurPos - CenterPos;
		float radious = Mathf.Sqrt(radiousPos.x * radiousPos.x + radiousPos.y * radiousPos.y);
		
		// get radious point of x,y point
		float radiousPosY = CenterPos.y;	// from center
		float radiousPosX = CenterPos.x - radious;	// from center
		Vector2 firstPos = new Vector2(radiousPosX ,radiousPosY);
		
		// get angle between firstPos and curPos
		Vector2 firstPoinVector = firstPos - CenterPos;
		ItemAngle = Vector2.Angle(firstPoinVector, radiousPos);
		if(CurPos.y > CenterPos.y)
		{
			ItemAngle = 360 - ItemAngle;
		}
		else if(CurPos.y == CenterPos.y && CurPos.x > CenterPos.x)
		{
			ItemAngle = 180;
		}
		else if(CurPos.y == CenterPos.y && CurPos.x < CenterPos.x)
		{
			ItemAngle = 0;
		}
		return ItemAngle;
	}
	
	float GetDistance(Vector2 start, Vector2 end)
	{
		 // This is the plain Euclidean distance between the two points.
		 return Mathf.Sqrt((end.x - start.x) *(end.x - start.x) +(end.y - start.y) *(end.y - start.y));
	}
}
