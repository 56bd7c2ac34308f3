/*
 * Runs the main menu: it shows one panel at a time, wires the menu buttons to ads, reviews, store
 * links and rewards, and checks a web service once for an update alert. Every open handler first
 * calls HideAllPanels, which hides each listed panel, disconnects the lobby, hides banner ads and
 * leaves garage orbit mode, and then turns on its own panel. Start picks the first screen from
 * saved PlayerPrefs keys and GameGlobals session flags. GetAlertUpdatesCo runs as a coroutine and
 * stores the parsed link in updateURL for OnUpdate to open. Reviews and the Facebook reward are
 * recorded as PlayerPrefs integers, which also decide which side buttons are visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

/// <summary>
/// Main menu GUI handler.
/// </summary>
public class MainMenuGUIHandler : MonoBehaviour {
	public UILabel			uiLabelDebug;

	/// <summary>
	/// HideAllPanels deactivates each panel below; uiPanelMain is not in that set, so the close
	/// handlers turn it back on themselves.
	/// </summary>
	[Header("Panels")]
	public UIPanel uiPanelMain;
	public UIPanel uiPanelGarage;
	public UIPanel uiPanelSelectLevel;
	public UIPanel uiPanelSetupDriver;
	public UIPanel uiPanelSingleOrMultiplayer;
	public UIPanel uiPanelMultiplayerLobby;
	public UIPanel uiPanelUpdate;
	public UIPanel uiPanelAchievements;
	public UIPanel uiPanelReview;
	public UIPanel uiPanelStore;
	public UIPanel uiPanelMoreGames;

	[Header("WindowBackground")]
	public UISprite	uiSpriteBackGround;

	[Header("Labels")]
	public UILabel	uiLabelMainPanelHeader;

	[Header("Other stuff")]
	public EVP.VehicleCameraControllerMainMenu vehicleControllerMainMenu;

	[Header("Garage system")]
	public GarageGUIHandler garageGUIHandler;

	[Header("Buttons")]
	public UIButton	uiButtonMultiplayer;
	public UILabel	uiLabelButtonMultiplayer;
	public UIButton uiButtonStore;
	public UIButton uiButtonMoreGames;
	public UIButton uiButtonReview;
	public UIButton uiButtonFacebook;

	[Header("Audio")]
	public AudioSource audioCheers;

	[Header("Multiplayer")]
	public NetworkLobbyHandler	networkLobbyHandler;

	/// <summary>
	/// Stays empty until GetAlertUpdatesCo parses a link from the server reply; OnUpdate opens
	/// whatever is stored here.
	/// </summary>
	private string	updateURL					= string.Empty;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() {
		// Raises the quality level to at least 3 and leaves any higher level as it is.
		if (QualitySettings.GetQualityLevel () < 3) {
			QualitySettings.SetQualityLevel (3);
		}

		// The garage panel starts active, but OnLobbyOpen or OnDriverOpen below call HideAllPanels
		// and can hide it again.
		if (!uiPanelGarage.gameObject.activeInHierarchy) {
			uiPanelGarage.gameObject.SetActive(true);
		}

		if(GameGlobals.playerAcceptedMuliplayerChallenge) {
			OnLobbyOpen();
		}

		// Banner ads are hidden for the menu, and a full-screen ad is requested afterwards.
		OSCommunication.FireHideAds();
		GoogleAdsHandler.HideAds();

		OSCommunication.FireRequestFullScreenAd();


		// No saved name means first run, so the driver licence screen comes first. Otherwise the
		// update check runs once per session. Only when the session alert flag is already set does
		// the review prompt get a chance. If the session flag is false but checkedForUpdates is
		// true, neither step runs.
		if(!PlayerPrefs.HasKey("playerName")) {
			OnDriverOpen();
		} else if (!GameGlobals.checkedForAlertThisSession){
			if(!GameGlobals.checkedForUpdates) {
				StartCoroutine("GetAlertUpdatesCo");
				GameGlobals.checkedForAlertThisSession = true;
			}
		} else {
			RequestReview();
		}

		// Once the Facebook reward is claimed, its button is hidden. On the WSA player targets,
		// the review button replaces More Games until a review is recorded; PlayerPrefs.GetInt
		// returns 0 for a missing key, so "not reviewed" is the default. The same choice is
		// repeated in OnFacebook.
		if(PlayerPrefs.HasKey("facebookRewardClaimed")){
			uiButtonFacebook.gameObject.SetActive(false);			
			if(PlayerPrefs.GetInt("reviewProvided") != 1){
				if(Application.platform == RuntimePlatform.WSAPlayerARM 
					|| Application.platform == RuntimePlatform.WSAPlayerX64
					|| Application.platform == RuntimePlatform.WSAPlayerX86
					|| Application.platform == RuntimePlatform.WSAPlayerARM){
					uiButtonMoreGames.gameObject.SetActive(false);
					uiButtonReview.gameObject.SetActive(true);
				} else {
					uiButtonMoreGames.gameObject.SetActive(true);
				}
			} else {
				uiButtonMoreGames.gameObject.SetActive(true);
			}
		} else {
			uiButtonFacebook.gameObject.SetActive(true);
		}

		// The store button appears only on Android, iPhone, the WSA player targets and the Windows
		// editor.
		if(Application.platform == RuntimePlatform.Android
			|| Application.platform == RuntimePlatform.IPhonePlayer
			|| Application.platform == RuntimePlatform.WSAPlayerARM
			|| Application.platform == RuntimePlatform.WSAPlayerX64
			|| Application.platform == RuntimePlatform.WSAPlayerX86
			|| Application.platform == RuntimePlatform.WSAPlayerARM
			|| Application.platform == RuntimePlatform.WindowsEditor){
			uiButtonStore.gameObject.SetActive(true);
		} else {
			uiButtonStore.gameObject.SetActive(false);
		}

		// Each return to the menu resets the shared car damage to zero.
		GameGlobals.carDamage = 0.0f;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(Application.platform==RuntimePlatform.WSAPlayerARM){
				// Only exit if we are in the root level
				if(!uiPanelSelectLevel.gameObject.activeInHierarchy 
					&& !uiPanelSingleOrMultiplayer.gameObject.activeInHierarchy 
					&& !uiPanelMultiplayerLobby.gameObject.activeInHierarchy 
					&& !uiPanelGarage.gameObject.activeInHierarchy
					&& !uiPanelAchievements.gameObject.activeInHierarchy
					&& !uiPanelSetupDriver.gameObject.activeInHierarchy
					&& !uiPanelMoreGames.gameObject.activeInHierarchy
					&& !uiPanelStore.gameObject.activeInHierarchy
					&& !uiPanelReview.gameObject.activeInHierarchy
					&& !uiPanelUpdate.gameObject.activeInHierarchy) {
					Application.Quit();
				}
			} else {
				// Back steps up one level: from the lobby or level select it goes to game mode
				// selection, and from any other panel it hides everything. While the lobby's VS
				// panel is showing, Back from the lobby does nothing.
				if(uiPanelMultiplayerLobby.gameObject.activeInHierarchy && !networkLobbyHandler.uiPanelVS.gameObject.activeInHierarchy){
					OnSelectGameModeOpen();
				} else if (uiPanelSelectLevel.gameObject.activeInHierarchy){
					OnSelectGameModeOpen();
				} else if (!networkLobbyHandler.uiPanelVS.gameObject.activeInHierarchy){
					HideAllPanels();
				}
			}
		}
	}

	/// <summary>
	/// Hides all panels.
	/// </summary>
	private void HideAllPanels() {
		// Besides hiding panels, this disconnects the lobby and hides ads. Callers that want ads
		// or orbit mode must therefore turn them on after calling it.
		OSCommunication.FireHideAds();
		GoogleAdsHandler.HideAds();
		networkLobbyHandler.Disconnect();

		uiPanelGarage.gameObject.SetActive(false); 
		uiPanelSelectLevel.gameObject.SetActive(false);
		uiPanelSetupDriver.gameObject.SetActive(false);
		uiPanelSingleOrMultiplayer.gameObject.SetActive(false);
		uiPanelMultiplayerLobby.gameObject.SetActive(false);
		uiPanelUpdate.gameObject.SetActive(false);
		uiPanelAchievements.gameObject.SetActive(false);
		uiPanelReview.gameObject.SetActive(false);
		uiPanelStore.gameObject.SetActive(false);
		uiPanelMoreGames.gameObject.SetActive(false);

		vehicleControllerMainMenu.OnDisableOrbitMode();
		garageGUIHandler.OnCloseGarage();

		GameGlobals.isPlayerInLobby = false;
	}

	/// <summary>
	/// Raises the garage open event.
	/// </summary>
	public void OnGarageOpen() {
		uiLabelMainPanelHeader.text = "Garage";
		uiSpriteBackGround.spriteName = "WindowSemiTransparentBG";
		// HideAllPanels switches orbit mode off, so orbit mode is turned back on only after it.
		HideAllPanels ();
		uiPanelGarage.gameObject.SetActive(true);
		vehicleControllerMainMenu.OnEnableOrbitMode();

	}

	/// <summary>
	/// Raises the garage close event.
	/// </summary>
	public void OnGarageClose() {
		HideAllPanels ();
	}

	public void OnStoreOpen() {
		uiLabelMainPanelHeader.text = "Store";
		HideAllPanels ();
		uiPanelStore.gameObject.SetActive(true);
	}

	public void OnStoreClose(){
		HideAllPanels ();
	}

	/// <summary>
	/// Raises the select game mode open event.
	/// </summary>
	public void OnSelectGameModeOpen() {
		uiSpriteBackGround.spriteName = "Window75TransparentBG";
		HideAllPanels ();
		uiLabelMainPanelHeader.text = "Select game mode";
		uiPanelSingleOrMultiplayer.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the select game mode close event.
	/// </summary>
	public void OnSelectGameModeClose() {
		HideAllPanels ();
		uiPanelMain.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the lobby open event.
	/// </summary>
	public void OnLobbyOpen() {
		uiLabelMainPanelHeader.text = "Multiplayer";
		// Ads are shown after HideAllPanels, which would otherwise hide them again straight away.
		HideAllPanels ();
		uiPanelMultiplayerLobby.gameObject.SetActive(true);
		GoogleAdsHandler.ShowAds();
		OSCommunication.FireShowAds();
		GameGlobals.gameType = GameTypes.GAMETYPE_MULTIPLAYER;
	}

	/// <summary>
	/// Raises the lobby close event.
	/// </summary>
	public void OnLobbyClose() {
		HideAllPanels ();
		// OnSelectGameModeOpen calls HideAllPanels again; the flag and ad calls after it restate
		// the hidden state.
		OnSelectGameModeOpen();
		OSCommunication.FireHideAds();
		GoogleAdsHandler.HideAds();
		GameGlobals.isPlayerInLobby = false;
	}

	/// <summary>
	/// Raises the alert close event.
	/// </summary>
	public void OnAlertClose() {
		HideAllPanels ();
		uiPanelMain.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the select level open event.
	/// </summary>
	public void OnSelectLevelOpen() {
		HideAllPanels ();
		uiLabelMainPanelHeader.text = "Select level & type";
		// Entering level selection always switches the game type to time trial, overwriting a
		// multiplayer type set by OnLobbyOpen.
		GameGlobals.gameType = GameTypes.GAMETYPE_TIMETRIAL;
		uiPanelSelectLevel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the select level close event.
	/// </summary>
	public void OnSelectLevelClose() {
		HideAllPanels ();
		uiPanelMain.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the open more games event.
	/// </summary>
	public void OnOpenMoreGames(){
		uiLabelMainPanelHeader.text = "Try our other games!";
		HideAllPanels ();
		uiPanelMoreGames.gameObject.SetActive (true);
	}

	/// <summary>
	/// Raises the feedback clicked event.
	/// </summary>
	public void OnFeedbackClicked() {
		Application.OpenURL ("http://blog.studio.example/feedback/");
	}

	/// <summary>
	/// Raises the open review event.
	/// </summary>
	public void OnOpenReview() {
		uiLabelMainPanelHeader.text = "Rate Game?";
		HideAllPanels ();
		uiPanelReview.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the review event.
	/// </summary>
	public void OnReview() {
		// Setting the flag stops RequestReview from prompting and changes which side buttons Start
		// shows.
		PlayerPrefs.SetInt ("reviewProvided", 1);
		OSCommunication.FireRequestReview ();
	}

	/// <summary>
	/// Raises the yes review event.
	/// </summary>
	public void OnYesReview() {
		// Accepting plays the cheer, asks the OS layer for a review, and saves the flag before any
		// store page is opened.
		audioCheers.Play ();
		HideAllPanels ();
		OSCommunication.FireRequestReview ();

		PlayerPrefs.SetInt ("reviewProvided", 1);
		PlayerPrefs.Save ();

		// On Android, opens the store listing through an ACTION_VIEW intent started on the current
		// Unity activity.
		if(Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass intentClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject intentObject = intentClass.CallStatic<AndroidJavaObject>("parse", "market://details?id=com.example.TrafficRace3D2");
			AndroidJavaClass intentClass2 = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject2 = new AndroidJavaObject ("android.content.Intent", intentClass2.GetStatic<string>("ACTION_VIEW"), intentObject);
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", intentObject2);
		}

		uiPanelMain.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Raises the no review event.
	/// </summary>
	public void OnNoReview() {
		HideAllPanels ();
		// Declining also sets reviewProvided to 1, so the prompt is not offered again.
		PlayerPrefs.SetInt ("reviewProvided", 1);
		PlayerPrefs.Save ();
		uiPanelMain.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the newsletter subscribe event.
	/// </summary>
	public void OnNewsletterSubscribe() {
		Application.OpenURL ("http://eepurl.com/NEWSLETTER_ID");
	}

	/// <summary>
	/// Raises the driver open event.
	/// </summary>
	public void OnDriverOpen() {
		uiLabelMainPanelHeader.text = "Driver License";
		HideAllPanels ();
		uiPanelSetupDriver.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the driver close event.
	/// </summary>
	public void OnDriverClose() {
		// The licence's name input saves "playerName"; the detected country goes with it.
		if(GameGlobals.originalCountryCode.Length > 0) {
			// An empty country code leaves the saved CountryCode as it was, but PlayerPrefs is
			// still saved.
			PlayerPrefs.SetString("CountryCode", GameGlobals.originalCountryCode);
		}
		PlayerPrefs.Save();
		HideAllPanels ();
		uiPanelMain.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the achiements open event.
	/// </summary>
	public void OnAchiementsOpen() {
		uiLabelMainPanelHeader.text = "Achievement";
		HideAllPanels ();
		uiPanelAchievements.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the achiements close event.
	/// </summary>
	public void OnAchiementsClose() {
		HideAllPanels ();
		uiPanelMain.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the view full screen ad event.
	/// </summary>
	public void OnViewFullScreenAd() {
		OSCommunication.FireShowFullScreenAd ();
	}

	/// <summary>
	/// Raises the facebook event.
	/// </summary>
	public void OnFacebook(){
		if(!PlayerPrefs.HasKey("facebookRewardClaimed")){
			// The 50-coin reward is granted only once, for example 120 coins become 170. The key
			// check stops a second grant, but the page opens on every call.
			PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins") + 50);
			PlayerPrefs.SetInt("facebookRewardClaimed", 1);
			PlayerPrefs.Save();

			uiButtonFacebook.gameObject.SetActive(false);
			if(PlayerPrefs.GetInt("reviewProvided") != 1){
				if(Application.platform == RuntimePlatform.WSAPlayerARM 
					|| Application.platform == RuntimePlatform.WSAPlayerX64
					|| Application.platform == RuntimePlatform.WSAPlayerX86
					|| Application.platform == RuntimePlatform.WSAPlayerARM){
					uiButtonMoreGames.gameObject.SetActive(false);
					uiButtonReview.gameObject.SetActive(true);
				} else {
					uiButtonMoreGames.gameObject.SetActive(true);
				}
			} else {
				uiButtonMoreGames.gameObject.SetActive(true);
			}
		}

		Application.OpenURL ("https://www.facebook.com/ExampleStudio");
	}

	/// <summary>
	/// Requests the review.
	/// </summary>
	private void RequestReview() {
		Utils.DebugLog ("RequestReview");
		if (Application.platform == RuntimePlatform.WSAPlayerX64 
			|| Application.platform == RuntimePlatform.WSAPlayerX86
			|| Application.platform == RuntimePlatform.WSAPlayerARM
			|| Application.platform == RuntimePlatform.Android) {
			// The prompt needs at least two finished races this session: with 1 race nothing
			// happens, and with 2 the review panel opens unless a review is already recorded.
			if(GameGlobals.numberOfRacesCompletedThisSession >= 2 && PlayerPrefs.GetInt("reviewProvided") != 1) {
				OnOpenReview();
			}
		}
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	public void OnUpdate() {
		// updateURL is only filled by GetAlertUpdatesCo, so this opens the link it parsed.
		Application.OpenURL (updateURL);
		HideAllPanels ();
	}

	/// <summary>
	/// Raises the update later event.
	/// </summary>
	public void OnUpdateLater() {
		HideAllPanels ();
	}

	/// <summary>
	/// Gets the alert updates co.
	/// </summary>
	/// <returns>The alert updates co.</returns>
	IEnumerator GetAlertUpdatesCo() {
		// The flag is set before the request, so a failed request is not retried in this session.
		GameGlobals.checkedForUpdates = true;

		WWWForm form = new WWWForm();
		form.AddField("gameName", GameGlobals.gameName);
		form.AddField("gameVersion",GameGlobals.gameVersion);
		form.AddField("platform", Application.platform.ToString());
		Utils.DebugLog ("Application.platform:" + Application.platform.ToString());
		
		// The query value comes from Random.Range(0, 10000), an integer from 0 to 9999, so each
		// request uses a different URL. The form carries game name, version and platform name.
		WWW wwwRequest = new WWW("http://www.studio.example/API_General.asmx/GetAlertsUpdates?randValue="+Random.Range (0, 10000), form);
		yield return wwwRequest;
		
		// A null or empty error means the request succeeded; errors are only logged.
		if(string.IsNullOrEmpty(wwwRequest.error) ) { // Request went well
			Utils.DebugLog("WWW GetAlertUpdatesCo Result:" + wwwRequest.text);
			if(wwwRequest.text.Contains("|http")) {
				string[] splitString = wwwRequest.text.Split('|');
				string url = splitString[1];
				
				
				if(url.Contains("http://")) {
					updateURL = url;
					Utils.DebugLog("Parsed URL:" + updateURL);
					HideAllPanels();
					uiPanelUpdate.gameObject.SetActive (true);
					Utils.DebugLog ("Found update!");
				} else if (url.Contains("https://")) {
					updateURL = url;
					Utils.DebugLog("Parsed URL:" + updateURL);
					HideAllPanels();
					uiPanelUpdate.gameObject.SetActive (true);
					Utils.DebugLog ("Found update!");
				}
			} else {
				Utils.DebugLog ("No updates found"); 
			}
		} else {
			Utils.DebugLog("WWW GetAlertUpdatesCo Error:" + wwwRequest.error);
		}
	}
}
