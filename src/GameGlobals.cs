using System;
using DeltaDNA;
using UnityEngine;

public static class GameGlobals {
	
	// Root game stuff
	public static string gameName				= "TrafficRace3D2";
	public static string gameAndLevelName		= string.Empty;	
	public static string gameVersion			= "1.6.8";
	/// <summary>
	/// Clients whose value differs here are expected not to be matched together, so change it only
	/// when the network protocol changes.
	/// </summary>
	public static string gameNetworkVersion		= "T1.0.11"; // Must be the same for all clients

	public static string deviceUniqueID			= string.Empty;
	public static string originalCountryCode	= string.Empty;
	
	public static int   deviceMemoryInMB		= 9999999;
	public static int   defaultWidth			= 0;
	public static int   defaultHeight			= 0;
	
	public static GameObject mainCamera			= null;
	public static GameObject mainMenuGUIObject	= null;

	public static bool isDebugEnabled			= false;
	
	// Game stuff
	public static int levelState				= 0;
	public static bool isGameSetupDone			= false;
	public static int gameType					= GameTypes.GAMETYPE_TIMETRIAL;
	public static string levelNameWithType		= string.Empty;
	public static int reachedCheckPointNum		= 0;
	public static int nextCheckPointNumber		= 0;
	public static int numberOfCheckPoints		= 0;
	public static int lapNumber					= 0;
	public static int playerScore				= 0;
	public static GameObject playerCar			= null;
	public static GameObject currentTarget		= null;
	public static GameObject carPointerToTarget	= null;
	public static bool hasProvidedReview		= false;
	public static Color playerCarColor			= Color.blue;

	public static bool isFinishedCommandSent		= false;
	public static bool isMultiplayerResultsSent		= false;
	public static string multiplayerWinnerUniqueID	= string.Empty;	// If the winnerUniqueID is 'unfinished' then keep the start/end time at zero
	public static string multiplayerWinnerName		= string.Empty;
	public static string multiplayerWinnerCountry	= string.Empty;

	public static float levelStartTime			= 0.0f;
	public static float levelEndTime			= 0.0f;
	public static float levelRaceDurationTime	= 0.0f;

	public static float endlessTimeWhenGameOver		= 0.0f; // Time when race ends, and player is shown result screen (used for adding 5 seconds each checkpoint etc)
	public static float endlessStartIncrementTimer	= 25.0f; // First time the game adds to endlessTimeWhenGameOver
	public static float endlessIncrementTimer		= 0.0f; // Actual variable used to add to endlessTimeWhenGameOver, value will decrease

	// Input
	public static float accelerometerSensitivity	= 0.4f; // adjustable in game settings
	public static float accelerometerDeadZoneSize	= 0.01f; // adjustable in game settings
	public static int	inputMode					= 0; // Steer (0), Tilt (1), Touch (2)
	
	// Audio
	public static bool isSoundEnabled			= true;	
	
	public static int  numberOfRacesCompletedThisSession = 0;
	public static int levelTotalNumberOfLaps	= 2; // the number of laps around the track needed to win the race
	public static bool isPlayingReversedMode	= false;	

	// Ai car spawning
	public static int	aiRandomCounter			= 0;
	public static float	aiSpawnRate				= 0.0f;
	public static bool	bUseAIWarmup			= false;
	public static int   aiNumberOfCarsToSpawn	= 0;
	public static float aiMinSpawnDistanceSqr	= 0.0f;
	public static float aiMaxDistanceSqr		= 0.0f;
	public static float aiRandomSpeedMin		= 50.0f;
	public static float aiRandomSpeedMax		= 90.0f;
	public static float aiRaceRandomSpeedMin	= 50.0f;
	public static float aiRaceRandomSpeedMax	= 90.0f;
	public static int   aiNumberOfLanes			= 1;
	public static float aiLaneWidth				= 0.0f;
	public static float carDamage				= 0.0f;
	
	// Main menu
	public static bool isMainMenuActive						= false;	
	public static bool playerAcceptedMuliplayerChallenge	= false;
	public static bool isPlayerInLobby						= false;
	public static float timeStoppedLookingForMultiplayerGame = -25.0f;
	
