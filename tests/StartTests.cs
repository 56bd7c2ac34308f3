/*
 * Plays the game from its first scene through the menus with no reachable web server, asserting on
 * the screens, on PlayerPrefs and on the console lines that engine calls such as URL opening
 * print. Start resets the static GameGlobals and the platform, redirects Console into the per-test
 * buffer and loads PreIntro; calling it again with restart models a new launch that keeps the
 * saved prefs. Dispose puts the real console back after every test.
 * ScreenshotsAreWrittenAtTheMenusFirstFrameAndOnK also reads the files written under a temp
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The start-up and main-menu jobs, played through the example's scenes.
public class StartTests : IDisposable {
	/// <summary>
	/// Captured when the class is first used, before any test redirects Console, so Dispose can
	/// restore it.
	/// </summary>
	static readonly TextWriter stdout = Console.Out;
	/// <summary>
	/// Start sets this as the data path, so screenshots land under it.
	/// </summary>
	static readonly string dataPath = Path.Combine(Path.GetTempPath(), "start-tests");
	/// <summary>
	/// A new buffer per test instance, so console assertions see only that test's run.
	/// </summary>
	StringWriter console = new StringWriter();

	public void Dispose() { Console.SetOut(stdout); }

	// A start of the game from PreIntro until the menu is up; a restart keeps PlayerPrefs as a new run of the app would.
	void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string name = "Ace", bool restart = false, string wait = "wait 3") {
		// Fresh clears PlayerPrefs; Restart saves and keeps them, so prefs set before a restart
		// survive.
		if(restart) { TestKit.Restart(); } else { TestKit.Fresh(); }
		if(name != null) PlayerPrefs.SetString("playerName", name);
		// These static flags survive the engine reset, so they are cleared; left set, a second
		// Start would skip steps the tests expect to see again.
		GameGlobals.isGameSetupDone = GameGlobals.analyticsStarted = GameGlobals.checkedForAlertThisSession = GameGlobals.checkedForUpdates = false;
		GameGlobals.isMainMenuMusicPaused = GameGlobals.playerAcceptedMuliplayerChallenge = false;
		GameGlobals.originalCountryCode = string.Empty; GameGlobals.numberOfRacesCompletedThisSession = 0; GameGlobals.gameType = 0;
		// Cleared so a test can tell whether this start created the banner.
		GoogleAdsHandler.bannerViewTop = null;
		Application.platform = platform; Application.dataPath = dataPath;
		WWW.serverOverride = "http://127.0.0.1:1";	// no web server: every request fails at once
		// Redirected after the reset, so the buffer holds only this start and what follows.
		Console.SetOut(console);
		EngineHost.LoadScene("PreIntro");
		TestKit.Play(wait);
	}


	[Fact]
	public void StartUpGoesToTheMenuAndSetsUpOnceAndASecondStartKeepsTheIdAndCountsTwo() {
		TestKit.Fresh();
		// Set before a restarting Start, since a plain Start would call Fresh and erase it.
		PlayerPrefs.SetInt("Time Bandit", 2);
		// Half a second in, the game is still on Intro; 2.5 s more reaches the menu.
		Start(restart: true, wait: "wait 0.5");
		Assert.Equal("Intro", Application.loadedLevelName);
		Assert.Contains("Scene: MainMenu", TestKit.Show("wait 2.5"));
		// Exactly one DDNA start line across the whole start-up.
		Assert.Single(console.ToString().Split('\n'), l => l.StartsWith("DDNA: started"));
		string id = PlayerPrefs.GetString("playerUniqueID");
		// The generated ID is longer than two characters, and a first run counts one play with
		// music on.
		Assert.True(id.Length > 2 && PlayerPrefs.GetInt("numberOfTimesPlayed") == 1 && PlayerPrefs.GetInt("musicEnabled") == 1);
		Assert.True(Achievements.achivementLevel_TimeBandit == 2 && GoogleAdsHandler.bannerViewTop != null);
		Start(restart: true);
		Assert.Equal(id, PlayerPrefs.GetString("playerUniqueID"));
		Assert.Equal(2, PlayerPrefs.GetInt("numberOfTimesPlayed"));
	}

	[Fact]
	public void MenuPanelsOpenWithTheirHeaderAndEscapeStepsBack() {
		Start();
		string screen = TestKit.Show("click Play");
		Assert.Contains("Header: Select game mode", screen);
		Assert.Contains("[SingleOrMultiplayerPanel]", screen);
		Assert.Contains("[SelectLevelPanel]", TestKit.Show("click Singleplayer"));
		// Escape from level select goes back to the mode panel rather than closing everything.
		Assert.Contains("[SingleOrMultiplayerPanel]", TestKit.Show("press Escape"));
		Assert.Contains("Header: Multiplayer", TestKit.Show("click Multiplayer"));
		Assert.Contains("[SingleOrMultiplayerPanel]", TestKit.Show("press Escape"));
		// Back closes the mode panel entirely.
		Assert.DoesNotContain("[SingleOrMultiplayerPanel]", TestKit.Show("click Back"));
		screen = TestKit.Show("click Garage");
		Assert.Contains("Window (WindowSemiTransparentBG)\n  Header: Garage", screen);
		Assert.Contains("[GaragePanel]", screen);
		Assert.DoesNotContain("[GaragePanel]", TestKit.Show("press Escape"));
		Assert.Contains("Header: Achievement", TestKit.Show("click Achievements"));
		Assert.Contains("[SetupDriverPanel]", TestKit.Show("click Driver"));
		Assert.DoesNotContain("[SetupDriverPanel]", TestKit.Show("press Escape"));
		// Fresh prefs show no stars earned.
		Assert.Contains("Stars: 0/24", TestKit.Show());
		TestKit.Play("click Feedback", "click Newsletter");
		// Opening a URL prints an OpenURL line, which the buffer caught.
		Assert.Contains("OpenURL http://blog.studio.example/feedback/", console.ToString());
		Assert.Contains("OpenURL http://eepurl.com/NEWSLETTER_ID", console.ToString());
	}

	[Fact]
	public void FacebookGivesFiftyCoinsOnceThenMoreGamesAndTheStoreShowsOnlyOnListedPlatforms() {
		Start();
		Assert.DoesNotContain("<Store>", TestKit.Show());
		// Five seconds after the click the 50 coins arrive and MoreGames takes that button's
		// place.
		string screen = TestKit.Show("click Facebook", "wait 5");
		Assert.Contains("Coins: 50", screen);
		Assert.Contains("<MoreGames>", screen);
		Assert.DoesNotContain("<Facebook>", screen);
		Assert.Contains("Header: Try our other games!", TestKit.Show("click MoreGames"));
		// After an Android restart the store appears, the reward button stays gone and coins
		// remain 50, so the reward is not granted twice.
		Start(RuntimePlatform.Android, restart: true);
		screen = TestKit.Show();
		Assert.Contains("<Store>", screen);
		Assert.DoesNotContain("<Facebook>", screen);
		Assert.Contains("Header: Store", TestKit.Show("click Store"));
		Assert.Equal(50, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void TheReviewButtonAsksTheShellForAReviewAndRecordsIt() {
		Start(RuntimePlatform.WSAPlayerX64);
		PlayerPrefs.SetInt("facebookRewardClaimed", 1);
		// The reward is marked claimed, then a restart builds the menu with it.
		Start(RuntimePlatform.WSAPlayerX64, restart: true);
		// On this platform Review opens no panel and goes to the shell's review request.
		Assert.DoesNotContain("[ReviewPanel]", TestKit.Show("click Review"));
		Assert.Contains("Shell: RequestReview", console.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("reviewProvided"));
		Start(RuntimePlatform.WSAPlayerX64, restart: true);
		// Once reviewed, the slot shows MoreGames.
		Assert.Contains("<MoreGames>", TestKit.Show());
		// The prompt after two races: Yes goes back to the menu without the Android store intent.
		PlayerPrefs.DeleteKey("reviewProvided");
		// Two completed races and no stored review make the menu prompt for a rating.
		GameGlobals.numberOfRacesCompletedThisSession = 2;
		EngineHost.LoadScene("MainMenu");
		Assert.Contains("Header: Rate Game?", TestKit.Show("wait 0.1"));
		string screen = TestKit.Show("click Yes");
		Assert.True(screen.Contains("[MainPanel]") && !screen.Contains("[ReviewPanel]"));
		// Yes on this platform sends no Android store intent.
		Assert.DoesNotContain("[AndroidJava]", console.ToString());
	}

	[Fact]
	public void AReturnToTheMenuOnAndroidAfterTwoRacesAsksForAReviewUntilAnsweredAndYesOpensTheStorePage() {
		Start(RuntimePlatform.Android);
		GameGlobals.numberOfRacesCompletedThisSession = 2;
		EngineHost.LoadScene("MainMenu");
		Assert.Contains("Header: Rate Game?", TestKit.Show("wait 0.1"));
		// No also counts as answered.
		Assert.DoesNotContain("[ReviewPanel]", TestKit.Show("click No"));
		Assert.Equal(1, PlayerPrefs.GetInt("reviewProvided"));
		EngineHost.LoadScene("MainMenu");
		// The prompt stays away while reviewProvided is set.
		Assert.DoesNotContain("[ReviewPanel]", TestKit.Show("wait 0.1"));
		PlayerPrefs.DeleteKey("reviewProvided");
		EngineHost.LoadScene("MainMenu");
		// With the key gone the prompt returns, and Yes opens the store page and stores the
		// answer.
		Assert.DoesNotContain("[ReviewPanel]", TestKit.Show("wait 0.1", "click Yes"));
		Assert.Contains("[AndroidJava] android.net.Uri.parse(market://details?id=com.example.TrafficRace3D2)", console.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("reviewProvided"));
	}

	[Fact]
	public void WithNoNameTheLicenceOpensFirstAndKeepsTheNameWithTheCountry() {
		Start(name: null);
		Assert.Contains("Header: Driver License", TestKit.Show());
		TestKit.Play("type Name Speedy");
		// Waits up to 200 frames 10 ms apart, about two seconds, for the country look-up to fail
		// against the unreachable server before OK, so the country is stored with the name.
		for(int i = 0; i < 200 && GameGlobals.originalCountryCode.Length == 0; i++) { System.Threading.Thread.Sleep(10); EngineHost.Frame(); }
		Assert.DoesNotContain("[SetupDriverPanel]", TestKit.Show("click OK"));
		Assert.Equal("Speedy", PlayerPrefs.GetString("playerName"));
		Assert.Equal("us", PlayerPrefs.GetString("CountryCode"));	// a failed look-up counts as "us"
		Start(name: null, restart: true);
		// The saved name keeps the licence from opening on start.
		Assert.DoesNotContain("[SetupDriverPanel]", TestKit.Show());
		Assert.Contains("Text: Speedy", TestKit.Show("click Driver"));
	}

	[Fact]
	public void AchievementItemsAreColouredByTheirStoredLevel() {
		TestKit.Fresh();
		// Levels 1, 2 and 3 each give a different icon colour, in that order.
		PlayerPrefs.SetInt("Driver License", 1); PlayerPrefs.SetInt("Welcome Back", 2); PlayerPrefs.SetInt("Time Bandit", 3);
		Start(restart: true);
		Assert.Contains("Icon (Achievement) #FF0000\n  Name: Driver License\n  Icon (Achievement) #F0FF00\n  Name: Welcome Back\n  Icon (Achievement) #13FF00", TestKit.Show("click Achievements"));
	}

	[Fact]
	public void MoreGamesOpenTheirPagesAndAndroidListsOnlyTheMazeGames() {
		Start();
		// On Linux the reward button is clicked first, since MoreGames takes its place.
		TestKit.Play("click Facebook", "click MoreGames", "click Boiiing", "click AsterMaze");
		Assert.Contains("OpenURL https://www.microsoft.com/en-us/store/apps/boiiing/", console.ToString());
		Assert.Contains("OpenURL https://www.microsoft.com/en-us/store/games/aster-maze-free/", console.ToString());
		// The stored claim carries over, so Android shows MoreGames too; its list holds only the
		// maze games and links open as market intents.
		Start(RuntimePlatform.Android, restart: true);
		string screen = TestKit.Show("click MoreGames");
		Assert.DoesNotContain("<Boiiing>", screen);
		Assert.Contains("<SuperBounceBallMaze>", screen);
		TestKit.Play("click AsterMaze");
		Assert.Contains("[AndroidJava] android.net.Uri.parse(market://details?id=com.example.AsterMaze)", console.ToString());
	}

	[Fact]
	public void MusicPlaysTheMenuTracksInTurnAndStopsWhenSwitchedOffAndTheInputModeChanges() {
		Start();
		// One click switches input to tilt, stored as inputMode 1.
		Assert.Contains("InputMode: INPUT: TILT", TestKit.Show("click Input"));
		Assert.Equal(1, PlayerPrefs.GetInt("inputMode"));
		string first = TestKit.Play("music")[0];
		Assert.StartsWith("Music: Track", first);
		// Twenty seconds later a different track plays.
		Assert.NotEqual(first, TestKit.Play("wait 20", "music")[0]);
		// Switching music off silences it and stores musicEnabled 0.
		Assert.Equal("Music: silent", TestKit.Play("click Music", "wait 1", "music")[0]);
		Assert.Equal(0, PlayerPrefs.GetInt("musicEnabled"));
	}

	[Fact]
	public void ScreenshotsAreWrittenAtTheMenusFirstFrameAndOnK() {
		// Clearing the folder first lets the count be exactly the screenshot of the menu's first
		// frame.
		if(Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		Start();
		Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "screenshots"), "TrafficRace3D2_*.png"));
		// Deleted again so the K press writes the only file, read at index 0.
		Directory.Delete(dataPath, true);
		TestKit.Play("press K");
		byte[] png = File.ReadAllBytes(Directory.GetFiles(Path.Combine(dataPath, "screenshots"))[0]);
		// Compares the first four bytes with the PNG file signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
	}
}
