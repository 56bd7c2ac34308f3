using UnityEngine;

public class TakeScreenshot : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Checked in LateUpdate, so the capture is requested after this frame's updates.
		if (Input.GetKeyDown("k"))
		{
			// The timestamp has one-second resolution, so two presses within a second write the
			// same file name.
			Application.CaptureScreenshot(Application.dataPath + "/screenshots/" + GameGlobals.gameName + "_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png");
			Debug.Log("Screenshot taken!");
		}
	}
}
