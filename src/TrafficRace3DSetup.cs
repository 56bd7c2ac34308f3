/*
 * Runs one-time game startup: resolves the player's country code, sets the debug flag by platform,
 * starts analytics and calls GameGlobals.GameSetup. Static flags stop the last two from running
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using DeltaDNA;

public class TrafficRace3DSetup : MonoBehaviour 
{
	


	// Use this for initialization
	void Start () 
	{
		if(GameGlobals.originalCountryCode.Length==0 && Application.platform == RuntimePlatform.WP8Player)
		{
			GameGlobals.originalCountryCode= RegionInfo.CurrentRegion.TwoLetterISORegionName;

		}
		else if(!PlayerPrefs.HasKey("playerName"))
		{
			StartCoroutine("GetCountryCo");
		}
		// In the editor the code is forced to US, but a country fetch started above can still
		// overwrite it later.
		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			GameGlobals.originalCountryCode="US";
			GameGlobals.isDebugEnabled=true;
		}
		else
		{
			GameGlobals.isDebugEnabled=false;
		}
		//DeltaDNA platform integration
		if(GameGlobals.analyticsStarted==false)
		{
			DDNA.Instance.ClientVersion=GameGlobals.gameVersion;
			DDNA.Instance.StartSDK("YOUR_DELTADNA_ENVIRONMENT_KEY",  
			                       "http://collect5411trffc.deltadna.net/collect/api",
			                       "http://engage5411trffc.deltadna.net", 
			                       DDNA.AUTO_GENERATED_USER_ID );
			GameGlobals.analyticsStarted=true;
		}
		//End DeltaDNA platform integration
		if(GameGlobals.isGameSetupDone==false)
		{
			GameGlobals.GameSetup();
			GameGlobals.isGameSetupDone=true;

		}
		
	}
	private IEnumerator GetCountryCo()  
	{
		
		WWW wwwRequest = new WWW("http://ip-api.com/json");
		
		yield return wwwRequest;
		if (string.IsNullOrEmpty(wwwRequest.error) && wwwRequest.text.IndexOf("countryCode") >= 0)
		{
			
			
			Utils.DebugLog("Returned:"+wwwRequest.text);
			// Takes the two characters after the key and its quote-colon-quote; for example,
			// "countryCode":"DE" yields DE, which is stored as de. Any failure falls back to us.
			string countryCode=wwwRequest.text.Substring(wwwRequest.text.IndexOf("countryCode")+"countryCode".Length+3,2);
			Utils.DebugLog("parse:"+countryCode);
			GameGlobals.originalCountryCode=countryCode.ToLower();
		}
		else
		{
			Utils.DebugLogError("WWW GetCountryCo Error:"+wwwRequest.error);
			GameGlobals.originalCountryCode="us";
			
		}
	}
}
