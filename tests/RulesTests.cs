/*
 * Calls the game's static rule classes directly, without the UI, and checks their numbers: stars
 * from times and distances, level unlocks by star total, car names and costs, colour parsing,
 * achievement levels, level setup keys, race finishing, the endless timer and first-run setup of
 * PlayerPrefs. Fresh resets the engine, prefs, the statics these rules read and the recorded
 * analytics events. It can also load a level as an empty scene, so SetupLevel sees that level's
 * name. Event reads only the newest recorded analytics event, so it is called right after the
 * action that logs it.
 */
using System;
using DeltaDNA;
using UnityEngine;
using Xunit;

// Rules the jobs rest on, through the game's own classes.
public class RulesTests {
	// Fresh engine and PlayerPrefs, the statics these tests read reset, the level (an empty scene) loaded.
	static void Fresh(string level = null) {
		TestKit.Fresh();
		GameGlobals.gameType = 0; GameGlobals.levelState = 0; GameGlobals.isPlayingReversedMode = false;
		// endlessStartIncrementTimer is 25 so the setup tests can expect 25 s of endless time.
		GameGlobals.endlessStartIncrementTimer = 25f; GameGlobals.aiSpawnRate = 0f; GameGlobals.numberOfRacesCompletedThisSession = 0;
		GameGlobals.isAllInclusiveIAPowned = false; GameGlobals.playerCar = null;
		// Achievement levels are reloaded from the reset prefs before the alerts are dropped.
		Achievements.LoadAchivements(); Achievements.achivementsAlerts.Clear();
		DDNA.Instance.RecordedEvents.Clear();
		// The scene builder does nothing, so only the loaded level's name reaches the code under
		// test.
		if(level != null) { EngineHost.RegisterScene(level, () => { }); EngineHost.LoadScene(level); }
	}

	static string Event(string key) {
		// Only the latest event is read, so any event logged after the one under test would hide
		// it.
		RecordedEvent e = DDNA.Instance.RecordedEvents[DDNA.Instance.RecordedEvents.Count - 1];
		return e.name + ":" + e.parameters[key];
	}

	[Fact]
	public void RaceStarsFavourLowerTimesAndTheCurrentResultReplacesTheStoredBest() {
		Fresh();
		Assert.Equal(0, Levels.GetUnlockedStars("Tutorial_City"));
		// Stars by time: under 65 s gives 3, 65 to 90 gives 2, 91 to 200 gives 1, above 200 none;
		// each pair sits on both sides of a limit.
		int[] times = { 64, 65, 90, 91, 200, 201 }, stars = { 3, 2, 2, 1, 1, 0 };
		for(int i = 0; i < times.Length; i++) Assert.Equal(stars[i], Levels.GetUnlockedStars("Tutorial_City", times[i], 0));
		// With 80 s stored the track has 2 stars, yet a 300 s result passed in gives 0: the given
		// result is rated, not the better of the two.
		PlayerPrefs.SetInt("BestTime_TrafficRace3D2_Tutorial_City_0_2_0", 80);
		Assert.Equal(2, Levels.GetUnlockedStars("Tutorial_City"));
		Assert.Equal(0, Levels.GetUnlockedStars("Tutorial_City", 300, 0));
	}

	[Fact]
	public void EndlessStarsFavourLongerDistances() {
		Fresh();
		Assert.Equal(0, Levels.GetUnlockedStars("Endless_Straight3LaneFreeway", 0, 1));
		// Distance limits: 200 for one star and 8500 for two, while 14000 earns three; 199 and
		// 8499 fall just short.
		int[] dists = { 199, 200, 8499, 8500, 14000 }, stars = { 0, 1, 1, 2, 3 };
		for(int i = 0; i < dists.Length; i++) Assert.Equal(stars[i], Levels.GetUnlockedStars("Endless_Straight3LaneFreeway", dists[i], 1));
	}

