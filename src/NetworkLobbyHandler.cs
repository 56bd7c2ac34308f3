/*
 * Runs the online race lobby through Photon callbacks. Connect (called from Start when a challenge
 * was accepted) connects with the project settings, OnJoinedLobby tries a random room, and
 * OnPhotonRandomJoinFailed creates a six-seat room and starts the search timer, the lobby reports
 * and the alert post. A non-master joiner switches to the VS panel at once and arms a 20-second
 * fallback. The master switches when another player connects and runs the countdown. At zero the
 * master closes the room and sends the LoadLevel RPC to everyone, and each client loads the named
 * level half a second later.
 */
using UnityEngine;
using System;
using System.Collections;

public class NetworkLobbyHandler : Photon.MonoBehaviour {

	public UILabel uiLabelConnectionStatusBig;

	/// <summary>
	/// Countdown start value. CountDown shows it, then lowers it by one each tick until it reaches
	/// zero, at which point the master sends the start command.
	/// </summary>
	int startCountDown=10;

	[Header ("Buttons")]
	public UIButton uiButtonConnect;
	public UIButton uiButtonDisconnect;

	[Header ("Panels")]
	public UIPanel uiPanelConnect;
	public UIPanel uiPanelVS;
	public UIPanel uiPanelLoading;

	[Header ("VS Screen Player elements")]
	public GameObject player1;
	public UISprite player1CountryFlag;
	public GameObject player2;
	public UISprite player2CountryFlag;
	public GameObject player3;
	public UISprite player3CountryFlag;
	public GameObject player4;
	public UISprite player4CountryFlag;
	public GameObject player5;
	public UISprite player5CountryFlag;
	public GameObject player6;
	public UISprite player6CountryFlag;

	[Header ("Label")]
	public UILabel uiLabelCountDown;

	[Header ("Other")]
	public GameObject mainButtons;

	string levelToLoad;
	/// <summary>
	/// Seconds spent searching. UpdateTextCounter advances it and OnConnectedToPhoton resets it to
	/// zero.
	/// </summary>
	int secondsCounter;

	/// <summary>
	/// Guards the InvokeRepeating in OnPhotonRandomJoinFailed so that repeated failed joins do not
	/// stack several search timers.
	/// </summary>
	bool isCounterStarted=false;

	/// <summary>
	/// Makes the master send the start command only once, even though CountDown keeps ticking after
	/// it reaches zero.
	/// </summary>
	bool isLevelStartTriggered=false;

	/// <summary>
	/// Set when either role enters the VS screen. For the master it stops a later player connect
	/// from starting a second countdown.
	/// </summary>
	public bool isStartCountDownStarted=false;

	/// <summary>
	/// Set when Connect has to drop an existing connection first. OnDisconnectedFromPhoton clears
	/// it and calls Connect again.
	/// </summary>
	bool isReconnectPending=false;


	// Use this for initialization
	void Start () {
		// The big status label stays hidden until Connect shows it. The challenge flag is cleared
		// after connecting so that coming back to this scene does not connect again by itself.
		uiLabelConnectionStatusBig.gameObject.SetActive (false);

		if (GameGlobals.playerAcceptedMuliplayerChallenge==true) {
			Connect ();
			GameGlobals.playerAcceptedMuliplayerChallenge=false;
		}
	}