	// Ads
	public static bool isFullScreenAdAvailable		= false;
	public static bool isFullScreenViewed			= false;
	public static bool isFullScreenCancelled		= false;
	public static bool isFullscreenAdsShowedLastRun = true; // Default to true to avoid the ad being shown twice
	
	public static bool isTapDAQAdAvailable			= false;
	
	// Level selection test stuff
	public static bool isAllInclusiveIAPowned		= false;
	public static string IAP_AllInclusivePriceString= string.Empty;
	
	public static string sceneToLoad				= string.Empty;
	
	// Analytics
	public static bool analyticsStarted				= false;
	
	public static bool checkedForAlertThisSession	= false; // This is a session variable and should not be saved.
	
	public static bool isMainMenuMusicPaused		= false;

	public static int selectLevelPageIndex			= 0;
	public static int selectLevelMode				= 0;
	
	public static bool	checkedForUpdates			= false;
	
	
	//***************************************** public static void GameSetup() *****************************************
	
	public static void GameSetup() {
		Utils.DebugLog("GameSetup started");
		Utils.DebugLog("Runtime platform: " + Application.platform);
				
		// Saves, save file	
		Utils.DebugLog("createAndLoadAppSettings();");
		
		// Only set this once
		if(!PlayerPrefs.HasKey("GraphicsQualityLevel")) {		
			// Stores the engine's current quality only on first run. SetQuality later reads this
			// key, so the player's saved choice wins over the project default.
			PlayerPrefs.SetInt("GraphicsQualityLevel", QualitySettings.GetQualityLevel()); // This will be the new version of: int graphicsPreferenceLevel
		}
		
		// Convert from 'unlockedItems' if we see unlock settings in that variable
		ConvertFromOldTrafficRace3D2ToU5();
		
		// GetString returns an empty string for a missing key, so a fresh install gets a new GUID.
		// Any stored ID shorter than 2 characters is also replaced.
		if(PlayerPrefs.GetString("playerUniqueID").Length < 2) {
			PlayerPrefs.SetString("playerUniqueID", System.Guid.NewGuid().ToString());
		}
		
		// Set global app stuff
		Application.targetFrameRate = 60;
		// Captured at setup so the original resolution can be restored after any later change.
		defaultWidth	= Screen.width;
		defaultHeight	= Screen.height;		
		
		// Setup default car		
		if(!PlayerPrefs.HasKey("SelectedCar")) {
			PlayerPrefs.SetString("SelectedCar", "STOOGE"); // Default car
		}
		
		// Setup these the first time the game is started (when PlayerPrefs does not have any value)
		if(!PlayerPrefs.HasKey("numberOfTimesPlayed")) {			
			// These defaults are written only when the play counter key is missing, so later runs
			// never reset the player's sound or sensitivity settings.
			PlayerPrefs.SetInt("numberOfTimesPlayed", 0);
			PlayerPrefs.SetInt("nextPromotionOnNumberOfTimesPlayed", 3);			
			
			PlayerPrefs.SetInt("musicEnabled", 1);
			PlayerPrefs.SetInt("sfxEnabled", 1);
			
			PlayerPrefs.SetFloat("accelerometerSensitivity", accelerometerSensitivity);			
			PlayerPrefs.Save();	// Save the initial values to disk, so we make sure everything is saved even if the player does not exit the app "the right way"
		}		
		
		// Runs on every GameSetup call, so a first install ends this call with a count of 1, not
		// 0.
		PlayerPrefs.SetInt("numberOfTimesPlayed", PlayerPrefs.GetInt("numberOfTimesPlayed") + 1);
		Utils.DebugLog("numberOfTimesPlayed:" + PlayerPrefs.GetInt("numberOfTimesPlayed"));
		
		// Load from PlayerPrefs
		accelerometerSensitivity= PlayerPrefs.GetFloat("accelerometerSensitivity");
		// A missing key reads as 0, which converts to false, and any nonzero value is true.
		hasProvidedReview		= Convert.ToBoolean(PlayerPrefs.GetInt("hasProvidedReview"));
		// A missing key reads as 0, which is Steer.
		inputMode				= PlayerPrefs.GetInt("inputMode"); // Steer, Tilt or Touch
		
		// Output some debug info on the device we are running on
		Utils.DebugLog("DeviceID: " + PlayerPrefs.GetString("playerUniqueID"));		
		Utils.DebugLog("numberOfTimesPlayed: " + PlayerPrefs.GetInt("numberOfTimesPlayed"));
		Utils.DebugLog("nextPromotionOnNumberOfTimesPlayed: " + PlayerPrefs.GetInt("nextPromotionOnNumberOfTimesPlayed"));		
		
		// Check if any achievement has been unlocked
		Achievements.LoadAchivements();
		
		// Save a session of activity
		PlayerPrefs.Save();		
		
		// Init Google ads, but do not start them
		GoogleAdsHandler.Init(false);

	}
	
