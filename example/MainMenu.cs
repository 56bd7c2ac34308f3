/*
 * Builds the main menu scene in code: a camera orbiting an empty car spot, a music object with
 * three tracks, and an NGUI root whose MainMenuGUIHandler gets a reference to every panel it
 * switches. MainMenu creates each panel in turn, wires its buttons to handler methods, then calls
 * the partial hooks Garage, Store, SelectLevel and Lobby to add that panel's own widgets, with
 * Fill run after the garage and lobby hooks. RegisterMenus maps the scene name to MainMenu and
 * adds a "music" command. The order of steps matters, because the hooks read references that
 * MainMenu must already have set on the menu.
 */
using System.Linq;
using UnityEngine;
using static SceneKit;

// The "MainMenu" scene: the menu GUI with every panel MainMenuGUIHandler switches, the counters, music, camera and screenshots.
public static partial class Scenes {
	/// <summary>
	/// These are partial methods with no required body, so the language drops any call to one that
	/// no part of the class implements, and that panel keeps only what MainMenu gives it.
	/// </summary>
	static partial void Garage(GameObject panel, MainMenuGUIHandler menu);
	static partial void Store(GameObject panel, MainMenuGUIHandler menu);
	static partial void SelectLevel(GameObject panel, MainMenuGUIHandler menu);
	static partial void Lobby(GameObject panel, MainMenuGUIHandler menu);

	static partial void RegisterMenus() {
		EngineHost.RegisterScene("MainMenu", MainMenu);
		// Reports the name of the first child audio source that is playing, or "silent" when the
		// music object is missing or none is playing.
		commands["music"] = arg => {
			GameObject music = GameObject.Find("Music Object");
			AudioSource playing = music == null ? null : music.GetComponentsInChildren<AudioSource>().FirstOrDefault(a => a.isPlaying);
			Host.output("Music: " + (playing == null ? "silent" : playing.name));
		};
	}