	void UpdateTextCounter(){

		secondsCounter++;
		// Formats the elapsed time as minutes:seconds, e.g. 75 gives "01:15".
		uiLabelConnectionStatusBig.text = "SEARCHING FOR RACE " + (secondsCounter / 60).ToString ("00") + ":" + (secondsCounter % 60).ToString ("00");

		// A second line is picked by the band secondsCounter falls in, e.g. 84 adds the first
		// woodchuck line. A count that sits exactly on a band edge, such as 20, matches no branch,
		// so that tick shows only the timer.
		if (secondsCounter > 10 && secondsCounter < 20) {
			uiLabelConnectionStatusBig.text += "\nHold on while I fetch a player!";
		} else if (secondsCounter > 20 && secondsCounter<30) { 
			uiLabelConnectionStatusBig.text += "\nSit tight, this can take a minute";
		} else if (secondsCounter > 30 && secondsCounter<40) {
			uiLabelConnectionStatusBig.text += "\nTaking longer than expected :(";
		} else if (secondsCounter > 40 && secondsCounter<50) {
			uiLabelConnectionStatusBig.text += "\nDon't give up now! Just wait a bit more";
		} else if (secondsCounter > 50 && secondsCounter<60) {
			uiLabelConnectionStatusBig.text += "\nJust wait a bit more. Pretty please!";
		} else if (secondsCounter > 60 && secondsCounter<70) {
			uiLabelConnectionStatusBig.text += "\nSeriously wait a little bit more!";
		} else if (secondsCounter > 70 && secondsCounter<80) {
			uiLabelConnectionStatusBig.text += "\nI'll tell you a joke while you wait.";
		} else if (secondsCounter > 80 && secondsCounter<85) {
			uiLabelConnectionStatusBig.text += "\nHow much wood could a woodchuck chuck";
		} else if (secondsCounter > 85 && secondsCounter<90) {
			uiLabelConnectionStatusBig.text += "\nIf a woodchuck could chuck wood?";
		} else if (secondsCounter > 90 && secondsCounter<95) {
			uiLabelConnectionStatusBig.text += "\nAs much wood as a woodchuck could chuck";
		} else if (secondsCounter > 95 && secondsCounter<100) {
			uiLabelConnectionStatusBig.text += "\nIf a woodchuck could chuck wood.";
		} else if (secondsCounter > 100 && secondsCounter<105) {
			uiLabelConnectionStatusBig.text += "\nWhere are all the players?";
		} else if (secondsCounter > 105 && secondsCounter<110) {
			uiLabelConnectionStatusBig.text += "\nDid u ask friends to play this game?";
		} else if (secondsCounter > 110 && secondsCounter<115) {
			uiLabelConnectionStatusBig.text += "\nWell why didn't you?";
		} else if (secondsCounter > 120 && secondsCounter<125) {
			uiLabelConnectionStatusBig.text += "\nYou know you should!";
		} else if (secondsCounter > 125 && secondsCounter<129) {
			uiLabelConnectionStatusBig.text += "\nEven Hearthstone had wait times";
		} else if (secondsCounter > 129 && secondsCounter<135) {
			uiLabelConnectionStatusBig.text += "\nwhen it was new :)";
		} else if (secondsCounter > 135) {
			uiLabelConnectionStatusBig.text += "\nWe're still looking!";
		} 
	}

