/*
 * Fills the lobby panel and prepares the car prefabs for online races. Lobby starts from the
 * handler, panels and status label that MainMenu already made, and adds a connect panel that takes
 * the status label. It gathers the connect, disconnect and invite buttons under MainButtons, moves
 * the panel's Back button in with them, builds six player slots on the VS panel, and then calls
 * OnlineCars. OnlineCars gives each car prefab's NetworkCarHandler an inactive name-tag prefab and
 * registers the prefab again under its object name.
 */
using UnityEngine;
using static SceneKit;

// The online race: the lobby and VS screen in the main menu, met through the multiplayer relay (PHOTON_RELAY).
public static partial class Scenes {
	/// <summary>
	/// These are the only sprite names in each atlas that Flags builds, for both the lobby slots
	/// and the in-race name tag.
	/// </summary>
	static readonly string[] flagSprites = { "se", "us", "gb", "de", "fr", "es", "it", "nl", "no", "dk", "fi", "pl", "br", "in", "jp", "ru", "ca", "au" };

	static UIAtlas Flags(GameObject parent) {
		UIAtlas atlas = Add<UIAtlas>(parent, "Flags");
		atlas.spriteNames.AddRange(flagSprites);
		return atlas;
	}

	static partial void Lobby(GameObject panel, MainMenuGUIHandler menu) {
		NetworkLobbyHandler lobby = menu.networkLobbyHandler;
		// Back goes with the buttons the VS screen hides.
		Transform back = null;
		foreach(Transform t in panel.transform) {
			if(t.name == "Back") {
				back = t;
			}
		}
		UIAtlas flags = Flags(panel);
		lobby.uiPanelConnect = Add<UIPanel>(panel, "ConnectPanel");
		lobby.uiLabelConnectionStatusBig.transform.parent = lobby.uiPanelConnect.transform;
		lobby.mainButtons = Child(panel, "MainButtons");
		lobby.uiButtonConnect = Button(lobby.mainButtons, "Connect", lobby.Connect).GetComponent<UIButton>();
		lobby.uiButtonDisconnect = Button(lobby.mainButtons, "Disconnect", lobby.Disconnect).GetComponent<UIButton>();
		lobby.uiButtonDisconnect.gameObject.SetActive(false);
		Button(lobby.mainButtons, "InviteTwitter", lobby.OnAddFriendsTwitterClicked);
		Button(lobby.mainButtons, "InviteEmail", lobby.OnAddFriendsEmailClicked);
		back.parent = lobby.mainButtons.transform;

		GameObject vs = lobby.uiPanelVS.gameObject;
		GameObject[] slots = new GameObject[6];
		UISprite[] slotFlags = new UISprite[6];
		// Six slots, Player1 to Player6, each with an "OPEN SLOT" name and a hidden flag.
		for(int i = 0; i < 6; i++) {
			slots[i] = Child(vs, "Player" + (i + 1));
			Label(slots[i], "Name", "OPEN SLOT");
			slotFlags[i] = Add<UISprite>(slots[i], "Flag", false);
			slotFlags[i].atlas = flags;
		}
		lobby.player1 = slots[0]; lobby.player1CountryFlag = slotFlags[0];
		lobby.player2 = slots[1]; lobby.player2CountryFlag = slotFlags[1];
		lobby.player3 = slots[2]; lobby.player3CountryFlag = slotFlags[2];
		lobby.player4 = slots[3]; lobby.player4CountryFlag = slotFlags[3];
		lobby.player5 = slots[4]; lobby.player5CountryFlag = slotFlags[4];
		lobby.player6 = slots[5]; lobby.player6CountryFlag = slotFlags[5];
		lobby.uiLabelCountDown = Label(vs, "CountDown", "");
		Label(lobby.uiPanelLoading.gameObject, "Loading", "LOADING RACE...");
		OnlineCars();
	}

	// The car prefabs get what an opponent's copy uses: wheels to turn and the name tag prefab (name, flag) for the HUD.
	static void OnlineCars() {
		// CarPrefabs runs first so that the car prefabs can be loaded by name below; the tag stays
		// inactive and is registered as a prefab.
		CarPrefabs();
		GameObject tag = new GameObject("Online Player Indicator");
		tag.SetActive(false);
		tag.AddComponent<UIWidget>();
		tag.AddComponent<InGameOnlinePlayerIndicatorHandler>();
		Add<UILabel>(tag, "Name");
		Add<UISprite>(tag, "Flag").atlas = Flags(tag);
		Resources.Register("Online Player Indicator", tag);
		foreach(string car in carNames) {
			string name = Cars.FriendlyCarNameToObjectName(car);
			NetworkCarHandler net = ((GameObject)Resources.Load(name)).GetComponent<NetworkCarHandler>();
			net.uiRemotePlayerIndicator = tag;
			Fill(net, "fakeCarNetworkPositionPrefab");
			Resources.Register(name, net.gameObject);
		}
	}
}
