using UnityEngine;

public class FeedbackHandler
{	
	public static bool SendFeedback(string text)
	{
		// Null or empty text is sent unescaped; other text is URL-escaped.
		string UrlString = "http://www.feedback.example/" + "API_SetFeedback.aspx?GameName=" + "TrafficRace3D2_" + Application.platform + "&Name=na&Email=na&Feedback=" + (string.IsNullOrEmpty(text) ? text : WWW.EscapeURL(text)) + "&PlayerUniqueId=" + PlayerPrefs.GetString("playerUniqueID") + "&NumberOfTimesPlayed=" + PlayerPrefs.GetInt("numberOfTimesPlayed").ToString() + "&FreeVersion=" + (1).ToString() + "&HackingThis=IsNotVeryHardSoWhyTry";

		WWW www = new WWW(UrlString);
		
		// Blocks the calling thread until the request completes or 10 seconds pass.
		WaitForResponse(www);
		
		// A completed request with an empty error means success; a failure logs the full URL.
		if (www.isDone && string.IsNullOrEmpty(www.error))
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
		// Checks every 10 ms and gives up after 10 seconds, so a request that never finishes
		// does not hold the game forever.
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		while (true)
		{
			if (www.isDone || watch.Elapsed.TotalSeconds > 10)
			{
				break;
			}
			System.Threading.Thread.Sleep(10);
		}
	}
}
