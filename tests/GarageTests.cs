/*
 * Tests the garage, store, coins window and ads from the main menu. Each test first calls Menu,
 * which resets the engine and PlayerPrefs (or keeps them on a restart), clears the static game, ad
 * and store state, picks the platform, redirects web requests and captures console output, and
 * then loads MainMenu. Clicks and waits then go through TestKit.Play or TestKit.Show, and the
 * asserts check screen text, PlayerPrefs, recorded analytics events and the captured console.
 * xUnit creates a new instance for each test and disposes it afterwards, so Dispose puts the real
 * console back after every test.
 */
using System;
using System.IO;
using System.Reflection;
using DeltaDNA;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The garage, store, coins window and ads jobs, played through the example's main menu.
public class GarageTests : IDisposable {
	/// <summary>
	/// Static, so it holds the writer that was in place before any Menu call replaced Console.Out.
	/// </summary>
	static readonly TextWriter stdout = Console.Out;
	/// <summary>
	/// Calling Menu twice in one test reuses this writer, so console.ToString() holds the text of
	/// both visits.
	/// </summary>
	StringWriter console = new StringWriter();

	public void Dispose() { Console.SetOut(stdout); }

	// The menu as a returning player opens it; a restart keeps PlayerPrefs as a new run of the app would.
	void Menu(int coins = 0, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool restart = false, string wait = "wait 1.5", bool owner = false) {
		// A restart leaves the coins of the earlier run in place, so the coins argument only
		// counts when the test is not a restart.
		if(restart) { TestKit.Restart(); } else { TestKit.Fresh(); PlayerPrefs.SetInt("coins", coins); }
		PlayerPrefs.SetString("playerName", "Ace");
		// These statics outlive scene loads and earlier tests in the same process, so each visit
		// sets them again.
		GameGlobals.isGameSetupDone = GameGlobals.playerAcceptedMuliplayerChallenge = GameGlobals.isMainMenuMusicPaused = false;
		GameGlobals.checkedForAlertThisSession = GameGlobals.checkedForUpdates = true;
		GameGlobals.numberOfRacesCompletedThisSession = 0;
		GameGlobals.isAllInclusiveIAPowned = owner;
		GameGlobals.isFullScreenAdAvailable = GameGlobals.isFullScreenViewed = GameGlobals.isTapDAQAdAvailable = false;
		GoogleAdsHandler.bannerViewTop = null;
		GoogleAdsHandler.interstitialAd = null;
		// m_StoreController is private and static, so it is cleared by reflection to keep an
		// earlier test's store controller from carrying over.
		typeof(StoreHandler).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Application.platform = platform;
		// Redirect swaps the scheme and host of every WWW URL for this one, so no request goes to
		// the game's own server.
		WWW.serverOverride = "http://127.0.0.1:1";
		Console.SetOut(console);
		GameGlobals.GameSetup(); // as PreIntro's setup runs it before the menu
		EngineHost.LoadScene("MainMenu");
		// The default waits past the scene's first second; the ad test passes "wait 0.1" to click
		// while still inside it.
		TestKit.Play(wait);
	}

	/// <summary>
	/// The game keeps the balance in PlayerPrefs under "coins", so this reads it straight from
	/// there.
	/// </summary>
	static int Coins { get { return PlayerPrefs.GetInt("coins"); } }

	[Fact]
	public void GarageCyclesTheCarsAndSelectsOnlyUsableOnesWhichSurviveARestart() {
		Menu();
		// Unlocking MAXI here makes it a car that can be selected, so paging onto it changes
		// SelectedCar.
		PlayerPrefs.SetInt("MAXI_unlocked", 1);
		// Previous from the first car wraps round to THE WIDOWMAKER, which is locked: it shows its
		// cost of 500 and no paint swatches.
		string screen = TestKit.Show("click Garage", "click PreviousCarButton");
		Assert.Contains("CarNameLabel: THE WIDOWMAKER", screen);
		Assert.Contains("UnlockCostLabel: 500", screen);
		Assert.DoesNotContain("<Paint FE2712>", screen);
		Assert.Contains("CarNameLabel: STOOGE", TestKit.Show("click NextCarButton"));
		screen = TestKit.Show("click NextCarButton");
		Assert.Contains("CarNameLabel: MAXI", screen);
		Assert.Contains("<Paint FE2712>", screen);
		Assert.Contains("CarNameLabel: BEAST", TestKit.Show("click NextCarButton"));
		// Paging on to the locked BEAST leaves the selection on MAXI, the last car that could be
		// used.
		Assert.Equal("MAXI", PlayerPrefs.GetString("SelectedCar"));
		Assert.Equal(new[] { "Car: EDY_MiniCooper colour FFFFFF" }, TestKit.Play("click Back", "car"));
		Menu(restart: true);
		Assert.Equal(new[] { "Car: EDY_MiniCooper colour FFFFFF" }, TestKit.Play("car"));
		Assert.Equal("EDY_MiniCooper", Cars.FriendlyCarNameToObjectName(PlayerPrefs.GetString("SelectedCar")));
	}

