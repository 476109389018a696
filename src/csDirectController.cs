/*
 * Reads a vertical swipe in a small screen zone, or a mouse drag there on desktop, and sets
 * csGlobal.fIsForward from its direction once the finger or button is released. The owner of the
 * swipe is kept in gValue.DirectionId, which the other controls check before they claim a finger.
 * InitStart must run first; until then Update does nothing.
 */
using UnityEngine;

public class csDirectController : MonoBehaviour {
	private csGlobal gValue;
	private Rect touchArea;
	
	// Encoding touch coordinate
	private Vector2 curPos;
	private Vector2 startPos;
	private Vector2 lastPos;
	private bool  Inited = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void InitStart()
	{
		gValue = GetComponent<csGlobal>();
		// touchArea is in GUI coordinates, where y grows downward. With left controls it is the
		// top-left corner, 10% of the width by 20% of the height. Otherwise it sits on the right
		// edge from 40% to 60% of the height; on a 1000×800 screen that is (900, 320, 100, 160).
		if(gValue.fControllLeft)
			touchArea = new Rect(0,0, Screen.width * 0.1f, Screen.height * 0.2f);
		else
			touchArea = new Rect(Screen.width * 0.9f,Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);
		Inited =true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!Inited)
			return;
		if(gValue.fRecordView)
			return;
		if(gValue.fRecordViewStarted)
			return;
		if(gValue.fTopView || gValue.fRecordView)
			return;
		
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)		
		{
			//Count of current touches
			int touches = Input.touchCount;
			// With no touches, ownership is cleared without applying a direction.
			if(touches == 0)
			{
				gValue.DirectionId = -1;
			}
			else
			{
				for(int i=0; i< touches; ++i)
				{
					Touch touch = Input.GetTouch(i);
			    	curPos = ScreenToGUIPoint(touch.position);
					if(touchArea.Contains(curPos))
					{
						if(gValue.DirectionId == -1)
						{
							// Reg_DirectionId returns -1 when this finger already drives another
							// control, which leaves the zone unowned.
							gValue.DirectionId = gValue.Reg_DirectionId(touch.fingerId);
							startPos = curPos;
							lastPos = curPos;
						}
						else if(gValue.DirectionId == touch.fingerId)
						{
							lastPos = curPos;
						}
					}
					// The release check also runs for touches outside the zone. A swipe ending
					// elsewhere still applies, using the last position recorded inside the zone.
					if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						if(touch.fingerId == gValue.DirectionId)
						{
							gValue.DirectionId = -1;
							ProcessDirection();
						}
					}
				}
			}
		}
		else
		{
			// Check mouse button
			if(Input.GetMouseButton(0))
			{
				curPos = ScreenToGUIPoint(Input.mousePosition);
				if(touchArea.Contains(curPos))
				{
					if(gValue.DirectionId == -1)
					{
						// The mouse has no finger id, so 0 marks the swipe as owned by the mouse.
						gValue.DirectionId = 0;                                           
						startPos = curPos;
						lastPos = curPos;
					}
					else if(gValue.DirectionId == 0)
					{
						lastPos = curPos;
					}
				}
			}
			else
			{
				if(gValue.DirectionId == 0)
				{
					gValue.DirectionId = -1;
					ProcessDirection();
				}
			}
		}
	}
	
	void ProcessDirection()
	{
		// Because GUI y grows downward, a swipe that ends higher than it started sets forward.
		// Equal y leaves fIsForward unchanged.
		if((lastPos.y ) < startPos.y)
			gValue.fIsForward = true;
		else if((lastPos.y) > startPos.y)
			gValue.fIsForward = false;
	}
	
	Vector2 ScreenToGUIPoint(Vector2 input)
    {
	     // Interpolate reduces to Screen.height - y, which flips the screen origin to the top:
	     // with a height of 800, y = 100 becomes 700.
	     return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
    }
	
	float Interpolate(float xVar, float xMin, float xMax, float yMin, float yMax)
	{
		return ((xVar - xMin) / (xMax - xMin)) * (yMax - yMin) + yMin;
	}
}
