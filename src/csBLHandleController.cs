/*
 * Turns touch or mouse drags around an on-screen steering wheel into steering values in the shared
 * csBLGlobal state. InitStart must run first: it picks the left or right wheel centre and area and
 * sets Inited, which FixedUpdate checks before doing anything. Each fixed step, FixedUpdate adds
 * the signed angle swept between the previous and current pointer positions and clamps the total
 * to ±720 degrees. Once the wheel is released, the total eases back to zero. A second, lagging
 * angle chases it, and both are written back to gValue, the lagging one scaled to -1..1.
 */
using UnityEngine;

public class csBLHandleController : MonoBehaviour {

	public csBLGlobal gValue;

	Vector2 handle_CenterPos;
	Vector2 handle_StartPos;
	Vector2 handle_PrevPos = new Vector2( 0, 0 );
	Vector2 handle_CurPos;
	/// <summary>
	/// Last pointer sample in GUI coordinates. (0,0) means there is no sample yet, so a first
	/// contact only seeds it and sweeps no angle.
	/// </summary>
	Vector2 prevPos = new Vector2( 0, 0 );

	Rect steerRect;

	float real_current_HandleAngle;
	/// <summary>
	/// Unclamped sum of swept angles, of which current_HandleAngle is the clamped copy. Example: at
	/// 700, a 40 degree sweep gives 740 here and 720 there, and a 30 degree sweep back gives 710,
	/// so overwinding has to be undone first.
	/// </summary>
	float virtual_HandleAngle;
	float current_HandleAngle;
	float decreaseAngleStep;
	float increaseWheelAngleStep;
	/// <summary>
	/// Dead-zone radius around the wheel centre, set to one thirtieth of screen height (24 px at
	/// 720 high). Pointer positions inside it are ignored.
	/// </summary>
	float limit;
	float exportValue1;
	float exportValue2;
	float exportValue3;
	float exportValue4;
	bool isSteering = false;
	bool Inited = false;

	void Start () {
	}

	public void InitStart(){
		gValue = GetComponent<csBLGlobal>();

		handle_StartPos = new Vector2( 0, 0 );
		handle_PrevPos = new Vector2( 0, 0 );

		prevPos = new Vector2( 0, 0 );
		current_HandleAngle = 0;
		virtual_HandleAngle = 0;
		real_current_HandleAngle = 0;
		decreaseAngleStep = 10;
		increaseWheelAngleStep = 3;
		isSteering = false;

		if ( gValue.fControllLeft ){
			handle_CenterPos = gValue.HandleCenterPosL;
			steerRect = gValue.SteerRectL;
		}else{
			handle_CenterPos = gValue.HandleCenterPosR;
			steerRect = gValue.SteerRectR;
		}

		limit = Screen.height / 30f;

		Inited = true;
	}

	void Update () {
	}

