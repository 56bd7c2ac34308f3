/*
 * Races a car in the time trial game type by writing steer, throttle and brake inputs to an
 * EVP.VehicleController every frame. In any other game type it destroys its own object. Each
 * Update runs a short forward ray test at most every 0.25 seconds, picks throttle or brake from
 * the obstacle distance and the speed targets, and steers toward the next offset waypoint.
 * Reaching a waypoint records its maxSpeed and may move the car to another lane.
 */
using UnityEngine;
public class AI_RaceCar_Edy : MonoBehaviour
{
    /// <summary>
    /// Found in Start on the same object. Update writes its steerInput, throttleInput and
    /// brakeInput.
    /// </summary>
    EVP.VehicleController vehicleController;

		[Header ("Configurable")]
    public int currentDrivingLane;
    public bool useRandomStartLane;

    [Header("Debug values only, set by script!")]
      public float aiPathOffset;
      public int currentWaypoint;
      public float desiredSteerAngle;
      public float aiDesiredSpeed;
      public float speed;
      /// <summary>
      /// Stays 0 until the first waypoint is reached, then holds that waypoint's maxSpeed.
      /// </summary>
      public float speedFromLastPassedWaypoint;

    float steerAngle;

    float timeLastRayTest;
    Ray forwardRay;
    RaycastHit[] hitInfoForwardRay;

    public float lastLaneChange;
		[Header ("Waypoints")]
    public Transform wayPointRoot;
    /// <summary>
    /// Filled in Start from every Waypoint under wayPointRoot, so wayPointRoot must be assigned.
    /// </summary>
    Waypoint[] wayPoints;

    public float throttleInput;
    public float steerInput;

    private bool isDrivingForwardDirection = true;
    private float maxSteerAngle = 35f;
    public float closestDistanceToObstacle = 1000f;

    void Start ()
    {
        // This AI is only used in time trial. Destroy waits until the end of the frame, so the
        // rest of Start still runs.
        if (GameGlobals.gameType != GameTypes.GAMETYPE_TIMETRIAL) //Not racing game
        {
            Utils.DebugLog ("Destroying race AI, not used in this game mode!");
            Destroy(gameObject);
        }

        vehicleController = GetComponent<EVP.VehicleController>();
        wayPoints = wayPointRoot.GetComponentsInChildren<Waypoint>();

        // Picks the target speed and, optionally, the lane once at start.
        RestartAI();
    }

    void Update()
    {
        // Because of the 1.4 factor, a target of 140 is reached when vehicleController.speed × 3.6
        // is 100.
        speed = vehicleController.speed * 3.6f * 1.4f; //Make this harder

        DoRayTest();

        // The ray reaches only 5 units, so closestDistanceToObstacle is either 1000 or at most 5,
        // and any hit is below this threshold.
        if (closestDistanceToObstacle < 5f + speed * 0.5f)
        {
            // Braking grows as the obstacle nears and is clamped to -1 further down, so any
            // obstacle within 10 units gives full brake.
            float thrn = 1f / closestDistanceToObstacle * 10f;
            throttleInput = thrn * -1f;
        }
        else if (speedFromLastPassedWaypoint == 0)
        {
            if (speed < aiDesiredSpeed)
            {
                throttleInput = 1;
            }
            else
            {
                // Reaching the target only removes throttle here; it does not brake.
                throttleInput = 0;
            }
        }
        else
        {
            if (speed < aiDesiredSpeed && speed < speedFromLastPassedWaypoint)
                throttleInput = 1;
            else
            {
                // The brake goes to -1 only when speed is more than 80 above the waypoint limit:
                // 150 against 60 gives -1. When only aiDesiredSpeed is exceeded, the difference is
                // small or negative and the brake is -0.8.
                float tmpBreakForce = speed - speedFromLastPassedWaypoint;

                if (tmpBreakForce > 80f)
                    throttleInput = -1;
                else
                    throttleInput = -0.8f;
            }
        }

        throttleInput = Mathf.Clamp(throttleInput, -1, 1);
        // Steering is recomputed every frame here and clamped before it reaches the controller.
        steerInput = Mathf.Clamp(NavigateTowardsNextWaypoint(), -1, 1);

        vehicleController.steerInput = steerInput;

        if (Mathf.Abs(steerInput) > 0.3f && throttleInput > 0.1f)
        {
            throttleInput = 0.1f;
        }

        // Outside the race, throttle and brake both end up at 0, because 0 takes the first branch
        // below.
        if (GameGlobals.levelState != GameGlobalsLevelState.INGAME)
        {
            throttleInput = 0f;
        }

        // A negative throttle becomes a brake input of the same size, with the throttle set to 0.
        if (throttleInput >= 0)
        {
            vehicleController.throttleInput = throttleInput;
            vehicleController.brakeInput = 0;
        }
        else if (throttleInput < 0)//break
        {
            vehicleController.throttleInput = 0;
            vehicleController.brakeInput = throttleInput * -1f;
        }
    }

