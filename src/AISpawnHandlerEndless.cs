/*
 * Keeps AI traffic moving in endless mode by spawning pooled cars 300 units ahead of the player on
 * fixed x lanes. Start builds an inactive pool, and Update spawns once per pooled car as a
 * warm-up, then one car at a time on a timer. Each spawn picks a random lane root and its driving
 * direction and adds a lane offset. It places a car only if IsPositionOkToSpawnAt finds no active
 * car close by, and it sets the lane root and direction directly on AI_BasicCar. AICarDestroyed
 * lowers the active count.
 */
using UnityEngine;

public class AISpawnHandlerEndless : MonoBehaviour {

    /// <summary>
    /// Holds the x positions of lane roots; aiRootsDrivingDirection is read with the same index, so
    /// it needs at least as many entries.
    /// </summary>
    public float[] aiPathRoots;

    public bool[] aiRootsDrivingDirection;

    public GameObject[] aiCarsToUse;

    private GameObject[] aiCarPool;

    private GameObject playerGameObject;

    private int numberOfAICarsToUse;

    private int activeAIcars = 0;

    private int warmUpState = -1; // startup warmup

    private float timeLastSpawnedAIcar = 0;

    private Vector3 spawnPosition;


    void Start () {

        if (GameGlobals.gameType != GameTypes.GAMETYPE_ENDLESS)
        {
            Utils.DebugLog("GameMode: " + GameGlobals.gameType + " will not use AI cars endless cars, destroying this!");
            Destroy(this);
            // Returning here means the pool is never built in other modes, and Update does nothing
            // because aiCarPool stays null.
            return;
        }
        playerGameObject = GameObject.FindGameObjectWithTag("Player");
        numberOfAICarsToUse = GameGlobals.aiNumberOfCarsToSpawn;

        {
            

            aiCarPool = new GameObject[numberOfAICarsToUse];

            for (int i = 0; i < numberOfAICarsToUse; i++)
            {
                int randomCar = Random.Range(0, aiCarsToUse.Length);
                
                GameObject carSpawned = (GameObject)(Instantiate(aiCarsToUse[randomCar], new Vector3(10 * i, 1, 10000.0f), Quaternion.identity));
                carSpawned.SetActive(false);
                carSpawned.tag = "AICar_Available";

                aiCarPool[i] = carSpawned;

                Utils.DebugLog("Created AI car");
            }
        }
	}
	
	// Update is called once per frame
	void Update () {

		if(!GameGlobals.isMainMenuActive && aiCarPool != null)
        {
            if (warmUpState == -1 && GameGlobals.bUseAIWarmup)
            {
                Utils.DebugLog("AI Warmup");
                for (int i = 0; i < aiCarPool.Length; i++)
                {
                    SpawnAIcar();
                }
                warmUpState++;
            }
            else
            {

                // After warm-up a car spawns only when aiSpawnRate seconds have passed and the
                // active count is below the pool size minus one.
                if ((Time.time - timeLastSpawnedAIcar) > GameGlobals.aiSpawnRate && activeAIcars < (aiCarPool.Length - 1))
                {
                    SpawnAIcar();
                    warmUpState++;
                }
            }

        }
	}

    void SpawnAIcar()
    {
        float minDistance = GameGlobals.aiMinSpawnDistanceSqr;

        if (warmUpState == -1)
        {
            minDistance = 15.0f * 15.0f;
        }

        bool forwardsDirection = true;

        foreach (GameObject obj in aiCarPool)
        {
            if (obj.tag == "AICar_Available")
            {
                //Recycle car
                obj.SetActive(true);

                float offset = 0;

                // Each available car picks its own random path, so if one spot is blocked the loop
                // moves on to the next available car with a new random lane.
                int randomPath = Random.Range(0, aiPathRoots.Length);

                float destinationX = aiPathRoots[randomPath];
                forwardsDirection = aiRootsDrivingDirection[randomPath];


                // Range excludes its upper bound, so with 3 lanes and a width of 4 the offset is
                // -4, 0 or 4 around the root.
                float laneOffset = ((Random.Range(0, GameGlobals.aiNumberOfLanes) -1) * GameGlobals.aiLaneWidth);
                float playerDistance = 300;

                spawnPosition.x = destinationX + laneOffset;
                spawnPosition.y = 0;
                // Cars appear 300 units ahead of the player on z, with y fixed at 0.
                spawnPosition.z = playerGameObject.transform.position.z + playerDistance + offset;

                if (IsPositionOkToSpawnAt(spawnPosition))
                {
                    obj.transform.position = spawnPosition;
                    if (forwardsDirection)
                    {
                        obj.transform.rotation = Quaternion.identity;
                    }
                    else
                    {
                        // Cars on reverse-direction roots are turned 180 degrees about y to face
                        // the player.
                        obj.transform.rotation = Quaternion.Euler(0, 180, 0);
                    }
                    obj.tag = "AICar";

                    obj.SendMessage("SetPlayerCar", playerGameObject);

                    obj.SendMessage("SetAISpawnHandler", this.gameObject);


                    AI_BasicCar aiCarRef = obj.GetComponent<AI_BasicCar>();

                    aiCarRef.endlessPathOffSet = destinationX;
                    aiCarRef.isDrivingForwardDirection = forwardsDirection;

                    aiCarRef.RestartAI();
                    // The spawn time and the active count change only when a car is actually
                    // placed.
                    timeLastSpawnedAIcar = Time.time;

                    activeAIcars++;

                    break;
                }

            
            }
        }
       
    }

    bool IsPositionOkToSpawnAt(Vector3 requestedSpawnPosition)
    {
        bool okToSpawn = true;

        for(int i =0; i<aiCarPool.Length;i++)
        {
            // Only cars tagged as driving can block a spot; available ones are ignored.
            if(aiCarPool[i].tag == "AICar")
            {
                // A spot is blocked when an active car is under 10 units away on z and under 3
                // on x.
                float deltaZPosition = Mathf.Abs(requestedSpawnPosition.z - aiCarPool[i].transform.position.z);

                if (deltaZPosition < 10.0f)
                {
                    float deltaXPosition = Mathf.Abs(requestedSpawnPosition.x - aiCarPool[i].transform.position.x);

                    if(deltaXPosition < 3.0f)
                    { 
                        okToSpawn = false;
                        break;
                    }
                }
            }
        }

        return okToSpawn;
    }


    void AICarDestroyed()
    {
        if (activeAIcars > 0)
        {
            activeAIcars--;
        }
    }
}
