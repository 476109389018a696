/*
 * Component whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class csBLHeadBackController : MonoBehaviour {

	void Start () {
	}

	void Update () {
	}
}
