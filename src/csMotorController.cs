/*
 * Turns touches or mouse presses in a bottom corner area into throttle and brake values in the
 * shared csGlobal. The up and down arrow keys force these to full values. One finger is tracked in
 * gValue.MotorId, where -1 means none. Its position inside the area sets Motor or Brake, and its
 * release sets both to zero. No input is read while the top or record view is active.
 */
using System.Linq;

using UnityEngine;
using System;

public class csMotorController : MonoBehaviour 
{
	csGlobal    gValue;
	Rect touchArea;

	Vector2 curPos;
	Vector2 startPos;
	Vector2 lastPos;
		
	// Use this for initialization
	void Start () 
	{
	
	}
	
	public void InitStart()
	{
		gValue = this.GetComponent<csGlobal>();
		// The area covers the bottom 40 percent of the height in top-down GUI coordinates (y from
		// 0.6H to H). It sits on the left fifth of the width with fControllLeft, otherwise on the
		// right fifth.
		if(gValue.fControllLeft)
			touchArea = new Rect(0,Screen.height*0.6f, Screen.width*0.2f, Screen.height*0.4f);
		else
			touchArea = new Rect(Screen.width*0.8f,Screen.height*0.6f, Screen.width*0.2f, Screen.height*0.4f);
	}
	
	
	// Update is called once per frame
	void Update () 
	{

		if(gValue.fTopView || gValue.fRecordView)
			return;

		if(gValue.fRecordView)
			return;

		if(gValue.fRecordViewStarted)
			return;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			int count = Input.touchCount;
	        if (count == 0)
			{
				gValue.MotorId = - 1;
	        }
	        else
			{
				for (int i = 0; i < count; ++i)
				{
					Touch touch = Input.GetTouch(i);
					curPos = ScreenToGUIPoint(touch.position);

					if(touchArea.Contains(curPos))
					{
						// A finger is registered whenever it is inside the area, in any phase and
						// not only when it begins, as long as no other finger holds the control.
						if(gValue.MotorId == -1)
						{
							gValue.MotorId = gValue.Reg_MotorId(touch.fingerId);
						}

						if(gValue.MotorId == touch.fingerId)
						{
							ProcessMotor();
						}
					}
					
			        if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						if(gValue.MotorId == touch.fingerId)
						{
							gValue.MotorId = - 1;
							gValue.Motor = 0.0f;
							gValue.Brake = 0.0f;
						}
					}
				}
	        }      
		}
        else
		{
            if (Input.GetMouseButton(0))
            {
                curPos = ScreenToGUIPoint(Input.mousePosition);
                if (touchArea.Contains(curPos))
                {
                    ProcessMotor();
                }
            }
            else
            {
                gValue.Motor = 0.0f;
                gValue.Brake = 0.0f;
            }
		}      
		
		// Keys are checked last, so they override touch or mouse values in the same frame.
		if(Input.GetKey(KeyCode.UpArrow))
		{
			gValue.Motor = 1.0f;
		}
		
		if(Input.GetKey(KeyCode.DownArrow))
		{
			gValue.Brake = 1.0f;	
		}
	}
	
	void ProcessMotor()
	{
		if(gValue.fControllLeft)
		{
		}
		else
		{
			// The right half of the area is throttle and the left half is brake. Throttle is 0 at
			// the area's top edge and grows downward: with H=1000 and y=775, Motor = 175/350 =
			// 0.5.
			if(curPos.x > touchArea.center.x)
			{
				if(curPos.y < Screen.height*0.95f)
				{
					gValue.Motor = (curPos.y-Screen.height*0.6f)/(Screen.height*0.35f);	
					gValue.Brake = 0.0f;
				}
			}
			else
			{
				// Brake starts below a dead band of 5 percent of the height: with H=1000 and
				// y=800, Brake = 150/300 = 0.5.
				if(curPos.y > Screen.height*0.65f && curPos.y < Screen.height*0.95f)
				{
					gValue.Brake = (curPos.y - Screen.height*0.65f)/(Screen.height*0.30f);
					gValue.Motor = 0.0f;	
				}			
			}
		}
	}
	
	private Vector2 ScreenToGUIPoint(Vector2 input)
	{
	    return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}

	private float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax)
	{
	    return ((xVar - xMin) / (xMax - xMin)) * (yMax - yMin) + yMin;
	}
}
