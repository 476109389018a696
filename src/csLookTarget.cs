using UnityEngine;

public class csLookTarget : MonoBehaviour 
{

	public Transform target;
	
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Runs every frame, so target must be assigned before the first Update.
		transform.LookAt(target);		
	}
}