	//***************************************** public static void LoadScene(string sceneName) *****************************************
	
	public static void LoadScene(string sceneName) {
		Utils.DebugLog("LoadScene name: " + sceneName);
		sceneToLoad = sceneName;
		
		// The main menu loads without applying quality and without the loading screen.
		// Notifications are scheduled on every call, including the menu.
		if(sceneToLoad != "MainMenu") {			
			SetQuality();
			Application.LoadLevel("LoadingScreen");
		}
		
		// Schedule some notifications to be shown while the game is not running
		OSCommunication.FireScheduleNotifications();
	}
	
	//***************************************** public static void SetupLevel() *****************************************
	
	public static void SetupLevel() {
		Utils.DebugLog("SetupLevel()");

		// Must run before StartLevel, which puts the lap count into gameAndLevelName.
		levelTotalNumberOfLaps = Levels.GetNumberOfLaps(Application.loadedLevelName);
		
		// These shared defaults are reset for every level so one track's values do not carry into
		// the next. aiSpawnRate, bUseAIWarmup and aiNumberOfCarsToSpawn are not reset here, so
		// tracks that leave them unset keep the previous level's values.
		aiRandomSpeedMin		= 10.0f;
		aiRandomSpeedMax		= 40.0f;
		aiMinSpawnDistanceSqr	= 50000.0f;
		aiMaxDistanceSqr		= 70000.0f;
		aiLaneWidth				= 3.5f;		
		aiNumberOfLanes			= 1;
		aiRaceRandomSpeedMin	= 100.0f;
		aiRaceRandomSpeedMax	= 200.0f;
		
		// Race
		if(Application.loadedLevelName == "RoundHill") {
			//  Custom AI cars
			if(gameType == GameTypes.GAMETYPE_TIMETRIAL) {
				// Traffic spawns only in time trial. Other modes on this track race without
				// traffic.
				aiNumberOfCarsToSpawn = 10;
			} else {
				aiNumberOfCarsToSpawn = 0;
			}
			aiMinSpawnDistanceSqr	= 25000.0f;
			aiMaxDistanceSqr		= 40000.0f;
			aiRandomSpeedMin		= 60.0f;
			aiRandomSpeedMax		= 90.0f;
			aiSpawnRate				= 0.5f;
			bUseAIWarmup			= true;			
			
			aiNumberOfLanes			= 3;
			aiLaneWidth				= 3.5f;				
		}
		else if(Application.loadedLevelName == "Rally") {
			//  Custom AI cars
			if(gameType == GameTypes.GAMETYPE_TIMETRIAL) {
				aiNumberOfCarsToSpawn = 10;
			} else {
				aiNumberOfCarsToSpawn = 0;
			}			
			aiMinSpawnDistanceSqr	= 30000.0f;
			aiMaxDistanceSqr		= 40000.0f;
			aiRandomSpeedMin		= 40.0f;
			aiRandomSpeedMax		= 100.0f;
			aiSpawnRate				= 1.0f;
			bUseAIWarmup			= true;
			aiLaneWidth				= 3.5f;
			aiNumberOfLanes			= 3;
		}
		else if(Application.loadedLevelName == "Tutorial_City") {
			//  Custom AI cars
			aiNumberOfCarsToSpawn	= 8;
			aiMinSpawnDistanceSqr	= 20000.0f;
			aiMaxDistanceSqr		= 100000.0f;
			aiRandomSpeedMin		= 20.0f;
			aiRandomSpeedMax		= 60.0f;	
			aiRaceRandomSpeedMin	= 100.0f;
			aiRaceRandomSpeedMax	= 180.0f;	
			aiSpawnRate				= 1.0f;
			bUseAIWarmup			= true;	
			aiLaneWidth				= 3.1f;
			aiNumberOfLanes			= 2;			
		}

		else if(Application.loadedLevelName == "RaceTrackWide") {
			//  Custom AI cars
			aiNumberOfCarsToSpawn	= 0;
			aiRaceRandomSpeedMin	= 100.0f;
			aiRaceRandomSpeedMax	= 250.0f;
			aiLaneWidth				= 3;
			aiNumberOfLanes			= 3;			
		}
		else if(Application.loadedLevelName == "RaceTrack_Narrow") {
			//  Custom AI cars
			aiNumberOfCarsToSpawn	= 0;
			aiRaceRandomSpeedMin	= 120.0f;
			aiRaceRandomSpeedMax	= 200.0f;
			aiLaneWidth				= 3.0f;			
			aiNumberOfLanes			= 3;			
		}
		
		// Endless
		else if(Application.loadedLevelName.Contains("Endless_Straight3LaneFreeway")) {			
			// Endless tracks force the endless gameType whatever was selected. Contains lets scene names
			// that only start with this name still match.
			gameType = GameTypes.GAMETYPE_ENDLESS;
			aiNumberOfCarsToSpawn	= 10;
			bUseAIWarmup			= false;
			aiMinSpawnDistanceSqr	= 20000.0f;
			aiMaxDistanceSqr		= 500000.0f;
			aiRandomSpeedMin		= 60.0f;
			aiRandomSpeedMax		= 200.0f;
			aiSpawnRate				= 2.0f;
			aiLaneWidth				= 4.3f;
			aiNumberOfLanes			= 3;
		}
		else if(Application.loadedLevelName.Contains("Endless_Straight_2LaneFreeway_2WayTraffic")) {			
			gameType = GameTypes.GAMETYPE_ENDLESS;
			aiNumberOfCarsToSpawn	= 10;
			bUseAIWarmup			= false;
			aiMinSpawnDistanceSqr	= 20000.0f;
			aiMaxDistanceSqr		= 500000.0f;
			aiRandomSpeedMin		= 60.0f;
			aiRandomSpeedMax		= 200.0f;
			aiSpawnRate				= 1.0f;
			aiLaneWidth				= 4.0f;
			aiNumberOfLanes			= 2;
		}
		else if(Application.loadedLevelName.Contains("Endless_Straight_1LaneFreeWay_2WayTraffic")) {			
			gameType = GameTypes.GAMETYPE_ENDLESS;
			aiNumberOfCarsToSpawn	= 10;
			bUseAIWarmup			= false;
			aiMinSpawnDistanceSqr	= 10000.0f;
			aiMaxDistanceSqr		= 40000.0f;
			aiRandomSpeedMin		= 50.0f;
			aiRandomSpeedMax		= 200.0f;
			aiSpawnRate				= 3.0f;
			aiLaneWidth				= 2.0f;
			// This track sets zero lanes.
			aiNumberOfLanes			= 0;
		}
		
		// CheckPointsTest
		else if(Application.loadedLevelName == "CheckPointsTest") {
			//  Custom AI cars
			aiNumberOfCarsToSpawn = 0;
		}
		
		// Called last so StartLevel sees the final lap count and gameType.
		StartLevel();
	}	
	
