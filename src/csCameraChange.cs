/*
 * Holds drag-to-look logic for changing views. Start takes the csGlobal on this object and picks a
 * touch area for the left- or right-side control layout. ProcessChangeView turns the net movement
 * from startPos to lastPos into the fLeftView and fRightView flags.
 */
using UnityEngine;

public class csCameraChange : MonoBehaviour {

    private csGlobal gValue;

    void Start()
    {
        gValue = GetComponent<csGlobal>();
        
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
    }
    
    void Update () {
    }

    /// <summary>
    /// A mostly horizontal drag picks its side and anything else re-centres; an empty drag, or any
    /// view other than forward, leaves the flags alone.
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
    /// Turns screen y (counted from the bottom) into GUI y (counted from the top), so y 0 maps to
    /// Screen.height.
    /// </summary>
    private Vector2 ScreenToGUIPoint(Vector2 input)
    {
        return new Vector2(input.x, Interpolate(input.y, Screen.height, 0, 0, Screen.height)); 
    }
    float Interpolate( float xVar, float xMin, float xMax, float yMin, float yMax) 
    { 
        return ((xVar - xMin) / (xMax - xMin) ) * (yMax - yMin) + yMin; 
    } 

    private Rect touchAreaL;
    private Rect touchAreaR;
    private Rect touchArea;
    
    private Vector2 curPos;
    private Vector2 startPos;
    private Vector2 lastPos;
}
