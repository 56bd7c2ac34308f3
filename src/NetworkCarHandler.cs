/*
 * Synchronises a multiplayer car over Photon. On the owning client the car's position, rotation
 * and velocities are streamed out, and a FinishedRace RPC is broadcast once when the level reaches
 * FINISHED. On other clients the copy loses its driving, audio and wheel components, and each
 * physics step eases it toward the last received state and spins its wheels to match its speed.
 * FinishedRace records the first winner, builds a per-player result string and, on the master
 * client, posts it to a score server.
 */
using UnityEngine;
using System.Collections;

public class NetworkCarHandler : Photon.MonoBehaviour 
{
	[Header("Debugging")]
	public GameObject fakeCarNetworkPositionPrefab;
	private GameObject fakeCarNetworkPositionObject;
	[Header("Wheels")]
	public Transform wheelFR;
	public Transform wheelFL;
	public Transform wheelRR;
	public Transform wheelRL;
	[Header("GUI")]
	public GameObject uiRemotePlayerIndicator;
	/// <summary>
	/// These fields hold the last state read from the stream (network*) and the interpolated values
	/// applied to the remote body (actual*).
	/// </summary>
	private Quaternion networkRotation = Quaternion.identity;
	private Quaternion actualRotation = Quaternion.identity;
	private Vector3 networkPosition;
	private Vector3 networkAngularVelocity;
	private Vector3 networkVelocity;
	private Vector3 actualPosition;
	private Vector3 actualAngularVelocity;
	private Vector3 actualVelocity;
	private Rigidbody myRigidBody;
	private float lastSynchronizationTime = 0f;
	private float syncDelay = 0f;
	private float syncTime = 0f;
	/// <summary>
	/// Result string built by FinishedRace and posted by SetScore.
	/// </summary>
	private string playerMatchOutComeData = string.Empty;
	/// <summary>
	/// Wheel meshes spin about their local X axis.
	/// </summary>
	private Vector3 rotationAxis = new Vector3(1,0,0);
	/// <summary>
	/// Adaptive easing rate, raised or lowered in FixedUpdate and kept between 0.01 and 2.
	/// </summary>
	public float lerpSmoothness=1.0f;
	private Vector3 localRigidbodyVelocity;
	private Vector3 differencePositionActualVSNetwork;
	private bool isBreakLightsOn;

	
	
	// Use this for initialization
	void Start () 
	{
		PhotonNetwork.sendRate=30;
		PhotonNetwork.sendRateOnSerialize=30;
		Utils.DebugLog("PhotonNetwork.sendRate= "+PhotonNetwork.sendRate);
		Utils.DebugLog("PhotonNetwork.sendRateOnSerialize= "+PhotonNetwork.sendRateOnSerialize);

		Utils.DebugLog("GameGlobals.gameType is "+GameGlobals.gameType);
		// Outside multiplayer, or in the main menu, the component disables itself before any other
		// setup.
		if(GameGlobals.gameType!=GameTypes.GAMETYPE_MULTIPLAYER || Application.loadedLevelName == "MainMenu")
				
		{
			this.enabled=false;
			return;
		}
		myRigidBody = gameObject.GetComponent<Rigidbody>();
		// Remote copies are moved only by network data, so gravity, wheel colliders and local
		// control, effects and audio are switched off.
		if(!photonView.isMine)
		{
			gameObject.tag = "NetworkCar";
			myRigidBody.useGravity=false;
			gameObject.GetComponent<EVP.VehicleController>().enabled = false;
			gameObject.GetComponent<EVP.VehicleStandardInputFK>().enabled = false;
			gameObject.GetComponent<EVP.VehicleTireEffects>().enabled = false;
			gameObject.GetComponent<EVP.VehicleAudio>().enabled = false;
			foreach(WheelCollider wheelCollider in gameObject.GetComponentsInChildren<WheelCollider>())
			{
				wheelCollider.enabled=false;
	
			}
			// Seeding the network state with the spawn pose keeps the car in place until the first
			// update arrives.
			networkPosition = transform.position;
			networkRotation = transform.rotation;
			actualPosition = transform.position;
			actualRotation = transform.rotation;

			//Instantiating indicator on remote player!
			//SECTION
			GameObject uiRemotePlayerIndicatorObject = NGUITools.AddChild(GameObject.Find("InGameHUDPanel"),uiRemotePlayerIndicator);
			uiRemotePlayerIndicatorObject.GetComponent<InGameOnlinePlayerIndicatorHandler>().target=transform;
			//END SECTION
			//Setting remote player car color
			//SECTION
			string colorHex=string.Empty;
			// colorHex stays empty when the owner has no CarColor property.
			foreach (System.Collections.DictionaryEntry pair in photonView.owner.customProperties)
			{
				if(pair.Key.ToString()=="CarColor")
				{
					colorHex=pair.Value.ToString();



				}			

			}		
			gameObject.SendMessage("SetColor",Utils.HexToColor(colorHex));
			//END SECTION
			
			
			
		}
		
	}
	
