/*
 * Spawns endless-mode terrain ahead of the player. Whenever the car's z passes nextSpawnPositionZ,
 * a random prefab is placed 300 units beyond the last block, and both markers advance by 300. The
 * first block therefore appears at z 900 once the car passes z 0.
 */
using UnityEngine;

public class SpawnTerrainBlocksEndless : MonoBehaviour {

	public GameObject[] terrainBlocksPrefabs;
	
	private float lastSpawnedPositionZ = 600;
	private float nextSpawnPositionZ = 0;
	
	private GameObject playerCar;
		
	void Start()
	{
		if (GameGlobals.gameType != GameTypes.GAMETYPE_ENDLESS)
		{
			Utils.DebugLog("GameMode: " + GameGlobals.gameType + " will not use AI cars endless cars, destroying this!");
			Destroy(this);
		}
	}
	
	void Update()
	{
		if (playerCar == null)
		{
			playerCar = GameObject.FindGameObjectWithTag("Player");
		}
		else
		{
	        if (playerCar.transform.position.z > nextSpawnPositionZ) 
	        {
				GameObject newObject = (GameObject)Instantiate(terrainBlocksPrefabs[Random.Range(0, terrainBlocksPrefabs.Length)], new Vector3(0,0,lastSpawnedPositionZ + 300), Quaternion.identity);
				
				lastSpawnedPositionZ += 300;
				nextSpawnPositionZ += 300;
			}
		}
	}
	
	private void SpawnNextBlock()
	{
		
	}
}
