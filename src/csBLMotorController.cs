/*
 * Reads a pedal area in a lower screen corner and writes brake and motor values into the shared
 * csBLGlobal state. InitStart places the area. FixedUpdate then follows the touch that owns the
 * motor slot, or the mouse, and clears the values when that input stops. The Down Arrow key forces
 * full brake after all other input.
 */
using UnityEngine;

public class csBLMotorController : MonoBehaviour {

	csBLGlobal gValue;

	Rect touchArea;
	Vector2 curPos;
	Vector2 startPos;
	Vector2 lastPos = new Vector2( 0, 0 );

	void Start () {
	}
	
	public void InitStart () {
		gValue = GetComponent<csBLGlobal>();

		if ( gValue.fControllLeft ){
			// Rects use GUI coordinates with y growing downward, so y from 0.6 to 1.0 of screen
			// height is the bottom 40 percent.
			touchArea = new Rect( 0, Screen.height * 0.6f, Screen.width * 0.2f, Screen.height * 0.4f ); // at left down.
		}else{
			touchArea = new Rect( Screen.width * 0.8f, Screen.height * 0.6f, Screen.width * 0.2f, Screen.height * 0.4f ); // at right down.
		}
	}

	void FixedUpdate(){
		if ( gValue.fBonousLevelDone ) return;
		if ( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ){
			int count = Input.touchCount;
			if ( count == 0 ){
				gValue.MotorId = -1;
			}else{
				for( int  i = 0; i < count; i ++ ){
					Touch touch = Input.GetTouch( i );
					curPos = ScreenToGUIPoint( touch.position );
					if ( touchArea.Contains( curPos ) ){
						if ( gValue.MotorId == -1){
							gValue.MotorId = gValue.Reg_MotorId( touch.fingerId );
						}
						if ( gValue.MotorId == touch.fingerId ){
							ProcessMotor();
						}
					}
					// Releasing the owning finger frees the slot, zeroes both pedals and calls
					// SetReturnView, even when the finger is outside the area.
					if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ){
						if ( gValue.MotorId == touch.fingerId ){
							gValue.MotorId = -1;
							gValue.Motor = 0f;
							gValue.Brake = 0f;
							gValue.SetReturnView();
						}
					}
				}
			}
		}else if (Input.GetMouseButton( 0 ) ){
			curPos = ScreenToGUIPoint( Input.mousePosition );
			if ( touchArea.Contains( curPos ) ){
				ProcessMotor();
			}
		}else{
			gValue.Motor = 0f;
			gValue.Brake = 0f;
		}

		if ( Input.GetKey(KeyCode.DownArrow) ){
			gValue.Brake = 1f;
		}
	}

	void ProcessMotor(){
		if ( gValue.fControllLeft ){
			// left
		}else{
			// right;
			if ( curPos.y < Screen.height * 0.95f){
				// Maps y from 0.6H to 0.95H onto a brake of 0 to 1. Example: at H of 1000, a touch
				// at y 775 gives 0.5. Touches lower than 0.95H, and the left-hand layout, change
				// nothing.
				gValue.Brake = (curPos.y - Screen.height * 0.6f) / (Screen.height * 0.35f);
				gValue.Motor = 0f;
			}
		}
	}

	Vector2 ScreenToGUIPoint( Vector2 input ){
		return new Vector2( input.x, Interpolate( input.y, Screen.height, 0f, 0f, Screen.height ) );
	}
	
	float Interpolate( float xVar, float xMin, float xMax, float yMin, float yMax ){
		return ( ( xVar - xMin ) / ( xMax - xMin ) ) * ( yMax - yMin ) + yMin;
	}
}
