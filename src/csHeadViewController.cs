/*
 * Toggles the shared fHeadBackView flag in csGlobal each time a press that began in a small corner
 * area is released. On phones and tablets one finger is tracked through gValue.HeadViewId, where
 * -1 means none. On other platforms the left mouse button does the same job, using id 0. InitStart
 * must run before Update, because Update reads gValue and touchArea.
 */
using System.Linq;

using UnityEngine;
using System;

public class csHeadViewController : MonoBehaviour 
{
	csGlobal    gValue;

	Rect touchAreaL;
	Rect touchAreaR;
	Rect touchArea;

	Vector2 curPos;
	Vector2 startPos;
	Vector2 lastPos;
		
	void Start () 
	{
	}
	
	public void InitStart()
	{
		// Both areas use GUI coordinates, with y measured from the top. With fControllLeft the
		// area is the right tenth of the width over the top fifth of the height; otherwise it is
		// the left fifth over the top two fifths.
		gValue = this.GetComponent<csGlobal>();
		touchAreaL = new Rect(Screen.width*0.9f, 0, Screen.width*0.1f, Screen.height*0.2f);
		touchAreaR = new Rect(0, 0, Screen.width*0.2f, Screen.height*0.4f);
		
		if(gValue.fControllLeft)
		{
			touchArea = touchAreaL;				
		}
		else
		{
			touchArea = touchAreaR;
		}		
	}
	
	void Update () 
	{
		if(gValue.fRecordView)
			return;

		if(gValue.fRecordViewStarted)
			return;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			int count = Input.touchCount;
	        if (count == 0)
			{
				// With no touches the tracked id is cleared without toggling the view.
				gValue.HeadViewId = - 1;
	        }
	        else
			{
				for (int i = 0; i < count; ++i)
				{
					Touch touch = Input.GetTouch(i);
					curPos = ScreenToGUIPoint(touch.position);

					// Only a finger that comes down in the area is tracked, the first until it is
					// released.
					if(touchArea.Contains(curPos) && gValue.HeadViewId == -1 && touch.phase == TouchPhase.Began)
					{
						gValue.HeadViewId = gValue.Reg_HeadViewId(touch.fingerId);
					}
					
					
			        // The view toggles on release, not on press, and only for the tracked finger.
			        if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						if(touch.fingerId == gValue.HeadViewId)
						{
							gValue.HeadViewId = - 1;
							ProcessHeadView();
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
                    // Holding the button inside the area marks id 0; releasing it anywhere then
                    // toggles once.
                    gValue.HeadViewId = 0;
                }
            }
            else if (gValue.HeadViewId == 0)
            {
                gValue.HeadViewId = -1;
                ProcessHeadView();
            }
		}      	
	}
	
	void ProcessHeadView()
	{
		gValue.fHeadBackView = !gValue.fHeadBackView;
		
	}

	/// <summary>
	/// Flips y from Unity's bottom-up screen space to top-down: Interpolate returns H - y, so on a
	/// 1000-pixel-high screen y=900 becomes 100.
	/// </summary>
	private Vector2 ScreenToGUIPoint(Vector2 input)
	{
	    return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}

	private float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax)
	{
	    return ((xVar - xMin) / (xMax - xMin)) * (yMax - yMin) + yMin;
	}
}
