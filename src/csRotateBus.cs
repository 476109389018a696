using UnityEngine;

public class csRotateBus : MonoBehaviour {

	float rot;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Half a degree per frame, so a full turn takes 720 frames.
		rot += 0.5f;
		if(rot > 360)
			rot = 0f;
		transform.localEulerAngles =new Vector3( 0f, rot , 0f);
	}
}
