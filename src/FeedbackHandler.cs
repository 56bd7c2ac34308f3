using UnityEngine;

public class FeedbackHandler
{	
	public static bool SendFeedback(string text)
	{
		// Null or empty text is sent unescaped; other text is URL-escaped.
		string UrlString = "http://www.feedback.example/" + "API_SetFeedback.aspx?GameName=" + "TrafficRace3D2_" + Application.platform + "&Name=na&Email=na&Feedback=" + (string.IsNullOrEmpty(text) ? text : WWW.EscapeURL(text)) + "&PlayerUniqueId=" + PlayerPrefs.GetString("playerUniqueID").ToString() + "&NumberOfTimesPlayed=" + PlayerPrefs.GetInt("numberOfTimesPlayed").ToString() + "&FreeVersion=" + (1).ToString() + "&HackingThis=IsNotVeryHardSoWhyTry";

		WWW www = new WWW(UrlString);
		
		// Blocks the calling thread until the request completes.
		WaitForResponse(www);
		
		// An empty error means success; a failure logs the full URL.
		if (string.IsNullOrEmpty(www.error))
		{
			Utils.DebugLog("HTTP feedback Sent");
			return true;
		}
		
		Utils.DebugLog("HTTP feedback error: " + www.error);
		Utils.DebugLog("URL: " + UrlString);
		return false;
	}
	
	private static void WaitForResponse(WWW www)
	{
		// Busy-waits with no timeout, so a request that never finishes never returns.
		while (true)
		{
			if (www.isDone)
			{
				break;
			}
		}
	}
}
