/*
 * Turns a press in the top-right corner of the screen, the right 20% of the width and top 30% of
 * the height, into csGlobal's fTopView flag. On iPhone and Android, the first touch there while no
 * finger is tracked registers its id through Reg_TopViewId and sets the flag. Only that same
 * finger ending or being cancelled clears it. On other platforms the left mouse button drives it
 * under the fixed id 0.
 */
using UnityEngine;

public class csTopViewController : MonoBehaviour
{
	private csGlobal gValue;
	private Rect touchArea;
	private Vector2 curPos;
	private Vector2 startPos;
	private Vector2 lastPos;
	
	void Start()
	{
		gValue = GetComponent<csGlobal>();
		touchArea = new Rect(Screen.width * 0.8f, 0, Screen.width * 0.2f, Screen.height * 0.3f);
	}
	
	void Update()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {		
			int Count = Input.touchCount;
			
			// 터치가 없을때
			if(Count == 0) {
				// With no touches at all, the tracked id is reset so a new touch can take over.
				gValue.TopViewId = -1;
			} else {
				for(int i = 0; i < Count; i++) {
					Touch t = Input.GetTouch(i);
					curPos = ScreenToGUIPoint(t.position);
					
					// 탑뷰의 시작은 터치에 닿이는 구역이 가장 처음으로 들어왔을 때이다.
					if(touchArea.Contains(curPos) && gValue.TopViewId == -1) {
						// Reg_TopViewId may return a negative id, in which case the flag is not
						// set.
						gValue.TopViewId = gValue.Reg_TopViewId(t.fingerId);
						if(gValue.TopViewId >= 0) {
							gValue.fTopView = true;		
						}
					}
					
					// 탑뷰의 종료는 번호가 같은 손가락이 끝나면이다.
					if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
						// Only the registered finger ends top view; other fingers lifting are
						// ignored.
						if(t.fingerId == gValue.TopViewId) {
							gValue.fTopView = false;
							gValue.TopViewId = -1;
						}
					}
				}
			}       
		} else {
			if(Input.GetMouseButton(0)) {
				curPos = ScreenToGUIPoint((Vector2)Input.mousePosition);
				if(touchArea.Contains(curPos)) {
					gValue.TopViewId = 0;
					gValue.fTopView = true;			
				}
			} else {
				// Releasing the mouse clears top view only when the mouse owns it, shown by id 0.
				if(gValue.TopViewId == 0) {
					gValue.TopViewId = -1;
					gValue.fTopView = false;
				}
			}
		}			
	}
	
	private Vector2 ScreenToGUIPoint(Vector2 input)
	{
		// Interpolate maps y from the range Screen.height to 0 onto 0 to Screen.height, which is
		// Screen.height - y. This flips Unity's bottom-up screen y to GUI top-down; with a height
		// of 800, y 700 becomes 100, inside the top band of 0 to 240.
		return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height ));                
	}
	
	private float Interpolate( float xVar, float xMin, float xMax, float yMin, float yMax )
	{
		return (xVar - xMin) / (xMax - xMin) * (yMax - yMin) + yMin;
	}
}
