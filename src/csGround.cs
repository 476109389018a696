/*
 * Keeps two ground planes under the object tagged MainBus. Each frame, any plane whose square zone
 * the bus has left is recentred on the bus's x and z. Both checks read the shared groundpos and
 * buspos fields, so each plane's position is loaded into groundpos just before its own check.
 */
using UnityEngine;

public class csGround : MonoBehaviour {
	
	public Transform tNearGround;
	
	GameObject mainbus;
	public float constWidth = 1000f;
	public float constWidth1 = 300f;
	public float constHeight = -0.9f;
	
	private Vector3 groundpos = Vector3.zero;
	private Vector3 buspos = Vector3.zero;
	private Vector3 temp = Vector3.zero;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// Until a MainBus object exists, the lookup retries each frame and nothing moves.
		if ( mainbus == null )
		{
			FindMainBus();
			return;
		}
		
		groundpos = transform.position;
		buspos = mainbus.transform.position;
		
		if ( IsGroundOut() == true )
		{
			transform.position = new Vector3( buspos.x, constHeight, buspos.z );
		}


		groundpos = tNearGround.position;
		
		if ( IsNearGroundOut() == true )
		{
			tNearGround.position = new Vector3( buspos.x, constHeight + 0.1f, buspos.z );
		}
		
	}
	
	void FindMainBus()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("MainBus");
		if ( objs.Length > 0 )
		{
			mainbus = objs[0];
		}
	}
	
	bool IsNearGroundOut()
	{
		// With constWidth1 of 300 the zone reaches 90 units from the centre, while the main
		// plane's 1000 × 0.45 gives 450.
		float halfSize = constWidth1 * 0.30f;
		if ( buspos.x < groundpos.x - halfSize )
		{
			return true;
		}

		if ( buspos.x > groundpos.x + halfSize )
		{
			return true;
		}

		if ( buspos.z < groundpos.z - halfSize )
		{
			return true;
		}

		if ( buspos.z > groundpos.z + halfSize )
		{
			return true;
		}

		return false;
	}
	
	
	
	bool IsGroundOut()
	{
		float halfSize = constWidth * 0.45f;
		if ( buspos.x < groundpos.x - halfSize )
		{
			return true;
		}


		if ( buspos.x > groundpos.x + halfSize )
		{
			return true;
		}

		if ( buspos.z < groundpos.z - halfSize )
		{
			return true;
		}

		if ( buspos.z > groundpos.z + halfSize )
		{
			return true;
		}
	
		return false;
	}
}
