/*
 * Builds the race side of the game in code: the loading screen, one scene for each level whose
 * name does not start with "Endless", and the commands that drive a running race. Track lays out
 * the spawn point, four checkpoints and the finish line from checkPointPlaces, then the camera,
 * the in-game GUI and the music, and calls Traffic last. Car prefabs are made once and registered
 * in Resources, so later loads by object name find them. Each command changes Input or the car,
 * then runs one frame with EngineHost.Frame so the scripts react to the change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using static SceneKit;

// Level select (in the main menu), the loading screen and the race tracks with their in-game menus, as the scenes hold them.
public static partial class Scenes {
	// The player cars by their friendly names; each prefab is registered under Cars.FriendlyCarNameToObjectName(name).
	public static readonly string[] carNames = { "STOOGE", "MAXI", "BEAST", "PREZA", "PORSH", "THE WIDOWMAKER" };
	// The track's corners in driving order; the finish line is at the origin and the spawn point just before it.
	public static readonly Vector3[] checkPointPlaces = { new Vector3(0f, 0f, 100f), new Vector3(100f, 0f, 100f), new Vector3(100f, 0f, -100f), new Vector3(0f, 0f, -100f) };

	/// <summary>
	/// Hook for the level's traffic, given the level name and the track root; Track calls it last,
	/// after the checkpoints, camera, GUI and music exist.
	/// </summary>
	static partial void Traffic(string level, GameObject scene);

	static partial void RegisterRace() {
		EngineHost.RegisterScene("LoadingScreen", LoadingScreen);
		foreach(string level in Levels.levelNames) {
			if(!level.StartsWith("Endless")) {
				// Since C# 5 each foreach pass has its own level variable, so each registered
				// builder keeps its own level name.
				EngineHost.RegisterScene(level, () => Track(level));
			}
		}
		// These words go into the shared commands table that Scenes.Command looks up.
		commands["place"] = Place;
		commands["touch"] = TouchControls;
		// Only the exact argument "down" holds button 0; any other argument releases it.
		commands["mouse"] = arg => { Input.SetMouseButton(0, arg == "down"); EngineHost.Frame(); };
		commands["tilt"] = Tilt;
	}

	// The select-level panel: mode tabs and page toggle (each also refreshes the five level buttons, as the scene's click lists do).
	static partial void SelectLevel(GameObject panel, MainMenuGUIHandler menu) {
		SelectLevelMainHandler main = panel.AddComponent<SelectLevelMainHandler>();
		SelectLevelButtonHandler[] buttons = new SelectLevelButtonHandler[5];
		// Reads the array when clicked, so all five handlers are already in it because the loop
		// below fills it before any click.
		Action refresh = () => { foreach(SelectLevelButtonHandler b in buttons) { b.UpdateButton(); } };
		main.uiButtonEndless = Button(panel, "Endless Tab", main.OnSelectedEndlessLevels).GetComponent<UIButton>();
		main.uiButtonCheckpoint = Button(panel, "Race Tab", main.OnSelectedRaceLevels).GetComponent<UIButton>();
		// Added after the tab's own handler, so the buttons redraw once the mode has been chosen.
		main.uiButtonEndless.onClick.Add(refresh);
		main.uiButtonCheckpoint.onClick.Add(refresh);
		Button(panel, "Page Button", main.OnCycleLevePageClicked).GetComponent<UIButton>().onClick.Add(refresh);
		// Children "Level Button 0" to "Level Button 4", each with buttonNumber equal to its
		// index.
		for(int i = 0; i < buttons.Length; i++) {
			// The button's click reaches the handler's OnClick on the same object.
			GameObject go = Child(panel, "Level Button " + i);
			go.AddComponent<UIButton>();
			SelectLevelButtonHandler b = buttons[i] = go.AddComponent<SelectLevelButtonHandler>();
			b.buttonNumber = i;
			b.uiLabelLevelName = Add<UILabel>(go, "Level Name");
			b.uiWidgetUnLocked = Add<UIWidget>(go, "Unlocked");
			// The stars sit under the Unlocked widget, so they show and hide with it; the lock and
			// star requirement sit under Locked.
			b.uiStarSprite1 = Add<UISprite>(b.uiWidgetUnLocked.gameObject, "Star 1");
			b.uiStarSprite2 = Add<UISprite>(b.uiWidgetUnLocked.gameObject, "Star 2");
			b.uiStarSprite3 = Add<UISprite>(b.uiWidgetUnLocked.gameObject, "Star 3");
			b.uiWidgetLocked = Add<UIWidget>(go, "Locked");
			Sprite(b.uiWidgetLocked.gameObject, "Lock", "Lock");
			b.uiLabelNumberOfStarsRequired = Add<UILabel>(b.uiWidgetLocked.gameObject, "Stars Required");
		}
	}

	static void LoadingScreen() {
		GameObject gui = Root("UI Root (2D) - Loading");
		GUIAdsHandlerNoCountDown loader = gui.AddComponent<GUIAdsHandlerNoCountDown>();
		GameObject panel = Add<UIPanel>(gui, "LoadingPanel").gameObject;
		loader.uiLabelLevelName = Add<UILabel>(panel, "Level Name");
		loader.uiLabelTime1Star = Add<UILabel>(panel, "Time 1 Star");
		loader.uiLabelTime2Star = Add<UILabel>(panel, "Time 2 Stars");
		loader.uiLabelTime3Star = Add<UILabel>(panel, "Time 3 Stars");
		loader.uiSprite1StarUnlocked = Sprite(panel, "Star 1", "StarNewFilled");
		loader.uiSprite2StarUnlocked = Sprite(panel, "Star 2", "StarNewFilled");
		loader.uiSprite3StarUnlocked = Sprite(panel, "Star 3", "StarNewFilled");
		// The start label reads "LOADING" at first, and the handler holds it through
		// uiLabelButtonLabel.
		GameObject start = Button(panel, "Start", loader.OnStartClicked);
		loader.uiButtonStartLevel = start.GetComponent<UIButton>();
		loader.uiLabelButtonLabel = Label(start, "Label", "LOADING");
		loader.uiLabelAdWarning = Label(panel, "Ad Warning", "An ad will show before the race");
		loader.storeHandlerInLoader = Add<StoreHandlerInLoader>(panel, "Store");
		// The Remove Ads button starts inactive.
		loader.storeHandlerInLoader.uiButtonRemoveAds = Add<UIButton>(loader.storeHandlerInLoader.gameObject, "Remove Ads", false);
	}

	// A race track: start script, spawn point, checkpoints with the finish line (not on endless tracks), camera, in-game GUI and music.
	// Returns the track object (holding the spawn point and "CheckPoints"); the camera is "Main Camera", the GUI "UI Root (2D) - In Game".
	static GameObject Track(string level) {
		// Registers the car prefabs before the spawn handler can ask Resources for the chosen car.
		CarPrefabs();
		GameObject track = Root("Track");
		track.AddComponent<LevelStartScript>();
		// Endless tracks score the distance as 1 + z - 10, so their spawn point stands at z 10.
		Child(track, "Spawn Point").AddComponent<PlayerSpawnHandler>().transform.position = new Vector3(0f, 0f, level.StartsWith("Endless") ? 10f : -15f);
		// Endless tracks spawn their checkpoints as they go.
		if(!level.StartsWith("Endless")) {
			// The four corners get numbers 1 to 4 in checkPointPlaces order, and the finish line
			// gets no number here. SetupCheckPoints later gives it 4 + 1 = 5, or 0 when reversed.
			GameObject points = Child(track, "CheckPoints");
			for(int i = 0; i < checkPointPlaces.Length; i++) {
				RaceCheckPoint(points, "CheckPoint " + (i + 1), checkPointPlaces[i]).CheckPointNumber = i + 1;
			}
			RaceCheckPoint(points, "Finish Line", Vector3.zero).isFinishLine = true;
		}

		// The MainCamera tag lets Camera.main find this camera; SetupCheckPoints and SendHighScore
		// run from it.
		GameObject camera = Root("Main Camera", "MainCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<SetupCheckPoints>();
		camera.AddComponent<SendHighScore>();
		EVPFK.VehicleCameraControllerFK follow = camera.AddComponent<EVPFK.VehicleCameraControllerFK>();
		follow.insideCamera = Add<Camera>(camera, "Inside Camera");
		// VehicleCameraControllerFK enables the inside camera each frame only in Inside mode.
		follow.insideCamera.enabled = false;
		GameObject arrow = Child(camera, "Arrow");
		// Sits in camera space, 1 up and 4 ahead, so the arrow stays in view; the GUI handler gets
		// it as uiArrowGameObject.
		arrow.transform.localPosition = new Vector3(0f, 1f, 4f);
		arrow.AddComponent<FollowTarget>();

		InGameGUI(level, arrow);

		GameObject music = Root("Music Object");
		music.AddComponent<MusicHandler>();
		for(int i = 1; i <= 2; i++) {
			// Makes "Race Track1" and "Race Track2", each 60 seconds long.
			Sound(music, "Race Track" + i, 60f);
		}
		Traffic(level, track);
		return track;
	}

	// The player car prefabs Resources.Load finds by object name (kept once registered).
	public static void CarPrefabs() {
		foreach(string car in carNames) {
			string name = Cars.FriendlyCarNameToObjectName(car);
			// A registered name is skipped, so building tracks again does not make duplicate
			// prefabs.
			if(Resources.Load(name) != null) {
				continue;
			}
			GameObject prefab = new GameObject(name);
			// The prefab stays inactive, so its own scripts never run; only its copies do.
			prefab.SetActive(false);
			prefab.tag = "Player";
			prefab.layer = CarLayer;
			prefab.AddComponent<Rigidbody>();
			// A box 2 wide, 1.5 high and 4.5 long.
			prefab.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4.5f);
			prefab.AddComponent<EVP.VehicleController>();
			prefab.AddComponent<EVP.VehicleViewConfig>();
			prefab.AddComponent<EVP.VehicleTireEffects>();
			prefab.AddComponent<EVP.VehicleAudio>();
			// The tail lights start inactive, and the input script holds them.
			prefab.AddComponent<EVP.VehicleStandardInputFK>().tailLightsObject = Child(prefab, "Tail Lights", false);
			prefab.AddComponent<CarColorFK>().carRenderer = Add<MeshRenderer>(prefab, "Body");
			prefab.AddComponent<CarColliderChecker>();
			prefab.AddComponent<PhotonView>();
			prefab.AddComponent<NetworkCarHandler>();
			// The rear-view camera is tagged and disabled, so it renders only when a script turns
			// it on.
			GameObject reverse = Child(prefab, "ReverseCamera");
			reverse.tag = "ReverseCamera";
			reverse.AddComponent<Camera>().enabled = false;
			Resources.Register(name, prefab);
		}
	}

	/// <summary>
	/// Makes a 12 by 6 by 12 trigger box, so the car drives through it and still fires the trigger,
	/// with a half-second clip for the pass sound. It returns the script so the caller can set its
	/// number or finish flag.
	/// </summary>
	static CheckPointScript RaceCheckPoint(GameObject parent, string name, Vector3 position) {
		GameObject point = Child(parent, name);
		point.transform.position = position;
		BoxCollider box = point.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(12f, 6f, 12f);
		point.AddComponent<MeshRenderer>();
		point.AddComponent<AudioSource>().clip = new AudioClip("CheckPoint", 0.5f);
		CheckPointScript script = point.AddComponent<CheckPointScript>();
		point.AddComponent<SetCheckPointColor>();
		return script;
	}

	// An on-screen control the input script finds by name with a ray from the UI camera.
	static void TouchControl(GameObject panel, string name, float x) {
		GameObject control = Child(panel, "Control - " + name);
		control.layer = LayerMask.NameToLayer("UI");
		// With the UI camera's orthographic size of 1 the view runs from -1 to 1 high, so y -0.6
		// is in the lower part of the screen and z 10 is in front of the camera.
		control.transform.localPosition = new Vector3(x, -0.6f, 10f);
		// The 0.4 wide boxes sit 0.6 apart, so neighbouring controls never overlap.
		control.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1f);
		Sprite(control, "Icon", name);
	}

	// "UI Root (2D) - In Game": HUD, touch controls, pause menu, settings, graphics, finish screens, hall of fame, tutorial and
	// achievement alert. It sits far below the track so its controls' colliders never meet the cars.
	static void InGameGUI(string level, GameObject arrow) {
		GameObject gui = Root("UI Root (2D) - In Game");
		gui.transform.position = new Vector3(0f, -1000f, 0f);
		InGameGUIHandler h = gui.AddComponent<InGameGUIHandler>();
		Camera uiCamera = Add<Camera>(gui, "UICamera");
		uiCamera.orthographic = true;
		// Half-height 1 gives the 2-unit tall view that the TouchControl positions are measured
		// in.
		uiCamera.orthographicSize = 1f;
		uiCamera.gameObject.AddComponent<UICamera>();
		h.audioSourceSwosh = Sound(gui, "Swosh", 0.5f);
		h.uiArrowGameObject = arrow;

		// The HUD panel starts shown; the menu, settings, finish and hall of fame panels below
		// start hidden.
		GameObject hud = Panel(gui, "InGameHUDPanel", true, out h.uiPanelHUD);
		h.uiLabelSpeed = Add<UILabel>(hud, "Speed");
		h.uiLabelLapCounter = Add<UILabel>(hud, "Lap Counter");
		h.uiLabelLapCompleted = Add<UILabel>(hud, "Lap Message");
		// The lap message grows from zero scale. Its tween stays off until a lap is done, and its
		// end calls back into the handler.
		TweenScale lapTween = h.uiLabelLapCompleted.gameObject.AddComponent<TweenScale>();
		lapTween.from = Vector3.zero;
		lapTween.enabled = false;
		lapTween.onFinished.Add(h.OnLapFinishLabelTweenCompleted);
		h.uiLabelPlayerPing = Add<UILabel>(hud, "Ping", false);
		Button(hud, "Menu", h.OnMenuOpen);
		Button(hud, "Camera", h.OnCameraClick);
		h.uiRearViewGameObject = Sprite(hud, "Rear View", "RearView", false).gameObject;

		GameObject menu = Panel(gui, "MenuPanel", false, out h.uiPanelMain);
		Button(menu, "Resume", h.OnMenuClose);
		Button(menu, "Settings", h.OnSettingsOpen);
		h.uiButtonRestart = Button(menu, "Restart", h.OnRestart).GetComponent<UIButton>();
		Button(menu, "Quit", h.OnQuit);

		GameObject settings = Panel(gui, "SettingsPanel", false, out h.uiPanelSettings);
		InGameSettingsHandler input = settings.AddComponent<InGameSettingsHandler>();
		input.uiLabelInputMode = Add<UILabel>(Button(settings, "Input", input.OnChangeInputMode), "Label");
		input.uiLabelMusic = Add<UILabel>(Button(settings, "Music", input.OnMusicOnOffClicked), "Label");
		Button(settings, "Graphics", h.OnGraphicsSettingsOpen);
		Button(settings, "Back", h.OnSettingsClose);
		GameObject touch = Panel(gui, "TouchPanel", false, out input.uiPanelTouch);
		TouchControl(touch, "Left", -1.2f);
		TouchControl(touch, "Right", -0.6f);
		TouchControl(touch, "HandBreak", 0f);
		TouchControl(touch, "Break", 0.6f);
		TouchControl(touch, "Accelerate", 1.2f);
		// The tilt layout has no Left and Right controls, because tilting the device steers.
		GameObject tilt = Panel(gui, "TouchNTiltPanel", false, out input.uiPanelTouchNTilt);
		TouchControl(tilt, "HandBreak", 0f);
		TouchControl(tilt, "Break", 0.6f);
		TouchControl(tilt, "Accelerate", 1.2f);

		GameObject graphics = Panel(gui, "GraphicsPanel", false, out h.uiPanelGraphicsSettings);
		InGameGraphicsSettingsHandler quality = graphics.AddComponent<InGameGraphicsSettingsHandler>();
		quality.uiLabelQuality = Add<UILabel>(Button(graphics, "Quality", quality.OnChangeQuality), "Label");
		// The FPS readout object starts inactive, so the button first offers "FPS: SHOW".
		quality.uiLabelFPSButton = Label(Button(graphics, "FPS", quality.UpdateDebug), "Label", "FPS: SHOW");
		Button(graphics, "Back", h.OnGraphicsSettingsClose);
		quality.uiDebug = Child(gui, "FPS Debug", false);
		Label(quality.uiDebug, "FPS", "FPS: 30");

		// The finish panel's intro tween starts the coin animation; the coins' tween then starts the stars.
		GameObject finished = Panel(gui, "FinishedPanel", false, out h.uiPanelFinished);
		finished.AddComponent<TweenScale>().onFinished.Add(h.OnStartCoinAnimation);
		h.uiLabelFinishedTime = Add<UILabel>(finished, "Time");
		h.uiLabelBestTime = Add<UILabel>(finished, "Best Time");
		h.uiLabelRank = Label(finished, "Rank", "RANK:");
		h.uiRankUp = Child(finished, "Rank Up", false);
		h.uiWidgetCoins = Add<UIWidget>(finished, "Coins", false);
		h.uiWidgetCoins.gameObject.AddComponent<TweenScale>().onFinished.Add(h.CoinAnimationCompleted);
		h.uiLabelNumberOfCoinsAwarded = Add<UILabel>(h.uiWidgetCoins.gameObject, "Coins Awarded");
		h.uiWidgetAwardedStars = Add<UIWidget>(finished, "Stars", false);
		h.sprite1Star = Sprite(h.uiWidgetAwardedStars.gameObject, "Star 1", "StarNewFilled", false);
		h.sprite2Star = Sprite(h.uiWidgetAwardedStars.gameObject, "Star 2", "StarNewFilled", false);
		h.sprite3Star = Sprite(h.uiWidgetAwardedStars.gameObject, "Star 3", "StarNewFilled", false);
		h.audioSource1Star = Sound(h.sprite1Star.gameObject, "Star1", 1f);
		h.audioSource2Star = Sound(h.sprite2Star.gameObject, "Star2", 1f);
		h.audioSource3Star = Sound(h.sprite3Star.gameObject, "Star3", 1f);
		h.uiLabelTotalCollectedStars = Add<UILabel>(finished, "Total Stars");
		h.uiButtonHallOfFame = Button(finished, "Hall Of Fame", h.OnOpenHallOfFame).GetComponent<UIButton>();
		// Both hall of fame buttons start hidden until the finish flow shows them.
		h.uiButtonHallOfFame.gameObject.SetActive(false);
		h.uiWidgetRestartControls = Add<UIWidget>(finished, "Restart Controls", false);
		GameObject controls = h.uiWidgetRestartControls.gameObject;
		Button(controls, "Race Again", h.OnRestart);
		h.uiButtonNextLevel = Button(controls, "Next Level", h.OnLoadNextLevel).GetComponent<UIButton>();
		h.uiLabelNextLevel = Label(h.uiButtonNextLevel.gameObject, "Label", "NEXT LEVEL");
		h.uiWidgetNextLevelLocked = Add<UIWidget>(h.uiButtonNextLevel.gameObject, "Locked", false);
		Sprite(h.uiWidgetNextLevelLocked.gameObject, "Lock", "Lock");
		h.uiLabelRequirementNextLevel = Add<UILabel>(h.uiWidgetNextLevelLocked.gameObject, "Stars Required");
		Button(controls, "Main Menu", h.OnQuit);

		GameObject versus = Panel(gui, "FinishedMultiplayerPanel", false, out h.uiPanelFinishedMultiplayer);
		h.uiLabelWonLost_Multiplayer = Add<UILabel>(versus, "Won Lost");
		h.uiLabelFinishedTime_Multiplayer = Add<UILabel>(versus, "Time");
		h.uiLabelBestTime_Multiplayer = Add<UILabel>(versus, "Best Time");
		h.uiLabelRank_Multiplayer = Label(versus, "Rank", "RANK:");
		h.uiRankUp_Multiplayer = Child(versus, "Rank Up", false);
		h.uiSpriteOpponentFlag = Sprite(versus, "Opponent Flag", "se");
		// The flag atlas lists six country sprites, and the hall of fame item below reuses it.
		h.uiSpriteOpponentFlag.atlas = Add<UIAtlas>(versus, "Flags");
		h.uiSpriteOpponentFlag.atlas.spriteNames.AddRange(new[] { "se", "eu", "us", "gb", "de", "fr" });
		h.uiButtonHallOfFame_MultiPlayer = Button(versus, "Hall Of Fame", h.OnOpenHallOfFame).GetComponent<UIButton>();
		h.uiButtonHallOfFame_MultiPlayer.gameObject.SetActive(false);
		Button(versus, "Race Again", h.OnRaceAgainMultiplayer);
		Button(versus, "Main Menu", h.OnQuit);

		GameObject fame = Panel(gui, "HallOfFamePanel", false, out h.uiPanelHallOfFame);
		HallOfFame hall = fame.AddComponent<HallOfFame>();
		hall.uiScrollView = Add<UIScrollView>(fame, "Scroll View");
		hall.uiHighScoreGrid = Add<UIGrid>(hall.uiScrollView.gameObject, "Grid");
		hall.uiHallOfFameStatusLabel = Add<UILabel>(fame, "Status");
		// The template row is inactive and has no parent. It is registered by name and also handed
		// to HallOfFame directly, so either way reaches the same object.
		GameObject item = new GameObject("High Score Item");
		item.SetActive(false);
		foreach(string name in new[] { "NumberLabel", "NameLabel", "TimeLabel" }) {
			Add<UILabel>(item, name);
		}
		Sprite(item, "Flag", "eu").atlas = h.uiSpriteOpponentFlag.atlas;
		Resources.Register("High Score Item", item);
		hall.highScoreItemGameObject = item;
		Button(fame, "Close", h.OnCloseHallOfFame);

		// The tutorial shows on its own track only.
		GameObject tutorial = Panel(gui, "TutorialPanel", level == "Tutorial_City", out h.uiPanelTutorial);
		InGameTutorialGUIHandler steps = tutorial.AddComponent<InGameTutorialGUIHandler>();
		steps.uiPanelTutorial = h.uiPanelTutorial;
		steps.uiLabelTutorialText = Add<UILabel>(tutorial, "Tutorial Text");
		steps.audioSourceCorrectAction = Sound(tutorial, "Correct", 0.5f);
		steps.accelerateIcon = Sprite(tutorial, "Accelerate Icon", "Accelerate", false).gameObject;
		steps.breakIcon = Sprite(tutorial, "Break Icon", "Break", false).gameObject;
		steps.turnLeftIcon = Sprite(tutorial, "Left Icon", "Left", false).gameObject;
		steps.turnRightIcon = Sprite(tutorial, "Right Icon", "Right", false).gameObject;
		steps.pauseIcon = Sprite(tutorial, "Pause Icon", "Pause", false).gameObject;
		Button(tutorial, "Skip Tutorial", steps.OnSkipTutorial);

		// The alert slides in and out on its tween, whose end hides it.
		InGameAchievementHandler alert = Child(gui, "Achievement Alert").AddComponent<InGameAchievementHandler>();
		alert.achievementObjects = Child(alert.gameObject, "Achievement", false);
		alert.nameOfAchievementUILabel = Add<UILabel>(alert.achievementObjects, "Achievement Name");
		alert.achievementStandardIconUISprite = Sprite(alert.achievementObjects, "Achievement Star", "Achievement");
		alert.achievementIconUISprite = Add<UISprite>(alert.achievementObjects, "Achievement Icon");
		alert.tweenTransform = alert.achievementObjects.AddComponent<TweenTransform>();
		alert.tweenTransform.duration = 3f;
		alert.tweenTransform.enabled = false;
		// Over 3 seconds the alert moves from the Hidden Place child to the Shown Place child.
		alert.tweenTransform.from = Child(alert.gameObject, "Hidden Place").transform;
		alert.tweenTransform.to = Child(alert.gameObject, "Shown Place").transform;
		alert.tweenTransform.onFinished.Add(alert.OnTweenPostionComplete);
		// The ad debug label starts inactive.
		h.uiLabelAdmobDebug = Add<UILabel>(gui, "Admob Debug", false);
	}

	// Puts the player's car on the next checkpoint (or the named object), facing the checkpoint after it, as a driven car would pass it.
	static void Place(string name) {
		GameObject car = GameGlobals.playerCar;
		// An empty name uses GameGlobals.currentTarget, which SetupCheckPoints points at the next
		// checkpoint.
		GameObject at = name.Length == 0 ? GameGlobals.currentTarget : Host.FindActive(name);
		if(car == null || at == null) {
			Host.output("Nothing to place " + (car == null ? "(no car)" : "at"));
			return;
		}
		car.transform.position = at.transform.position;
		CheckPointScript point = at.GetComponent<CheckPointScript>();
		if(point != null) {
			// From the finish line the next one is 1. For example, from checkpoint 4 at (0, 0,
			// -100) it looks for number 5, the finish line in normal mode, so the car faces +z
			// toward the origin.
			int after = point.isFinishLine ? 1 : point.CheckPointNumber + 1;
			// If no checkpoint has that number, the rotation stays as it was; if several match,
			// the last one found sets it.
			foreach(CheckPointScript p in UnityEngine.Object.FindObjectsOfType<CheckPointScript>()) {
				if(p.CheckPointNumber == after) {
					car.transform.rotation = Quaternion.LookRotation(p.transform.position - at.transform.position, Vector3.up);
				}
			}
		}
		EngineHost.Frame();
	}

	// Tilts the device sideways as its sensor would read it: x (in g, -1 left .. 1 right) with gravity's rest on z.
	static void Tilt(string arg) {
		float x;
		// The invariant culture makes "0.5" parse the same on any device locale.
		if(!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out x)) {
			Host.output("Usage: tilt <x>");
			return;
		}
		// The z value keeps the vector at 1 g: x 0.6 gives z -0.8. For |x| above 1, Max clamps the
		// square root's input to 0.
		Input.acceleration = new Vector3(x, 0f, -(float)Math.Sqrt(Math.Max(0f, 1f - x * x)));
		EngineHost.Frame();
	}

	// Holds fingers on the named objects (comma separated) as seen by the UI camera (mid-screen without one); without names they lift.
	static void TouchControls(string names) {
		List<Touch> touches = new List<Touch>();
		// The loop runs only when no names are given: each current touch is sent once more as
		// Ended at its last position.
		for(int i = 0; names.Length == 0 && i < Input.touchCount; i++) {
			touches.Add(new Touch(i, Input.GetTouch(i).position, TouchPhase.Ended));
		}
		Camera camera = UICamera.currentCamera != null ? UICamera.currentCamera : Camera.main;
		// Empty entries are dropped, so "a,,b" gives two fingers. The new list replaces any
		// earlier held touches.
		foreach(string name in names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
			GameObject target = Host.FindActive(name.Trim());
			if(target == null) {
				Host.output("No object named " + name.Trim());
				// An unknown name returns before SetTouches, so the input stays as it was and no
				// frame runs.
				return;
			}
			// Integer halves of the screen size give the middle point when no camera is found.
			Vector3 at = camera != null ? camera.WorldToScreenPoint(target.transform.position) : new Vector3(Screen.width / 2, Screen.height / 2, 0f);
			// Each finger's id is its index in the list, so ids run 0, 1, 2 in name order.
			touches.Add(new Touch(touches.Count, at, TouchPhase.Began));
		}
		Input.SetTouches(touches.ToArray());
		EngineHost.Frame();
	}
}
