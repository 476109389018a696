using UnityEngine;

public class test : MonoBehaviour {

    public Camera cam;
    public Transform plan;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Moves this object from the keyboard axes, scaled by 2 on x and then the whole vector by
        // 2 again, so x moves up to 4 units per frame.
        transform.Translate(new Vector3(Input.GetAxis("Horizontal") * 2.0f, 0, Input.GetAxis("Vertical")) * 2.0f);

	}
}
