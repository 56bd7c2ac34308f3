using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on "Main Camera". Send() posts the finished race's score to the high score list of
/// gameAndLevelName, then InGameGUIHandler fetches the new rank (or shows that there is no
/// connection).
/// </summary>
public class SendHighScore : MonoBehaviour {

	public void Send() {
		StartCoroutine("SendCo");
	}

	private IEnumerator SendCo() {
		WWWForm form = new WWWForm();
		form.AddField("gameName", GameGlobals.gameAndLevelName);
		form.AddField("playerName", PlayerPrefs.GetString("playerName"));
		form.AddField("playerUniqueID", PlayerPrefs.GetString("playerUniqueID"));
		form.AddField("countryCode", PlayerPrefs.GetString("CountryCode"));
		form.AddField("playerScore", GameGlobals.playerScore);
		WWW wwwRequest = new WWW("http://www.gameserver.example/API_General.asmx/SetHighScore?randValue=" + Random.Range(0, 10000), form);

		yield return wwwRequest;

		if(string.IsNullOrEmpty(wwwRequest.error)) {
			Utils.DebugLog("WWW SendHighScoreCo Result:" + wwwRequest.text);
		}
		else {
			Utils.DebugLogError("WWW SendHighScoreCo Error:" + wwwRequest.error);
		}

		GameObject.Find("UI Root (2D) - In Game").GetComponent<InGameGUIHandler>().OnHighScoreUploadDone();
	}
}
