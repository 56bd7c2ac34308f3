using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using Xunit;

// Two players meet in the lobby, see the VS screen, race and get the result, through the relay (in-process).
// One player is this process through the example's scenes; the other speaks the relay's protocol over its own socket.
public class MultiplayerTests : IDisposable {
	PhotonRelayServer relay;
	GameServer server;
	readonly List<Peer> peers = new List<Peer>();

	// The other player: what the relay sends it is kept; it sends what the client stand-in would.
	class Peer {
		public readonly TcpClient tcp = new TcpClient();
		readonly List<string[]> got = new List<string[]>();
		public Peer(int port, string version) {
			tcp.Connect("127.0.0.1", port);
			new Thread(() => {
				try {
					StreamReader reader = new StreamReader(tcp.GetStream());
					string line;
					while((line = reader.ReadLine()) != null) { lock(got) got.Add(JsonSerializer.Deserialize<string[]>(line)); }
				} catch(Exception) {}
			}) { IsBackground = true }.Start();
			Send("hello", version);
		}
		public void Send(params string[] m) {
			byte[] b = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(m) + "\n");
			tcp.GetStream().Write(b, 0, b.Length);
		}
		// The first message of that kind (an RPC: of that method) received so far.
		public string[] Got(string kind, string method = null) {
			lock(got) return got.Find(m => m[0] == kind && (method == null || m[3] == method));
		}
	}

	Peer Bob(bool join = true, string version = null) {
		Peer p = new Peer(relay.Port, version ?? GameGlobals.gameNetworkVersion);
		peers.Add(p);
		p.Send("me", "Bob", JsonSerializer.Serialize(new[] { "CountryCode", "sDE", "UniqueID", "sbob", "CarName", "sSTOOGE", "CarColor", "sFF0000" }));
		p.Send(join ? "joinrandom" : "create", "BobsRoom", "6");
		return p;
	}

	void Fresh() {
		TestKit.Fresh();
		GameGlobals.gameType = 0; GameGlobals.levelState = 0; GameGlobals.isPlayingReversedMode = false; GameGlobals.playerAcceptedMuliplayerChallenge = false;
		GameGlobals.isPlayerInLobby = false; GameGlobals.multiplayerWinnerName = ""; GameGlobals.multiplayerWinnerCountry = "";
		PlayerPrefs.SetString("playerName", "Alice");
		PlayerPrefs.SetString("playerUniqueID", "alice");
		relay = new PhotonRelayServer(0);
		relay.Start();
		PhotonNetwork.relayAddress = "127.0.0.1:" + relay.Port;
		server = new GameServer(0, null, "SE");
		server.Start();
		WWW.serverOverride = "http://127.0.0.1:" + server.Port;
		EngineHost.LoadScene("MainMenu");
		TestKit.Play("wait 1", "click Play", "click Multiplayer");
	}

	public void Dispose() {
		PhotonNetwork.Disconnect();
		foreach(Peer p in peers) p.tcp.Close();
		relay.Stop();
		server.Stop();
	}

	// Runs frames (many times faster than real time: the relay is local) until the condition holds; false after 20 s.
	static bool Until(Func<bool> done) {
		for(DateTime end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end; Thread.Sleep(2)) {
			if(done()) return true;
			EngineHost.Frame();
		}
		return false;
	}

	static string Text(string name) {
		GameObject go = Host.FindActive(name);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static NetworkLobbyHandler Lobby() { return UnityEngine.Object.FindObjectsOfType<NetworkLobbyHandler>()[0]; }

	[Fact]
	public void TwoPlayersMeetRaceAndTheFirstHomeWins() {
		Fresh();
		Host.Click("Connect");
		Assert.Equal("CONNECTING", Text("ConnectionStatus"));
		Assert.True(Until(() => Text("ConnectionStatus").StartsWith("SEARCHING FOR RACE 00:0")));

		Peer bob = Bob();
		Assert.True(Until(() => Text("CountDown") == "Race starts in 9"));
		string[] joined = bob.Got("joined");
		Assert.Equal(new[] { "joined", "2", "1", "Alice" }, joined[..4]);
		Assert.Contains("\"CarColor\",\"sFFFFFF\"", joined[4]);
		NetworkLobbyHandler lobby = Lobby();
		Assert.Equal("Bob", lobby.player2.GetComponentInChildren<UILabel>().text);
		Assert.Equal("de", lobby.player2CountryFlag.spriteName);
		Assert.Equal("OPEN SLOT", lobby.player3.GetComponentInChildren<UILabel>().text);

		// The master's countdown ends in LoadLevel to all; Bob's car is made before this side has the track.
		Assert.True(Until(() => bob.Got("rpc", "LoadLevel") != null));
		string level = bob.Got("rpc", "LoadLevel")[4].Substring(1);
		Assert.Contains(level, Levels.multiplayerLevelNames);
		bob.Send("inst", Cars.FriendlyCarNameToObjectName("STOOGE"), "200001", "v3,0,-15", "q0,0,0,1", level);
		Assert.True(Until(() => GameObject.FindGameObjectWithTag("NetworkCar") != null && Text("Name") == "Bob"));
		Assert.Equal(level, Application.loadedLevelName);
		Assert.Equal("v0,0,-15", bob.Got("inst")[4]);
		Assert.StartsWith("PING ", Text("Ping"));
		bob.Send("ser", "200001", "", "v3,0,30", "q0,0,0,1", "v0,0,0", "v0,0,10");
		Assert.True(Until(() => GameObject.FindGameObjectWithTag("NetworkCar").transform.position.z > 0f));
		TestKit.Play("click Menu");
		Assert.False(Host.FindActive("Restart").GetComponent<UIButton>().isEnabled);
		TestKit.Play("click Resume");

		for(int i = 0; i < 20 && GameGlobals.levelState != 2; i++) TestKit.Play("place");
		Assert.True(Until(() => Text("Won Lost") == "You WON" && Text("Rank") == "RANK: 1"));
		Assert.Equal("salice", bob.Got("rpc", "FinishedRace")[4]);
		// The master posted both players' points: Bob ranks behind.
		WWWForm form = new WWWForm();
		form.AddField("gameName", GameGlobals.gameName);
		form.AddField("playerUniqueID", "bob");
		WWW rank = new WWW("http://scores.example/API_General.asmx/GetRank", form);
		Assert.True(rank.isDone);
		Assert.Equal("rank=2|playerCount=2", rank.text);

		TestKit.Play("click Race Again");
		Assert.True(Until(() => Text("ConnectionStatus") != null && Text("ConnectionStatus").StartsWith("SEARCHING FOR RACE")));
	}

	[Fact]
	public void TheSecondPlayerStartsTheRaceWhenTheMasterNeverDoes() {
		Fresh();
		Peer bob = Bob(false);
		Assert.True(Until(() => bob.Got("joined") != null));
		Peer other = Bob(true, "T0");
		Assert.True(Until(() => other.Got("joinfailed") != null));

		TestKit.Play("click Connect");
		Assert.True(Until(() => Text("CountDown") == "Race starts soon!"));
		Assert.Equal("Bob", Lobby().player1.GetComponentInChildren<UILabel>().text);
		float joinedAt = Time.time;
		Assert.True(Until(() => bob.Got("rpc", "LoadLevel") != null));
		Assert.InRange(Time.time - joinedAt, 19.9f, 21f);
		Assert.True(Until(() => bob.Got("inst") != null));
		// The second slot spawns three metres to the right of the spawn point; the started room takes no one else.
		Assert.Equal("v3,0,-15", bob.Got("inst")[4]);
		Peer late = Bob();
		Assert.True(Until(() => late.Got("joinfailed") != null));
		// A player who leaves mid-race takes the car it made with it.
		bob.Send("inst", Cars.FriendlyCarNameToObjectName("STOOGE"), "100001", "v0,0,-15", "q0,0,0,1", Application.loadedLevelName);
		Assert.True(Until(() => GameObject.FindGameObjectWithTag("NetworkCar") != null));
		bob.tcp.Close();
		Assert.True(Until(() => GameObject.FindGameObjectWithTag("NetworkCar") == null));
	}
}
