/*
 * Moves a support vehicle straight along its facing direction at CurVelocity_s once it comes
 * within 20 units of target on the ground plane, and holds its height at zero.
 */
using UnityEngine;

/// <summary>
/// 본선 진입시 보조차량 이동 코드
/// </summary>
public class csAutoCarMove : MonoBehaviour {
	public float CurVelocity_s;//현재 속도
	public Transform target;
	
	private float time;
	bool movestart;
	
	// Use this for initialization
	void Start () {
		time = 0.0f;
	}
	
	void Update () {
		if (distance(this.transform.position, target.position) < 20.0f) {
			movestart = true;
		}
		// movestart is never cleared, so the vehicle keeps moving after it leaves the 20-unit
		// range.
		if (movestart) {
			Vector3 toMoveDir = transform.forward;
			toMoveDir.Normalize();	
			this.transform.position = new Vector3(this.transform.position.x + toMoveDir.x * CurVelocity_s * Time.deltaTime, 
			                                      0.0f, this.transform.position.z + toMoveDir.z * CurVelocity_s * Time.deltaTime);
		}
	}
	float distance(Vector3 pos1, Vector3 pos2)
	{
		return Mathf.Sqrt((pos1.x-pos2.x)*(pos1.x-pos2.x) + (pos1.z-pos2.z)*(pos1.z-pos2.z));
	}	
}
