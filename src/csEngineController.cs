/*
 * Turns the visible steering wheel to gValue.curHandleSteer degrees about Y and holds its tilt at
 * -10 degrees each frame, except during record view.
 */
using UnityEngine;

public class csEngineController : MonoBehaviour {
	public csGlobal gValue;
	public Transform	Handler;
	public Transform 	HandlerUpDown;
	void Start () {
		
	}
	
	public void InitStart()
	{
		gValue = GetComponent<csGlobal>();
	}
	
	// Update is called once per frame
	void Update () {
		if(gValue.fRecordView)
			return;
		if(gValue.fRecordViewStarted)
			return;
			
		Handler.localEulerAngles = new Vector3(0 ,gValue.curHandleSteer,0);
		HandlerUpDown.localEulerAngles = new Vector3(-10,0,0);
	}
}
