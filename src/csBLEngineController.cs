/*
 * Every physics step, turns the Handler transform to the shared steering angle curHandleSteer and
 * holds HandlerUpDown at a fixed tilt. InitStart fetches csBLGlobal and computes screen rectangles
 * for the accelerator, direction and bar areas from the screen size at call time. FixedUpdate
 * depends on gValue being assigned, either by InitStart or by assignment, and stops once the level
 * is done.
 */
using UnityEngine;

public class csBLEngineController : MonoBehaviour {

	public csBLGlobal gValue;

	Rect rectAccerL;
	Rect rectAccerR;

	Rect rectBrakeL;
	Rect rectBrakeR;
	
	Rect rectDirectL;
	Rect rectDirectR;
	
	Rect rectBar;
		
	int steerLastFingerId;
	int motorLastFingerId;
	int directLastFingerId;
	int headLastFingerId;
	
	public Transform Handler;
	public Transform HandlerUpDown;
	
	Texture texAccerL;
	Texture texAccerR;

	Texture texBrakeL;
	Texture texBrakeR;

	Texture texBackDirection;
	Texture texForwardDirection;

	Texture texBar;


	void Start () {

	}

	public void InitStart (){
		
		gValue = gameObject.GetComponent<csBLGlobal>();
		
		float sW = Screen.width;
		float sH = Screen.height;
		
		rectAccerR = new Rect (sW * 0.8f, sH * 0.6f, sW * 0.2f, sH * 0.4f);
		rectDirectR = new Rect(sW * 0.9f, sH * 0.4f, sW * 0.1f, sH * 0.2f);
		rectAccerL = new Rect (0, sH * 0.6f, sW * 0.2f, sH * 0.4f);
		rectDirectL = new Rect(0, 0f, sW * 0.1f, sH * 0.2f);


		// Both sides use the screen width, so this rect is square.
		rectBar = new Rect (0, 0, sW * 0.2f, sW * 0.2f);
	}

	void FixedUpdate() {
		
		if(gValue.fBonousLevelDone)
			return;

		// Only the y rotation follows the steering value; x and z are reset to zero every step.
		Handler.localEulerAngles = new Vector3(0f, gValue.curHandleSteer, 0f);
		// The tilt is reapplied every step, overwriting any other rotation of HandlerUpDown.
		HandlerUpDown.localEulerAngles = new Vector3(-10f, 0f, 0f);
	}

	Vector2 ScreenToGUIPoint(Vector2 input) {
		return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}
	
	float Interpolate(float xVar , float xMin, float xMax, float yMin, float yMax) {
		return (xVar - xMin) / (xMax - xMin) * (yMax - yMin) + yMin;
	}
}
