/*
 * Drives the in-race interface: the HUD, the pause and settings menus, and the single-player and
 * multiplayer finish screens. Update finds the player vehicle lazily, then refreshes the speed,
 * endless countdown and ping labels, handles Escape, and watches GameGlobals.levelState so the
 * finish sequence starts only once, guarded by isFinishScreenActivated. Finishing runs OnFinish or
 * OnFinishMultiplayer after a three-second Invoke. These add coins in PlayerPrefs, update best
 * times or distances, and start coroutines that post to a web leaderboard and fetch the player's
 * rank. The finish screen then shows coins, stars awarded by Levels, and finally the restart
 * controls.
 */
using UnityEngine;
using System.Collections;

public class InGameGUIHandler : MonoBehaviour {
	[Header("Panels")]
	public UIPanel 										uiPanelHUD;
	public UIPanel										uiPanelMain;
	public UIPanel										uiPanelSettings;
	public UIPanel										uiPanelGraphicsSettings;
	public UIPanel										uiPanelFinished;
	public UIPanel										uiPanelFinishedMultiplayer;
	public UIPanel										uiPanelHallOfFame;
	public UIPanel										uiPanelTutorial;
	[Header("Labels")]
	public UILabel										uiLabelSpeed;
	public UILabel 										uiLabelLapCompleted;
	public UILabel 										uiLabelPlayerPing;
	[Header("Buttons")]
	public UIButton 									uiButtonHallOfFame;
	public UIButton 									uiButtonHallOfFame_MultiPlayer;
	public UIButton 									uiButtonRestart;
	[Header("Objects Finished")]
	public UILabel										uiLabelNumberOfCoinsAwarded;
	public UILabel 										uiLabelRank;
	public GameObject									uiRankUp;
	public UILabel 										uiLabelFinishedTime;
	public UILabel 										uiLabelBestTime;
	public UIWidget 									uiWidgetRestartControls;
	[Header("Objects Multiplayer Finished")]
	public UILabel 										uiLabelWonLost_Multiplayer;
	public UILabel 										uiLabelRank_Multiplayer;
	public GameObject 									uiRankUp_Multiplayer;
	public UILabel 										uiLabelFinishedTime_Multiplayer;
	public UILabel 										uiLabelBestTime_Multiplayer;
	public UISprite 									uiSpriteOpponentFlag;
	[Header("Audio")]
	public AudioSource 									audioSourceSwosh;
	[Header("Stars")]
	public UIWidget 									uiWidgetAwardedStars;
	public UISprite 									sprite1Star;
	public AudioSource 									audioSource1Star;
	public UISprite 									sprite2Star;
	public AudioSource									audioSource2Star;
	public UISprite 									sprite3Star;
	public AudioSource									audioSource3Star;
	[Header("Coins")]
	public UIWidget 									uiWidgetCoins;
	[Header("Stars Header total")]
	public UILabel 										uiLabelTotalCollectedStars;
	[Header("NextButton")]
	public UIButton 									uiButtonNextLevel;
	public UILabel 										uiLabelNextLevel;
	public UILabel 										uiLabelRequirementNextLevel;
	public UIWidget 									uiWidgetNextLevelLocked;
	[Header("Laps")]
	public UILabel 										uiLabelLapCounter;
	[Header("RearView")]
	public GameObject									uiRearViewGameObject;
	[Header("Arrow Object")]
	public GameObject 									uiArrowGameObject;
	
	/// <summary>
	/// Stays null until a GameObject tagged "Player" exists; Update keeps searching every frame
	/// until then and only shows speed after it is found.
	/// </summary>
	private EVP.VehicleController 						vehicleController;
	private EVPFK.VehicleCameraControllerFK 			vehicleCameraControllerFK;
	/// <summary>
	/// Set when Update starts the endless or multiplayer finish sequence, so that sequence is not
	/// started again on later frames.
	/// </summary>
	private bool 										isFinishScreenActivated;
	/// <summary>
	/// Set only on the Windows platforms checked in Update, and only when a child camera of the
	/// player is tagged "ReverseCamera"; otherwise both this and rearViewCamera stay null and the
	/// rear-view UI is never toggled.
	/// </summary>
	private GameObject 									gameObjectReverseCamera;
	private Camera 										rearViewCamera;

	[Header("Debug")]
	public UILabel										uiLabelAdmobDebug;

