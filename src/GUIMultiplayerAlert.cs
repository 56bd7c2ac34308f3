using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Polls the server every 10 seconds for an opponent waiting in the lobby and offers a challenge
/// panel. The script destroys itself if the panel is missing or the offer is ignored.
/// </summary>
public class GUIMultiplayerAlert : MonoBehaviour {

	GameObject gameObjectMultiplayerAlertPanel = null;
	float lastTimeChallengeGUIDisplayed = 0f;

	// Use this for initialization
	void Start () {
	
		
		// Try to get the panel
		gameObjectMultiplayerAlertPanel = GameObject.Find("MultiplayerAlertPanel");
		
		// If we didn't found it destroy ourself
		if(gameObjectMultiplayerAlertPanel == null)
		{
			Utils.DebugLogError("GUIMultiplayerAlert can't find MultiplayerAlertPanel, killing myself!");
			// Returning here matters: Destroy takes effect at the end of the frame, so Start would
			// otherwise carry on with a null panel. Disabled, it runs no Update before then.
			enabled = false;
			GameObject.Destroy(this);
			return;
		}
		
		// Disable panel on start
		gameObjectMultiplayerAlertPanel.SetActive(false);
		
		// Are we in multiplayer mode? kill script!
		if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER)
		{
			Utils.DebugLog("GUIMultiplayerAlert already in multiplayer mode, no need to check it!");
			// In multiplayer the panel stays hidden and polling never starts, so Update never sees
			// an active panel.
			return;
		}
		
		// Start checking with the webserver if someone is in our lobby
		InvokeRepeating("CheckPlayerInLobby",0f,10f);
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
		// Check if it is time to hide the multiplayer challenge
		if(gameObjectMultiplayerAlertPanel.activeInHierarchy)
		{
			// The offer stays up for 8 seconds. After that the script removes itself, so there is
			// no further polling in this scene.
			if(Time.time - lastTimeChallengeGUIDisplayed > 8f)
			{
				Utils.DebugLog("User didn't accept challenge destroying GUIMultiplayerAlert script");
				gameObjectMultiplayerAlertPanel.SetActive(false);
				GameObject.Destroy(this);
			}
		}
	
	}
	
	void ShowMultiplayerAcceptGUI()
	{
		// Last time GUI was displayed
		lastTimeChallengeGUIDisplayed = Time.time;
		
		// Show GUI
		gameObjectMultiplayerAlertPanel.SetActive(true);
		
	}
	
	public void OnAcceptChallenge()
	{
		Utils.DebugLog("OnAcceptChallenge called");
		
		GameGlobals.playerAcceptedMuliplayerChallenge = true;
		
		// The flag survives the scene load so the main menu can react to the accepted challenge.
		Application.LoadLevel("MainMenu");
	}
	
	void CheckPlayerInLobby()
	{
		Utils.DebugLog("CheckPlayerInLobby()");
		
		// The main menu always polls. Other scenes skip polling during a multiplayer game.
		if(Application.loadedLevelName == "MainMenu")
		{
			StartCoroutine(GetMultiplayerGameStatsNewCO());
		}
		else
		{
			if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER)
			{
				return;
			}
			
			StartCoroutine(GetMultiplayerGameStatsNewCO());
			
		}
	}
	
	IEnumerator GetMultiplayerGameStatsNewCO()
	{
		Utils.DebugLog("Started GetMultiplayerGameStatsNewCO()");
		// Create form to post
		WWWForm form = new WWWForm(); 
		form.AddField("gameName", GameGlobals.gameName ); 
		
		// Make request
		Utils.DebugLog("Calling www");
		// A random query value keeps each request URL different so a cached reply is not reused.
		WWW wwwRequest = new WWW("http://www.gameserver.example/API_General.asmx/GetMultiplayerGameStatsNew?randValue=" + UnityEngine.Random.Range(0,10000), form);
		
		// Wait for request to complete
		Utils.DebugLog("Before yield");
		yield return wwwRequest;
		Utils.DebugLog("after yield");
		
		// Check request for error
		if (string.IsNullOrEmpty(wwwRequest.error))
		{
			// Debug request result
			Utils.DebugLog("WWW GetMultiplayerGameStatsNewCO Result:" + wwwRequest.text);
			
			// Check result
			if(wwwRequest.text.Contains("OK"))
			{
				
				Utils.DebugLog("Got response!");
				
				// Prepare rows as string, to later conver to floats and int...
				string networkVersion = string.Empty;
				string lastOnlineGameStarted = string.Empty;
				string lastTimePlayerInLobby = string.Empty;
				string serverTime = string.Empty;
				
				Utils.DebugLog("Parse fist parts from:" +wwwRequest.text);
				
				// Split!
				string[] allParts = wwwRequest.text.Split('|');
				// The expected reply is "OK|key=value;key=value...". A reply with no '|' makes
				// this index throw, and a pair with no '=' makes data[1] throw.
				string[] dataParts = allParts[1].Split(';');
				
				Utils.DebugLog("interating");
				
				// Store online data
				for(int i = 0; i < dataParts.Length; i++)
				{
					string[] data = dataParts[i].Split('=');
					
					if(data[0] == "networkVersion")
					{
						networkVersion = data[1];
					}
					if(data[0] == "lastOnlineGameStarted")
					{
						lastOnlineGameStarted = data[1];
					}
					if(data[0] == "lastTimePlayerInLobby")
					{
						lastTimePlayerInLobby = data[1];
					}
					if(data[0] == "serverTime")
					{
						serverTime = data[1];
					}
				}
				
				Utils.DebugLog("Parsed " +networkVersion + " " + lastOnlineGameStarted + " " + lastTimePlayerInLobby + " " + serverTime);
				
				// Empty or missing serverTime or lastTimePlayerInLobby makes Parse throw. Parsing
				// uses the device culture.
				DateTime dateTimeServer = DateTime.Parse(serverTime);
				DateTime dateTimeLastPlayerInLobby = DateTime.Parse(lastTimePlayerInLobby);
				
				double dateTimeCompare = (dateTimeServer - dateTimeLastPlayerInLobby).TotalSeconds;
				
				Utils.DebugLog("Last Time we saw a player in lobby was " + (dateTimeServer - dateTimeLastPlayerInLobby).ToString());
				Utils.DebugLog("Time in seconds: " + dateTimeCompare.ToString());
				
				// Check if game is new enough to display a new challenge to the other players
				if(dateTimeCompare < 20)
				{
					// Do we already know that a player is in the lobby?
					if(GameGlobals.isPlayerInLobby == false)
					{
						if(Application.loadedLevelName != "MainMenu" &&
						   GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER)
						{
							// User is in a multiplayer game, don't bother him
						}
						else
						{
							// Check time since last game stopped (safety check)
							if(Time.time - GameGlobals.timeStoppedLookingForMultiplayerGame > 30f)
							{
								ShowMultiplayerAcceptGUI();
							}
						}
					}
					else
					{
						gameObjectMultiplayerAlertPanel.SetActive(false);
					}
				}
				else
				{
					gameObjectMultiplayerAlertPanel.SetActive(false);
				}
				
				
			}
			else
			{
				Utils.DebugLogError("WWW GetMultiplayerGameStatsNewCO Incorrect response");
			}
		}
		else
		{
			Utils.DebugLogError("WWW GetMultiplayerGameStatsNewCO Error:" + wwwRequest.error);
		}
	}
}
