using UnityEngine;

public class MoveObjectForward : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// FixedUpdate is called once per physics step, so the push does not depend on the frame rate.
	void FixedUpdate () {
		GetComponent<Rigidbody>().AddForce(new Vector3(0, 0, -10000.5f));
	}
}
