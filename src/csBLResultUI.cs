/*
 * Component whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class csBLResultUI : MonoBehaviour {

	void Start () {
	}

	void Update () {
	}
}
