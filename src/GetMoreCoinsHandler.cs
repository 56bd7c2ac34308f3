/*
 * Builds a grid of coin-reward entries and pays out when one is clicked. ResetRewardsMissions
 * picks the entry names from the saved review flag, the platform and ad availability, rebuilds the
 * grid from a prefab and shows the empty label when no names are picked. Update shows the saved
 * coin count each frame and rebuilds once an ad becomes available. OnRewardClicked gets an entry's
 * label text, runs the review or ad action, plays the coin animation and adds coins.
 */
using UnityEngine;

public class GetMoreCoinsHandler : MonoBehaviour {

	[Header("Coins")]
	public UILabel uiLabelCoinsLeft;
	
	[Header("CoinsWon")]
	public UIWidget uiWidgetCoinsWon;
	public AudioSource audioCoinsWon;
	public TweenPosition tweenPositionCoinsWon;
	
	[Header("Reward")]
	public GameObject gameObjectRewardMission;
	UILabel uiLabelRewardMission;
	
	public BetterList<string> nameOfRewardsMissions = new BetterList<string>();
	
	[Header("Grid")]
	public UIGrid uiGrid;
	[Header("No rewards")]
	public UILabel uiLabelNoRewardsAvailable;
	
	[Header("Music")]
	public AudioSource musicAudioSource;
	
	/// <summary>
	/// Holds the button of the last "VIEW AD" entry built; Update watches its isEnabled state.
	/// </summary>
	UIButton viewFullScreenAdButton = null;
	
	// Use this for initialization
	void Start ()
	{
		ResetRewardsMissions();
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	 	// Read every frame, so any change to the saved coins shows without extra calls.
	 	uiLabelCoinsLeft.text = PlayerPrefs.GetInt("coins").ToString();
		
		// Must update rewards for full screen ad!
		if(uiLabelNoRewardsAvailable.gameObject.activeInHierarchy == true && GameGlobals.isFullScreenAdAvailable == true)
		{
			// Runs once per change: the rebuild adds "VIEW AD", which hides the empty label.
			ResetRewardsMissions();
		}
		else if(viewFullScreenAdButton != null && viewFullScreenAdButton.isEnabled == false && GameGlobals.isFullScreenAdAvailable == true)
		{
			// The entry's button script disables the button on click, so a new ad gives a fresh,
			// enabled entry here.
			ResetRewardsMissions();
		}
	}
	
	public void OnRewardClicked(string rewardLabelName)
	{
		// Every click pays 5 coins, also for names matching neither branch.
		int reward = 5;
		
		Utils.DebugLog("Reward clicked: " + rewardLabelName);
		
		if(rewardLabelName == "WRITE REVIEW")
		{
			// Saving 1 drops "WRITE REVIEW" from every later rebuild.
			PlayerPrefs.SetInt("reviewProvided", 1);
			OSCommunication.FireRequestReview();
		}
		else if(rewardLabelName == "VIEW AD")
		{
			// Pause music
			GameGlobals.isMainMenuMusicPaused = true;
			musicAudioSource.Stop();
			
			// Show ad
			OSCommunication.FireShowFullScreenAd();
		}
		
		// Made UIWidgetOnClickObject visible
		uiWidgetCoinsWon.gameObject.SetActive(true);
		
		// Reset animation
		tweenPositionCoinsWon.ResetToBeginning();
		
		// Play animation
		tweenPositionCoinsWon.PlayForward();
		
		// Play audio
		audioCoinsWon.Play();
		
		// Give coins to user
		PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + reward);
	}

	public void ResetRewardsMissions()
	{
		// Reset reward mission
		nameOfRewardsMissions.Clear();
		
		// Reset rewards missions
		if(PlayerPrefs.GetInt("reviewProvided") != 1)
		{
			if(Application.platform == RuntimePlatform.WindowsEditor ||
			   Application.platform == RuntimePlatform.WSAPlayerARM ||
			   Application.platform == RuntimePlatform.WSAPlayerX64 ||
			   Application.platform == RuntimePlatform.WSAPlayerX86)
			{
				nameOfRewardsMissions.Add("WRITE REVIEW");
			}
		}
		
		if(GameGlobals.isFullScreenAdAvailable == true)
		{
			nameOfRewardsMissions.Add("VIEW AD");
		}
		
		// Reset grid
		NGUITools.DestroyChildren(uiGrid.gameObject.transform);
		
		// Create new rewards
		for(int i = 0; i < nameOfRewardsMissions.size; i++)
		{
			// Names from index 4 on stay in the list but get no grid child.
			if(i < 4)
			{
				GameObject go = NGUITools.AddChild(uiGrid.gameObject, gameObjectRewardMission);
				
				// Find and replace label
				ReplaceRewardLabel(go, nameOfRewardsMissions[i]);
				
				// Are we adding the ad-reward?
				if(nameOfRewardsMissions[i] == "VIEW AD")
				{
					// Get button
					viewFullScreenAdButton = go.GetComponent<UIButton>();
				}
			}
		}
		
		// Reorganize
		uiGrid.Reposition();
		
		// Display warning
		if(nameOfRewardsMissions.size == 0)
		{
			uiLabelNoRewardsAvailable.gameObject.SetActive(true);
		}
		else
		{
			uiLabelNoRewardsAvailable.gameObject.SetActive(false);
		}
	}
	
	void ReplaceRewardLabel(GameObject gameObjectToSearch, string newText)
	{
		// Get all labels
		UILabel[] labels = gameObjectToSearch.GetComponentsInChildren<UILabel>();
		
		// Go trough all
		for(int i = 0; i < labels.Length; i++)
		{
			// The text set here is what the button script sends back to OnRewardClicked, so it
			// must match the names compared there.
			if(labels[i].gameObject.name == "RewardNameLabel")
			{
				labels[i].text = newText;
			}
		}
		
		Utils.DebugLog("FindRewardLabel()");
	}
}
