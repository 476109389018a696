/*
 * Acts as an anti-roll bar for one axle. Each physics step it measures each grounded wheel's
 * suspension extension and pushes the two wheel points in opposite directions by the difference,
 * scaled by the right wheel's spring stiffness.
 */
using UnityEngine;

public class AntiRollBar : MonoBehaviour {

	public Transform WheelL;
	public Transform WheelR;
	private WheelCollider WheelLCollider;
	private WheelCollider WheelRCollider;

	void Start() {
        WheelLCollider = WheelL.collider as WheelCollider;
        WheelRCollider = WheelR.collider as WheelCollider;
	}
	
	// Update is called once per frame
	void Update () {

	}

	void FixedUpdate() {
		WheelHit hit;
		float TravelL = 1.0f;
		float TravelR = 1.0f;

		float AntiRollForce = WheelRCollider.suspensionSpring.spring;

		bool groundedL= WheelLCollider.GetGroundHit(out hit);
		if (groundedL) {
			TravelL= (-WheelL.InverseTransformPoint(hit.point).y - WheelLCollider.radius) / WheelLCollider.suspensionDistance;
		}
		
		bool groundedR= WheelRCollider.GetGroundHit(out hit);
		if (groundedR) {
			TravelR= (-WheelR.InverseTransformPoint(hit.point).y - WheelRCollider.radius) / WheelRCollider.suspensionDistance;
		}

		// Travel is 0 when fully compressed and 1 when fully extended, and an airborne wheel keeps
		// 1; for example, TravelL 0.2, TravelR 0.8 and spring 20000 give -12000.
		float antiRollSpring = (TravelL - TravelR) * AntiRollForce;

		if (groundedL) {
			rigidbody.AddForceAtPosition(WheelL.up * -antiRollSpring, WheelL.position);
		}
		
		if (groundedR) {
            rigidbody.AddForceAtPosition(WheelR.up * antiRollSpring, WheelR.position);
		}

	}

}