	void FixedUpdate(){
		if ( !Inited ) return;
		if ( gValue.fBonousLevelDone ) return;

		float deltaAngle = 0f;

		if ( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ){
			int count = Input.touchCount;
			if ( count == 0 ){
				gValue.HandleId = -1;
			}else{
				for( int  i = 0; i < count; i ++ ){
					Touch touch = Input.GetTouch( i );
					Vector2 v = ScreenToGUIPoint( touch.position );
					if ( GetDistance( handle_CenterPos, v ) > limit ){
						if ( steerRect.Contains( v )){
							// While the slot is free, a qualifying finger registers through
							// gValue.Reg_HandleId. Only the finger whose id then matches HandleId
							// steers.
							if ( gValue.HandleId == -1){
								gValue.HandleId = gValue.Reg_HandleId( touch.fingerId );
							}
							if ( touch.fingerId == gValue.HandleId){
								if ( prevPos.x == 0 && prevPos.y == 0 ){
									prevPos = ScreenToGUIPoint( touch.position );
								}else{
									if ( v != prevPos ){
										Vector2 p1 = prevPos - handle_CenterPos;
										Vector2 p2 = v - handle_CenterPos;
										// Vector2.Angle is unsigned (0 to 180), so the sign of the
										// 2D cross product z supplies the direction, and a
										// negative z makes the step negative.
										deltaAngle = Vector2.Angle( p1, p2 );
										float z = p1.x*p2.y - p1.y*p2.x;
										// Steps above 90 degrees are dropped, but prevPos still
										// moves on, so the next step is measured from the new
										// point.
										if ( deltaAngle <= 90 ){
											if ( z < 0 ) deltaAngle = -deltaAngle;
											virtual_HandleAngle += deltaAngle;
											current_HandleAngle = Mathf.Clamp( virtual_HandleAngle, -720f, 720f );
										}

										prevPos = v;							
									}
								}
							}
						}
					}
					    // Ending or cancelling the steering finger frees the slot even if that
					    // touch is outside the wheel area or in its centre.
					    if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ){
							if ( gValue.HandleId == touch.fingerId ){
								gValue.HandleId = -1;
							}
						}
				}
			}

			// The released wheel returns 10 degrees per step and snaps at zero, e.g. 25, 15, 5, 0.
			// Syncing virtual_HandleAngle lets the next drag continue from the eased angle. A
			// finger that keeps the slot outside the wheel area holds the angle instead.
			if ( gValue.HandleId == -1 ){
				prevPos = new Vector2( 0, 0 );
				if ( current_HandleAngle > 0 ){
					current_HandleAngle -= decreaseAngleStep;
					if ( current_HandleAngle < 0 ) current_HandleAngle = 0;
				}else if ( current_HandleAngle < 0 ){
					current_HandleAngle += decreaseAngleStep;
					if ( current_HandleAngle > 0 ) current_HandleAngle = 0;
				}
				virtual_HandleAngle = current_HandleAngle;
			}
		}else if ( Input.GetMouseButton( 0 ) ){
			Vector2 v = ScreenToGUIPoint( Input.mousePosition );
			if ( GetDistance( v, handle_CenterPos ) > limit ){
				if ( steerRect.Contains( v )){
					if ( prevPos.x == 0 && prevPos.y == 0 ){
						prevPos = ScreenToGUIPoint( Input.mousePosition );
					}else{
						if ( v != prevPos ){
							Vector2 p1 = prevPos - handle_CenterPos;
							Vector2 p2 = v - handle_CenterPos;
							deltaAngle = Vector2.Angle( p1, p2 );
							float z = p1.x*p2.y - p1.y*p2.x;
							if ( deltaAngle <= 90 ){
								if ( z < 0 ) deltaAngle = -deltaAngle;
								virtual_HandleAngle += deltaAngle;
								current_HandleAngle = Mathf.Clamp( virtual_HandleAngle, -720f, 720f );
							}
							
							prevPos = v;							
						}
					}
				}
			}
		}else{
			prevPos = new Vector2( 0, 0 );
			if ( current_HandleAngle > 0 ){
				current_HandleAngle -= decreaseAngleStep;
				if ( current_HandleAngle < 0 ) current_HandleAngle = 0;
			}else if ( current_HandleAngle < 0 ){
				current_HandleAngle += decreaseAngleStep;
				if ( current_HandleAngle > 0 ) current_HandleAngle = 0;
			}
			virtual_HandleAngle = current_HandleAngle;
		}

		// The lagging angle moves 3 degrees per step while more than 10 away, then snaps. Example:
		// heading from 0 toward 30, it goes 3, 6, ... 21, then at a gap of 9 it jumps to 30.
		if ( real_current_HandleAngle != current_HandleAngle ){
			if ( current_HandleAngle > real_current_HandleAngle ){
				if ( current_HandleAngle > real_current_HandleAngle + decreaseAngleStep ){
					real_current_HandleAngle += increaseWheelAngleStep;
				}else{
					real_current_HandleAngle = current_HandleAngle;
				}
			}else if ( current_HandleAngle < real_current_HandleAngle - decreaseAngleStep ){
				real_current_HandleAngle -=  increaseWheelAngleStep;
			}else{
				real_current_HandleAngle = current_HandleAngle;
			}
		}