	// Update is called once per frame
	void FixedUpdate () 
	{
		#region own car
		if(photonView.isMine)
		{
			// isFinishedCommandSent limits the broadcast to one; FinishedRace also sets it, so a
			// finish received from another car stops this client from sending its own.
			if(GameGlobals.gameType==GameTypes.GAMETYPE_MULTIPLAYER && GameGlobals.levelState==GameGlobalsLevelState.FINISHED && !GameGlobals.isFinishedCommandSent)
			{
				photonView.RPC("FinishedRace",PhotonTargets.All,PlayerPrefs.GetString("playerUniqueID"));
				GameGlobals.isFinishedCommandSent=true;


			}
		}
		#endregion
		#region other cars
		else
		{
			// A non-owned copy that is still tagged Player is left alone.
			if(gameObject.tag=="Player")
			{
				return;
			}

			if(fakeCarNetworkPositionObject!=null)
			{
				fakeCarNetworkPositionObject.transform.position=networkPosition;
				fakeCarNetworkPositionObject.transform.rotation=networkRotation;
			}

			

			// Each step moves a fraction of Time.deltaTime × lerpSmoothness toward the network
			// state; with a 0.02 s step and a smoothness of 1, that is 2%.
			actualRotation = Quaternion.Lerp (transform.rotation, networkRotation, Time.deltaTime * lerpSmoothness);			
			actualVelocity = Vector3.Lerp (myRigidBody.velocity, networkVelocity, Time.deltaTime * lerpSmoothness);
			actualAngularVelocity = Vector3.Lerp(myRigidBody.angularVelocity,networkAngularVelocity,Time.deltaTime*lerpSmoothness);
			myRigidBody.velocity = actualVelocity;
			myRigidBody.angularVelocity=actualAngularVelocity;
			myRigidBody.MoveRotation(actualRotation);


			actualPosition = Vector3.Lerp(transform.position, networkPosition, Time.deltaTime * lerpSmoothness);
			differencePositionActualVSNetwork=networkPosition-transform.position;
			myRigidBody.MovePosition(actualPosition);

			

			// A gap above 0.05 units (0.0025 squared) raises the rate by 0.01 per step; otherwise
			// the rate falls. For example, starting from 1, it reaches the cap of 2 after 100
			// lagging steps.
			if(differencePositionActualVSNetwork.sqrMagnitude>0.0025f)
			{
				lerpSmoothness+=0.01f;
			}
			else
			{
				lerpSmoothness-= 0.01f;
			}
			lerpSmoothness= Mathf.Clamp(lerpSmoothness,0.01f,2.0f);
			float wheelDirection;
			// The spin angle is speed × 150 × step, negated when local forward velocity is not
			// positive; for example, 10 units/s over a 0.02 s step turns each wheel 30 degrees.
			if(myRigidBody.velocity.sqrMagnitude>0)
			{
				localRigidbodyVelocity = transform.InverseTransformDirection(myRigidBody.velocity);
				if(localRigidbodyVelocity.z>0)
				{
					wheelDirection=1;
				}
				else
				{
					wheelDirection= -1;
				}
				float rotationAngle=wheelDirection*myRigidBody.velocity.magnitude*150*Time.deltaTime;
				wheelFR.Rotate(rotationAxis,rotationAngle);
				wheelFL.Rotate(rotationAxis,rotationAngle);
				wheelRR.Rotate(rotationAxis,rotationAngle);
				wheelRL.Rotate(rotationAxis,rotationAngle);
			}
		}
		#endregion
		
	}
	
