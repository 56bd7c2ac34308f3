/*
 * Spawns the local player's selected car at this spawn point. In Awake, a point whose reversed
 * flag does not match the current mode destroys itself, so only matching points spawn cars. In
 * multiplayer, each client creates its own car through Photon and offsets it into a grid slot
 * based on its rank; offline, the prefab is loaded from Resources and instantiated directly.
 */
using UnityEngine;
using System;

public class PlayerSpawnHandler : MonoBehaviour 
{
	private Vector3 spawnPosition;
	public bool isReversedSpawnPoint=false;
	void Awake ()
	{
		
		if(GameGlobals.isPlayingReversedMode==true && isReversedSpawnPoint==false)
		{
			Destroy(gameObject);
		}
		if(GameGlobals.isPlayingReversedMode==false && isReversedSpawnPoint==true)
		{
			Destroy(gameObject);
		}
		
	}

	
	// Use this for initialization
	void Start () 
	{
		GameObject playerCarObject=null;
		spawnPosition=transform.position;

		if(GameGlobals.gameType==GameTypes.GAMETYPE_MULTIPLAYER)
		{

					
			if(!PhotonNetwork.isMasterClient)
			{
					
					
				// Non-master clients rank players by ID and take slots beside or behind the point;
				// for example, with IDs 4, 7 and 9, the local player with ID 9 gets index 2 and is
				// placed 8 units back.
				Array.Sort(PhotonNetwork.playerList,delegate(PhotonPlayer user1, PhotonPlayer user2){return user1.ID.CompareTo(user2.ID);});
				int myIndex=0;
				for(int i= 0;i<PhotonNetwork.playerList.Length;i++)
				{
					
					if(PhotonNetwork.playerList[i].isLocal)
					{
						myIndex=i;
						break;
					}

						
					
				}
									
				if(myIndex==1)
				{

					spawnPosition=transform.position+ transform.right*3 ;	


				}
				else if(myIndex==2)
				{

					spawnPosition=transform.position+ transform.forward*-8 ;	
					
				}
				else if(myIndex==3)
				{

					spawnPosition=transform.position+ transform.right*3+ transform.forward*-8 ;	
					
				}
				else if(myIndex==4)
				{

					spawnPosition=transform.position+ transform.forward*-8*2 ;	
					
				}
				else if(myIndex==5)
				{

					spawnPosition=transform.position+ transform.right*3+ transform.forward*-8*2 ;	
					
				}
				else
				{

					// An index of 0, or above 5, uses the same slot as index 1.
					spawnPosition=transform.position+ transform.right*3 ;	
				}
					

				
			}
			playerCarObject=PhotonNetwork.Instantiate(GetCarResourceName(), spawnPosition, transform.rotation, 0);
			if(Extensions.GetPhotonView(playerCarObject).isMine)
			{
				GameGlobals.playerCar = playerCarObject;

			}
		}
		
		else
		{

			playerCarObject=(GameObject)Instantiate(Resources.Load(GetCarResourceName(), typeof(GameObject)), spawnPosition, transform.rotation);	
			GameGlobals.playerCar = playerCarObject;
			
		}
		Utils.DebugLog("Player spawned at: "+transform.position);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	void  OnDrawGizmos ()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere (transform.position, 1);

	}

	private string GetCarResourceName()
	{
		// This name is used when no car has been selected.
		string carN= "EDY_MiniCooper";
		if(PlayerPrefs.HasKey("SelectedCar"))
		{
			carN=Cars.FriendlyCarNameToObjectName(PlayerPrefs.GetString("SelectedCar"));

		}
		return carN;
		
	}

}
