/*
 * Builds a pool of inactive AI cars and places them on waypoint paths near the player in
 * time-trial play. Start collects the child waypoints of each object tagged as a path root into
 * one array per path, then creates the pool far away at z 10000. Update calls SpawnAIcar once per
 * pooled car as a warm-up and later on a timer. Each spawn picks a random path and point, gives up
 * if the point is too near the player or another active car, and otherwise reactivates an
 * available car there. Cars report back through the AICarDestroyed message, which lowers the
 * active count.
 */
using UnityEngine;
using System;

public class AISpawnHandler : MonoBehaviour {

    public GameObject[] aiCarsToUse;
    public Camera activeCamera;

    private int numberOfAIPaths;
    private GameObject[] aiCarPool;
    private int activeAIcars = 0;

    /// <summary>
    /// At -1 no warm-up has run yet, and while it stays -1 SpawnAIcar uses a 15-unit minimum
    /// distance instead of the configured one.
    /// </summary>
    private int warmUpState = -1; // startup warmup

    private float timeLastSpawnedAIcar = 0;
    private int numberOfAICarsToUse;

    private GameObject playerGameObject;

    public Waypoint[][] wayPoints;

    private GameObject[] wayPointsRootObjects;

    private void Awake()
    {
    }
    // Use this for initialization
    void Start () {
        Utils.DebugLog("AI SpawnHandler Start");

        // Seeds Unity's random generator from the clock's millisecond, so car models and spawn
        // points differ between runs.
        UnityEngine.Random.seed = DateTime.Now.Millisecond;
        if(GameGlobals.gameType != GameTypes.GAMETYPE_TIMETRIAL)
        {
            Utils.DebugLog("GameMode: "+ GameGlobals.gameType + " will not use AI cars, destroying AISpawnHander");
            Destroy(this);
        }

        playerGameObject = GameObject.FindGameObjectWithTag("Player");
        numberOfAICarsToUse = GameGlobals.aiNumberOfCarsToSpawn;

        if (!GameGlobals.isMainMenuActive)
        {
            wayPointsRootObjects = GameObject.FindGameObjectsWithTag("AIWayPointRoot");

            if (wayPointsRootObjects.Length == 0)
            {
                Utils.DebugLogError("No AI Paths found!");
                Destroy(this);
                return;
            }

            numberOfAIPaths = wayPointsRootObjects.Length;

            wayPoints = new Waypoint[numberOfAIPaths][];

            for (int r = 0; r < numberOfAIPaths; r++)
            {
                // Row r holds the waypoints of path r in hierarchy order, and SpawnAIcar indexes
                // them by path and point.
                wayPoints[r] = wayPointsRootObjects[r].GetComponentsInChildren<Waypoint>();
            }

            aiCarPool = new GameObject[numberOfAICarsToUse];

            for (int i = 0; i < numberOfAICarsToUse; i++)
            {
                int randomCar = UnityEngine.Random.Range(0, aiCarsToUse.Length);
                // Each car starts inactive, 10 units apart on x and far from the track, and is
                // tagged available so SpawnAIcar can find it.
                GameObject carSpawnedRef = (GameObject)(Instantiate(aiCarsToUse[randomCar], new Vector3(10 * i, 1, 10000.0f), Quaternion.identity));
                carSpawnedRef.SetActive(false);
                carSpawnedRef.tag = "AICar_Available";
                aiCarPool[i] = carSpawnedRef;

                Utils.DebugLog("Created AI car");
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
        //Warmup - spawn all AICars straight away
        if (!GameGlobals.isMainMenuActive && aiCarPool != null)
        {
            if(warmUpState == -1 && GameGlobals.bUseAIWarmup)
            {

                Utils.DebugLog("AI Warmup");
                for(int i = 0; i< aiCarPool.Length; i++)
                {
                    SpawnAIcar();
                }
                warmUpState++;
            }else
            {
                // After warm-up a car spawns only when aiSpawnRate seconds have passed and the
                // active count is below the pool size minus one; with 5 pooled cars, spawning
                // stops here once 4 are active.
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
        if(playerGameObject == null)
        {
            return;
        }
        float minDistance = GameGlobals.aiMinSpawnDistanceSqr;
        if (warmUpState == -1)
        {
            minDistance = 15.0f * 15.0f;
        }

            int randomPathToUse = UnityEngine.Random.Range(0, numberOfAIPaths);

            // Integer Range excludes its upper bound, so the start index runs from 1 to Length-1
            // and is never waypoint 0.
            int startPoint = UnityEngine.Random.Range(1, wayPoints[randomPathToUse].Length);
        
        Vector3 fromPlayerToPathPoint = playerGameObject.transform.position - wayPoints[randomPathToUse][startPoint].position;
        
        if(fromPlayerToPathPoint.sqrMagnitude < minDistance)
        {
            // A rejected attempt leaves the spawn time unchanged, so Update tries again next
            // frame.
            return;
        }
        
        for(int ii = 0; ii < aiCarPool.Length; ii++)
        {
            if(aiCarPool[ii].gameObject.activeInHierarchy)
            {
                Vector3 distanceToWaypoint = (wayPoints[randomPathToUse][startPoint].position - aiCarPool[ii].gameObject.transform.position);
                
                // Any active car within 20 units of the chosen waypoint blocks this spawn.
                if (distanceToWaypoint.sqrMagnitude < 20.0f*20.0f)
                {
                    return;
                }
            }
        }
        foreach (GameObject obj in aiCarPool)
        {
            if (obj.tag == "AICar_Available")
            {
                //Recycle car
                obj.SetActive(true);
                obj.transform.position = wayPoints[randomPathToUse][startPoint].position;
                Vector3 lookPosition = Vector3.zero;
                // Points the car at the next waypoint; with 6 waypoints, start 3 looks at waypoint
                // 4, but start 4 or 5 looks at waypoint 0.
                if (startPoint + 1 < wayPoints[randomPathToUse].Length - 1)
                {
                    lookPosition = wayPoints[randomPathToUse][startPoint + 1].position;
                }
                else
                {
                    lookPosition = wayPoints[randomPathToUse][0].position;
                }
                
                obj.transform.LookAt(lookPosition);
                obj.tag = "AICar";

                // SendMessage reaches every component on the car and passes the player, this
                // handler, the path name and the start point, then calls RestartAI.
                obj.SendMessage("SetPlayerCar", playerGameObject);

                obj.SendMessage("SetAISpawnHandler", this.gameObject);
                obj.SendMessage("SetPathNameToFollow", wayPointsRootObjects[randomPathToUse].name);
                obj.SendMessage("SetCurrentWayPoint", startPoint);
                obj.SendMessage("RestartAI");

                break;
            }
        }
        timeLastSpawnedAIcar = Time.time;

        activeAIcars++;
    }


    void AICarDestroyed()
    {
        // Keeps the count from going below zero.
        if(activeAIcars> 0)
        {
            activeAIcars--;
        }
    }
}