	/// <summary>
	/// Rank returned by GetRankCo; -1 means not yet fetched or no rank block in the reply.
	/// OnStartCoinAnimation reads it.
	/// </summary>
	private int 										newRank = -1;
	/// <summary>
	/// Smoothed value shown in the endless countdown, eased toward the real time left in Update. It
	/// starts at 0, so Start shows "0" and the label then climbs toward the real value.
	/// </summary>
	private float										endlessLevelTimeRemainingCounter;
	
	private SendHighScore								sendHighScore;
	private TweenScale 									tweenScaleUILapCompleted;
	// Use this for initialization
	void Start () {
		// Looks the camera up by its object name rather than by tag, so renaming that object in
		// the scene makes sendHighScore null.
		sendHighScore = GameObject.Find ("Main Camera").GetComponent<SendHighScore>();
		// Ads are hidden five seconds after the race scene starts, not straight away.
		Invoke("HideAds", 5.0f);

		uiPanelSettings.GetComponent<InGameSettingsHandler>().UpdateInputMode();
		
		// A restart is not possible in multiplayer, and ping is shown instead.
		if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER) {
			uiButtonRestart.isEnabled = false;
			uiLabelPlayerPing.gameObject.SetActive(true);
		}

		// Endless shows remaining seconds in the lap counter. Other modes show
		// "LAP\ncurrent/total".
		if(GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS) {
			// Always shows "0" here because the field has not been eased yet; Update replaces it
			// on the first INGAME frame.
			uiLabelLapCounter.text = Mathf.RoundToInt(endlessLevelTimeRemainingCounter).ToString();
		}
		else {
			uiLabelLapCounter.text = "LAP\n" + GameGlobals.lapNumber + "/" + GameGlobals.levelTotalNumberOfLaps;
		}