	[Fact]
	public void LevelsUnlockOnTheTotalOfStarsFromRacesAndEndless() {
		Fresh();
		Assert.Equal(0, Levels.GetTotalUnlockedStars());
		Assert.Equal(24, Levels.GetTotalAvailableStars());
		// With 0 stars only the tutorial and the three-lane endless track are open.
		Assert.True(Levels.IsLevelUnlocked("Tutorial_City") && Levels.IsLevelUnlocked("Endless_Straight3LaneFreeway"));
		Assert.False(Levels.IsLevelUnlocked("RaceTrackWide") || Levels.IsLevelUnlocked("Endless_Straight_2LaneFreeway_2WayTraffic"));
		// A 60 s tutorial gives 3 stars, enough for RaceTrackWide, RoundHill and Rally but not
		// RaceTrack_Narrow.
		PlayerPrefs.SetInt("BestTime_TrafficRace3D2_Tutorial_City_0_2_0", 60);
		Assert.Equal(3, Levels.GetTotalUnlockedStars());
		Assert.True(Levels.IsLevelUnlocked("RaceTrackWide") && Levels.IsLevelUnlocked("RoundHill") && Levels.IsLevelUnlocked("Rally"));
		Assert.False(Levels.IsLevelUnlocked("RaceTrack_Narrow"));
		// 250 on the endless track adds one star; race and endless stars share one total, and 4
		// opens RaceTrack_Narrow.
		PlayerPrefs.SetInt("BestDist_TrafficRace3D2_Endless_Straight3LaneFreeway_1_1_0", 250);
		Assert.Equal(4, Levels.GetTotalUnlockedStars());
		Assert.True(Levels.IsLevelUnlocked("RaceTrack_Narrow"));
	}

	[Fact]
	public void CarNamesMapBothWaysAndEachCarHasItsCost() {
		// The three arrays line up by index: object name, display name and unlock cost of one car.
		string[] objects = { "EDY_MiniCooper", "EDY_Car60_ClassicMuscles", "EDY_Standard", "EDY_SuperCar_MCP1", "EDY_Preza", "EDY_Porsche" };
		string[] names = { "MAXI", "BEAST", "STOOGE", "THE WIDOWMAKER", "PREZA", "PORSH" };
		int[] costs = { 100, 200, 10000, 500, 300, 400 };
		for(int i = 0; i < objects.Length; i++) {
			Assert.Equal(names[i], Cars.GameObjectToCarName(objects[i]));
			Assert.Equal(objects[i], Cars.FriendlyCarNameToObjectName(names[i]));
			Assert.Equal(costs[i], Cars.GetCarUnlockCost(names[i]));
		}
		// Unknown names do not throw: each direction returns its own Not found text.
		Assert.Equal("Not found: Bus", Cars.GameObjectToCarName("Bus"));
		Assert.Equal("Not found", Cars.FriendlyCarNameToObjectName("Bus"));
	}

	[Fact]
	public void UnlockedCarsCountByKeyPresenceAndTheUnlocksLeftCountDownToZero() {
		Fresh();
		Assert.Equal(0, Cars.GetNumberOfCarsUnlocked());
		Assert.Equal(5, Cars.GetNumberOfCarsUnlocksLeft());
		// One key saved as 0 and one saved as 1 give a count of 1; after four more keys the count
		// is 5 and no unlocks are left.
		PlayerPrefs.SetInt("MAXI_unlocked", 0);
		PlayerPrefs.SetInt("STOOGE_unlocked", 1);
		Assert.Equal(1, Cars.GetNumberOfCarsUnlocked());
		foreach(string car in new[] { "BEAST", "THE WIDOWMAKER", "PREZA", "PORSH" }) PlayerPrefs.SetInt(car + "_unlocked", 1);
		Assert.Equal(5, Cars.GetNumberOfCarsUnlocked());
		Assert.Equal(0, Cars.GetNumberOfCarsUnlocksLeft());
	}