	void UpdateNamesAndFlags(){

		// All six slots are reset to open with their flags hidden before the current players are
		// filled in, so the slot of a player who left is cleared.
		player1.GetComponentInChildren<UILabel> ().text = "OPEN SLOT";
		player2.GetComponentInChildren<UILabel> ().text = "OPEN SLOT";
		player3.GetComponentInChildren<UILabel> ().text = "OPEN SLOT";
		player4.GetComponentInChildren<UILabel> ().text = "OPEN SLOT";
		player5.GetComponentInChildren<UILabel> ().text = "OPEN SLOT";
		player6.GetComponentInChildren<UILabel> ().text = "OPEN SLOT";


		player1CountryFlag.gameObject.SetActive (false);
		player2CountryFlag.gameObject.SetActive (false);
		player3CountryFlag.gameObject.SetActive (false);
		player4CountryFlag.gameObject.SetActive (false);
		player5CountryFlag.gameObject.SetActive (false);
		player6CountryFlag.gameObject.SetActive (false);

		//sort the players by ID so all players see the same results
		Array.Sort(PhotonNetwork.playerList, delegate(PhotonPlayer user1, PhotonPlayer user2)
			{
				return user1.ID.CompareTo(user2.ID);
			}
		);


		// Index i fills slot i+1 in the sorted order. Only the first six players get a slot, which
		// matches the room limit set in OnPhotonRandomJoinFailed.
		for (int i = 0; i<PhotonNetwork.playerList.Length;i++) {

			string tmpName = PhotonNetwork.playerList [i].name;

			string tmpCountryCode=string.Empty;
			string tmpPlayerUniqueID=string.Empty;
			string tmpPlayerCarName=string.Empty;

			// Reads the properties that each player set in OnConnectedToPhoton. A key that is
			// missing leaves its value as the empty string.
			foreach (System.Collections.DictionaryEntry pair in PhotonNetwork.playerList[i].customProperties)
			{
				if (pair.Key.ToString ()=="CountryCode") {tmpCountryCode=pair.Value.ToString ();}
				if (pair.Key.ToString ()=="UniqueID") {tmpPlayerUniqueID=pair.Value.ToString ();}
				if (pair.Key.ToString ()=="CarName") {tmpPlayerCarName=pair.Value.ToString ();}
			}


			if (i==0) { player1.GetComponentInChildren<UILabel> ().text = tmpName ;
				player1CountryFlag.gameObject.SetActive (true);
				// The flag is made visible first, then its sprite is set from the player's country
				// code.
				UpdateSpriteFlag (tmpCountryCode, ref player1CountryFlag);

			}
			else if (i==1) { player2.GetComponentInChildren<UILabel> ().text = tmpName;
				player2CountryFlag.gameObject.SetActive (true);
				UpdateSpriteFlag (tmpCountryCode, ref player2CountryFlag);
			}
			else if (i==2) { player3.GetComponentInChildren<UILabel> ().text = tmpName ;
				player3CountryFlag.gameObject.SetActive (true);
				UpdateSpriteFlag (tmpCountryCode, ref player3CountryFlag);
			}
			else if (i==3) { player4.GetComponentInChildren<UILabel> ().text = tmpName ;
				player4CountryFlag.gameObject.SetActive (true);
				UpdateSpriteFlag (tmpCountryCode, ref player4CountryFlag);
			}
			else if (i==4) { player5.GetComponentInChildren<UILabel> ().text = tmpName ;
				player5CountryFlag.gameObject.SetActive (true);
				UpdateSpriteFlag (tmpCountryCode, ref player5CountryFlag);
			}
			else if (i==5) { player6.GetComponentInChildren<UILabel> ().text = tmpName ;
				player6CountryFlag.gameObject.SetActive (true);
				UpdateSpriteFlag (tmpCountryCode, ref player6CountryFlag);
			}
		}
	}

	/// <summary>
	/// Lowercases the country code and uses it as a sprite name in the flag's atlas. If the atlas
	/// has no sprite by that name, a fixed default sprite is used instead.
	/// </summary>
	void UpdateSpriteFlag(string country, ref UISprite uiFlagSprite){


		Utils.DebugLog ("UpdateSpriteFlag called with country: " + country);

		country = country.ToLower ();

		if (uiFlagSprite.atlas.GetSprite (country) != null) {
			uiFlagSprite.spriteName = country;
		} 
		//missing country sprite, use the default flag instead
		else {
			uiFlagSprite.spriteName = "se";
		}

		Utils.DebugLog ("Sprite name: " + uiFlagSprite.spriteName);

	}

	public void OnAddFriendsTwitterClicked(){

		// Opens a prefilled share message with an escaped game link through the system URL
		// handler.
		Application.OpenURL("https://twitter.com/intent/tweet?text=I challenge you to an online race! Dare to accept or are u too chicken? &hashtags=TrafficRace3D2&url="+WWW.EscapeURL("https://goo.gl/2GzrWV"));
	}