	public static void StartLevel() {
		Utils.DebugLog("StartLevel()");		
		
		// Load unlockstate for all achievements
		Achievements.LoadAchivements();
		
		multiplayerWinnerUniqueID	= string.Empty;
		
		isFinishedCommandSent		= false;
		isMultiplayerResultsSent	= false;
		carDamage					= 0.0f;
		
		// Difficulty and time added after X hits		
		endlessIncrementTimer		= endlessStartIncrementTimer;
		// The first increment is also the starting time, 25 seconds with the default value.
		endlessTimeWhenGameOver		= endlessIncrementTimer; // This will make the timer start at 25 on the menu, so he player can click it, instant game over anyway!
		
		// Construct the game + level name
		int isReversed				= 0;		
		if(isPlayingReversedMode) {
			isReversed = 1;
		}			
		
		// For example, RoundHill in game type 0 with 2 laps, not reversed, gives
		// "TrafficRace3D2_RoundHill_0_2_0".
		gameAndLevelName			= gameName + "_" + Application.loadedLevelName + "_" + gameType + "_" + levelTotalNumberOfLaps + "_" + isReversed;
		
		mainCamera					= GameObject.Find("Main Camera");

		lapNumber					= 0;
		levelEndTime				= 0.0f;
		levelState					= 0; // Setup done, for now
		playerScore					= 0;
		
		// In reversed mode the checkpoint counters are left as they were and not reset here.
		if(!isPlayingReversedMode) {
			reachedCheckPointNum	= 0;
			nextCheckPointNumber	= 1;
		}
		
		// Send event to DDNA
		if(gameType == GameTypes.GAMETYPE_MULTIPLAYER) { // Challenge mode
			// Challenge mode sends the scene name with an "m_" prefix, so it reports separately
			// from a normal race on the same scene.
			DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RecordEvent("missionStarted", new EventBuilder().
			AddParam("missionName", "m_" + Application.loadedLevelName).	// Za custom missions prefix "m_"
			AddParam("isTutorial", false)
			);
		} else {
			DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RecordEvent("missionStarted", new EventBuilder().
			AddParam("missionName", Application.loadedLevelName).	// de levelName
			AddParam("isTutorial", false)
			);		
		}
		Utils.DebugLog("DDNA event sent");
		
		Achievements.CheckAchivementAnyRaceStart();
	}	
	
