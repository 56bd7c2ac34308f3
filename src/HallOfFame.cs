using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads up to 100 ranked scores and lists them with rank, name, score and country flag. The
/// player's own entry is shown in red.
/// </summary>
public class HallOfFame : MonoBehaviour {

	[Header("Scroll View")]
	public UIScrollView uiScrollView;
	
	[Header("Grid")]
	public UIGrid uiHighScoreGrid;
	
	[Header("Labels")]
	public UILabel uiHallOfFameStatusLabel;
	
	[Header("Instantiate")]
	public GameObject highScoreItemGameObject;
	
	List<HighScoreListItem> highScoreList = new List<HighScoreListItem>();
	
	// Use this for initialization
	void Start () {
		
		// Disabled scrollview until we got a predefined number of element done
		uiScrollView.gameObject.SetActive(false);
		
		// Set starting text
		uiHallOfFameStatusLabel.text = "LOADING";
		
		// Start getting the high scores
		GetHighScoreList();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void GenerateGUIHighScoreList()
	{
		// Do we have any children in the list
		if(uiHighScoreGrid.GetChildList().Count == 0)
		{
			// Count the number of elements made
			int numberOfElements = 0;
			
			// Generate GUI
			foreach(HighScoreListItem hsli in highScoreList)
			{
				// Create child object from prefab
				GameObject go = NGUITools.AddChild(uiHighScoreGrid.gameObject, highScoreItemGameObject);
	
				// Find all labels in this prefab
				UILabel[] labels = go.GetComponentsInChildren<UILabel>();
				
				// Iterate trough labels, 
				numberOfElements++;
				foreach(UILabel label in labels)
				{
					if(label.gameObject.name == "NumberLabel")
					{
						label.text = numberOfElements.ToString() + ".";
					}
					if(label.gameObject.name == "NameLabel")
					{
						label.text = hsli.playerName;
	
						// Set red color on name label if it belongs to us
						if(hsli.playerUniqueID == PlayerPrefs.GetString("playerUniqueID"))
						{
							label.color = Color.red;
						}
					}
					if(label.gameObject.name == "TimeLabel")
					{
	
						// Are we in normal time-trial game?
						if(GameGlobals.gameType == GameTypes.GAMETYPE_TIMETRIAL)
						{
							// Time trial scores are stored as 10000 minus seconds, so a higher
							// score is a faster time. For example 9875 gives 125 s, shown as
							// "02:05". A non-numeric score throws here.
							int timeInSec = (10000 - int.Parse(hsli.playerScore));
							label.text = (timeInSec / 60).ToString("00") + ":" + (timeInSec % 60).ToString("00");
						}
						else
						{
							label.text = hsli.playerScore;
						}
					}
				}
				
				// Find the country flag sprite
				UISprite uisprite = go.GetComponentInChildren<UISprite>();
				string countryCodeLowerCases = hsli.countryCode.ToLower();
				
				// Make sure it is two letters (some country can give 3!)
				if(countryCodeLowerCases.Length == 2)
				{
					if(uisprite.atlas.GetSprite(countryCodeLowerCases) != null)
					{
						uisprite.spriteName = countryCodeLowerCases;
					}
					else
					{
						uisprite.spriteName = "eu";
					}
				}
			}
			
			// Reposition grid
			uiHighScoreGrid.Reposition();
		}
	}
	// Start this coroutine to get the high score list
	public void GetHighScoreList()
	{
		StartCoroutine("GetHighScoreListCo");
	}

	IEnumerator GetHighScoreListCo()
	{
		// Create form to post
		WWWForm form = new WWWForm(); 
		if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER)
		{
			form.AddField("gameName", GameGlobals.gameName ); 
		}
		else
		{
			// Multiplayer scores are kept per game, and the other modes per game and level.
			form.AddField("gameName", GameGlobals.gameAndLevelName ); 
		}
		form.AddField("numberOfRecordsRequested", 100 ); 
		
		// Make request
		WWW wwwRequest = new WWW("http://www.gameserver.example/API_General.asmx/GetListFromRank?randValue=" + UnityEngine.Random.Range(0,10000), form);
		
		// Wait for request to complete
		yield return wwwRequest;
		
		// Check request for error
		if (string.IsNullOrEmpty(wwwRequest.error))
		{
			// Debug request result
			Utils.DebugLog("WWW GetHighScoreListCo Result:" + wwwRequest.text);
			
			// Parse high score from webserver
			ParseHighScoreList(wwwRequest.text);
			
			// Generate GUI
			GenerateGUIHighScoreList();
		}
		else
		{
			uiHallOfFameStatusLabel.text = "CONNECTION PROBLEM";
			Utils.DebugLogError("WWW GetHighScoreListCo Error:" + wwwRequest.error);
		}
	}
	
	/// <summary>
	/// Parses "|"-separated players, each made of ';'-separated key=value attributes. Entries with
	/// no "name=" are skipped. Returns false and shows a failure label when there are two or fewer
	/// parts.
	/// </summary>
	bool ParseHighScoreList(string textFromWebserver)
	{
		// First clean high score array!
		highScoreList.Clear();
		
		int numberOfPlayers = 0;
		
		Color nameColor = Color.white;
		
		// Split data from webserver
		string[] allPlayers = textFromWebserver.Split('|');
		
		// We need at least 2 elements to be a valid request
		if(allPlayers.Length > 2)
		{
			// Store every player
			for(int i = 0; i < allPlayers.Length; i++)
			{
				// We need at least name in the string
				if(allPlayers[i].Contains("name="))
				{
					numberOfPlayers++;
					
					// Split player into attributes
					string[] attributes = allPlayers[i].Split(';');
					
					// Create new HighScoreListItem as player
					string playerName = string.Empty;
					string playerScore = string.Empty;
					string playerCountryCode = string.Empty;
					string playerUniqueID = string.Empty;
					
					// Split rest of attributes
					for(int attributeIndex = 0; attributeIndex < attributes.Length; attributeIndex++)
					{
						if(attributes[attributeIndex].Contains("name="))
						{
							// Only the text between the first and second '=' is kept, so a value
							// that contains '=' is cut short.
							playerName = attributes[attributeIndex].Split('=')[1];
						}
						else if(attributes[attributeIndex].Contains("points="))
						{
							playerScore = attributes[attributeIndex].Split('=')[1];
						}
						else if(attributes[attributeIndex].Contains("unique="))
						{
							playerUniqueID = attributes[attributeIndex].Split('=')[1];
							if(playerUniqueID == PlayerPrefs.GetString("playerUniqueID"))
							{
								nameColor = Color.red;
							}
							else
							{
								nameColor = Color.white;
							}
						}
						else if(attributes[attributeIndex].Contains("country="))
						{
							playerCountryCode = attributes[attributeIndex].Split('=')[1];
						}
						
					}
					
					string playerCountryCodeLowerCases = playerCountryCode.ToLower();
					
					// Create new HighScoreListItem
					HighScoreListItem playerToAdd = new HighScoreListItem(playerName, playerScore, playerUniqueID, playerCountryCodeLowerCases);
					
					// Add player to high score list
					highScoreList.Add(playerToAdd);
				}
			}
		}
		else
		{
			uiHallOfFameStatusLabel.text = "DOWNLOAD FAILED";
			return false;
		}
		
		Utils.DebugLog("High score list parse ok!");
		
		// Disable this label
		uiHallOfFameStatusLabel.gameObject.SetActive(false);
		
		// Enabled scrollview
		uiScrollView.gameObject.SetActive(true);
		
		// Everything went alright!
		return true;
	}
}
