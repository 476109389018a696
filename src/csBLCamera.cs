/*
 * Lays out the viewports for the forward camera and the two rear cameras, and builds pixel-space
 * rectangles for mirrors and touch areas. It chooses between a left-hand and a right-hand control
 * layout from the shared csBLGlobal.fControllLeft. InitStart must run before Update does anything;
 * csBLGlobal.Start calls it after setting fControllLeft. InitStart also finds the UI camera by tag
 * and disables it. While fForwardView is set, Update switches the three driving cameras on every
 * frame.
 */
using UnityEngine;

public class csBLCamera : MonoBehaviour
{
	public Texture texMirror;

	Texture texHealthBar;
	Rect rectHealthBar;
	Rect rectIHealth;

	Texture texLicence;
	Rect rectLicence;

	Texture texWLFL;
	Texture texWLFR;
	Texture texWLBL;
	Texture texWLBR;

	Texture texWL_ScoreTe;
	Texture texWL_ScoreBar;
	
	Rect rectFLScoreTe;
	Rect rectBLScoreTe;
	Rect rectFRScoreTe;
	Rect rectBRScoreTe;
	
	Rect rectFLScore;
	Rect rectBLScore;
	Rect rectFRScore;
	Rect rectBRScore;
	 
	Rect rectWL;

	Rect rectBlackMark;
	Texture[] texBlackMark = new Texture[6];

	Texture texRTimeBarTe;
	Texture texRTimeBar;

	Texture texPTimeBarTe;
	Texture texPTimeBar;

	Rect rectRTimeBarTe;
	Rect rectRTimeBar;

	Rect rectPTimeBarTe;
	Rect rectPTimeBar;

	public csBLGlobal gValue;

	public Camera NGUIcam;
	public Camera BackL;
	public Camera BackR;
	public Camera Forward;
	public Transform OriginalPos;
	public Transform BackL_Light;
	public Transform BackR_Light;
	
	Rect camRectMain_L;
	Rect camRectMain_R;
	
	Rect camRectLeft_L;
	Rect camRectRight_L;
	
	Rect camRectLeft_R;
	Rect camRectRight_R;
	
	Rect camRectBackL_L;
	Rect camRectBackL_R;
				  
	Rect camRectBackR_L;
	Rect camRectBackR_R;
	
	Rect camRectRTL;
	Rect camRectRTR;
	
	Rect camRectLTL;
	Rect camRectLTR;
	
	Rect camRectUIL;
	Rect camRectUIR;

	Rect rectMirrorRTL;
	Rect rectMirrorRTR;
	Rect rectMirrorLTL;
	Rect rectMirrorLTR;

	Rect rectMirrorCT;
	
	Rect rectBackL_L;
	Rect rectBackL_R;
	
	Rect rectBackR_L;
	Rect rectBackR_R;
	
	Rect rectLeft_L;
	Rect rectLeft_R;
	
	Rect rectRight_L;
	Rect rectRight_R;
	
	bool Inited = false;

	Rect touchAreaL;
	Rect touchAreaR;
	Rect touchArea;

	Vector2 curPos;
	Vector2 startPos;
	Vector2 lastPos;

	void Start () {

	}