	/// <summary>
	/// Returns the body to physics control.
	/// </summary>
	void ChangeToNonKinematic()
	{
		myRigidBody.isKinematic=false;
	}
	
	
	[PunRPC]
	public void FinishedRace(string winnerUniquePlayerID)
	{
		Utils.DebugLog("RPC FinishedRace received. Tag:"+gameObject.tag);
		// Only the first finish counts: a player finishing a moment later does not replace the winner.
		if(GameGlobals.multiplayerWinnerUniqueID.Length > 0)
		{
			return;
		}
		Utils.DebugLog("RPC first time received");

		// Sets the finished state locally whether or not this client crossed the line.
		GameGlobals.multiplayerWinnerUniqueID=winnerUniquePlayerID;
		Utils.DebugLog("Winner: "+winnerUniquePlayerID);
		Utils.DebugLog("This id: "+PlayerPrefs.GetString("playerUniqueID"));
		GameGlobals.isFinishedCommandSent=true;
		GameGlobals.levelState=GameGlobalsLevelState.FINISHED;
		playerMatchOutComeData=string.Empty;


		// Each player adds one |playerName=…;playerUniqueID=…;playerPoints=…;countryCode=…|
		// segment. The winner, matched by the UniqueID property, gets 2 points and every other
		// player gets -1; missing properties stay empty.
		for(int i=0; i<PhotonNetwork.playerList.Length;i++)
		{
			 string playerName=PhotonNetwork.playerList[i].name;
			 string playerCountryCode=string.Empty;
			 string playerUniqueID=string.Empty;
			 string carName=string.Empty;
			 int playerPoints=0;
			foreach (System.Collections.DictionaryEntry pair in PhotonNetwork.playerList[i].customProperties )
			{
				if(pair.Key.ToString()=="CountryCode")
				{
					playerCountryCode=pair. Value.ToString();									
					
				}
				else if(pair.Key.ToString()=="UniqueID")
				{
					playerUniqueID=pair. Value.ToString();									
					
				}
				else if(pair.Key.ToString()=="CarName")
				{
					
					carName=pair. Value.ToString();

					
					
				}
			}
			if(winnerUniquePlayerID==playerUniqueID)
			{
				playerPoints=2;
				GameGlobals.multiplayerWinnerName=playerName;
				GameGlobals.multiplayerWinnerCountry=playerCountryCode;
				
			}
			else
			{
				playerPoints=-1;
				
				
				
			}
			playerMatchOutComeData+="|playerName="+playerName+";"+"playerUniqueID="+playerUniqueID+";"+"playerPoints="+playerPoints+";"+"countryCode="+playerCountryCode+"|";
			
			
		}
		// Only the master client posts, and isMultiplayerResultsSent limits it to one post.
		if(PhotonNetwork.isMasterClient && !GameGlobals.isMultiplayerResultsSent)
		{
			Utils.DebugLog("Race over, I am master client!");
			Utils.DebugLog("Asking my player to report score");
			GameGlobals.isMultiplayerResultsSent=true;
			StartCoroutine("SetScore");
		}
		
	}
	/// <summary>
	/// Writes and reads must stay in the same order: position, rotation, angular velocity,
	/// velocity. Only a Player-tagged car writes, and only a non-Player copy reads.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream photonStream, PhotonMessageInfo photonMessageInfo)
	{	
		if(Application.loadedLevelName=="MainMenu")
			return;
		if(photonStream.isWriting)
		{
			
			if(gameObject.tag=="Player")
			{
				
				photonStream.SendNext(transform.position);
				photonStream.SendNext(transform.rotation);
				photonStream.SendNext(myRigidBody.angularVelocity);
				photonStream.SendNext(myRigidBody.velocity);		
			}			

			

			
		}
		else
		{
			
			if(gameObject.tag!="Player")
			{
				networkPosition = (Vector3)photonStream.ReceiveNext();
				networkRotation = (Quaternion)photonStream.ReceiveNext();
				networkAngularVelocity= (Vector3)photonStream.ReceiveNext();
				networkVelocity= (Vector3)photonStream.ReceiveNext();

				
			}

		}
	
	}
	
	/// <summary>
	/// Posts gameName and the result string as a form, adding a random 0–9999 query value so each
	/// request URL differs, then logs either the reply or the error.
	/// </summary>
	IEnumerator SetScore()  
	{
		Utils.DebugLog("SetScore started!");
		Utils.DebugLog("Score reported: "+playerMatchOutComeData);
		WWWForm form = new WWWForm();
		form.AddField("gameName", GameGlobals.gameName);
		form.AddField("data", playerMatchOutComeData);
		WWW wwwRequest = new WWW("http://www.scores.example/API_General.asmx/SetRankDataAddative?randValue="+Random.Range(0,10000), form);
		yield return wwwRequest;
		if (string.IsNullOrEmpty(wwwRequest.error))
		{
			Utils.DebugLog("WWW Set score multiplayer Result:"+wwwRequest.text);
			
		}
		else
		{	
			Utils.DebugLogError("WWW Set score multiplayer Result:"+wwwRequest.error);
			
		}
		
		
		
	}
}
