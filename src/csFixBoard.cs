using UnityEngine;

/// <summary>
/// Clamps the board's local y between 100 and 220, also resetting x and z to zero.
/// </summary>
public class csFixBoard : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if ( transform.localPosition.y < 100.0f )
		{
			transform.localPosition = new Vector3(0.0f, 100.0f, 0.0f);
		}
		if ( transform.localPosition.y > 220.0f )
		{
			transform.localPosition = new Vector3(0.0f, 220.0f, 0.0f);
		}
	}
}
