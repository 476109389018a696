using UnityEngine;

/// <summary>
/// Holds a vehicle's spawn or path state: pose, current speed V and its per-step change.
/// </summary>
public class VehicleVPos {
	public Vector3 	pos = Vector3.zero;
	public Vector3	euler = Vector3.zero;
	public float	V = 50; // 현재 주행 속도
	public float	accelV = 0; // 속도 증가량
	public bool		fSpwanpos = false;
}