	//***************************************** public static void StartRace() *****************************************
	
	public static void StartRace() {
		Utils.DebugLog("Start Race!");
		Utils.DebugLog("*** GAME MODE: " + gameType + " ***");
		
		// INGAME is what PlayerReachNextCheckPointEndless checks, so checkpoints reached before
		// this call add no time.
		levelState = GameGlobalsLevelState.INGAME; // start race
		
		// PlayerFinishedRace measures the race duration from this value.
		levelStartTime = Time.time;
	}
	
	//***************************************** public static void PlayerReachNextCheckPointEndless() *****************************************
	
	public static void PlayerReachNextCheckPointEndless() {		

		// Only counts while the race is running. State 0 is before the start and state 2 is after
		// the end.
		if(levelState == GameGlobalsLevelState.INGAME) {
		
			// Ad time to remaining time
			endlessTimeWhenGameOver+= endlessIncrementTimer;		
			
			// Make time added after a checkpoint lower for every checkpoint reached
			if(endlessIncrementTimer > 14) { // Set a limit
				endlessIncrementTimer--;
			}
			
			endlessIncrementTimer = Mathf.Clamp(endlessIncrementTimer, 0.0f, 100.0f);
		
			// Lower the spawnrate (making it higher difficulty) each time pass a checkpoint, but set a limit!
			aiSpawnRate-= 0.1f;
			aiSpawnRate = Mathf.Clamp(aiSpawnRate, 0.01f, 100.0f);
		}
	}

	
	//***************************************** public static void PlayerFinishedRace() *****************************************
	
	public static void PlayerFinishedRace() {
		Utils.DebugLog("PlayerFinishedRace() called");
		
		levelEndTime			= Time.time;
		// Time.time is in seconds since the game started, so the duration is in seconds.
		levelRaceDurationTime	= levelEndTime - levelStartTime;
		
		// Call achievement function
		if(gameType != GameTypes.GAMETYPE_MULTIPLAYER) { // We do not award achievements for completing single player race in challenge mode
			Achievements.CheckAchivementCompletedSinglePlayerRace();
		}
				
		// The score is the amount of seconds the race took subracted from 10 thousand
		playerScore				= (int)(10000.0f - levelRaceDurationTime);
		
		levelState				= GameGlobalsLevelState.FINISHED; // Race has ended		
				
		// Send event to DDNA
		DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RecordEvent("missionCompleted", new EventBuilder().
		AddParam("missionName", Application.loadedLevelName).	// de levelName
		AddParam("isTutorial", false)
		);
		Utils.DebugLog("DDNA event sent");
		
		// Show some ads if the player has no pending achievement alerts
		if(Achievements.achivementsAlerts.size == 0) {
			OSCommunication.FireShowAds();
		}
				
		numberOfRacesCompletedThisSession++;
	}
	
