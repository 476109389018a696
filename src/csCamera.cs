/*
 * Decides which of the bus's cameras render and where they sit on screen, driven by view flags in
 * the shared csGlobal component. InitStart finds the record, top-view and two NGUI cameras by tag,
 * then builds and assigns viewport rectangles for a left- or right-side control layout. It also
 * sets the drag area used for changing views. Each Update reads tilt on Android and iPhone, or a
 * mouse drag elsewhere, to set the left and right look flags. It then enables one camera set in
 * order of priority: top view, record view, head-back view, forward view. Nothing runs until
 * InitStart has been called.
 */
using System;
using UnityEngine;

public class csCamera : MonoBehaviour {
    
	public csGlobal gValue;

    public Camera NGUIcam;

	public csMapManager gMapManager;
	
	public Camera BackL;
	public Camera BackR;
	public Camera Forward;
	public Camera Left;
	public Camera Right;
	public Camera RightTop;
	public Camera LeftTop;
	public Camera HeadBack;
    public Camera RecordCam;
    public Camera TopViewCam;
	public Transform OriginalPos;
	
	public Transform BackL_Light;
	public Transform BackR_Light;

    public Camera BoardNGUICam;
	
	public Texture texMirror;
	
	
	private Texture texHealthBar;
	private Rect rectHealthBar;
	private Rect rectIHealth;
	
	private Texture texLicence;
	private Rect rectLicence;
	
	/// <summary>
	/// Viewport rectangles are in normalized 0–1 screen units; the _L set is used when
	/// fControllLeft is true and the _R set otherwise.
	/// </summary>
	private Rect camRectMain_L;
	private Rect camRectMain_R;
	private Rect camRectLeft_L;
	private Rect camRectRight_L;
	private Rect camRectLeft_R;
	private Rect camRectRight_R;
	private Rect camRectBackL_L;
	private Rect camRectBackL_R;
	private Rect camRectBackR_L;
	private Rect camRectBackR_R;
	private Rect camRectRTL;
	private Rect camRectRTR;
	private Rect camRectLTL;
	private Rect camRectLTR;
	private Rect camRectUIL;
	private Rect camRectUIR;
	
	private Texture texWLFL;
	private Texture texWLFR;
	private Texture texWLBL;
	private Texture texWLBR;
	
	private Texture texWL_ScoreTe;
	private Texture texWL_ScoreBar;

	private Rect rectFLScoreTe;
	private Rect rectBLScoreTe;
	private Rect rectFRScoreTe;
	private Rect rectBRScoreTe;
	private Rect rectFLScore;
	private Rect rectBLScore;
	private Rect rectFRScore;
	private Rect rectBRScore;
	private Rect rectWL;
	
	/// <summary>
	/// These rectangles are in pixels, sized from the screen when InitStart runs.
	/// </summary>
	private Rect rectMirrorRTL;
	private Rect rectMirrorRTR;
	private Rect rectMirrorLTL;
	private Rect rectMirrorLTR;
	private Rect rectMirrorCT;
	
	
	private Rect rectBackL_L;
	private Rect rectBackL_R;
	private Rect rectBackR_L;
	private Rect rectBackR_R;
	
	private Rect rectLeft_L;
	private Rect rectLeft_R;
	private Rect rectRight_L;
	private Rect rectRight_R;
	
	private Rect rectBlackMark;
	private Texture[] texBlackMark = new Texture[6];
	
	private Texture texRTimeBarTe;
	private Texture texRTimeBar;
	
	private Texture texPTimeBarTe;
	private Texture texPTimeBar;
	
	private Rect rectRTimeBarTe;
	private Rect rectRTimeBar;
	
	private Rect rectPTimeBarTe;
	private Rect rectPTimeBar;
	
	bool Inited;
    void Start () {
	}

