/*
 * Drives the game's scenes frame by frame through TestKit and EngineHost and checks what a player
 * would see: level select, the loading screen, whole races up to the finish panel, the pause
 * menus, the input modes and the tutorial. Each test starts from Fresh, then either loads a menu
 * scene and clicks through it, or loads a track directly with Load in place of the loading
 * screen's START. Find resolves slash-separated object paths from a root object. Text, Active and
 * Car read labels, visibility and the player's vehicle through it, so a renamed scene object
 * breaks these lookups.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Level select, loading screen, a race to its finish screen, the in-game menus, driving and the tutorial.
public class RaceTests {
	/// <summary>
	/// Best-time PlayerPrefs key of the tutorial track in single race mode; tests seed it to give
	/// stars or a previous best, and read it to see what a race saved.
	/// </summary>
	const string TutorialBest = "BestTime_TrafficRace3D2_Tutorial_City_0_2_0";

	// Fresh engine and prefs, the statics these tests read reset; no web server answers (a closed local port).
	static void Fresh() {
		TestKit.Fresh();
		WWW.serverOverride = "http://127.0.0.1:9";
		// Static fields keep their values between tests in one process, so game type, race state,
		// reversed mode and input mode are put back here for each test.
		GameGlobals.gameType = 0; GameGlobals.levelState = 0; GameGlobals.isPlayingReversedMode = false; GameGlobals.inputMode = 0;
		GameGlobals.selectLevelMode = 0; GameGlobals.selectLevelPageIndex = 0; GameGlobals.isAllInclusiveIAPowned = false;
		GameGlobals.deviceMemoryInMB = 9999999;
		// Quality starts at level 3 so the Graphics menu test can count its clicks from a known
		// level.
		QualitySettings.SetQualityLevel(3);
		// Queued achievement alerts from an earlier test are dropped, so a finish screen here only
		// shows alerts this test earned.
		Achievements.achivementsAlerts.Clear();
	}

	static void Race(string level) { Fresh(); Load(level); }
	// The track loaded as START does, after its first frame.
	static void Load(string level) {
		// Set first, as the loading screen leaves it before the track opens.
		GameGlobals.sceneToLoad = level;
		EngineHost.LoadScene(level);
		EngineHost.Frame();
	}

	static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// Walks the path one name at a time: the first part must be a root object, each later part a
	/// direct child. First throws when any part is missing, so a wrong path fails the test at the
	/// lookup instead of returning null.
	/// </summary>
	static GameObject Find(string path) {
		string[] names = path.Split('/');
		Transform t = Object.FindObjectsOfType<Transform>().First(x => x.parent == null && x.name == names[0]);
		foreach(string name in names.Skip(1)) { t = Enumerable.Range(0, t.childCount).Select(t.GetChild).First(c => c.name == name); }
		return t.gameObject;
	}
	static bool Active(string path) { return Find(path).activeInHierarchy; }
	static EVP.VehicleController Car() { return GameGlobals.playerCar.GetComponent<EVP.VehicleController>(); }
	/// <summary>
	/// Paths of the in-game UI root and its finish panel, the prefixes most Find calls below start
	/// with.
	/// </summary>
	const string Gui = "UI Root (2D) - In Game/", Finished = Gui + "FinishedPanel/";

	[Fact]
	public void LevelSelectShowsNamesStarsAndLocksAndAnUnlockedLevelGoesToTheLoadingScreen() {
		Fresh();
		// An 80 s tutorial best is worth two stars, which the star sprites below show; it also
		// leaves Level Button 3, needing three stars, locked.
		PlayerPrefs.SetInt(TutorialBest, 80);
		EngineHost.LoadScene("MainMenu");
		TestKit.Play("wait 1", "click Play", "click Singleplayer");
		string button = "UI Root (2D)/SelectLevelPanel/Level Button ";
		Assert.Equal("Countryside Crusing", Text(button + "0/Level Name"));
		Assert.True(Active(button + "2/Unlocked"));
		TestKit.Play("click Race Tab");
		Assert.Equal("Concrete City", Text(button + "0/Level Name"));
		Assert.Equal(new[] { "StarNewFilled", "StarNewFilled", "StarNewEmpty" }, new[] { 1, 2, 3 }.Select(i => Find(button + "0/Unlocked/Star " + i).GetComponent<UISprite>().spriteName));
		Assert.Equal("3", Text(button + "3/Locked/Stars Required"));
		// A locked button is disabled, so the click is only reported in TestKit.Play's output and
		// does nothing.
		Assert.Contains("Level Button 3 is disabled", TestKit.Play("click Level Button 3"));
		TestKit.Play("click Page Button");
		Assert.False(Active(button + "0"));
		// The loading screen has started before the next click: START waits for the track.
		Assert.Contains("Start is disabled", TestKit.Play("click Page Button", "click Level Button 1", "click Start"));
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		Assert.Equal("RaceTrackWide", GameGlobals.sceneToLoad);
		Assert.Equal(0, GameGlobals.gameType);
		// Reloading the menu starts at the main screen again, so the Endless tab is reached by the
		// same clicks; picking a level there sets game type 1.
		EngineHost.LoadScene("MainMenu");
		TestKit.Play("wait 1", "click Play", "click Singleplayer", "click Endless Tab", "click Level Button 1");
		Assert.Equal(1, GameGlobals.gameType);
	}

	[Fact]
	public void LoadingScreenShowsTheTargetsDimsMissingStarsAndStartsTheTrackAfterTheWait() {
		Fresh();
		// RoundHill's targets are 150, 110 and 77 s; a 100 s best beats the first two but not 77,
		// so stars 1 and 2 stay opaque and star 3 is drawn at half alpha.
		PlayerPrefs.SetInt("BestTime_TrafficRace3D2_RoundHill_0_2_0", 100);
		GameGlobals.LoadScene("RoundHill");
		TestKit.Play("wait 0.1");
		string panel = "UI Root (2D) - Loading/LoadingPanel/";
		Assert.Equal("Round Hill", Text(panel + "Level Name"));
		Assert.Equal(new[] { "Time < 02:30", "Time < 01:50", "Time < 01:17" }, new[] { "Time 1 Star", "Time 2 Stars", "Time 3 Stars" }.Select(n => Text(panel + n)));
		Assert.Equal(new[] { 1f, 1f, 0.5f }, new[] { 1, 2, 3 }.Select(i => Find(panel + "Star " + i).GetComponent<UISprite>().color.a));
		// Start stays disabled during the loading wait; four seconds later its label reads START
		// and the click opens the track.
		Assert.Contains("Start is disabled", TestKit.Play("click Start"));
		TestKit.Play("wait 4");
		Assert.Equal("START", Text(panel + "Start/Label"));
		TestKit.Play("click Start");
		Assert.Equal("RoundHill", Application.loadedLevelName);
	}

	[Fact]
	public void ALapByCheckpointsInOrderEndsOnTheFinishScreenWithCoinsTimeStarsAndTheNextLevel() {
		Fresh();
		// Colour and selected car are saved before the track loads; the asserts below expect the
		// player's car to be built from them.
		PlayerPrefs.SetString("STOOGE_color", "FF0000");
		PlayerPrefs.SetString("SelectedCar", "STOOGE");
		Load("Tutorial_City");
		Assert.Equal("EDY_Standard(Clone)", GameGlobals.playerCar.name);
		Assert.Equal(Color.red, GameGlobals.playerCar.GetComponent<CarColorFK>().carRenderer.materials[0].color);
		// Right after loading the race state is 1, the running state; it becomes 2 once the race
		// is finished.
		Assert.Equal(1, GameGlobals.levelState);
		// Each place moves the car to the next checkpoint in order; five of them complete the
		// first of two laps, so the HUD announces the final lap.
		TestKit.Play("hold W", "wait 1", "place", "place", "place", "place", "place");
		Assert.Equal("FINAL LAP", Text(Gui + "InGameHUDPanel/Lap Message"));
		Assert.Equal("LAP\n1/2", Text(Gui + "InGameHUDPanel/Lap Counter"));
		TestKit.Play("place", "place", "place", "place", "place");
		Assert.Equal("FINISHED", Text(Gui + "InGameHUDPanel/Lap Message"));
		Assert.Equal(2, GameGlobals.levelState);
		// Once finished, the throttle is cut to zero even though W is still held.
		Assert.Equal(0f, Car().throttleInput);
		// This first finished race raises Driver License, and its alert is shown before the finish
		// panel.
		Assert.True(Active(Gui + "Achievement Alert/Achievement"));
		Assert.Equal("Driver License", Text(Gui + "Achievement Alert/Achievement/Achievement Name"));
		TestKit.Play("wait 3.5");
		Assert.False(Active(Gui + "InGameHUDPanel"));
		Assert.False(Active(Gui + "Achievement Alert/Achievement"));
		// The score is 10000 minus the race time, so the time is recovered from it; the test
		// expects a single digit of seconds, e.g. a score of 9996 shows TIME: 00:04.
		int time = 10000 - GameGlobals.playerScore;
		Assert.Equal("TIME: 00:0" + time, Text(Finished + "Time"));
		Assert.Equal((int)GameGlobals.levelRaceDurationTime, PlayerPrefs.GetInt(TutorialBest));
		// Coins are stored at once, while the panel's counter only reaches 10 after the six-second
		// wait below.
		Assert.Equal(10, PlayerPrefs.GetInt("coins"));
		TestKit.Play("wait 6");
		Assert.Equal("10", Text(Finished + "Coins/Coins Awarded"));
		Assert.True(Active(Finished + "Stars/Star 3"));
		// A three-star tutorial run gives 3 of the 24 stars available.
		Assert.Equal("3/24", Text(Finished + "Total Stars"));
		Assert.True(Active(Finished + "Restart Controls/Next Level/Label"));
		// Nothing answers at the web server address set in Fresh, so the rank lookup reports no
		// connection.
		Assert.Equal("RANK: NO CONNECTION", Text(Finished + "Rank"));
		TestKit.Play("click Next Level");
		Assert.Equal("RaceTrackWide", GameGlobals.sceneToLoad);
	}

	[Fact]
	public void ACarSpawnedOntoAnObstacleHasStartedWhenTheHitReachesIt() {
		Fresh();
		// Obstacle placed at the spawn point (0, 0, -15) and kept across the scene load, so the
		// player's car appears inside it.
		GameObject wreck = new GameObject("Wreck");
		wreck.tag = "Obstacle";
		wreck.transform.position = new Vector3(0f, 0f, -15f);
		wreck.AddComponent<BoxCollider>();
		Object.DontDestroyOnLoad(wreck);
		TestKit.Play("wait 2.1");
		Load("RaceTrackWide");
		// The test expects the hit to count once the car has started, leaving 0.3 damage, compared
		// to three decimals.
		Assert.Equal(0.3f, GameGlobals.playerCar.GetComponent<EVP.VehicleStandardInputFK>().carDamage, 3);
	}

	[Fact]
	public void CheckpointsCountOnlyInOrderTurnGreenWhenNextAndTheArrowPointsAtTheNext() {
		Race("RaceTrackWide");
		Color green = Utils.HexToColor("28FF00FF");
		// Out of order: CheckPoint 2 and the finish line come before CheckPoint 1, so neither
		// counts as a checkpoint nor as a lap, and CheckPoint 1 stays the green one.
		TestKit.Play("place CheckPoint 2", "place Finish Line");
		Assert.Equal(0, GameGlobals.reachedCheckPointNum);
		Assert.Equal(0, GameGlobals.lapNumber);
		Assert.Equal(green, Find("Track/CheckPoints/CheckPoint 1").GetComponent<MeshRenderer>().material.color);
		Assert.Equal(Color.red, Find("Track/CheckPoints/CheckPoint 2").GetComponent<MeshRenderer>().material.color);
		// After CheckPoint 1 the next number and the target move to CheckPoint 2, and the two
		// colours swap.
		TestKit.Play("place CheckPoint 1", "wait 0.1");
		Assert.Equal(2, GameGlobals.nextCheckPointNumber);
		Assert.Equal("CheckPoint 2", GameGlobals.currentTarget.name);
		Assert.Equal(green, Find("Track/CheckPoints/CheckPoint 2").GetComponent<MeshRenderer>().material.color);
		Assert.Equal(Color.red, Find("Track/CheckPoints/CheckPoint 1").GetComponent<MeshRenderer>().material.color);
		Transform arrow = Find("Main Camera/Arrow").transform;
		Vector3 toTarget = (GameGlobals.currentTarget.transform.position - arrow.position).normalized;
		// A dot product above 0.99 between unit vectors means the arrow points within about 8
		// degrees of the target.
		Assert.True(Vector3.Dot(arrow.forward, toTarget) > 0.99f);
	}

	[Fact]
	public void AFasterRaceSavesANewBestAndCountsTowardTimeBandit() {
		Fresh();
		PlayerPrefs.SetInt(TutorialBest, 100);
		Load("Tutorial_City");
		TestKit.Play("place", "place", "place", "place", "place", "place", "place", "place", "place", "place", "wait 3.5");
		Assert.Equal("BEST: 01:40", Text(Finished + "Best Time"));
		Assert.Equal(10000 - GameGlobals.playerScore, PlayerPrefs.GetInt(TutorialBest));
		Assert.Equal(1, PlayerPrefs.GetInt("Time Bandit"));
	}

	[Fact]
	public void EscapePausesTheMenuHoldsSettingsGraphicsCameraRestartAndQuit() {
		Fresh();
		// With the platform set to a Windows player the HUD shows the rear view, which the Blimp
		// camera mode hides further down.
		Application.platform = RuntimePlatform.WindowsPlayer;
		Load("RaceTrackWide");
		Assert.True(Active(Gui + "InGameHUDPanel/Rear View"));
		// Escape pauses: the menu replaces the HUD and time scale drops to 0; a second Escape
		// resumes at 1.
		TestKit.Play("press Escape");
		Assert.True(Active(Gui + "MenuPanel") && !Active(Gui + "InGameHUDPanel"));
		Assert.Equal(0f, Time.timeScale);
		TestKit.Play("press Escape");
		Assert.True(Active(Gui + "InGameHUDPanel"));
		Assert.Equal(1f, Time.timeScale);
		// Input cycles TILT, TOUCH, JOY/KEYS, each showing its own control panel; the touch mode
		// is saved as 2.
		TestKit.Play("click Menu", "click Settings", "click Input");
		Assert.Equal("INPUT: TILT", Text(Gui + "SettingsPanel/Input/Label"));
		Assert.True(Active(Gui + "TouchNTiltPanel") && !Active(Gui + "TouchPanel"));
		TestKit.Play("click Input");
		Assert.Equal("INPUT: TOUCH", Text(Gui + "SettingsPanel/Input/Label"));
		Assert.True(Active(Gui + "TouchPanel") && !Active(Gui + "TouchNTiltPanel"));
		Assert.Equal(2, PlayerPrefs.GetInt("inputMode"));
		TestKit.Play("click Input", "click Music");
		Assert.Equal("INPUT: JOY/KEYS", Text(Gui + "SettingsPanel/Input/Label"));
		Assert.Equal("MUSIC: OFF", Text(Gui + "SettingsPanel/Music/Label"));
		Assert.Equal(1, PlayerPrefs.GetInt("musicEnabled"));
		// Quality starts at 3 from Fresh, so one click gives 4, Beautiful, with fog; two more wrap
		// round to Fastest, which sets a 0.04 s physics step and turns fog off.
		TestKit.Play("click Graphics", "click Quality");
		Assert.Equal("QUALITY: Beautiful", Text(Gui + "GraphicsPanel/Quality/Label"));
		Assert.Equal(4, PlayerPrefs.GetInt("GraphicsQualityLevel"));
		Assert.True(RenderSettings.fog);
		TestKit.Play("click Quality", "click Quality");
		Assert.Equal("QUALITY: Fastest", Text(Gui + "GraphicsPanel/Quality/Label"));
		Assert.Equal(0.04f, Time.fixedDeltaTime);
		Assert.False(RenderSettings.fog);
		TestKit.Play("click FPS");
		Assert.True(Active(Gui + "FPS Debug"));
		Assert.Equal("FPS: HIDE", Text(Gui + "GraphicsPanel/FPS/Label"));
		// Two Camera clicks reach Blimp mode, which hides the arrow and rear view; two more bring
		// the arrow back.
		TestKit.Play("press Escape", "click Back", "click Resume", "click Camera", "click Camera");
		Assert.Equal(EVPFK.VehicleCameraControllerFK.Mode.Blimp, Find("Main Camera").GetComponent<EVPFK.VehicleCameraControllerFK>().mode);
		Assert.False(Active("Main Camera/Arrow") || Active(Gui + "InGameHUDPanel/Rear View"));
		TestKit.Play("click Camera", "click Camera");
		Assert.True(Active("Main Camera/Arrow"));
		// Restart goes through the loading screen with the same track queued; Load then stands in
		// for START before Quit is tried.
		TestKit.Play("click Menu", "click Restart");
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		Assert.Equal("RaceTrackWide", GameGlobals.sceneToLoad);
		Load("RaceTrackWide");
		TestKit.Play("click Menu", "click Quit");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void KeysTouchControlsAndTiltDriveTheCarWhichBrakesWhenTheRaceIsNotRunning() {
		Fresh();
		EngineHost.LoadScene("Intro");
		GameGlobals.inputMode = 1;
		// Touching the intro screen while in mode 1 switches to mode 2 and saves it.
		TestKit.Play("touch UI Root (2D) - Intro", "touch", "mouse down");
		Assert.Equal(2, GameGlobals.inputMode);
		Assert.Equal(2, PlayerPrefs.GetInt("inputMode"));
		Race("RaceTrackWide");
		GameObject lights = GameGlobals.playerCar.GetComponent<EVP.VehicleStandardInputFK>().tailLightsObject;
		// W and A drive forward and steer left; the tail lights stay off while not braking.
		TestKit.Play("hold W", "hold A", "wait 1");
		Assert.Equal(1f, Car().throttleInput);
		Assert.True(Car().steerInput < 0f && Car().speed > 0f);
		Assert.False(lights.activeSelf);
		// S brakes and Space pulls the handbrake, both at full input, and the tail lights come on.
		TestKit.Play("release W", "release A", "hold S", "hold Space");
		Assert.True(Car().brakeInput == 1f && Car().handbrakeInput == 1f);
		Assert.True(lights.activeSelf);
		// At quality level 1 the lights are off again even though S is still held.
		QualitySettings.SetQualityLevel(1);
		TestKit.Play("release Space", "wait 0.1");
		Assert.False(lights.activeSelf);
		// After a second of throttle, Return leaves the car at speed 0.
		TestKit.Play("release S", "hold W", "wait 1", "press Return");
		Assert.Equal(0f, Car().speed);
		// A finished race state brakes the car and cuts the throttle even with W held; the state
		// is put back to 1 to drive on.
		GameGlobals.levelState = 2;
		TestKit.Play("wait 0.1");
		Assert.True(Car().throttleInput == 0f && Car().brakeInput == 1f);
		GameGlobals.levelState = 1;
		// Two Input clicks reach touch mode, where the on-screen accelerate and right controls
		// drive; a bare touch releases both.
		TestKit.Play("release W", "click Menu", "click Settings", "click Input", "click Input", "click Back", "click Resume");
		TestKit.Play("touch Control - Accelerate, Control - Right", "wait 0.5");
		Assert.Equal(1f, Car().throttleInput);
		Assert.True(Car().steerInput > 0f);
		TestKit.Play("touch");
		Assert.True(Car().throttleInput == 0f && Car().steerInput == 0f);
		// Two more clicks reach tilt, where a -0.4 tilt becomes the steering input.
		TestKit.Play("click Menu", "click Settings", "click Input", "click Input", "click Back", "click Resume", "tilt -0.4");
		Assert.Equal(-0.4f, Car().steerInput, 3);
	}

	[Fact]
	public void TheRunawayRallyCarDrivesAlongItsHeadingOnItsThrottle() {
		Race("Rally");
		GameObject car = Find("Runaway Rally Car");
		Rigidbody body = car.GetComponent<Rigidbody>();
		// Turned to a yaw of 90 degrees, the car should move along +x, its new heading, within a
		// second.
		car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		TestKit.Play("wait 1");
		Assert.True(body.velocity.x > 10f && Mathf.Abs(body.velocity.z) < 1f);
		// With the throttle cut, the speed measured after 0.1 s has to hold within 0.01 over the
		// next second.
		car.GetComponent<AI_SuperBasicCar>().throttelInput = 0f;
		TestKit.Play("wait 0.1");
		float speed = body.velocity.magnitude;
		TestKit.Play("wait 1");
		Assert.Equal(speed, body.velocity.magnitude, 2);
	}

	[Fact]
	public void TheTutorialWalksItsStepsOnThePlayersActionsAndSkippingIsSaved() {
		Race("Tutorial_City");
		string text = Gui + "TutorialPanel/Tutorial Text";
		// Each step waits for the player: the goal text after 3.2 s, the W prompt later, then
		// braking, accelerating, steering each way and reaching a checkpoint.
		TestKit.Play("wait 3.2");
		Assert.StartsWith("The goal", Text(text));
		TestKit.Play("wait 12.2");
		Assert.Equal("Press W to accelerate", Text(text));
		TestKit.Play("hold W", "wait 0.1");
		Assert.Equal("Great! Now press S to break", Text(text));
		TestKit.Play("release W", "hold S", "wait 0.1", "release S");
		Assert.Equal("Accelerate again!", Text(text));
		TestKit.Play("hold W", "wait 0.1", "hold A", "wait 0.2", "release A");
		Assert.Equal("Excellent! Now press D to steer right", Text(text));
		TestKit.Play("hold D", "wait 0.2", "release D");
		Assert.StartsWith("See that checkpoint ahead?", Text(text));
		TestKit.Play("place", "wait 3.1");
		Assert.Equal("Turn around the corner", Text(text));
		// Skipping hides the panel and saves SkipTutorial as 1.
		TestKit.Play("click Skip Tutorial");
		Assert.False(Active(Gui + "TutorialPanel"));
		Assert.Equal(1, PlayerPrefs.GetInt("SkipTutorial"));
	}
}