	[Fact]
	public void ColourStringsRoundTripAndBadInputFallsBack() {
		Color c = new Color(0.5f, 0.25f, 1f, 0.3f);
		// Alpha is dropped when writing and read back as 1.
		Assert.Equal("r=0.5,g=0.25,b=1", Utils.ConverToStringColorFormat(c));
		Assert.Equal(new Color(0.5f, 0.25f, 1f, 1f), Utils.ConverFromStringColorFormat(Utils.ConverToStringColorFormat(c)));
		// Channels are read by position, not by their letters, and a fourth part is ignored, so
		// alpha stays 1.
		Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1f), Utils.ConverFromStringColorFormat("x=0.2,y=0.4,z=0.6,a=0"));
		// Empty text, fewer than three parts, or parts without = all give black.
		Assert.Equal(Color.black, Utils.ConverFromStringColorFormat(""));
		Assert.Equal(Color.black, Utils.ConverFromStringColorFormat("r=1,g=1"));
		Assert.Equal(Color.black, Utils.ConverFromStringColorFormat("1,1,1"));
		// Channels parsed before the one that fails keep their value.
		Assert.Equal(new Color(1f, 0f, 0f, 1f), Utils.ConverFromStringColorFormat("r=1,g=oops,b=1"));
		// A device whose decimal separator is a comma writes and reads the same text.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// Copy of the invariant culture with a comma decimal separator, made current and restored
		// in finally so later tests keep their culture.
		System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		System.Globalization.CultureInfo.CurrentCulture = comma;
		try {
			Assert.Equal("r=0.5,g=0.25,b=1", Utils.ConverToStringColorFormat(c));
			Assert.Equal(new Color(0.5f, 0.25f, 1f, 1f), Utils.ConverFromStringColorFormat("r=0.5,g=0.25,b=1"));
		} finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void HexColoursReadTheFirstSixDigits() {
		// FE, 27 and 12 are 254, 39 and 18 out of 255.
		Color c = Utils.HexToColor("FE2712");
		Assert.Equal(254f / 255f, c.r, 0.001f); Assert.Equal(39f / 255f, c.g, 0.001f); Assert.Equal(18f / 255f, c.b, 0.001f);
		// Digits after the sixth are ignored, so an alpha byte changes nothing; fewer than six
		// digits throws.
		Assert.Equal(Utils.HexToColor("13FF00"), Utils.HexToColor("13FF0000"));
		Assert.ThrowsAny<Exception>(() => Utils.HexToColor("FFF"));
	}

	[Fact]
	public void DriverLicenseRisesAtOneTenAndFiftyRacesOnceEach() {
		Fresh();
		// levelAfter[n] holds the level after n races; index 0 is unused.
		int[] levelAfter = new int[51];
		for(int n = 1; n <= 50; n++) { Achievements.CheckAchivementCompletedSinglePlayerRace(); levelAfter[n] = Achievements.achivementLevel_DriverLicense; }
		// Levels rise at races 1, 10 and 50: race 9 still gives 1, race 49 gives 2.
		Assert.Equal(new[] { 1, 1, 2, 2, 3 }, new[] { levelAfter[1], levelAfter[9], levelAfter[10], levelAfter[49], levelAfter[50] });
		// The third alert, in name|level form, is the rise to level 3; prefs keep the level and
		// the race count, and the analytics event carries level 3.
		Assert.Equal("Driver License|3", Achievements.achivementsAlerts[2]);
		Assert.Equal(3, PlayerPrefs.GetInt("Driver License"));
		Assert.Equal(50, PlayerPrefs.GetInt("numberOfSinglePlayerRacesCompleted"));
		Assert.Equal("achievementCustom:3", Event("achievementLevel"));
		// Reloading counts unlocked achievements by level, so Driver License at 3 counts as three.
		Achievements.LoadAchivements();
		Assert.Equal(3, Achievements.numberOfUnlockedAchievements);
	}

	[Fact]
	public void WelcomeBackFollowsTimesPlayedAndTimeBanditFollowsRecords() {
		Fresh();
		// Times played to Welcome Back level: 1 gives 0, 2 gives 1, 10 gives 2, 50 gives 3, and
		// checking 50 again keeps 3.
		int[] played = { 1, 2, 9, 10, 50, 50 }, welcome = { 0, 1, 1, 2, 3, 3 };
		for(int i = 0; i < played.Length; i++) {
			PlayerPrefs.SetInt("numberOfTimesPlayed", played[i]);
			Achievements.CheckAchivementAnyRaceStart();
			Assert.Equal(welcome[i], Achievements.achivementLevel_WelcomeBack);
		}
		int[] bandit = new int[31];
		// Time Bandit rises at the 1st, 15th and 30th new record.
		for(int n = 1; n <= 30; n++) { Achievements.OnLocalNewRecord(); bandit[n] = Achievements.achivementLevel_TimeBandit; }
		Assert.Equal(new[] { 1, 1, 2, 2, 3 }, new[] { bandit[1], bandit[14], bandit[15], bandit[29], bandit[30] });
		// Three Welcome Back levels and three Time Bandit levels make six.
		Assert.Equal(6, Achievements.numberOfUnlockedAchievements);
	}

	[Fact]
	public void SetupLevelGivesTheTrackItsTrafficLapsAndRecordKey() {
		Fresh("RoundHill");
		// Leftover checkpoint, lap and score values that SetupLevel has to clear.
		GameGlobals.reachedCheckPointNum = 7; GameGlobals.lapNumber = 2; GameGlobals.playerScore = 5;
		GameGlobals.SetupLevel();
		Assert.Equal(2, GameGlobals.levelTotalNumberOfLaps);
		Assert.Equal(10, GameGlobals.aiNumberOfCarsToSpawn);
		// The key ends with game type 0, then 2, this track's lap count, then 0 for not reversed.
		Assert.Equal("TrafficRace3D2_RoundHill_0_2_0", GameGlobals.gameAndLevelName);
		Assert.Equal(new[] { 0, 1, 0, 0, 0 }, new[] { GameGlobals.reachedCheckPointNum, GameGlobals.nextCheckPointNumber, GameGlobals.lapNumber, GameGlobals.playerScore, GameGlobals.levelState });
		Assert.Equal(25f, GameGlobals.endlessTimeWhenGameOver);
		Assert.Equal("missionStarted:RoundHill", Event("missionName"));
		// Game type 3 spawns no traffic, puts 3 in the key and prefixes the mission name with m_.
		GameGlobals.gameType = 3;
		GameGlobals.SetupLevel();
		Assert.Equal(0, GameGlobals.aiNumberOfCarsToSpawn);
		Assert.Equal("TrafficRace3D2_RoundHill_3_2_0", GameGlobals.gameAndLevelName);
		Assert.Equal("missionStarted:m_RoundHill", Event("missionName"));
	}

	[Fact]
	public void EndlessTracksForceGameTypeOneAndReversedModeKeepsCheckpoints() {
		Fresh("Endless_Straight_1LaneFreeWay_2WayTraffic");
		// The endless track replaces the game type 0 left by Fresh with 1.
		GameGlobals.SetupLevel();
		Assert.Equal(1, GameGlobals.gameType);
		Assert.Equal(0, GameGlobals.aiNumberOfLanes);
		Assert.Equal("TrafficRace3D2_Endless_Straight_1LaneFreeWay_2WayTraffic_1_1_0", GameGlobals.gameAndLevelName);
		// StartLevel in reversed mode sets the key's last digit to 1 and leaves the checkpoint
		// counters as they were.
		GameGlobals.isPlayingReversedMode = true;
		GameGlobals.reachedCheckPointNum = 5; GameGlobals.nextCheckPointNumber = 4;
		GameGlobals.StartLevel();
		Assert.EndsWith("_1_1_1", GameGlobals.gameAndLevelName);
		Assert.Equal(new[] { 5, 4 }, new[] { GameGlobals.reachedCheckPointNum, GameGlobals.nextCheckPointNumber });
	}

	[Fact]
	public void FinishingARaceScoresTheTimeCountsTheRaceAndShowsAdsOnlyWithoutAlerts() {
		Fresh("Rally");
		int ads = 0;
		// Counts each ShowAds event; the handler is removed in finally so later tests do not count
		// into it.
		EventHandler count = (s, e) => ads++;
		OSCommunication.ShowAds += count;
		try {
			GameGlobals.SetupLevel();
			GameGlobals.StartRace();
			// 2.5 s of race time gives 9997, which is 10000 minus the time.
			EngineHost.Run(2.5f);
			GameGlobals.PlayerFinishedRace();
			Assert.Equal(9997, GameGlobals.playerScore);
			Assert.Equal(2, GameGlobals.levelState);
			Assert.Equal(1, Achievements.achivementLevel_DriverLicense);
			Assert.Equal("missionCompleted:Rally", Event("missionName"));
			// No ad after the first finish, which raised Driver License and queued an alert.
			Assert.Equal(0, ads);
			Achievements.achivementsAlerts.Clear();
			// With the alerts cleared, a game type 3 finish shows one ad but adds no single-player
			// race.
			GameGlobals.gameType = 3;
			GameGlobals.PlayerFinishedRace();
			Assert.Equal(1, Achievements.numberOfSinglePlayerRacesCompleted);
			Assert.Equal(1, ads);
			// Owning the all-inclusive purchase stops the ad; every finish still counts toward the
			// session total of 3.
			GameGlobals.isAllInclusiveIAPowned = true;
			GameGlobals.PlayerFinishedRace();
			Assert.Equal(1, ads);
			Assert.Equal(3, GameGlobals.numberOfRacesCompletedThisSession);
		} finally { OSCommunication.ShowAds -= count; }
	}

	[Fact]
	public void EndlessCheckpointsAddShrinkingTimeOnlyWhileRunningAndTheScoreIsDistance() {
		Fresh("Endless_Straight3LaneFreeway");
		GameGlobals.SetupLevel();
		GameGlobals.aiSpawnRate = 0.25f;
		// Before StartRace a checkpoint adds no time.
		GameGlobals.PlayerReachNextCheckPointEndless();
		Assert.Equal(25f, GameGlobals.endlessTimeWhenGameOver);
		GameGlobals.StartRace();
		GameGlobals.PlayerReachNextCheckPointEndless();
		Assert.Equal(50f, GameGlobals.endlessTimeWhenGameOver);
		for(int i = 0; i < 11; i++) GameGlobals.PlayerReachNextCheckPointEndless();
		// 25 at the start, then 25, 24, ... 15 and 14 from there on.
		Assert.Equal(25f + 220f + 14f, GameGlobals.endlessTimeWhenGameOver);
		// Twelve checkpoints take the spawn rate from 0.25 down to 0.01.
		Assert.Equal(0.01f, GameGlobals.aiSpawnRate, 0.0001f);
		GameGlobals.playerCar = new GameObject("Player");
		GameGlobals.playerCar.transform.position = new Vector3(3f, 0f, 1234.4f);
		GameGlobals.EndlessRaceOutOfTime();
		Assert.Equal(1225, GameGlobals.playerScore);
		// Once time has run out, a checkpoint adds nothing and the time stays at 259.
		GameGlobals.PlayerReachNextCheckPointEndless();
		Assert.Equal(259f, GameGlobals.endlessTimeWhenGameOver);
	}

	[Fact]
	public void GameSetupWritesFirstRunDefaultsOnceAndConvertsOldUnlocks() {
		Fresh();
		// In-memory values for the first run: the sensitivity is saved to prefs as given, while
		// input mode and the review flag are reset.
		GameGlobals.accelerometerSensitivity = 0.4f; GameGlobals.inputMode = 2; GameGlobals.hasProvidedReview = true;
		// Old-format unlocks as one comma list; GameSetup turns these two entries into MAXI and
		// BEAST keys and deletes the list.
		PlayerPrefs.SetString("unlockedItems", "UnityCar_Lambo_Player,UnityCar_PickUp_Player");
		GameGlobals.GameSetup();
		Assert.Equal("STOOGE", PlayerPrefs.GetString("SelectedCar"));
		Assert.Equal(new[] { 1, 3, 1, 1 }, new[] { PlayerPrefs.GetInt("numberOfTimesPlayed"), PlayerPrefs.GetInt("nextPromotionOnNumberOfTimesPlayed"), PlayerPrefs.GetInt("musicEnabled"), PlayerPrefs.GetInt("sfxEnabled") });
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("accelerometerSensitivity"));
		Assert.Equal(QualitySettings.GetQualityLevel(), PlayerPrefs.GetInt("GraphicsQualityLevel"));
		Assert.True(GameGlobals.inputMode == 0 && !GameGlobals.hasProvidedReview);
		Assert.True(PlayerPrefs.HasKey("MAXI_unlocked") && PlayerPrefs.HasKey("BEAST_unlocked") && !PlayerPrefs.HasKey("unlockedItems"));
		// The first run stores a GUID as the player's ID.
		string id = PlayerPrefs.GetString("playerUniqueID");
		Assert.True(Guid.TryParse(id, out _));
		// Second run: stored settings win over memory, times played goes to 2 and the ID is kept.
		PlayerPrefs.SetInt("musicEnabled", 0);
		PlayerPrefs.SetFloat("accelerometerSensitivity", 0.7f);
		PlayerPrefs.SetInt("inputMode", 1);
		GameGlobals.GameSetup();
		Assert.Equal(2, PlayerPrefs.GetInt("numberOfTimesPlayed"));
		Assert.Equal(0, PlayerPrefs.GetInt("musicEnabled"));
		Assert.Equal(0.7f, GameGlobals.accelerometerSensitivity);
		Assert.Equal(1, GameGlobals.inputMode);
		Assert.Equal(id, PlayerPrefs.GetString("playerUniqueID"));
	}
}