	[Fact]
	public void UnlockPaysTheCostAndRecordsItOrFlashesWithoutChange() {
		// Unlocking MAXI costs 100 (250 leaves 150), and 150 is not enough for BEAST, so that
		// click flashes instead.
		Menu(250);
		DDNA.Instance.RecordedEvents.Clear();
		Assert.DoesNotContain("<UnlockButton>", TestKit.Show("click Garage", "click NextCarButton", "click UnlockButton"));
		Assert.Equal(150, Coins);
		Assert.True(PlayerPrefs.HasKey("MAXI_unlocked"));
		RecordedEvent e = Assert.Single(DDNA.Instance.RecordedEvents);
		Assert.Equal("unlockCar", e.name);
		Assert.Equal("MAXI", e.parameters["carName"]);
		Assert.Contains("<UnlockButton>", TestKit.Show("click NextCarButton", "click UnlockButton"));
		Assert.True(Host.FindActive("AudioNegative").GetComponent<AudioSource>().isPlaying);
		Assert.True(Host.FindActive("CoinIcon").GetComponent<TweenColor>().enabled);
		Assert.Equal(150, Coins);
		Assert.False(PlayerPrefs.HasKey("BEAST_unlocked"));
	}

	[Fact]
	public void PaintingCostsTenCoinsAndTheSavedColourDressesThePlayersCar() {
		// A paint costs 10, so 15 leaves 5. With 5 left the second paint fails and the saved
		// colour stays 0247FE.
		Menu(15);
		Assert.Equal(new[] { "Car: EDY_Standard colour 0247FE" }, TestKit.Play("click Garage", "click Paint 0247FE", "car"));
		Assert.Equal(5, Coins);
		Assert.Equal("0247FE", PlayerPrefs.GetString("STOOGE_color"));
		Assert.Equal(new[] { "Car: EDY_Standard colour 0247FE" }, TestKit.Play("click Paint FE2712", "car"));
		Assert.Equal(5, Coins);
		Assert.Equal("0247FE", PlayerPrefs.GetString("STOOGE_color"));
		// A Player-tagged object built by hand, so that one frame of CarColorFK applies the saved
		// colour to its renderer's first material.
		GameObject player = new GameObject("Player car") { tag = "Player" };
		player.AddComponent<CarColorFK>().carRenderer = player.AddComponent<MeshRenderer>();
		EngineHost.Frame();
		Assert.Equal(Utils.HexToColor("0247FE"), player.GetComponent<Renderer>().materials[0].color);
	}

