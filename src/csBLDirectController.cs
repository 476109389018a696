/*
 * Turns a vertical swipe inside a small screen corner into the travel direction, stored in the
 * shared gValue.fIsForward. The shared gValue.DirectionId tracks which finger owns the gesture,
 * with -1 meaning none. On Android and iOS it uses touches; on other platforms it uses the left
 * mouse button, with 0 as the owner id. When the owning finger or button is released,
 * ProcessDirection compares the start and last positions.
 */
using UnityEngine;

public class csBLDirectController : MonoBehaviour {
	csBLGlobal gValue;
	
	Rect touchArea;
	
	Vector2 curPos;
	Vector2 startPos;
	Vector2 lastPos;

	bool Inited = false;

	void Start () {
	
	}

	public void InitStart(){
		gValue = gameObject.GetComponent<csBLGlobal>();

		if(gValue.fControllLeft)
			touchArea = new Rect (0f, 0f, Screen.width*0.1f, Screen.height * 0.2f);
		else
			touchArea = new Rect (Screen.width * 0.9f, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);

		Inited = true;
	}

	void FixedUpdate () {
		if(!Inited)
			return;

		if(gValue.fBonousLevelDone)
			return;


		if(UnityEngine.Application.platform == RuntimePlatform.Android	
		   || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
		{
			int touchCount = Input.touchCount;
			if(touchCount == 0)
			{
				// With no touches, ownership is cleared without calling ProcessDirection, so that
				// swipe sets no direction.
				gValue.DirectionId  = -1;
			}
			else
			{
				for(int i = 0 ; i < touchCount ; i++)
				{
					Touch touch = Input.GetTouch(i); 
					
					curPos = ScreenToGUIPoint(touch.position);
					if(touchArea.Contains(curPos))
					{
						if(gValue.DirectionId == -1)
						{
							// Reg_DirectionId returns -1 if this finger already owns another
							// control. In that case DirectionId stays free, but startPos is still
							// reset.
							gValue.DirectionId = gValue.Reg_DirectionId(touch.fingerId);

							startPos = curPos;
							lastPos = curPos;
						}
						else
							if(gValue.DirectionId == touch.fingerId)
						{
							lastPos = curPos;
						}
					}
					
					// The end phase is checked even outside touchArea, so lifting a finger outside
					// the area still completes the gesture with the last in-area position.
					if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
						if(touch.fingerId == gValue.DirectionId)
						{
							gValue.DirectionId = -1;
							
							ProcessDirection();
						}
				}
			}
		}
		else
		{
			if(Input.GetMouseButton(0))
			{
				curPos = (Vector2)Input.mousePosition;

				curPos = ScreenToGUIPoint(curPos);
				
				if(touchArea.Contains(curPos))
				{
					if(gValue.DirectionId == -1)
					{
						gValue.DirectionId = 0;
						startPos = curPos;
						lastPos = curPos;
					}
					else
						if(gValue.DirectionId == 0)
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
	
	/// <summary>
	/// In GUI coordinates y grows downward, so an upward swipe sets forward and a downward swipe
	/// sets reverse. Equal positions keep the previous value.
	/// </summary>
	void ProcessDirection(){
		if(lastPos.y < startPos.y)
			gValue.fIsForward = true;
		else
			if(lastPos.y > startPos.y)
				gValue.fIsForward = false;
	}

	Vector2 ScreenToGUIPoint(Vector2 input) {
		return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}
	float Interpolate(float xVar , float xMin, float xMax, float yMin, float yMax) {
		return (xVar - xMin) / (xMax - xMin) * (yMax - yMin) + yMin;
	}
}