	public void OnAddFriendsEmailClicked(){
		// The mailto has no recipient, so the user fills one in. Only the link is escaped here,
		// because the subject and body are already percent-encoded.
		Application.OpenURL("mailto:?subject=I%20challenge%20you%20to%20an%20online%20race!&body=Download%20Traffic%20Race%203D%202%20now!%20%20%20"+WWW.EscapeURL("https://goo.gl/2GzrWV"));
	}

	void OnJoinedLobby()
	{
		Utils.DebugLog("PUN: OnJoinedLobby");

		// If no open room is found, Photon calls OnPhotonRandomJoinFailed, which hosts a new room.
		PhotonNetwork.JoinRandomRoom ();
	}
		
	void OnPhotonRandomJoinFailed()
	{
		Utils.DebugLog("PUN: OnPhotonRandomJoinFailed");


		//Join random room faied, we must host one

		Utils.DebugLog("PUN: Create Room");


		// create a room with maxplayers 6
		RoomOptions roomOptions = new RoomOptions () { maxPlayers=6 };
		// The room name is the stored unique ID plus a random number from 0 to 9999, so a player
		// who hosts again gets a fresh name.
		PhotonNetwork.CreateRoom (PlayerPrefs.GetString("playerUniqueID")+UnityEngine.Random.Range(0,10000),roomOptions,null);


		uiLabelConnectionStatusBig.text = "SEARCHING FOR RACE";

		//count seconds spent searching
		if (isCounterStarted == false) {
			// First tick comes after one second, then once per second.
			InvokeRepeating ("UpdateTextCounter", 1f, 1f);
			isCounterStarted = true;
		}

		// Reports lobby presence at once and then every five seconds. The alert post is sent each
		// time this client has to host.
		InvokeRepeating ("ReportPlayerInLobby", 0, 5);

		StartCoroutine ("SendGameAlert");
	}

	void OnJoinedRoom()
	{
		// Also fires for the creator of the room. The creator is the master and stays on the
		// search screen until OnPhotonPlayerConnected.
		Utils.DebugLog("PUN: OnJoinedRoom");

		Utils.DebugLog("PlayerID: "+PhotonNetwork.player.ID);

		//if i'm not the masterclient, move on to waiting screen
		if (PhotonNetwork.isMasterClient == false) {

			uiPanelConnect.gameObject.SetActive (false);
			uiPanelVS.gameObject.SetActive (true);
			UpdateNamesAndFlags ();
			uiLabelCountDown.text="Race starts soon!";
			mainButtons.SetActive(false);
			// A non-master never runs CountDown. It waits for the LoadLevel RPC, or for
			// StuckChecker to fire.
			isStartCountDownStarted = true;


			//invoke a safety call for the master client in case the start run command gets lost
			Invoke("StuckChecker",20f);
		}

	}


	void OnPhotonPlayerDisconnected(PhotonPlayer otherPhotonPlayer)
	{
		Utils.DebugLog("PUN: OnPhotonPlayerDisconnected playerName:" + otherPhotonPlayer.name);


		// Rebuilds the slots from the remaining players. The sort by ID keeps the order the same
		// on every client.
		UpdateNamesAndFlags();
	}

	void OnPhotonPlayerConnected(PhotonPlayer otherPhotonPlayer)
	{
		Utils.DebugLog("PUN: OnPhotonPlayerConnected playerName:" + otherPhotonPlayer.name);




		//Begin countdown if im masterClient. This only executes the first time.
		if (PhotonNetwork.isMasterClient == true) {
			if (isStartCountDownStarted == false) {
				// Starts one second after the first other player arrives and then ticks once per
				// second.
				InvokeRepeating ("CountDown", 1, 1);
				uiPanelConnect.gameObject.SetActive (false);
				uiPanelVS.gameObject.SetActive (true);
				isCounterStarted = true;
				isStartCountDownStarted = true;

			}
			// The master refreshes the slots on every connect. Other clients refresh only on
			// joining and when a player disconnects.
			UpdateNamesAndFlags ();
		}
	}

