/*
 * Checks the game's network features against a GameServer on loopback, asserting on what that
 * server recorded and on what the game showed. Fresh resets the engine, the static GameGlobals and
 * the server, then points WWW requests at the server's port, so every test calls it first and
 * Dispose stops whichever server is current. Post sends forms straight to the server to seed lobby
 * players and high scores, while Race and HallOfFame play scenes through TestKit commands. Several
 * tests stop or restart the server midway to reach the failure paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs that talk to the game's web server: its stand-in runs in-process on a free loopback port.
public class ServerTests : IDisposable {
	/// <summary>
	/// Replaced by Fresh and by tests that restart the server; Dispose stops whichever instance is
	/// current.
	/// </summary>
	GameServer server;

	void Fresh(string alert = null, string country = "SE", bool named = true) {
		TestKit.Fresh();
		// GameGlobals are static and outlive each test, so every value the network jobs read is
		// reset here; otherwise a check marked done or a lobby search left by an earlier test
		// would change what the menu does.
		GameGlobals.gameType = 0; GameGlobals.levelState = 0; GameGlobals.originalCountryCode = ""; GameGlobals.isPlayerInLobby = false;
		GameGlobals.checkedForUpdates = false; GameGlobals.checkedForAlertThisSession = false; GameGlobals.playerAcceptedMuliplayerChallenge = false;
		GameGlobals.timeStoppedLookingForMultiplayerGame = -25f; GameGlobals.endlessStartIncrementTimer = 25f; GameGlobals.isPlayingReversedMode = false;
		// With named false no name or ID is stored, so PreIntro opens the licence screen.
		if(named) { PlayerPrefs.SetString("playerName", "Ann"); PlayerPrefs.SetString("playerUniqueID", "me"); }
		server = new GameServer(0, alert, country);
		server.Start();
		// Requests use this base instead of their own host, which is how both Post and the game
		// reach the local server.
		WWW.serverOverride = "http://127.0.0.1:" + server.Port;
	}

	public void Dispose() { server.Stop(); }

	/// <summary>
	/// Fields come as name/value pairs, so an odd count fails on the missing value; returns the
	/// response text, or null if the request has not completed.
	/// </summary>
	static string Post(string path, params string[] fields) {
		WWWForm form = new WWWForm();
		for(int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i + 1]);
		WWW www = new WWW("http://host.example/API_General.asmx/" + path, form);
		return www.isDone ? www.text : null;
	}

	[Fact]
	public void FeedbackReachesTheServerAndFailsWhenItIsDown() {
		Fresh();
		// The ampersand checks that the text survives form encoding unchanged.
		Assert.True(FeedbackHandler.SendFeedback("great game & cars"));
		// Received maps a request path to the field sets posted there, oldest first.
		Assert.Equal("great game & cars", server.Received["API_SetFeedback.aspx"][0]["Feedback"]);
		server.Stop();
		Assert.False(FeedbackHandler.SendFeedback("again"));
	}

	[Fact]
	public void FirstStartLooksUpTheCountryAndTheLicenceKeepsIt() {
		// Country DE and no stored name: the licence screen opens, and the look-up result is kept
		// lowercased.
		Fresh(null, "DE", false);
		EngineHost.LoadScene("PreIntro");
		TestKit.Play("wait 4", "type Name Bo", "click OK");
		Assert.Equal("de", GameGlobals.originalCountryCode);
		Assert.Equal("de", PlayerPrefs.GetString("CountryCode"));
		Race();
		// The rank list has one name=...;points=...;unique=...;country=... line per entry, so the
		// race's posted score must carry the stored country.
		Assert.Contains("name=Bo;points=" + GameGlobals.playerScore + ";unique=" + PlayerPrefs.GetString("playerUniqueID") + ";country=de",
			Post("GetListFromRank", "gameName", GameGlobals.gameAndLevelName, "numberOfRecordsRequested", "10"));
	}

	[Fact]
	public void WithTheServerDownTheCountryFallsBackToUs() {
		Fresh(null, "DE", false);
		// Stopped before PreIntro loads, so the country look-up fails.
		server.Stop();
		EngineHost.LoadScene("PreIntro");
		TestKit.Play("wait 4");
		Assert.Equal("us", GameGlobals.originalCountryCode);
	}

	[Fact]
	public void AnUpdateAlertOpensTheUpdatePanelAndUpdateOpensItsUrl() {
		// An alert made of a message and a URL joined by a pipe.
		Fresh("Version 2 is out|https://update.example/app");
		EngineHost.LoadScene("MainMenu");
		Assert.Contains("[UpdatePanel]", TestKit.Play("wait 1", "show"));
		StringWriter console = new StringWriter();
		TextWriter was = Console.Out;
		Console.SetOut(console);
		// Console is restored in finally so a failed click cannot leave later tests writing into
		// this buffer.
		try { TestKit.Play("click Update"); } finally { Console.SetOut(was); }
		Assert.Contains("OpenURL https://update.example/app", console.ToString());
		Assert.DoesNotContain("[UpdatePanel]", TestKit.Play("show"));
	}

	[Fact]
	public void NoAlertLeavesTheMenuAsItIs() {
		// Same two-part shape, yet no panel opens.
		Fresh("Nothing new|see the site");
		EngineHost.LoadScene("MainMenu");
		Assert.DoesNotContain("[UpdatePanel]", TestKit.Play("wait 1", "show"));
	}

	[Fact]
	public void APlayerInTheLobbyBringsAChallengeWhoseAcceptOpensTheLobby() {
		Fresh();
		Post("SetPlayerInLobby", "gameName", GameGlobals.gameName, "networkVersion", GameGlobals.gameNetworkVersion);
		EngineHost.LoadScene("MainMenu");
		// The first poll (at 0 s) falls in the 30 s after the last lobby search (-25 s); the next, at 10 s, shows it.
		Assert.DoesNotContain("[MultiplayerAlertPanel]", TestKit.Play("wait 9", "show"));
		Assert.Contains("[MultiplayerAlertPanel]", TestKit.Play("wait 2", "show"));
		TestKit.Play("click Accept", "wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Contains("[MultiplayerLobbyPanel]", TestKit.Play("show"));
	}

	[Fact]
	public void TheChallengeLastsEightSecondsAndNeedsARecentLobbyPlayer() {
		Fresh();
		EngineHost.LoadScene("MainMenu");
		// With no lobby player, eleven seconds of polling bring no challenge.
		Assert.DoesNotContain("[MultiplayerAlertPanel]", TestKit.Play("wait 11", "show"));
		Post("SetPlayerInLobby", "gameName", GameGlobals.gameName, "networkVersion", GameGlobals.gameNetworkVersion);
		// The next poll, within ten seconds, finds the newly posted lobby player.
		Assert.Contains("[MultiplayerAlertPanel]", TestKit.Play("wait 10", "show"));
		// Eight seconds on, the challenge has closed.
		Assert.DoesNotContain("[MultiplayerAlertPanel]", TestKit.Play("wait 8", "show"));
	}

	// A track loaded as START does; a race is ten checkpoints in order (two laps), then the finish screen and its coin animation.
	static List<string> Race(string level = "Tutorial_City") {
		// Set as START sets it, before the level scene reads it.
		GameGlobals.sceneToLoad = level;
		EngineHost.LoadScene(level);
		EngineHost.Frame();
		// Only the tutorial needs its ten checkpoints placed; other levels are just left to run
		// during the wait below.
		if(level == "Tutorial_City") TestKit.Play("wait 3", "place", "place", "place", "place", "place", "place", "place", "place", "place", "place");
		// Trimmed so callers can match lines without the panel indentation.
		return TestKit.Play("wait 10", "show").Select(l => l.Trim()).ToList();
	}

	static List<string> HallOfFame() {
		return TestKit.Play("click Hall Of Fame", "wait 1", "show");
	}

	[Fact]
	public void TheHallOfFameListsTheRankedPlayersWithTheOwnNameInRed() {
		Fresh();
		PlayerPrefs.SetString("CountryCode", "se");
		// Bob's country zz is listed with the eu flag.
		Post("SetHighScore", "gameName", "TrafficRace3D2_Tutorial_City_0_2_0", "playerName", "Bob", "playerUniqueID", "bob", "countryCode", "zz", "playerScore", "9999");
		Race();
		// The shown time is 10000 minus the score, in seconds: Bob's 9999 gives 1 s, shown 00:01;
		// a score of 9925 would give 75 s, shown 01:15.
		int time = 10000 - GameGlobals.playerScore;
		List<string> shown = HallOfFame().Select(l => l.Trim()).ToList();
		int i = shown.IndexOf("[HallOfFamePanel]");
		Assert.Equal(new[] { "NumberLabel: 1.", "NameLabel: Bob", "TimeLabel: 00:01", "Flag (eu)", "NumberLabel: 2.", "NameLabel: Ann",
			"TimeLabel: " + (time / 60).ToString("00") + ":" + (time % 60).ToString("00"), "Flag (se)" }, shown.GetRange(i + 1, 8));
		// Ordered by text, Ann precedes Bob, so only the first, the player's own name, is red.
		Assert.Equal(new[] { true, false }, UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == "NameLabel").OrderBy(l => l.text).Select(l => l.color.Equals(Color.red)));
	}

	[Fact]
	public void TheHallOfFameShowsLoadingThenItsFailures() {
		Fresh();
		Race();
		// The server restarts empty: nothing to list.
		server.Stop();
		// Same port, so the WWW override set in Fresh still reaches it.
		server = new GameServer(server.Port, null, "SE");
		server.Start();
		// No frame has passed yet, so the request is still pending.
		Assert.Contains("  Status: LOADING", TestKit.Play("click Hall Of Fame", "show"));
		Assert.Contains("  Status: DOWNLOAD FAILED", TestKit.Play("wait 1", "show"));
		server.Stop();
		// With no server, the finish screen reports no connection and the hall of fame a
		// connection problem.
		Assert.Contains("Rank: RANK: NO CONNECTION", Race());
		Assert.Contains("Status: CONNECTION PROBLEM", HallOfFame().Select(l => l.Trim()));
	}

	[Fact]
	public void FinishingARacePostsTheScoreShowsTheRankAndReportsTheLevel() {
		Fresh();
		Post("SetHighScore", "gameName", "TrafficRace3D2_Tutorial_City_0_2_0", "playerName", "Bob", "playerUniqueID", "bob", "playerScore", "9999");
		// Each field is read under the one name the game sends.
		Assert.Equal("ERROR", Post("SetHighScore", "gameName", "TrafficRace3D2_Tutorial_City_0_2_0", "playerUniqueID", "cy", "score", "9999"));
		// A stored rank of 3 makes the coming rank 2, behind Bob's 9999, an improvement, so the
		// Rank Up badge shows and the stored rank becomes 2.
		PlayerPrefs.SetInt("LastStoredRank_TrafficRace3D2_Tutorial_City_0_2_0", 3);
		Assert.Contains("Rank: RANK: 2", Race());
		Assert.True(GameObject.Find("Rank Up").activeSelf);
		// Races report level stats under the game name with a _RACE suffix.
		Assert.Equal("TrafficRace3D2_RACE", server.Received["SetLevelStats"][0]["gameName"]);
		Assert.Equal(2, PlayerPrefs.GetInt("LastStoredRank_TrafficRace3D2_Tutorial_City_0_2_0"));
		// The same rank again: no badge.
		Assert.Contains("Rank: RANK: 2", Race());
		// Find gives null because the badge is inactive or absent.
		Assert.Null(GameObject.Find("Rank Up"));
	}

	[Fact]
	public void AnEndlessRunPostsTheDistanceAndReportsTheLevel() {
		Fresh();
		// Set below the 25 that Fresh gives, before the endless level loads.
		GameGlobals.endlessStartIncrementTimer = 1f;
		Assert.Contains("Rank: RANK: 1", Race("Endless_Straight3LaneFreeway"));
		// Endless runs report under the bare game name.
		Assert.Equal("TrafficRace3D2", server.Received["SetLevelStats"][0]["gameName"]);
		// The endless score is listed as is, not as minutes and seconds.
		Assert.Contains("TimeLabel: " + GameGlobals.playerScore, HallOfFame().Select(l => l.Trim()));
	}
}
