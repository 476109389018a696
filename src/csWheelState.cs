using UnityEngine;

public class csWheelState : MonoBehaviour {

    /// <summary>
    /// Holds the tag of the last object collided with; it is never cleared, even after contact
    /// ends.
    /// </summary>
    public string State = string.Empty;

    void Start () {

    }
	
	private void CalcScoreStart () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter(Collision coll)
    {
        State = coll.gameObject.tag;
    }
}