	void CountDown(){

		// Starting from 10, tick 1 shows 10, tick 10 shows 1 and tick 11 shows 0. On tick 11 the
		// start is sent, about eleven seconds after the countdown begins.
		uiLabelCountDown.text = "Race starts in "+startCountDown.ToString ();
		mainButtons.gameObject.SetActive(false);

		//the master client sends the start command once. Normal clients just wait for the RPC
		if (isLevelStartTriggered == false && PhotonNetwork.isMasterClient == true && startCountDown <= 0) {
			SendStartLevelCommand ();
			isLevelStartTriggered = true;

		}

		// Keeps the value at zero, because the repeating invoke keeps running after the start.
		if (startCountDown > 0) {
			startCountDown--;
		}

	}

	void StuckChecker(){
		// Runs 20 seconds after a non-master joined, unless the scene change has already removed
		// this object. It sends the start from this client.
		Utils.DebugLogError ("Master client didn't send start, forcing start now!");

		SendStartLevelCommand ();

	}

	/// <summary>
	/// The RPC targets All, including the sender, so every client and the sender itself run
	/// LoadLevel with the same randomly picked level.
	/// </summary>
	void SendStartLevelCommand(){

		// close room so no more people will join


		PhotonNetwork.room.open = false;


		//select a random level
		photonView.RPC ("LoadLevel", PhotonTargets.All, Levels.multiplayerLevelNames[UnityEngine.Random.Range(0,Levels.multiplayerLevelNames.Length)]);
	}

	/// <summary>
	/// levelToLoad must already be set by the LoadLevel RPC before this runs.
	/// </summary>
	public void LoadLevelPhotonCommand(){
		//Loads the levelToLoad string

		GameGlobals.levelTotalNumberOfLaps=3;

		// Multiplayer races always use three laps and normal direction.
		GameGlobals.isPlayingReversedMode=false;
		GameGlobals.SetQuality ();
		PhotonNetwork.LoadLevel (levelToLoad);
	}



	void OnConnectedToPhoton(){

		Utils.DebugLog("PUN: Connected");

		// Swaps to the disconnect button while the connection is up.
		uiLabelConnectionStatusBig.text = "CONNECTED";
		uiButtonConnect.gameObject.SetActive (false);
		uiButtonDisconnect.gameObject.SetActive (true);

		//add custom player properties
		ExitGames.Client.Photon.Hashtable playerCustomProps = new ExitGames.Client.Photon.Hashtable();
		// These keys are read back by exact name in UpdateNamesAndFlags.
		playerCustomProps.Add("CountryCode", PlayerPrefs.GetString("CountryCode"));
		playerCustomProps.Add("UniqueID", PlayerPrefs.GetString("playerUniqueID"));
		playerCustomProps.Add("CarName", PlayerPrefs.GetString("SelectedCar"));

		// The car colour is stored per car under "<car>_color" as hex, which the other players'
		// NetworkCarHandler reads. When none is stored, white is used.
		string strCarColor=PlayerPrefs.GetString(PlayerPrefs.GetString("SelectedCar") + "_color");
		if (strCarColor.Length == 0) {strCarColor="FFFFFF";	}
		playerCustomProps.Add("CarColor", strCarColor);

		//add extra info to photonplayer
		PhotonNetwork.player.SetCustomProperties(playerCustomProps);


		//send my name to photon
		PhotonNetwork.player.name=PlayerPrefs.GetString("playerName");

		//reset timer so user doesn't get distracted by old numbers
		secondsCounter=0;

	}

	#region RPC commands

	[PunRPC]
	public void LoadLevel(string levelName){
		Utils.DebugLog("RPC LoadLevel: " + levelName);


		// Stores the name for LoadLevelPhotonCommand and shows the loading panel in place of the
		// VS screen.
		levelToLoad=levelName;
		uiPanelLoading.gameObject.SetActive (true);
		uiPanelVS.gameObject.SetActive (false);

		//load the level after a short delay
		Invoke("LoadLevelPhotonCommand", 0.5f);
	}