	//***************************************** public static void EndlessRaceOutOfTime() *****************************************
	
	// Game over in endless, either by hitting too many things or running out of time
	public static void EndlessRaceOutOfTime() {
		Utils.DebugLog("EndlessRaceOutOfTime() called");
		
		// The score is distance travelled
		playerScore				= Mathf.RoundToInt(1.0f + playerCar.transform.position.z - 10); // added number is to avoid zero points
		
		levelState				= GameGlobalsLevelState.FINISHED; // Race has ended		
				
		// Send event to DDNA
		DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RecordEvent("missionCompleted", new EventBuilder().
		AddParam("missionName", Application.loadedLevelName).	// de levelName
		AddParam("isTutorial", false)
		);
		Utils.DebugLog("DDNA event sent");
		
		// Show some ads if the player has no pending achievement alerts
		if(Achievements.achivementsAlerts.size == 0) {
			OSCommunication.FireShowAds();
		}		
		
		numberOfRacesCompletedThisSession++;
	}	
	
	
	
	
	
	//***************************************** UTILITY METHODS BELOW *****************************************
	
	//***************************************** public static void ConvertFromOldTrafficRace3D2ToU5() *****************************************
	
	public static void ConvertFromOldTrafficRace3D2ToU5() {
		// Check if we need to do this
		string s = PlayerPrefs.GetString("unlockedItems");		
		// Values of 5 characters or fewer count as nothing to convert. Deleting the key afterwards
		// makes this conversion run only once.
		if(s.Length > 5) {
			// Yes we do!			
			
			// Unlock Maxi if any of the old fast cars are unlocked			
			if(s.Contains("UnityCar_PickUp_Player") || s.Contains("UnityCar_Regular_Player") || s.Contains("UnityCar_Mercedes2_Player")) {
				PlayerPrefs.SetInt("MAXI_unlocked", 1);
			}
			
			// Unlock Beast if any of the old fast cars are unlocked
			if(s.Contains("UnityCar_Lambo_Player") || s.Contains("UnityCar_Dodge_Player") || s.Contains("UnityCar_Bond_Player") || s.Contains("UnityCar_Fast_Player") || s.Contains("UnityCar_Fast_Player")) {
				PlayerPrefs.SetInt("BEAST_unlocked", 1);
			}
			
			// ...then delete the key
			PlayerPrefs.DeleteKey("unlockedItems");

		} else {
			return;
		}
	}	
	
	//***************************************** public static void SetQuality() *****************************************
	
	public static void SetQuality() {
		// GameSetup always writes this key, so the else branch runs only if this method is called
		// before GameSetup.
		if(PlayerPrefs.HasKey("GraphicsQualityLevel")) {		
			QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("GraphicsQualityLevel"));
		} else {
			// If PlayerPrefs has no saved value, use a higher preset on this platform
			if(Application.platform == RuntimePlatform.WSAPlayerARM) {
				QualitySettings.SetQualityLevel(2);
			}			
		}
		
		// Force lower graphics preset, making the game more playable on low end devices
		if(deviceMemoryInMB < 200) {
			QualitySettings.SetQualityLevel(1);
		}
		// On mobile use a timestep of 0.033f, this is not noticeable and give better performance:
		if(Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			// A longer physics step on mobile means fewer FixedUpdate calls per second, about 30
			// instead of 100.
			Time.fixedDeltaTime = 0.033f;
		} else {
			// Elsewhere use a finer timestep:
			Time.fixedDeltaTime = 0.01f;
		}
		
		// Use fogging when graphics level is higher than low
		if(QualitySettings.GetQualityLevel() <= 1) {
			// Fog is tied to the quality level that is finally in effect, including the low-memory
			// override above.
			RenderSettings.fog = false;
		}
		if(QualitySettings.GetQualityLevel() > 1) {
			RenderSettings.fog = true;
		}	
		
		// Super simple graphical level, so game will run on low end devices
		if(QualitySettings.GetQualityLevel() == 0) {
			// Must come after the platform timestep above, because level 0 overrides it with an
			// even coarser step.
			Time.fixedDeltaTime = 0.04f;
		}
	}
}
