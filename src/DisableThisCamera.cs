using UnityEngine;

public class DisableThisCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Runs once on start; the object stays active, only its Camera stops rendering.
		gameObject.GetComponent<Camera>().enabled = false; //disables camera
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
