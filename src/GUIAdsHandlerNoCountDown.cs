using UnityEngine;

/// <summary>
/// Loading screen that loads the chosen level in the background and holds activation until the
/// player presses start. Shows the level's star targets and which stars are already earned.
/// </summary>
public class GUIAdsHandlerNoCountDown : MonoBehaviour {
	
	[Header("Level name and requirment stars")]
	public UILabel uiLabelLevelName;
	public UILabel uiLabelTime1Star;
	public UILabel uiLabelTime2Star;
	public UILabel uiLabelTime3Star;
	
	[Header("Unlocked stars")]
	public UISprite uiSprite1StarUnlocked;
	public UISprite uiSprite2StarUnlocked;
	public UISprite uiSprite3StarUnlocked;
	
	[Header("Buttons")]
	public UIButton uiButtonStartLevel;
	public UILabel uiLabelButtonLabel;
	
	[Header("Ads warning")]
	public UILabel uiLabelAdWarning;
	
	[Header("IAP Button Handler")]
	public StoreHandlerInLoader storeHandlerInLoader;
	
	AsyncOperation async;
	bool isLoadDelayCompleted = false;
	bool isSceneLoaded = false;
	bool isTimeToShowAds = false;
 
 	void Start() {

		// Quity check!
		if(!GameGlobals.sceneToLoad.Contains("Endless"))
		{
			// The endless type is kept only for scenes whose name contains "Endless"; any other
			// scene falls back to time trial.
			if(GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS)
			{
				GameGlobals.gameType = GameTypes.GAMETYPE_TIMETRIAL;
			}
		}
		
		// Disable ads warning from start
		uiLabelAdWarning.gameObject.SetActive(false);
		
		// Disable start game button
		uiButtonStartLevel.isEnabled = false;
		
		// Show ad banner on gadgets
		OSCommunication.FireShowAds();
		
		// Get async reference
		async = Application.LoadLevelAsync(GameGlobals.sceneToLoad);
		
		// Block scene activation
		async.allowSceneActivation = false;
		
		// Set minimum wait time time
		float waitThisTime = 4f;
		
		// Load full screen ad
		if(GameGlobals.isFullscreenAdsShowedLastRun)
		{
			// No ad this time!!
			isTimeToShowAds = false;
			
			// Make it false for next time
			GameGlobals.isFullscreenAdsShowedLastRun = false;
			
		}
		else
		{
			// About a 60% chance of an ad, but only when none was shown on the previous run, so
			// ads never come two runs in a row.
			if(Random.Range(0f,1f) < 0.6f)
			{
				isTimeToShowAds = true;
			}
		}
		
		
		// No ads for now!!

		isTimeToShowAds = false;
		
		
		// No waiting on this platform
		if(Application.platform == RuntimePlatform.WindowsPlayer)
		{
			// With no wait the start button is enabled on the first Invoke tick.
			waitThisTime = 0f;
			isTimeToShowAds = false;
		}
		
		// Pro game!
		if(GameGlobals.isAllInclusiveIAPowned)
		{
			waitThisTime = 0f;
			isTimeToShowAds = false;
		}
		
		// The start button stays disabled until this fires, so waitThisTime is the minimum time on
		// this screen, 4 seconds by default.
		Invoke("WaitCompleted",waitThisTime);
		
		
		uiLabelLevelName.text = Levels.GetUserFriendlyLevelName(GameGlobals.sceneToLoad);
		
		
		float minStar = 0;
		float midStar = 0;
		float maxStar = 0;
		Levels.GetRequirementsForLevel(GameGlobals.sceneToLoad,
		                               out minStar,
		                               out midStar,
		                               out maxStar);
		
		// Endless targets are distances in metres; the other types are times in seconds.
		if(GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS)
		{
			uiLabelTime1Star.text = minStar + " m";
			uiLabelTime2Star.text = midStar + " m";
			uiLabelTime3Star.text = maxStar + " m";
		}
		else
		{
			// Seconds are split into mm:ss, e.g. 125 becomes "02:05". The value is truncated to
			// int first, so fractions are dropped.
			uiLabelTime1Star.text = "Time < " + ((int)minStar / 60).ToString("00") + ":" + ((int)minStar % 60).ToString("00");
			uiLabelTime2Star.text = "Time < " + ((int)midStar / 60).ToString("00") + ":" + ((int)midStar % 60).ToString("00");
			uiLabelTime3Star.text = "Time < " + ((int)maxStar / 60).ToString("00") + ":" + ((int)maxStar % 60).ToString("00");
		}
		
		
		
		// Earned stars stay fully opaque and missing ones are set to half alpha. Three stars
		// change nothing, and any count outside 1 to 3 dims all three.
		int stars = Levels.GetUnlockedStars(GameGlobals.sceneToLoad,0,GameGlobals.gameType);
		
		if(stars == 3)
		{
		}
		else if(stars == 2)
		{
			uiSprite3StarUnlocked.color = new Color(1f,1f,1f, 0.5f);
		}
		else if(stars == 1)
		{
			uiSprite3StarUnlocked.color = new Color(1f,1f,1f, 0.5f);
			uiSprite2StarUnlocked.color = new Color(1f,1f,1f, 0.5f);
		}
		else
		{
			uiSprite3StarUnlocked.color = new Color(1f,1f,1f, 0.5f);
			uiSprite2StarUnlocked.color = new Color(1f,1f,1f, 0.5f);
			uiSprite1StarUnlocked.color = new Color(1f,1f,1f, 0.5f);
		}	

		GoogleAdsHandler.ShowAds();
	}
	
	void Update()
	{
		if(isTimeToShowAds && GameGlobals.isFullScreenAdAvailable)
		{
			if(!uiLabelAdWarning.gameObject.activeInHierarchy)
			{
				uiLabelAdWarning.gameObject.SetActive(true);
				storeHandlerInLoader.showRemoveAdsButton = true;
			}
		}
		
		// Ending a full screen ad by either viewing or cancelling lets the loaded scene activate.
		// Both flags are cleared first so this fires once per ad.
		if(GameGlobals.isFullScreenViewed || GameGlobals.isFullScreenCancelled)
		{
			// Store reset!
			GameGlobals.isFullScreenViewed = false;
			GameGlobals.isFullScreenCancelled = false;

			// Request new ad
			OSCommunication.FireRequestFullScreenAd();
			
			// Allow activation
			async.allowSceneActivation = true;
			
		}
	}
 	
	public void WaitCompleted()
	{
		isLoadDelayCompleted = true;
		EnableStartButton();
	}
	
	public void LoadScene()
	{
		Application.LoadLevel(GameGlobals.sceneToLoad);
	}
	
	public void EnableStartButton()
	{
		uiLabelButtonLabel.text = "START";
		uiButtonStartLevel.isEnabled = true;
	}
	
	/// <summary>
	/// Disables the button right away so a second click cannot run this again.
	/// </summary>
	public void OnStartClicked()
	{
		uiLabelButtonLabel.text = "Starting level";
		uiButtonStartLevel.isEnabled = false;
		
		// Pro version
		if(GameGlobals.isAllInclusiveIAPowned)
		{
			isTimeToShowAds = false;
		}
		
		if(isTimeToShowAds)
		{
			ViewFullScreenAd();
		}
		else
		{
		 	// The scene only switches once the async load reaches 90%; until then it keeps loading
		 	// and switches by itself.
		 	async.allowSceneActivation = true;
		}
	}
	
	public void ViewFullScreenAd()
	{
	}
	
}