    void DoRayTest()
    {
        // Runs at most every 0.25 seconds. The distance is reset to 1000 before each cast.
        if (Time.time - timeLastRayTest > 0.25f)
        {
            forwardRay.origin = gameObject.transform.position;
            forwardRay.direction = gameObject.transform.forward;
            closestDistanceToObstacle = 1000;

            // The ray only reaches 5 units and uses no layer mask. The nearest matching hit is kept.
            hitInfoForwardRay = Physics.RaycastAll(forwardRay, 5);
            for (var i = 0; i < hitInfoForwardRay.Length; i++)
            {
                if (hitInfoForwardRay[i].collider.gameObject.transform.root.gameObject.GetInstanceID() != gameObject.GetInstanceID())
                {                    
                    if (hitInfoForwardRay[i].collider.gameObject.transform.root.gameObject.tag == "AICar" ||
                        hitInfoForwardRay[i].collider.gameObject.transform.root.gameObject.tag == "Player" ||
                        hitInfoForwardRay[i].collider.gameObject.transform.root.gameObject.tag == "Obstacle")
                    {
                        // The tag is read from the root object for all three cases, including
                        // Obstacle.
                        closestDistanceToObstacle = Mathf.Min(closestDistanceToObstacle, hitInfoForwardRay[i].distance);
                    }
                }
            }
            timeLastRayTest = Time.time;
        }
    }

    float NavigateTowardsNextWaypoint()
    {
        float steerInput = 0f;

        if (wayPoints[currentWaypoint] != null)
        {
            // This is the sine of the angle to the waypoint shifted by aiPathOffset along its
            // right vector. The point counts as reached within 7 units, since 49 is 7 squared.
            Vector3 relativeWaypointPosition = transform.InverseTransformPoint(wayPoints[currentWaypoint].position + wayPoints[currentWaypoint].right * aiPathOffset);
            steerInput = relativeWaypointPosition.x / relativeWaypointPosition.magnitude;

            if ((wayPoints[currentWaypoint].position + (wayPoints[currentWaypoint].right * aiPathOffset) - transform.position).sqrMagnitude < 49)
            {
                if (isDrivingForwardDirection)
                {
                    speedFromLastPassedWaypoint = wayPoints[currentWaypoint].maxSpeed;
                    currentWaypoint++;

                    if (currentWaypoint > wayPoints.Length - 1)
                        currentWaypoint = 0;
                }

                PerformTakeOver();
            }
        }

        return steerInput;
    }

    void PerformTakeOver()
    {
        // With a 5 unit ray, the 30 unit trigger fires for any hit. This is checked only when a
        // waypoint is reached, and the lane changes at most once per 2 seconds.
        if (closestDistanceToObstacle < 30 && Time.time - lastLaneChange > 2)
        {
            if (currentDrivingLane == -1 && GameGlobals.aiNumberOfLanes > 1)
                currentDrivingLane = 0;
            else if (currentDrivingLane == 0 && GameGlobals.aiNumberOfLanes > 2)
                currentDrivingLane = 1;
            else if (currentDrivingLane == 1)
                currentDrivingLane = 0;

            aiPathOffset = currentDrivingLane * GameGlobals.aiLaneWidth;

            lastLaneChange = Time.time;
        }
    }

    void SetCurrentWayPoint(int waypointNumber)
    {
        currentWaypoint = waypointNumber;
    }

    void SetDrivingInForwardDirection(bool direction)
    {
        isDrivingForwardDirection = direction;
    }

    void RestartAI()
    {
        GameGlobals.aiRandomCounter++;
        UnityEngine.Random.seed = (int)Time.unscaledTime + GameGlobals.aiRandomCounter;

        // The speed is drawn from the race range, aiRaceRandomSpeedMin to aiRaceRandomSpeedMax.
        aiDesiredSpeed = UnityEngine.Random.Range(GameGlobals.aiRaceRandomSpeedMin, GameGlobals.aiRaceRandomSpeedMax);

        // Without useRandomStartLane, the inspector value of currentDrivingLane is kept.
        if (useRandomStartLane)
            currentDrivingLane = UnityEngine.Random.Range(0, GameGlobals.aiNumberOfLanes) - 1;

        aiPathOffset = currentDrivingLane * GameGlobals.aiLaneWidth;
    }

    void OnDrawGizmos()
    {
    }
}
