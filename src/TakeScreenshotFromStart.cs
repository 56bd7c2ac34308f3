using UnityEngine;

public class TakeScreenshotFromStart : MonoBehaviour {
	
	private bool screenshotTaken = false;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// The flag limits this to a single capture on the first LateUpdate.
		if (screenshotTaken == false)
		{
			// Same path scheme as TakeScreenshot; both write under the data folder's screenshots
			// directory.
			Application.CaptureScreenshot(Application.dataPath + "/screenshots/" + GameGlobals.gameName + "_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png");
			screenshotTaken = true;
			Debug.Log("Screenshot taken!");
		}
	}
}