    /// <summary>
    /// Has to run before Update does anything; it also replaces any Inspector values of gValue and
    /// gMapManager with the components on this object.
    /// </summary>
    public void InitStart()
    {
        gValue = GetComponent<csGlobal>();
        gMapManager = GetComponent<csMapManager>();
        
        // Matching is by tag among the cameras Camera.allCameras lists, which are only the enabled
        // ones. If several cameras share a tag, the last one listed wins; a tag with no match
        // leaves the field as it was.
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.gameObject.tag == "tagRecCam")
            {
                RecordCam = cam;
            }
            
            if (cam.gameObject.tag == "tagTopViewCam")
            {
                TopViewCam = cam;
            }
            
            if (cam.gameObject.tag == "tagBoardNGUICam")
            {
                BoardNGUICam = cam;
            }
            
            if (cam.gameObject.tag == "tagNGUICam")
            {
                NGUIcam = cam;
            }

        }
        
        // The NGUI camera starts off; only the record view in Update switches it back on.
        NGUIcam.enabled = false;
		
		// In the right layout the main view covers x 0 to 0.9; the left layout shifts it to x 0.1
		// to 1.0, so a 10% strip stays uncovered on one side.
		camRectMain_R = new Rect(0,0,0.9f,1);
		camRectBackL_R = new Rect(0,0.7f,0.15f,0.3f);
		camRectBackR_R = new Rect(0.85f,0.7f,0.15f,0.3f);
		camRectRTR = new Rect(0.75f,0.8f,0.1f,0.2f);
		camRectLTR = new Rect(0,0.8f,0.1f,0.2f);
		
		camRectMain_L = new Rect(0.1f,0,0.9f,1);
		camRectBackL_L = new Rect(0.1f,0,0.25f,0.5f);
		camRectBackR_L = new Rect(0.55f,0,0.25f,0.5f);
		camRectRTL = new Rect(0.9f,0.8f,0.1f,0.2f);
		camRectLTL = new Rect(0.1f,0.8f,0.1f,0.2f);
		
		camRectUIL = new Rect(0.1f,0,0.9f,1);
		camRectUIR = new Rect(0,0,0.9f,1);
		
		// The side cameras reuse the back-mirror slots, so Left shares with BackL and Right with
		// BackR. In forward view Update enables only one camera of each pair.
		camRectLeft_L = camRectBackL_L;
		camRectRight_L = camRectBackR_L;
		camRectLeft_R = camRectBackL_R;
		camRectRight_R = camRectBackR_R;

		rectMirrorLTL = new Rect( Screen.width * 0.1f, 0, Screen.width * 0.1f, Screen.height * 0.2f);
		rectMirrorRTL = new Rect( Screen.width * 0.9f, 0, Screen.width * 0.1f, Screen.height * 0.2f);

		rectMirrorLTR = new Rect( 0, 0, Screen.width * 0.1f, Screen.height * 0.2f);

		rectMirrorRTR = new Rect( Screen.width * 0.7f, 0, Screen.width * 0.1f, Screen.height * 0.2f);

		rectBackL_L = new Rect( Screen.width * 0.2f, 0, Screen.width * 0.4f, Screen.height);
		rectBackR_L = new Rect( Screen.width * 0.6f, 0, Screen.width * 0.4f, Screen.height);

		rectBackL_R = new Rect( 0, 0, Screen.width * 0.2f, Screen.height * 0.4f);
		rectBackR_R = new Rect( Screen.width * 0.8f, 0, Screen.width * 0.2f, Screen.height * 0.4f);

		rectLeft_L = new Rect( Screen.width * 0.1f, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);
		rectLeft_R = new Rect( 0, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);

		rectRight_L = new Rect( Screen.width * 0.9f, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);
		rectRight_R = new Rect( Screen.width * 0.8f, Screen.height * 0.4f, Screen.width * 0.1f, Screen.height * 0.2f);
		
		if( gValue.fControllLeft )
		{
			Forward.rect = camRectMain_L;
			Left.rect = camRectLeft_L;
			Right.rect = camRectRight_L;
			BackL.rect = camRectBackL_L;
			BackR.rect = camRectBackR_L;
			HeadBack.rect = camRectMain_L;
			RightTop.rect = camRectRTL;
			LeftTop.rect = camRectLTL;
			
 		}else
		{
			Forward.rect = camRectMain_R;
			Left.rect = camRectLeft_R;
			Right.rect = camRectRight_R;
			BackL.rect = camRectBackL_R;
			BackR.rect = camRectBackR_R;
			HeadBack.rect = camRectMain_R;
			RightTop.rect = camRectRTR;
			LeftTop.rect = camRectLTR;
		}

        // The drag area is in GUI pixels with y counted from the top. It is 70% wide and 30% tall,
        // starts 20% down, and begins at x 30% in the left layout or x 10% in the right.
        touchAreaL = new Rect(Screen.width * 0.3f, Screen.height * 0.2f, Screen.width * 0.7f, Screen.height * 0.3f);
        touchAreaR = new Rect(Screen.width * 0.1f, Screen.height * 0.2f, Screen.width * 0.7f, Screen.height * 0.3f);
        
        if (gValue.fControllLeft)
        {
            touchArea = touchAreaL;
        }
        else
        {
            touchArea = touchAreaR;
        }

        Inited = true;
	}
	
	// Update is called once per frame
	void Update () {
        
        if (!Inited)
        {
            return;
        }
        
        // On mobile, tilting sideways past 0.2 on the accelerometer's x axis looks right or left,
        // and anything in between returns to straight ahead on every frame.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
        {
            
            if (Input.acceleration.x > 0.2f)
            {
                gValue.fRightView = true;
                gValue.fLeftView = false;
                
            }else if(Input.acceleration.x < -0.2f)
            {
                gValue.fRightView = false;
                gValue.fLeftView = true;
            }else
            {
                gValue.fRightView = false;
                gValue.fLeftView = false;
            }
            
        }else
        {
            // Elsewhere, holding the left button inside the area starts a drag (ChangeViewId goes
            // from -1 to 0) and records the first and latest points. Points outside the area are
            // ignored but do not end the drag; releasing the button ends it and judges the result.
            if (Input.GetMouseButton(0))
            {
                
                curPos = ScreenToGUIPoint(Input.mousePosition);
                
                if (touchArea.Contains(curPos))
                {
                    if (gValue.ChangeViewId == -1)
                    {
                        gValue.ChangeViewId = 0;
                        startPos = curPos;
                        lastPos = curPos;
                    }
                    else
                    {
                        lastPos = curPos;
                    }
                }
            }else
            {
                if (gValue.ChangeViewId == 0)
                {
                    gValue.ChangeViewId = -1;
                    
                    ProcessChangeView();
                }
            }
        }
        
        // Top view overrides every other flag. It turns off all bus cameras, places the top camera
        // 50 units up at the bus's x and z, and aims it at the bus; NGUIcam is not changed.
        if (gValue.fTopView)
        {
            ConstValue.fTopShowed = true;
            
            Vector3 camPos = transform.position;
            camPos.y = 50.0f;
            
            TopViewCam.enabled = true;
            RecordCam.enabled = false;
            Forward.enabled = false;
            Left.enabled = false;
            Right.enabled = false;
            BackL.enabled = false;
            BackR.enabled = false;
            HeadBack.enabled = false;
            RightTop.enabled = false;
            LeftTop.enabled = false;
            
            BoardNGUICam.enabled = false;
            
            TopViewCam.transform.position = camPos;
            TopViewCam.transform.LookAt(transform);

            return;
        }
        
        if (gValue.fRecordView)
        {
            NGUIcam.enabled = true;
            
            RecordCam.enabled = true;
            TopViewCam.enabled = false;
            Forward.enabled = false;
            Left.enabled = false;
            Right.enabled = false;
            RightTop.enabled = false;
            LeftTop.enabled = false;
            
            BackL.enabled = false;
            BackR.enabled = false;
            HeadBack.enabled = false;
            BoardNGUICam.enabled = true;
            
            // A record camera below y 0 is moved before it is aimed: to the end map's record
            // position when Global.endMap is set, or otherwise to 50 units above the bus.
            if( RecordCam.transform.position.y < 0 )
            {
                if (Global.endMap != null)
                {
                    RecordCam.transform.position = Global.endMap.recordcampos;
                }
                else
                {
                    RecordCam.transform.position = new Vector3(transform.position.x, 50.0f, transform.position.z);
                }
            }
			
			RecordCam.transform.LookAt(transform);
			
			return;
        }

        // The top mirrors are on in both remaining views; if neither head-back nor forward view is
        // set, every other camera keeps its previous state.
        RightTop.enabled = true;
        LeftTop.enabled = true;
        
        if (gValue.fHeadBackView)
        {
            ConstValue.fBackShowed = true;

            HeadBack.enabled = true;
            Forward.enabled = false;
            Left.enabled = false;
            Right.enabled = false;
            BackL.enabled = true;
            BackR.enabled = true;
            TopViewCam.enabled = false;
            RecordCam.enabled = false;
            NGUIcam.enabled = false;
            
            BoardNGUICam.enabled = true;
        }
        else if (gValue.fForwardView)
        {
            if (gValue.fLeftView)
            {
                BackL.enabled = false;
                BackR.enabled = true;
                Left.enabled = true;
                Right.enabled = false;
            }
            else if (gValue.fRightView)
            {
                BackL.enabled = true;
                BackR.enabled = false;
                Left.enabled = false;
                Right.enabled = true;
            }
            else
            {
                BackL.enabled = true;
                BackR.enabled = true;
                Left.enabled = false;
                Right.enabled = false;
            }
            
            Forward.enabled = true;
            RightTop.enabled = true;
            LeftTop.enabled = true;
            
            HeadBack.enabled = false;
            TopViewCam.enabled = false;
            RecordCam.enabled = false;
            NGUIcam.enabled = false;
            BoardNGUICam.enabled = true;
            
        }
    }
    
    /// <summary>
    /// Flips y from screen pixels (origin at the bottom) to GUI pixels (origin at the top); on a
    /// 1080-pixel screen, y 1000 becomes ((1000−1080)/(0−1080))·1080 = 80.
    /// </summary>
    private Vector2 ScreenToGUIPoint(Vector2 input)
    {
        return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height)); 
    }
    /// <summary>
    /// Maps xVar linearly from xMin..xMax onto yMin..yMax; xMin and xMax must differ.
    /// </summary>
    float Interpolate( float xVar, float xMin, float xMax, float yMin, float yMax) 
    { 
        return ((xVar - xMin) / (xMax - xMin) ) * (yMax - yMin) + yMin; 
    } 
    
    /// <summary>
    /// Only the net movement from press to release counts. A mostly horizontal drag looks toward
    /// its direction, and a vertical drag or one with equal axes returns to straight ahead. A drag
    /// from (100,300) to (250,320) has dragX 150 against dragY 20, so the right view is chosen.
    /// </summary>
    private void ProcessChangeView()
    {
        float dragX = lastPos.x - startPos.x;
        float dragY = lastPos.y - startPos.y;
        
        if( dragX == 0 && dragY == 0 )
        {
            return;
        }
        
        if (gValue.fForwardView == false)
        {
            return;
        }
        
        if (Mathf.Abs(dragX) > Mathf.Abs(dragY))
        {
            if (dragX > 0)
            {
                gValue.fRightView = true;
                gValue.fLeftView = false;

            }else
            {
                gValue.fRightView = false;
                gValue.fLeftView = true;
            }
        }
        else
        {
            gValue.fRightView = false;
            gValue.fLeftView = false;
        }
        return;
    }

    /// <summary>
    /// touchArea holds whichever of touchAreaL or touchAreaR InitStart picked; curPos, startPos and
    /// lastPos are GUI-space points of the current drag.
    /// </summary>
    private Rect touchAreaL;
    private Rect touchAreaR;
    private Rect touchArea;

    private Vector2 curPos;
    private Vector2 startPos;
    private Vector2 lastPos;
}