		gValue.curHandleSteer = current_HandleAngle;
		gValue.curWheelSteer = real_current_HandleAngle / 720f;
	}

	Vector2 ScreenToGUIPoint( Vector2 input ){
		// Interpolate(y, H, 0, 0, H) equals H - y, which flips y so the origin is at the top like
		// the GUI rectangles. With H of 800, a y of 200 becomes 600.
		return new Vector2( input.x, Interpolate( input.y, Screen.height, 0f, 0f, Screen.height ) );
	}

	float Interpolate( float xVar, float xMin, float xMax, float yMin, float yMax ){
		return ( ( xVar - xMin ) / ( xMax - xMin ) ) * ( yMax - yMin ) + yMin;
	}

	/// <summary>
	/// Measures both points from StartPos's GetAngle and wraps each into 0..360, so the result lies
	/// between -360 and 360. For example, relative angles of 350 and 10 give -340.
	/// </summary>
	float GetHandleStepAngle( Vector2 CenterPos, Vector2 StartPos, Vector2 PrevPos, Vector2 CurPos ){
		float StartAngle = GetAngle( CenterPos, StartPos );
		float PrevAngle = GetAngle( CenterPos, PrevPos );
		float CurAngle = GetAngle( CenterPos, CurPos );

		PrevAngle = PrevAngle - StartAngle;
		if ( PrevAngle < 0 ) PrevAngle = 360 + PrevAngle;
		CurAngle = CurAngle - StartAngle;
		if ( CurAngle < 0 ) CurAngle = 360 + CurAngle;
		return CurAngle - PrevAngle;
	}

	Vector2 GetCurOffsetPos( Vector2 CenterPos, Vector2 StartPos, float PrevAngle ){
		float StartAngle = GetAngle( CenterPos, StartPos );
		float NewAngle = StartAngle + PrevAngle;
		if ( NewAngle >= 360 ) NewAngle = NewAngle - 360;
		else if ( NewAngle < 0 ) NewAngle = 360 + NewAngle;
		
		Vector2 OffsetPos = StartPos - CenterPos;
		float StartRadius = Mathf.Sqrt( OffsetPos.x*OffsetPos.x + OffsetPos.y*OffsetPos.y );
		float newX = CenterPos.x - StartRadius * Mathf.Cos( NewAngle*Mathf.Deg2Rad );
		float newY = CenterPos.y - StartRadius * Mathf.Sin( NewAngle*Mathf.Deg2Rad );
		
		return new Vector2( newX, newY );
	}

	/// <summary>
	/// Angle of CurPos around CenterPos, from 0 to 360, measured from the -x direction. Points with
	/// larger y than the centre get 360 minus the unsigned angle. Example: with centre (0,0), point
	/// (0,-5) gives 90 and (0,5) gives 270.
	/// </summary>
	float GetAngle( Vector2 CenterPos, Vector2 CurPos ){
		Vector2 OffsetPos = CurPos - CenterPos;
		float StartRadiusX = CenterPos.x - Mathf.Sqrt( OffsetPos.x*OffsetPos.x + OffsetPos.y*OffsetPos.y );
		float StartRadiusY = CenterPos.y;
		Vector2 NewPos = new Vector2( StartRadiusX, StartRadiusY );
		Vector2 ori = NewPos - CenterPos;
		float deltaAngle = Vector2.Angle( ori, OffsetPos);
		if ( CurPos.y > CenterPos.y ){
			deltaAngle = 360 - deltaAngle;
		}else if ( CurPos.y == CenterPos.y && CurPos.x > CenterPos.x )
			deltaAngle = 180;
		else if ( CurPos.y == CenterPos.y && CurPos.x < CenterPos.x)
			deltaAngle = 0;
		return deltaAngle;
	}

	float GetDistance( Vector2 start, Vector2 end ){
		return Mathf.Sqrt( (end.x - start.x)*(end.x - start.x) + (end.y - start.y)*(end.y - start.y) );
	}
}