	public void InitStart (){
		gValue = gameObject.GetComponent<csBLGlobal>();

		// If more than one camera carries the tag, the last one found in the loop is kept and each
		// of them is disabled.
		for (int i = 0; i < Camera.allCameras.Length; i++) 
		{ 
			if (Camera.allCameras[i].gameObject.tag == "tagNGUICam") 
			{
				NGUIcam = Camera.allCameras[i];
				NGUIcam.enabled = false;
			}
		}

		// Camera rects are normalized viewport units from 0 to 1. The _R layout keeps the main
		// view in the left 90 percent. The _L layout starts it at x 0.1, so it covers 0.1 to 1.0.
		camRectMain_R = new Rect(0f , 0f, 0.9f, 1f);
		
		camRectBackL_R = new Rect(0f , 0.7f, 0.15f, 0.3f);
		camRectBackR_R = new Rect(0.85f , 0.7f, 0.15f, 0.3f);

		camRectRTR = new Rect(0.7f , 0.8f, 0.1f, 0.2f);
		camRectLTR = new Rect(0f , 0.8f, 0.1f, 0.2f);

		camRectMain_L = new Rect(0.1f , 0f, 0.9f, 1f);
		
		camRectBackL_L = new Rect(0.1f , 0f, 0.25f, 0.5f);
		camRectBackR_L = new Rect(0.55f , 0f, 0.25f, 0.5f);
		
		camRectRTL = new Rect(0.9f , 0.8f, 0.1f, 0.2f);
		camRectLTL = new Rect(0.1f , 0.8f, 0.1f, 0.2f);
		
		camRectUIL = new Rect(0.1f , 0f, 0.9f, 1f);
		camRectUIR = new Rect(0f , 0f, 0.9f, 1f);

		// Rect is a struct, so these assignments copy the values; later changes to the BackL/BackR
		// rects do not affect them.
		camRectLeft_L = camRectBackL_L;
		camRectRight_L = camRectBackR_L;
		
		camRectLeft_R = camRectBackL_R;
		camRectRight_R = camRectBackR_R;

		// These rects are in pixels, computed once from the screen size at call time. On a
		// 1280x720 screen, rectMirrorLTL is at x 128, width 128 and height 144.
		rectMirrorLTL = new Rect(Screen.width * 0.1f , 0f, Screen.width * 0.1f, Screen.height* 0.2f);
		rectMirrorRTL = new Rect(Screen.width * 0.9f , 0f, Screen.width * 0.1f, Screen.height* 0.2f);

		rectMirrorLTR = new Rect(0f , 0f, Screen.width * 0.1f, Screen.height* 0.2f);
		rectMirrorRTR = new Rect(Screen.width * 0.7f , 0f, Screen.width * 0.1f, Screen.height* 0.2f);

		rectBackL_L = new Rect(Screen.width * 0.2f, 0f, Screen.width * 0.4f, Screen.height);
		rectBackR_L = new Rect(Screen.width * 0.6f, 0f, Screen.width * 0.4f, Screen.height);
		
		rectBackL_R = new Rect( 0f , 0f, Screen.width * 0.2f, Screen.height* 0.4f);
		rectBackR_R = new Rect(Screen.width * 0.8f , 0f, Screen.width * 0.2f, Screen.height* 0.4f);

		rectLeft_L = new Rect(Screen.width * 0.1f, Screen.height* 0.4f, Screen.width * 0.1f, Screen.height* 0.2f);
		rectLeft_R = new Rect(0f, Screen.height* 0.4f, Screen.width * 0.1f, Screen.height* 0.2f);
		
		rectRight_L = new Rect(Screen.width * 0.9f, Screen.height* 0.4f, Screen.width * 0.1f, Screen.height* 0.2f);
		rectRight_R = new Rect(Screen.width * 0.8f, Screen.height* 0.4f, Screen.width * 0.1f, Screen.height* 0.2f);

		// The layout is chosen once, here; changing fControllLeft after InitStart does not move
		// the cameras.
		if(gValue.fControllLeft)
		{
			Forward.rect = camRectMain_L;

			BackL.rect = camRectBackL_L;
			BackR.rect = camRectBackR_L;
		}
		else
		{
			Forward.rect = camRectMain_R;

			BackL.rect = camRectBackL_R;
			BackR.rect = camRectBackR_R;
		}

		// Example at 1280x720: touchAreaL spans x 384 to 1280 and y 144 to 360, in the same
		// top-origin coordinates that ScreenToGUIPoint produces.
		touchAreaL = new Rect (Screen.width * 0.3f, Screen.height * 0.2f, Screen.width * 0.7f, Screen.height * 0.3f);
		touchAreaR = new Rect (Screen.width * 0.1f, Screen.height * 0.2f, Screen.width * 0.7f, Screen.height * 0.3f);
		
		if(gValue.fControllLeft)
			touchArea = touchAreaL;
		else
			touchArea = touchAreaR;
		
		Inited = true;
	}

	
	// Update is called once per frame
	void Update () {
		// Until InitStart has run, gValue and the camera rects are not set up.
		if(!Inited)
			return;

		// This branch only enables the cameras; nothing here disables them when fForwardView is
		// false.
		if(gValue.fForwardView)
		{
			BackL.enabled = true;
			BackR.enabled = true;
			Forward.enabled = true;
		}
	}

	/// <summary>
	/// Flips the y axis from bottom-origin screen input to top-origin GUI coordinates.
	/// Interpolate(y, H, 0, 0, H) reduces to H minus y, so with H 720 an input y of 100 becomes
	/// 620.
	/// </summary>
	Vector2 ScreenToGUIPoint(Vector2 input) {
		return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height));
	}
	/// <summary>
	/// Linear remap of xVar from the range xMin to xMax onto the range yMin to yMax. It divides by
	/// zero when xMin equals xMax.
	/// </summary>
	float Interpolate(float xVar , float xMin, float xMax, float yMin, float yMax) {
		return (xVar - xMin) / (xMax - xMin) * (yMax - yMin) + yMin;
	}
}