		// Cached for Update and OnPassedCheckPointEndless; OnLapCompleted fetches the component
		// again itself.
		tweenScaleUILapCompleted = uiLabelLapCompleted.GetComponent<TweenScale>();
	}
	
	// Update is called once per frame
	void Update () {
		if(vehicleController == null) {
			// Runs every frame until the player spawns, which covers vehicles created after this
			// handler starts.
			GameObject playerObject = GameObject.FindGameObjectWithTag("Player");

			if(playerObject != null) {
				vehicleController = playerObject.GetComponent<EVP.VehicleController>();

				if(vehicleCameraControllerFK == null) {
					// Assumes an object tagged "MainCamera" exists once the player does; if it is
					// missing, this throws.
					vehicleCameraControllerFK = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<EVPFK.VehicleCameraControllerFK>();
				}

				Camera[] tmpCamera = playerObject.GetComponentsInChildren<Camera>();

				// Rear view is limited to Windows standalone, Windows Store (x86 and x64) and the
				// Windows editor.
				if(Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
					//Windows players and editor will show the rear camera

					for(int i = 0; i < tmpCamera.Length; i++) {
						// If several child cameras carry the tag, the last one found becomes the
						// rear-view camera.
						if(tmpCamera[i].gameObject.tag == "ReverseCamera") {
							gameObjectReverseCamera = tmpCamera[i].gameObject;
							rearViewCamera = gameObjectReverseCamera.GetComponent<Camera>();
							rearViewCamera.enabled = true;
							gameObjectReverseCamera.SetActive(true);
							uiRearViewGameObject.SetActive(true);
						}
					}
				}
			}
		}
		else {
			// Abs keeps reversing positive. Example: speed 20 gives 20 × 3.6 × 1.25 = 90, shown as
			// "90 KM/H" with no decimals from "F0".
			uiLabelSpeed.text = (Mathf.Abs(vehicleController.speed * 3.6f * 1.25f)).ToString("F0") + " KM/H";
		}
		
		if(GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS) {
			if(GameGlobals.levelState == GameGlobalsLevelState.INGAME) {
				// Time left = allowed time minus time since level start. Example:
				// endlessTimeWhenGameOver 60, levelStartTime 10, Time.time 45 gives 25 seconds.
				float timeLeft = GameGlobals.endlessTimeWhenGameOver - (Time.time - GameGlobals.levelStartTime);
				// Moves the shown value a fraction of the gap each frame, 10 × deltaTime. At 60
				// fps that is about one sixth, so added time from checkpoints counts up smoothly
				// instead of jumping.
				endlessLevelTimeRemainingCounter = Mathf.Lerp(endlessLevelTimeRemainingCounter, timeLeft, Time.deltaTime * 10.0f);

				uiLabelLapCounter.text = Mathf.RoundToInt(endlessLevelTimeRemainingCounter).ToString();

				if(timeLeft <= 0.0f) {
					// Called on every INGAME frame where time has run out, until GameGlobals
					// changes levelState; the FINISHED branch then starts the finish screen.
					GameGlobals.EndlessRaceOutOfTime();
				}
			}
			else if(GameGlobals.levelState == GameGlobalsLevelState.FINISHED && !isFinishScreenActivated) {
				uiLabelLapCompleted.text = "OUT OF TIME!";
				tweenScaleUILapCompleted.PlayForward();
				// Only the endless path sends the high score from here.
				sendHighScore.Send();
				Invoke("OnFinish", 3.0f);
				// Set so the finish sequence and the high score send run once, not on every frame
				// while levelState stays FINISHED.
				isFinishScreenActivated = true;
			}
		}
		
		if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER) {
			if(GameGlobals.levelState == GameGlobalsLevelState.FINISHED && !isFinishScreenActivated) {
				// In multiplayer the lap callback never schedules OnFinish, so this is the only
				// route to the multiplayer finish screen.
				Invoke("OnFinishMultiplayer", 3.0f);
				uiLabelLapCompleted.text = "RACE OVER";
				tweenScaleUILapCompleted.PlayForward();
				isFinishScreenActivated = true;
			}
		}
		
		if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER) {
			// Refreshed every frame in multiplayer only; in other modes the ping label stays
			// hidden from Start.
			uiLabelPlayerPing.text = "PING " + PhotonNetwork.GetPing();
		}

		if(Input.GetKeyDown(KeyCode.Escape)) {
			// Relies on the order of the GameGlobalsLevelState values: every state before FINISHED
			// counts as still racing.
			if(GameGlobals.levelState < GameGlobalsLevelState.FINISHED) {
				// Escape steps back one level: graphics settings close to settings. Any other
				// non-main panel, including settings, opens the main menu, and the main menu
				// closes back to the HUD.
				if(uiPanelGraphicsSettings.gameObject.activeInHierarchy) {
					OnGraphicsSettingsClose();
				}
				else if(!uiPanelMain.gameObject.activeInHierarchy) {
					OnMenuOpen();
				}
				else {
					OnMenuClose();
				}
			}
			else {
				// After the race, Escape only closes the Hall of Fame and leaves the finish screen
				// as it is.
				if(uiPanelHallOfFame.gameObject.activeInHierarchy) {
					OnCloseHallOfFame();
				}
			}
		}

		////////////////////////////////////////////////
		//Switching camera to hide arrow and rear view
		////////////////////////////////////////////////
		if(vehicleCameraControllerFK != null) {
			// In Blimp and MouseOrbit modes the arrow and rear view are hidden; any other mode
			// shows them. The rear view is only touched when a rear camera was found and enabled.
			if(vehicleCameraControllerFK.mode == EVPFK.VehicleCameraControllerFK.Mode.Blimp || vehicleCameraControllerFK.mode == EVPFK.VehicleCameraControllerFK.Mode.MouseOrbit) {
				uiArrowGameObject.SetActive(false);
				if(rearViewCamera != null && rearViewCamera.enabled) {
					uiRearViewGameObject.SetActive(false);
				}
			}
			else {
				uiArrowGameObject.SetActive(true);
				if(rearViewCamera != null && rearViewCamera.enabled) {
					uiRearViewGameObject.SetActive(true);
				}
			}
		}
	}
	
	void HideAds() {
		// Skipped while the scene named "AdScene" is loaded, so ads there stay visible.
		if(Application.loadedLevelName != "AdScene") {			
			OSCommunication.FireHideAds();
			GoogleAdsHandler.HideAds();
		}
	}
	
	/// <summary>
	/// Leaves the Hall of Fame and Tutorial panels alone; callers that open a panel call this first
	/// so only one of the listed panels is visible.
	/// </summary>
	void HideAllPanels() {
		uiPanelHUD.gameObject.SetActive(false);
		uiPanelMain.gameObject.SetActive(false);
		uiPanelSettings.gameObject.SetActive(false);
		uiPanelGraphicsSettings.gameObject.SetActive(false);
		uiPanelFinished.gameObject.SetActive(false);
		uiPanelFinishedMultiplayer.gameObject.SetActive(false);
	}
	
	public void OnCameraClick() {
		if(vehicleCameraControllerFK == null) {
			vehicleCameraControllerFK = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<EVPFK.VehicleCameraControllerFK>();
		}
		// Cycling the camera mode here is what changes the mode Update checks to toggle the arrow
		// and rear view.
		vehicleCameraControllerFK.ChangeCamera();
	}
	
	public void OnMenuOpen() {
		HideAllPanels();
		uiPanelMain.gameObject.SetActive(true);
		
		// Multiplayer is not paused, because the other players keep racing.
		if(GameGlobals.gameType != GameTypes.GAMETYPE_MULTIPLAYER) {
			Time.timeScale = 0.0f;
		}
	}
	
	public void OnMenuClose() {
		HideAllPanels();
		uiPanelHUD.gameObject.SetActive(true);
		// Resets time scale in every mode, which also matches the multiplayer case where it was
		// never set to 0.
		Time.timeScale = 1.0f;
	}

	public void OnRestart() {
		// Time.timeScale is global and outlives the scene, so it is reset before reloading from a
		// paused menu.
		Time.timeScale = 1.0f;
		GameGlobals.LoadScene(Application.loadedLevelName);
	}
	
	public void OnRaceAgainMultiplayer() {
		// The flag is read outside this handler once MainMenu loads.
		GameGlobals.playerAcceptedMuliplayerChallenge = true;
		Application.LoadLevel("MainMenu");
	}
	
	public void OnQuit() {
		// Time scale is reset before leaving the pause menu, where it may be 0, for the same
		// reason as in OnRestart.
		HideAds();
		Time.timeScale = 1.0f;
		Application.LoadLevel("MainMenu");
	}
	
	public void OnSettingsOpen() {
		HideAllPanels();
		uiPanelSettings.gameObject.SetActive(true);
	}
	
	public void OnSettingsClose() {
		HideAllPanels();
		uiPanelMain.gameObject.SetActive(true);
	}
	
	public void OnGraphicsSettingsOpen() {
		HideAllPanels();
		uiPanelGraphicsSettings.gameObject.SetActive(true);
	}
	
	public void OnGraphicsSettingsClose() {
		HideAllPanels();
		uiPanelSettings.gameObject.SetActive(true);
	}
	
	public void OnOpenHallOfFame() {
		// Only the finish panel of the current mode is swapped out; OnCloseHallOfFame restores the
		// same one.
		if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER) {
			uiPanelFinishedMultiplayer.gameObject.SetActive(false);
		}
		else {
			uiPanelFinished.gameObject.SetActive(false);
		}

		uiPanelHallOfFame.gameObject.SetActive(true);
	}
	
	public void OnCloseHallOfFame() {
		if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER) {
			uiPanelFinishedMultiplayer.gameObject.SetActive(true);
		}
		else {
			uiPanelFinished.gameObject.SetActive(true);
		}
		uiPanelHallOfFame.gameObject.SetActive(false);
	}

	public void OnPassedCheckPointEndless() {
		// Ignored once the race has ended, so a late checkpoint cannot overwrite "OUT OF TIME!".
		if(GameGlobals.levelState == GameGlobalsLevelState.INGAME) {
			uiLabelLapCompleted.text = "TIME EXTENDED";
			// Reset before playing so the pop-in animation replays for each checkpoint.
			tweenScaleUILapCompleted.ResetToBeginning();
			tweenScaleUILapCompleted.PlayForward();
		}
	}
	
	public void OnFinish() {
		////////////////////////////////////
		//Update number of coins to player
		////////////////////////////////////
		if(GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS) {
			// Endless pays one coin per checkpoint reached plus one. Example: reachedCheckPointNum
			// 4 gives 5 coins.
			uiLabelNumberOfCoinsAwarded.text = (GameGlobals.reachedCheckPointNum + 1).ToString();
			// GetInt returns 0 when "coins" was never stored, so the first award starts from 0.
			PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + (GameGlobals.reachedCheckPointNum + 1));
		}
		else {
			uiLabelNumberOfCoinsAwarded.text = "10";
			PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 10);
		}
		//////////////////////////////
		
		HideAllPanels();
		uiPanelFinished.gameObject.SetActive(true);
		PlaySwosh();
		
		if(GameGlobals.gameType == GameTypes.GAMETYPE_TIMETRIAL) {
			StartCoroutine("ReportRaceLevelCompletedCo");

			// Time trial reads the time from playerScore stored as 10000 minus seconds. Example:
			// playerScore 9875 gives 125 seconds, shown as "TIME: 02:05".
			int invertedTime = 10000 - GameGlobals.playerScore;
			uiLabelFinishedTime.text = "TIME: " + (invertedTime/60).ToString("00") + ":" + (invertedTime%60).ToString("00");
			Utils.DebugLog("Time Label:BestTime_" + GameGlobals.gameAndLevelName);
			Utils.DebugLog("Best time stored time:" + PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName));

			// When no best time is stored yet, the current race duration is shown and saved as the
			// first best time.
			if(PlayerPrefs.HasKey("BestTime_" + GameGlobals.gameAndLevelName)) {
				uiLabelBestTime.text = "BEST: " + (PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName)/60).ToString("00") + ":" + (PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName)%60).ToString("00");
				if(GameGlobals.levelRaceDurationTime < PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName)) {
					PlayerPrefs.SetInt("BestTime_" + GameGlobals.gameAndLevelName, invertedTime);
					Achievements.OnLocalNewRecord();
				}
			}
			else {
				uiLabelBestTime.text = "BEST: " + ((int)GameGlobals.levelRaceDurationTime/60).ToString("00") + ":" + ((int)GameGlobals.levelRaceDurationTime%60).ToString("00");
				PlayerPrefs.SetInt("BestTime_" + GameGlobals.gameAndLevelName, (int)GameGlobals.levelRaceDurationTime);
			}
		}
		if(GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS) {
			StartCoroutine("ReportLevelCompletedCo");

			uiLabelFinishedTime.text = "DISTANCE: " + GameGlobals.playerScore;

			// A missing key reads as 0, so any positive distance becomes the first stored best.
			if(GameGlobals.playerScore > PlayerPrefs.GetInt("BestDist_" + GameGlobals.gameAndLevelName)) {
				PlayerPrefs.SetInt("BestDist_" + GameGlobals.gameAndLevelName, GameGlobals.playerScore);
			}
			uiLabelBestTime.text = "BEST: " + PlayerPrefs.GetInt("BestDist_" + GameGlobals.gameAndLevelName);
		}

		//next level button
		uiLabelTotalCollectedStars.text = Levels.GetTotalUnlockedStars() + "/" + Levels.GetTotalAvailableStars();
		
		// GetLevelNumber returns -1 for an unknown scene, and the Next button is hidden in that
		// case.
		int levelNumber = Levels.GetLevelNumber(Application.loadedLevelName);
		if(levelNumber == -1) {
			Utils.DebugLogError("Cannot find level: " + Application.loadedLevelName + " in Level Names");
			uiButtonNextLevel.gameObject.SetActive(false);
		}
		else {
			// The last entry in Levels.levelNames has no next level, so the button is hidden there
			// too.
			if(levelNumber >= Levels.levelNames.Length-1) {
				uiButtonNextLevel.gameObject.SetActive(false);
			}
			else {
				// The button stays active but is disabled and tinted red; the label shows how many
				// stars unlock the next level.
				if(Levels.IsLevelUnlocked(Levels.levelNames[Levels.GetLevelNumber(Application.loadedLevelName) + 1]) == false) {
					uiWidgetNextLevelLocked.gameObject.SetActive(true);
					uiLabelNextLevel.gameObject.SetActive(false);
					uiButtonNextLevel.isEnabled = false;
					uiButtonNextLevel.defaultColor = Color.red;
					uiLabelRequirementNextLevel.text = Levels.GetStarsRequiredToUnlock(Levels.levelNames[Levels.GetLevelNumber(Application.loadedLevelName) + 1]).ToString();
				}
			}
		}
		//
		
		GoogleAdsHandler.ShowAds();
	}
	
		public void OnFinishMultiplayer() {
		HideAllPanels();
		// The rank fetch runs while the panel appears; its label and Hall of Fame button update
		// only when the request finishes.
		StartCoroutine("GetRankMultiplayerCo");
		uiPanelFinishedMultiplayer.gameObject.SetActive(true);
		PlaySwosh();
		// Fills the single-player coin label, not a multiplayer one; multiplayer always pays a
		// fixed 10 coins.
		uiLabelNumberOfCoinsAwarded.text = "10";
		PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 10);

		//Player score is winner uniqueID
		if(PlayerPrefs.GetString("playerUniqueID") == GameGlobals.multiplayerWinnerUniqueID) {
			uiLabelWonLost_Multiplayer.text = "You WON";

			int invertedTime = 10000 - GameGlobals.playerScore;
			uiLabelFinishedTime_Multiplayer.text = "TIME: " + (invertedTime/60).ToString("00") + ":" + (invertedTime%60).ToString("00");

			if(PlayerPrefs.HasKey("BestTime_" + GameGlobals.gameAndLevelName)) {
				uiLabelBestTime_Multiplayer.text = "BEST: " + (PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName)/60).ToString("00") + ":" + (PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName)%60).ToString("00");
				if(GameGlobals.levelRaceDurationTime < PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName)) {
					PlayerPrefs.SetInt("BestTime_" + GameGlobals.gameAndLevelName, invertedTime);
					Achievements.OnLocalNewRecord();
				}
			}
			else {
				uiLabelBestTime_Multiplayer.text = "BEST: " + ((int)GameGlobals.levelRaceDurationTime/60).ToString("00") + ":" + ((int)GameGlobals.levelRaceDurationTime%60).ToString("00");
				PlayerPrefs.SetInt("BestTime_" + GameGlobals.gameAndLevelName, (int)GameGlobals.levelRaceDurationTime);
			}
		}
		else {
			uiLabelWonLost_Multiplayer.text = "You LOST VS " + GameGlobals.multiplayerWinnerName;

			// Lower-cased because the flag sprites are looked up by lower-case country codes; if
			// the atlas has no such sprite, a fixed fallback sprite name is used.
			string opponentFlag = GameGlobals.multiplayerWinnerCountry.ToLower();
			if(uiSpriteOpponentFlag.atlas.GetSprite(opponentFlag) != null) {
				uiSpriteOpponentFlag.spriteName = opponentFlag;
			}
			else {
				uiSpriteOpponentFlag.spriteName = "se";
			}

			uiLabelFinishedTime_Multiplayer.text = "TIME: LOST";
			// When losing, the best time is only displayed, never updated; with no stored best the
			// label keeps its scene text.
			if(PlayerPrefs.HasKey("BestTime_" + GameGlobals.gameAndLevelName)) {
				uiLabelBestTime_Multiplayer.text = "BEST: " + (PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName)/60).ToString("00") + ":" + (PlayerPrefs.GetInt("BestTime_" + GameGlobals.gameAndLevelName)%60).ToString("00");
			}
		}
	}

	public void PlaySwosh() {
		audioSourceSwosh.Play();
	}
	
	public void OnHighScoreUploadDone() {
		StartCoroutine("GetRankCo");
	}
	
	public void OnLapCompleted() {
		// Example: 3 laps total; lapNumber 2 gives 1 lap left, "FINAL LAP"; lapNumber 3 gives 0,
		// "FINISHED" or "RACE OVER".
		int lapsLeft = GameGlobals.levelTotalNumberOfLaps - GameGlobals.lapNumber;
		
		Utils.DebugLog("OnLapCompleted() - Laps Left: " + lapsLeft);

		// In multiplayer the finish screen is started from Update once levelState is FINISHED, so only
		// other modes schedule OnFinish here.
		if(lapsLeft == 0) {
			if(GameGlobals.gameType == GameTypes.GAMETYPE_MULTIPLAYER) {
				uiLabelLapCompleted.text = "RACE OVER";
			}
			else {
				uiLabelLapCompleted.text = "FINISHED";
			}

			if(GameGlobals.gameType != GameTypes.GAMETYPE_MULTIPLAYER) {
				Invoke("OnFinish", 3.0f);
			}
		}
		else if(lapsLeft == 1) {
			uiLabelLapCompleted.text = "FINAL LAP";
		}
		else {
			uiLabelLapCompleted.text = "LAP " + GameGlobals.lapNumber;
		}
		
		uiLabelLapCompleted.GetComponent<TweenScale>().PlayForward();
		// Overwrites the lap counter even in endless mode, where Update writes the countdown back
		// on its next INGAME frame.
		uiLabelLapCounter.text = "LAP\n" + GameGlobals.lapNumber + "/" + GameGlobals.levelTotalNumberOfLaps;
	}
	
	/// <summary>
	/// Called when the lap label tween ends. The HUD is only hidden once the race is over
	/// (levelState above INGAME).
	/// </summary>
	public void OnLapFinishLabelTweenCompleted() {
		if(GameGlobals.levelState > GameGlobalsLevelState.INGAME) {
			uiPanelHUD.gameObject.SetActive(false);
		}
	}
	
	public void OnStartCoinAnimation() {
		uiWidgetCoins.gameObject.SetActive(true);
		// The Hall of Fame button appears together with the coin widget.
		uiButtonHallOfFame.gameObject.SetActive(true); //animate and start!
		
		if(PlayerPrefs.HasKey("LastStoredRank_" + GameGlobals.gameAndLevelName)) {
			// A lower number is a better rank. If newRank is still -1 because the fetch failed or
			// has not finished, it is below any stored rank and the rank-up marker shows.
			if(newRank < PlayerPrefs.GetInt("LastStoredRank_" + GameGlobals.gameAndLevelName)) {
				uiRankUp.SetActive(true);
			}
			else {
				uiRankUp.SetActive(false);
			}
		}
		else {
			uiRankUp.SetActive(true);
		}
		// Stored once compared (not when fetched), so the next race is compared with this one.
		if(newRank > 0) {
			PlayerPrefs.SetInt("LastStoredRank_" + GameGlobals.gameAndLevelName, newRank);
			PlayerPrefs.Save();
		}
	}
	
	public void CoinAnimationCompleted() {
		//start star animation
		uiWidgetAwardedStars.gameObject.SetActive(true);
		OnStartStarAnimation();
	}
	
	public void OnStartStarAnimation() {
		int starsAwarded = 0;
		
		if(GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS) {
			// Endless rates stars by distance, other modes by race time in whole seconds, both
			// through Levels.GetUnlockedStars.
			starsAwarded = Levels.GetUnlockedStars(Application.loadedLevelName, GameGlobals.playerScore, GameTypes.GAMETYPE_ENDLESS);
		}
		else {
			starsAwarded = Levels.GetUnlockedStars(Application.loadedLevelName, (int) GameGlobals.levelRaceDurationTime, GameTypes.GAMETYPE_TIMETRIAL);
		}
			
		// One second per star, matching the sound delays below. Example: 3 stars play at 0, 1 and
		// 2 seconds and the restart controls appear at 3; 0 stars shows them at once.
		float delay = starsAwarded * 1.0f;
		
		if(starsAwarded == 1) {
			sprite1Star.gameObject.SetActive(true);
			audioSource1Star.Play();
		}
		else if(starsAwarded == 2) {
			sprite1Star.gameObject.SetActive(true);
			sprite2Star.gameObject.SetActive(true);
			audioSource1Star.Play();
			audioSource2Star.PlayDelayed(1.0f);
		}
		else if(starsAwarded == 3) {
			sprite1Star.gameObject.SetActive(true);
			sprite2Star.gameObject.SetActive(true);
			sprite3Star.gameObject.SetActive(true);
			audioSource1Star.Play();
			audioSource2Star.PlayDelayed(1.0f);
			audioSource3Star.PlayDelayed(2.0f);
		}
		
		Invoke("ShowRestartControls", delay); //trigger restart/next level button
	}
	
	public void ShowRestartControls() {
		uiWidgetRestartControls.gameObject.SetActive(true);
	}
	
	public void OnLoadNextLevel() {
		// Works only when a next level exists; OnFinish hides or disables the Next button
		// otherwise.
		GameGlobals.LoadScene(Levels.levelNames[Levels.GetLevelNumber(Application.loadedLevelName) + 1]);
	}
	
	/**
	 *	Coroutines
	 */
	private IEnumerator GetRankCo() {
		Utils.DebugLog("WWW GetRankCo Called");

		int playerCountInRankSystem = -1;
		
		WWWForm form = new WWWForm();
		form.AddField("gameName", GameGlobals.gameAndLevelName);
		form.AddField("playerUniqueID", PlayerPrefs.GetString("playerUniqueID"));
		// The form is posted with the game-and-level name, so the rank is per level. A random
		// value is added to the query so the URL differs between calls.
		WWW wwwRequest = new WWW("http://www.leaderboard-server.example/API_General.asmx/GetRank?randValue=" + Random.Range(0, 10000), form);
		
		yield return wwwRequest;
		
		if(string.IsNullOrEmpty(wwwRequest.error)) {
			Utils.DebugLog("WWW GetRankCo Result:" + wwwRequest.text);
			
			// The reply is read as '|'-separated "key=value" blocks; the text after '=' in a block
			// containing "rank" becomes newRank.
			string[] dataBlocks = wwwRequest.text.Split('|');

			for(int i = 0; i < dataBlocks.Length; i++) {
				if(dataBlocks[i].Contains("rank")) {
					// Convert.ToInt16 throws for text that is not a number or lies outside
					// -32768..32767, which ends the coroutine before the rank label is set.
					newRank = System.Convert.ToInt16(dataBlocks[i].Split('=')[1]);
				}
				else if(dataBlocks[i].Contains("playerCount")) { //playerCount is all the players incl the ones who hasn't got a valid high score
					playerCountInRankSystem = System.Convert.ToInt16(dataBlocks[i].Split('=')[1]);
				}
			}

			Utils.DebugLog("newRank:" + newRank);

			uiLabelRank.text = "RANK: " + System.Convert.ToString(newRank);
		}
		else {
			Utils.DebugLogError("WWW GetRankCo Error:" + wwwRequest.error);
			// On a network error newRank stays at its previous value, so OnStartCoinAnimation
			// compares with -1 if nothing was fetched before.
			uiLabelRank.text = "RANK: NO CONNECTION";
		}
	}
	
	private IEnumerator GetRankMultiplayerCo() {
		// A local that hides the field, so the field read by OnStartCoinAnimation is not changed
		// by the multiplayer fetch.
		int newRank = -1;
		int playerCountInRankSystem = -1;
		
		WWWForm form = new WWWForm();
		// Uses gameName without the level, so multiplayer rank is one value for the whole game.
		form.AddField("gameName", GameGlobals.gameName);
		form.AddField("playerUniqueID", PlayerPrefs.GetString("playerUniqueID"));
		WWW wwwRequest = new WWW("http://www.leaderboard-server.example/API_General.asmx/GetRank?randValue=" + Random.Range(0, 10000), form);
		
		yield return wwwRequest;
		
		if(string.IsNullOrEmpty(wwwRequest.error)) {
			Utils.DebugLog("WWW GetRankCo Result:" + wwwRequest.text);
			
			string[] dataBlocks = wwwRequest.text.Split('|');
			for(int i = 0; i < dataBlocks.Length; i++) {
				if(dataBlocks[i].Contains("rank")) {
					newRank = System.Convert.ToInt16(dataBlocks[i].Split('=')[1]);
				}
				else if(dataBlocks[i].Contains("playerCount")) { //playerCount is all the players incl the ones who hasn't got a valid high score
					playerCountInRankSystem = System.Convert.ToInt16(dataBlocks[i].Split('=')[1]);
				}
			}
			Utils.DebugLog("newRank:" + newRank);

			if(PlayerPrefs.HasKey("LastStoredMultiplayerRank" + GameGlobals.gameName)) {
				if(newRank < PlayerPrefs.GetInt("LastStoredMultiplayerRank" + GameGlobals.gameName)) {
					uiRankUp_Multiplayer.SetActive(true);
				}
				else {
					uiRankUp_Multiplayer.SetActive(false);
				}
			}
			else {
				uiRankUp_Multiplayer.SetActive(true);
			}

			// Stored on every successful reply, even when no rank block arrived and the value is
			// -1.
			PlayerPrefs.SetInt("LastStoredMultiplayerRank" + GameGlobals.gameName, newRank);			
			PlayerPrefs.Save();
			
			uiLabelRank_Multiplayer.text = "RANK: " + System.Convert.ToString(newRank);
			// The multiplayer Hall of Fame button only appears after a successful reply.
			uiButtonHallOfFame_MultiPlayer.gameObject.SetActive(true);
		}
		else {
			Utils.DebugLogError("WWW GetRankCo Error:" + wwwRequest.error);
			uiLabelRank_Multiplayer.text = "RANK: NO CONNECTION";
		}
	}	

	private IEnumerator ReportLevelCompletedCo() {
		WWWForm form = new WWWForm();
		// The reply is not read; this only reports the completed level number, version and
		// platform.
		form.AddField("gameName", GameGlobals.gameName);
		form.AddField("gameVersion", GameGlobals.gameVersion);
		form.AddField("playerUniqueID", PlayerPrefs.GetString("playerUniqueID"));
		form.AddField("completedLevelNumber", Levels.GetLevelNumber(Application.loadedLevelName));
		form.AddField("platform", Application.platform.ToString());
		WWW wwwRequest = new WWW("http://www.leaderboard-server.example/API_General.asmx/SetLevelStats?randValue=" + Random.Range(0, 10000), form);
		yield return wwwRequest;
	}
	
	private IEnumerator ReportRaceLevelCompletedCo() {
		WWWForm form = new WWWForm();
		// The "_RACE" suffix keeps time-trial completions apart from the endless ones sent by
		// ReportLevelCompletedCo.
		form.AddField("gameName", GameGlobals.gameName + "_RACE");
		form.AddField("gameVersion", GameGlobals.gameVersion);
		form.AddField("playerUniqueID", PlayerPrefs.GetString("playerUniqueID"));
		form.AddField("completedLevelNumber", Levels.GetLevelNumber(Application.loadedLevelName));
		form.AddField("platform", Application.platform.ToString());
		WWW wwwRequest = new WWW("http://www.leaderboard-server.example/API_General.asmx/SetLevelStats?randValue=" + Random.Range(0, 10000), form);
		yield return wwwRequest;
	}
}
