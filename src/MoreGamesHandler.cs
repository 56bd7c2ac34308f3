/*
 * Opens store pages for the studio's other games from the More Games panel. On Android, Start
 * hides two of the three game buttons and the remaining one launches the Android market through an
 * intent. Every other platform opens web store pages with Application.OpenURL.
 */
using UnityEngine;

/// <summary>
/// More games handler.
/// </summary>
public class MoreGamesHandler : MonoBehaviour {
	public GameObject bounceBallMaze;
	public GameObject boiiing;
	public GameObject missileDash;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() {
		// Only the bounceBallMaze button stays visible on Android; OnBoiiing has no Android
		// branch.
		if(Application.platform == RuntimePlatform.Android) {
			boiiing.SetActive (false);
			missileDash.SetActive (false);
		}
	}

	/// <summary>
	/// Raises the aster maze event.
	/// </summary>
	public void OnAsterMaze() {
		// On Android, the market link is wrapped in an ACTION_VIEW intent and started from Unity's
		// current activity; other platforms open the web page.
		if(Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass intentClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject intentObject = intentClass.CallStatic<AndroidJavaObject>("parse", "market://details?id=com.example.AsterMaze");
			AndroidJavaClass intentClass2 = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject2 = new AndroidJavaObject ("android.content.Intent", intentClass2.GetStatic<string>("ACTION_VIEW"), intentObject);
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", intentObject2);
		} else {
			Application.OpenURL ("https://www.microsoft.com/en-us/store/games/aster-maze-free/ASTER_MAZE_STORE_ID?cid=TrafficRace3D2");
		}

	}

	/// <summary>
	/// Opens the web page on every platform, because its button is hidden on Android.
	/// </summary>
	public void OnBoiiing() {
		Application.OpenURL ("https://www.microsoft.com/en-us/store/apps/boiiing/BOIIING_STORE_ID?cid=TrafficRace3D2");
	}

	public void OnSuperBounceBallMaze() {
		// Android takes the intent path. Every other platform opens the web page.
		if(Application.platform != RuntimePlatform.Android) {
			Application.OpenURL ("https://www.microsoft.com/en-us/store/apps/super-bounce-ball-maze/SUPER_BOUNCE_BALL_MAZE_STORE_ID");
		} else {
			AndroidJavaClass intentClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject intentObject = intentClass.CallStatic<AndroidJavaObject>("parse", "market://details?id=com.example.SuperBounceBallMaze");
			AndroidJavaClass intentClass2 = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject2 = new AndroidJavaObject ("android.content.Intent", intentClass2.GetStatic<string>("ACTION_VIEW"), intentObject);
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", intentObject2);
		}
	}
}
