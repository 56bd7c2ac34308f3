using UnityEngine;

public class MoveObjectForward : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Force is added every frame, so the push scales with frame rate.
		GetComponent<Rigidbody>().AddForce(new Vector3(0, 0, -10000.5f));
	}
}