	[Fact]
	public void ACarJustUnlockedIsSelectedSoItsPaintIsSavedUnderItsName() {
		// 110 minus the 100 unlock leaves exactly 10 for one paint.
		Menu(110);
		TestKit.Play("click Garage", "click NextCarButton", "click UnlockButton", "click Paint FE2712", "click Back");
		Assert.Equal("MAXI", PlayerPrefs.GetString("SelectedCar"));
		Assert.Equal("FE2712", PlayerPrefs.GetString("MAXI_color"));
		Assert.False(PlayerPrefs.HasKey("STOOGE_color"));
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndOnlyATestsOwnPaymentMakesItOwned() {
		Menu(platform: RuntimePlatform.Android);
		Assert.Contains("PriceLabel: $1.99", TestKit.Show("click Store"));
		Assert.Contains("PriceLabel: $1.99", TestKit.Show("click BuyAllInclusiveButton"));
		Assert.Contains("payment for all_inclusive declined", console.ToString());
		Assert.False(GameGlobals.isAllInclusiveIAPowned);
		// Only after this call does the next purchase succeed; the earlier click was declined.
		UnityPurchasing.TestPayNextPurchase();
		Assert.Contains("PriceLabel: OWNED", TestKit.Show("click BuyAllInclusiveButton"));
		Assert.True(GameGlobals.isAllInclusiveIAPowned);
		// Ownership did not survive the restart, so after it the store shows the price again.
		Menu(platform: RuntimePlatform.Android, restart: true);
		Assert.Contains("PriceLabel: $1.99", TestKit.Show("click Store"));
		Assert.False(GameGlobals.isAllInclusiveIAPowned);
	}

	[Fact]
	public void AViewedAdRewardsTwentyCoinsOnceButNotInTheSceneFirstSecond() {
		Menu(wait: "wait 0.1");
		Assert.Contains("<ViewAdButton>", TestKit.Show("click Garage", "click NextCarButton"));
		// The button shows the shell's full screen ad (20 once viewed) and the interstitial, which pays nothing in the first second.
		TestKit.Play("click ViewAdButton");
		Assert.Equal(20, Coins);
		// A second visit to the menu (as after a race) leaves the first visit's handler behind.
		EngineHost.LoadScene("MainMenu");
		TestKit.Play("wait 1.5", "click Garage", "click NextCarButton", "click ViewAdButton");
		Assert.Equal(60, Coins);
		Assert.Contains("Ads: interstitial shown and closed", console.ToString());
	}

	[Fact]
	public void CoinsWindowListsRewardsForPlatformAndTheShellsAdAndARowPaysOnce() {
		Menu();
		string screen = TestKit.Show("click Garage", "click GetMoreCoinsButton");
		Assert.Contains("<RewardRow(Clone)>\n    RewardNameLabel: VIEW AD", screen);
		Assert.DoesNotContain("No rewards", screen);
		// 5 at the click, 20 once the shell's ad was viewed; the music plays again and the next ad is offered.
		Assert.Contains("CoinsWonLabel: +5", TestKit.Show("click RewardRow(Clone)"));
		Assert.Equal(25, Coins);
		Assert.StartsWith("Music: Track", TestKit.Play("wait 0.1", "music")[0]);
		Assert.Contains("<RewardRow(Clone)>\n    RewardNameLabel: VIEW AD", TestKit.Show());
		// The editor platform with 10 coins: WRITE REVIEW is listed ahead of VIEW AD. Its first
		// click pays 5 (10 becomes 15) and disables the row, and a second click pays nothing.
		Menu(10, RuntimePlatform.WindowsEditor);
		screen = TestKit.Show("click Garage", "click GetMoreCoinsButton");
		Assert.Contains("<RewardRow(Clone)>\n    RewardNameLabel: WRITE REVIEW\n  <RewardRow(Clone)>\n    RewardNameLabel: VIEW AD", screen);
		Assert.Contains("<RewardRow(Clone)> (disabled)", TestKit.Show("click RewardRow(Clone)"));
		Assert.Equal(new[] { "RewardRow(Clone) is disabled" }, TestKit.Play("click RewardRow(Clone)"));
		Assert.Equal(15, Coins);
		Assert.Equal(1, PlayerPrefs.GetInt("reviewProvided"));
	}

	[Fact]
	public void TheBannerShowsInLobbyAndLoadingScreenHidesElsewhereAndNeverShowsToAnOwner() {
		Menu();
		// The banner exists but is hidden in the main menu.
		Assert.False(GoogleAdsHandler.bannerViewTop.isShown);
		TestKit.Play("click Play", "click Multiplayer");
		Assert.True(GoogleAdsHandler.bannerViewTop.isShown);
		TestKit.Play("click Back");
		Assert.False(GoogleAdsHandler.bannerViewTop.isShown);
		GameGlobals.LoadScene(Levels.levelNames[0]);
		TestKit.Play("wait 0.1");
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		Assert.True(GoogleAdsHandler.bannerViewTop.isShown);
		// For an owner the banner is never created, so the null that Menu set stays even on the
		// loading screen.
		Menu(restart: true, owner: true);
		TestKit.Play("click Play", "click Multiplayer");
		GameGlobals.LoadScene(Levels.levelNames[0]);
		TestKit.Play("wait 0.1");
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		Assert.Null(GoogleAdsHandler.bannerViewTop);
	}
}