	private static void MainMenu() {
		// The camera orbits a bare "CarSpot" root; the garage hook later puts its car models under
		// that target.
		GameObject camera = Root("Main Camera", "MainCamera");
		camera.AddComponent<Camera>();
		EVP.VehicleCameraControllerMainMenu orbit = camera.AddComponent<EVP.VehicleCameraControllerMainMenu>();
		orbit.target = Root("CarSpot").transform;
		camera.AddComponent<TakeScreenshot>();
		camera.AddComponent<TakeScreenshotFromStart>();

		GameObject musicObject = Root("Music Object");
		musicObject.AddComponent<MusicHandler>();
		// Adds three sound children, Track1 to Track3, for the MusicHandler.
		for(int i = 1; i <= 3; i++) {
			Sound(musicObject, "Track" + i, 20f);
		}

		GameObject gui = Root("UI Root (2D)");
		MainMenuGUIHandler menu = gui.AddComponent<MainMenuGUIHandler>();
		gui.AddComponent<SFXOnOffHandler>();
		Add<UICamera>(gui, "Camera").gameObject.AddComponent<Camera>();
		// The atlas names only these three sprites; the window background and the achievement
		// icons are the sprites that are given this atlas.
		UIAtlas atlas = Add<UIAtlas>(gui, "Atlas");
		atlas.spriteNames.AddRange(new[] { "Window75TransparentBG", "WindowSemiTransparentBG", "Achievement" });
		menu.uiLabelDebug = Add<UILabel>(gui, "Debug", false);
		menu.audioCheers = Sound(gui, "Cheers", 2f);
		// This must be set before Garage runs, because Garage reads its target to place the cars.
		menu.vehicleControllerMainMenu = orbit;

		menu.uiSpriteBackGround = Sprite(gui, "Window", "Window75TransparentBG");
		menu.uiSpriteBackGround.atlas = atlas;
		menu.uiLabelMainPanelHeader = Label(menu.uiSpriteBackGround.gameObject, "Header", "Main menu");

		// The main panel stays under every other panel; HideAllPanels leaves it on.
		GameObject main = Panel(gui, "MainPanel", true, out menu.uiPanelMain);
		Button(main, "Play", menu.OnSelectGameModeOpen);
		Button(main, "Garage", menu.OnGarageOpen);
		menu.uiButtonStore = Button(main, "Store", menu.OnStoreOpen).GetComponent<UIButton>();
		Button(main, "Achievements", menu.OnAchiementsOpen);
		Button(main, "Driver", menu.OnDriverOpen);
		menu.uiButtonFacebook = Button(main, "Facebook", menu.OnFacebook).GetComponent<UIButton>();
		menu.uiButtonMoreGames = Button(main, "MoreGames", menu.OnOpenMoreGames).GetComponent<UIButton>();
		// MoreGames and Review exist but start hidden.
		menu.uiButtonMoreGames.gameObject.SetActive(false);
		menu.uiButtonReview = Button(main, "Review", menu.OnReview).GetComponent<UIButton>();
		menu.uiButtonReview.gameObject.SetActive(false);
		Button(main, "Feedback", menu.OnFeedbackClicked);
		Button(main, "Newsletter", menu.OnNewsletterSubscribe);
		// "0" and "0/0" are only starting texts.
		Label(main, "Coins", "0").gameObject.AddComponent<CoinCounter>();
		Label(main, "Stars", "0/0").gameObject.AddComponent<StarCounter>();
		// Input mode and music on/off, through the game's settings handler (it finds "Music Object").
		InGameSettingsHandler settings = Add<InGameSettingsHandler>(main, "Settings");
		settings.uiPanelTouch = Add<UIPanel>(settings.gameObject, "TouchControls", false);
		settings.uiPanelTouchNTilt = Add<UIPanel>(settings.gameObject, "TiltControls", false);
		settings.uiLabelInputMode = Label(settings.gameObject, "InputMode", "");
		Button(settings.gameObject, "Input", settings.OnChangeInputMode);
		settings.uiLabelMusic = Label(settings.gameObject, "MusicLabel", "");
		Button(settings.gameObject, "Music", settings.OnMusicOnOffClicked);

		GameObject mode = Panel(gui, "SingleOrMultiplayerPanel", false, out menu.uiPanelSingleOrMultiplayer);
		Button(mode, "Singleplayer", menu.OnSelectLevelOpen);
		menu.uiButtonMultiplayer = Button(mode, "Multiplayer", menu.OnLobbyOpen).GetComponent<UIButton>();
		menu.uiLabelButtonMultiplayer = Label(menu.uiButtonMultiplayer.gameObject, "Label", "Multiplayer");
		Button(mode, "Back", menu.OnSelectGameModeClose);

		// Each hook sets its panel's references; Fill then gives whatever is still unset a plain placeholder.
		// The garage's handler hides its panel in Awake; MainMenuGUIHandler.Start switches the panel on once to wake it.
		GameObject garage = Panel(gui, "GaragePanel", false, out menu.uiPanelGarage);
		// The garage handler is created here, before the Garage hook, because the hook reads
		// menu.garageGUIHandler and fills in its fields.
		menu.garageGUIHandler = garage.AddComponent<GarageGUIHandler>();
		Button(garage, "Back", menu.OnGarageClose);
		Garage(garage, menu);
		Fill(menu.garageGUIHandler);

		GameObject store = Panel(gui, "StorePanel", false, out menu.uiPanelStore);
		Button(store, "Back", menu.OnStoreClose);
		// Store builds its own StoreHandler and reads menu.garageGUIHandler.uiWidgetViewAd, so it
		// must run after Garage.
		Store(store, menu);

		GameObject level = Panel(gui, "SelectLevelPanel", false, out menu.uiPanelSelectLevel);
		Button(level, "Back", menu.OnSelectLevelClose);
		SelectLevel(level, menu);

		GameObject lobby = Panel(gui, "MultiplayerLobbyPanel", false, out menu.uiPanelMultiplayerLobby);
		// The lobby handler, its VS and loading panels and its status label are created before
		// Lobby runs, because that hook moves the label into its connect panel and fills the VS
		// panel with player slots.
		menu.networkLobbyHandler = lobby.AddComponent<NetworkLobbyHandler>();
		menu.networkLobbyHandler.uiPanelVS = Add<UIPanel>(lobby, "VSPanel", false);
		menu.networkLobbyHandler.uiPanelLoading = Add<UIPanel>(lobby, "LoadingPanel", false);
		menu.networkLobbyHandler.uiLabelConnectionStatusBig = Label(lobby, "ConnectionStatus", "");
		Button(lobby, "Back", menu.OnLobbyClose);
		Lobby(lobby, menu);
		Fill(menu.networkLobbyHandler);

		GameObject achievements = Panel(gui, "AchievementsPanel", false, out menu.uiPanelAchievements);
		// Each item's object name doubles as its achievementName; its icon uses the shared atlas.
		foreach(string name in new[] { "Driver License", "Welcome Back", "Time Bandit" }) {
			AchievementItemHandler item = Child(achievements, name).AddComponent<AchievementItemHandler>();
			item.achievementName = name;
			item.uiAchievementSprite = Sprite(item.gameObject, "Icon", "Achievement");
			item.uiAchievementSprite.atlas = atlas;
			Add<UILabel>(item.gameObject, "Name");
		}
		Button(achievements, "Back", menu.OnAchiementsClose);

		// The licence: the name input saves "playerName" as it is typed; OK keeps it with the detected country.
		GameObject driver = Panel(gui, "SetupDriverPanel", false, out menu.uiPanelSetupDriver);
		UIInput input = Child(driver, "Name").AddComponent<UIInput>();
		input.label = Add<UILabel>(input.gameObject, "Text");
		// The typed name is stored under this key.
		input.savedAs = "playerName";
		Button(driver, "OK", menu.OnDriverClose);

		GameObject review = Panel(gui, "ReviewPanel", false, out menu.uiPanelReview);
		Label(review, "Question", "Do you like the game? Please rate it!");
		Button(review, "Yes", menu.OnYesReview);
		Button(review, "No", menu.OnNoReview);

		GameObject update = Panel(gui, "UpdatePanel", false, out menu.uiPanelUpdate);
		Label(update, "Message", "A new version is available!");
		Button(update, "Update", menu.OnUpdate);
		Button(update, "UpdateLater", menu.OnUpdateLater);

		GameObject more = Panel(gui, "MoreGamesPanel", false, out menu.uiPanelMoreGames);
		MoreGamesHandler games = more.AddComponent<MoreGamesHandler>();
		games.bounceBallMaze = Button(more, "SuperBounceBallMaze", games.OnSuperBounceBallMaze);
		Button(more, "AsterMaze", games.OnAsterMaze);
		games.boiiing = Button(more, "Boiiing", games.OnBoiiing);
		games.missileDash = Child(more, "MissileDash");
		Button(more, "Back", menu.OnAlertClose);

		// Found by name at Start (so it starts on) and hidden until a waiting opponent is seen.
		GUIMultiplayerAlert challenge = gui.AddComponent<GUIMultiplayerAlert>();
		// The panel reference is discarded; only the object and its buttons are needed here.
		GameObject alert = Panel(gui, "MultiplayerAlertPanel", true, out UIPanel _);
		Label(alert, "Message", "A player is waiting for a race!");
		Button(alert, "Accept", challenge.OnAcceptChallenge);
	}

	/// <summary>
	/// Adds a UIPanel child in the given active state, hands the component back through panel and
	/// returns its object, so a caller can both store the reference on the menu and hang widgets on
	/// the object.
	/// </summary>
	static GameObject Panel(GameObject parent, string name, bool active, out UIPanel panel) {
		panel = Add<UIPanel>(parent, name, active);
		return panel.gameObject;
	}
}