	#endregion

	public void Connect() {
		Utils.DebugLog("NetworkManager Connect");
		uiPanelConnect.gameObject.SetActive (true);
		uiLabelConnectionStatusBig.gameObject.SetActive (true);

		uiLabelConnectionStatusBig.text = "CONNECTING";

		// Limits Photon logging to errors.
		PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;

		// Drops any earlier connection so ConnectUsingSettings starts fresh. Disconnecting ends
		// later, so the new connection is made in OnDisconnectedFromPhoton.
		if (PhotonNetwork.connected) {
			isReconnectPending=true;
			PhotonNetwork.Disconnect();
			return;
		}

		// Photon matches players only when their version strings are equal, so clients with a
		// different network version never meet.
		PhotonNetwork.ConnectUsingSettings (GameGlobals.gameNetworkVersion);
		GameGlobals.isPlayerInLobby = true;
	}

	void OnDisconnectedFromPhoton() {
		// Only a disconnect started by Connect leads to a reconnect. Other disconnects just end
		// here.
		if (isReconnectPending) {
			isReconnectPending=false;
			Connect ();
		}
	}
		

	public void Disconnect() {
		Utils.DebugLog("NetworkManager Disconnect");
		// Records when the player stopped searching, after switching the UI back to the connect
		// state.
		PhotonNetwork.Disconnect();

		uiLabelConnectionStatusBig.gameObject.SetActive (false);
		uiButtonConnect.gameObject.SetActive (true);
		uiButtonDisconnect.gameObject.SetActive (false);
		GameGlobals.isPlayerInLobby = false;
		GameGlobals.timeStoppedLookingForMultiplayerGame = Time.time;

	}

	IEnumerator SendGameAlert() {
		// Posts a one-off summary of the local player's stats and progress. The response is only
		// awaited, not read.
		int numberOfCarsUnlocked=Cars.GetNumberOfCarsUnlocked ();

		WWWForm form = new WWWForm();
		form.AddField("gameName", GameGlobals.gameName);
		form.AddField("alertText", " GameAlert, version=" + GameGlobals.gameVersion + " network version=" + GameGlobals.gameNetworkVersion + ", Country=" + PlayerPrefs.GetString ("CountryCode") + ", Name=" + PlayerPrefs.GetString ("playerName") + ", Times played=" + PlayerPrefs.GetInt ("numberOfTimesPlayed") + ", Coins=" + PlayerPrefs.GetInt ("coins").ToString () + ", NumberOfCarsUnlocked=" + numberOfCarsUnlocked.ToString());

		// Post a request to an URL with our rich POST data; capture the result back into a WWW object.
		WWW wwwRequest = new WWW("http://api.example/API_General.asmx/SendEmailAlert?randValue="+UnityEngine.Random.Range(0,10000), form);

		// Wait until the download is done
		yield return wwwRequest;
	}

	void ReportPlayerInLobby(){
		// Posts only while connected. This runs every five seconds once hosting has begun.
		if (PhotonNetwork.connected == true) {
			StartCoroutine ("ReportPlayerInLobbyCo");
		}

	}

	IEnumerator ReportPlayerInLobbyCo() {

		Utils.DebugLog ("ReportPlayerInLobbyCo");


		WWWForm form = new WWWForm();
		form.AddField("gameName",GameGlobals.gameName);
		// The game name and network version identify which lobby this presence report counts for.
		form.AddField("networkVersion", GameGlobals.gameNetworkVersion);



		// Post a request to an URL with our rich POST data; capture the result back into a WWW object.
		WWW wwwRequest = new WWW("http://api.example/API_General.asmx/SetPlayerInLobby?randValue="+UnityEngine.Random.Range(0,10000), form);

		// Wait until the download is done
		yield return wwwRequest;


	}

}
