/*
 * Drives a car through four WheelColliders and its Rigidbody. Update stores speed times 3.6 and
 * recomputes steering at most every 0.05 seconds, aiming at the next waypoint or, in the endless
 * game type, at a point 20 units along world z. Every 0.5 seconds a forward ray test sets
 * closestDistanceToObstacle and remembers the AI car ahead. FixedUpdate turns these into throttle:
 * it slows near obstacles, holds below the random target and the last waypoint's maxSpeed, and
 * reverses out when stuck. It then applies motor torque, brake torque and steering.
 * PerformTakeOver changes lane through aiPathOffset, and RestartAI picks the target speed and the
 * start lane.
 */
using System;
using UnityEngine;
/// <summary>
/// Drives a car over WheelColliders: steers toward waypoints (or a point 20 units ahead in the
/// endless game type), holds a random target speed, slows for anything in front, changes lane to
/// overtake and reverses out when stuck.
/// </summary>
public class AI_BasicCar : MonoBehaviour
{
    public WheelCollider frontLeftWheel;
    public WheelCollider frontRightWheel;
    public WheelCollider rearLeftWheel;
    public WheelCollider rearRightWheel;
    public Transform frontLeftWheelModel;
    public Transform frontRightWheelModel;
    public Transform rearLeftWheelModel;
    public Transform rearRightWheelModel;
    /// <summary>
    /// Sideways offset from the path in world units, set to currentDrivingLane times
    /// GameGlobals.aiLaneWidth. Waypoint mode adds it along each waypoint's right vector.
    /// </summary>
    public float aiPathOffset;
    /// <summary>
    /// In the endless game type it is added to aiPathOffset to give the world x of the fake
    /// waypoint.
    /// </summary>
    public float endlessPathOffSet;
    public float desiredSteerAngle;
    public float aiDesiredSpeed;
    public float speed;

    /// <summary>
    /// Stays 0 until the first waypoint is reached. After that it holds the maxSpeed of the last
    /// reached waypoint, which FixedUpdate uses as a second speed cap.
    /// </summary>
    float speedFromLastPassedWaypoint;

    float steerAngle;
    float desiredTorque;

    /// <summary>
    /// Accumulated spin of each wheel model in degrees, which UpdateWheelModelRotation keeps in the
    /// range 0 to 360.
    /// </summary>
    float frontLeftWheelForwardRotation;
    float frontRightWheelForwardRotation;
    float backLeftWheelForwardRotation;
    float backRightWheelForwardRotation;

    float timeLastRayTest;
    Ray forwardRay;
    RaycastHit[] hitInfoForwardRay;

    /// <summary>
    /// RestartAI picks this from -1 up to aiNumberOfLanes minus 2. PerformTakeOver only moves it
    /// between -1, 0 and 1.
    /// </summary>
    public int currentDrivingLane;
    /// <summary>
    /// Time.time of the last lane change. PerformTakeOver waits 2 seconds after it before changing
    /// lane again.
    /// </summary>
    public float lastLaneChange;
		[Header ("Waypoints")]
    public Transform wayPointRoot;
    public Waypoint[] wayPoints;
    public int currentWaypoint;

		[Header("Input AI debug")]
    public float throttleInput;
    public float steerInput;

    Rigidbody rigidBodyAI;
    //Set this on the center of the tires to lower the center of mass of the car to get less tipping over.
    Vector3 centerOfMass = new Vector3(0, 0.01f, 0.3f);
    Vector3 relativeWaypointPosition;

    public Vector3 endlessFakeWayPoint;

    /// <summary>
    /// The AI_BasicCar found on the nearest hit of a ray test, or null when that hit was not under
    /// an AICar root. PerformTakeOver compares desired speeds against it.
    /// </summary>
    AI_BasicCar aiBasicCarRayCached;

    //Autorecover if car is stuck
    public float lastTimeStuck;
    /// <summary>
    /// Setting isStuck starts a 5 second cycle timed from lastTimeStuck. For the first 2 seconds
    /// nothing changes, then the car reverses with isReversing set until 5 seconds have passed.
    /// </summary>
    public bool isStuck;
    bool isReversing;

    //Anti-rollbar force to get less tipped over car
    public float antiRoll = 5000f;
    public bool isDrivingForwardDirection = true;
    private float maxSteerAngle = 35f;
    public float maxTorque = 20f;
    /// <summary>
    /// Distance to the nearest counted hit from the last ray test. A value of 1000 means nothing
    /// was counted within the 50 unit ray.
    /// </summary>
    public float closestDistanceToObstacle = 1000f;
    /// <summary>
    /// Raises the ray origin one unit above the car's pivot.
    /// </summary>
    Vector3 rayCastCarAddaption = new Vector3(0, 1, 0);

    float timeLastSteerNavigationUpdate;
    float timeLastAntiRoll;
    /// <summary>
    /// The wheel model meshes are only turned when this is above 1.
    /// </summary>
    int qualityLevel;

    private void Start()
    {
        qualityLevel = QualitySettings.GetQualityLevel();

        rigidBodyAI = GetComponent<Rigidbody>();
        // Set once here. RestartAI fetches the rigidbody again but does not set the center of
        // mass.
        rigidBodyAI.centerOfMass = centerOfMass;
    }

    private void Update()
    {
        speed = rigidBodyAI.velocity.magnitude * 3.6f;

        // Steering is recomputed at most every 0.05 seconds. FixedUpdate keeps using the last
        // value between updates and overrides it with 0 while reversing out.
        if (Time.time - timeLastSteerNavigationUpdate > 0.05f)
        {
            steerInput = NavigateTowardsNextWaypoint();
            timeLastSteerNavigationUpdate = Time.time;
        }

        //Do Ray test to all cars AI_ and Player
        DoRayTest();
    }

    /// <summary>
    /// Eases the shared desiredTorque toward maxTorque by a Time.deltaTime fraction of the gap on
    /// each call, starting from whatever the braking branch left. At a deltaTime of 0.02 it closes
    /// 2 percent of the gap per step.
    /// </summary>
    void Accelerate()
    {
        if (GameGlobals.levelState == GameGlobalsLevelState.INGAME)
        {
            desiredTorque = Mathf.Lerp(desiredTorque, maxTorque, Time.deltaTime);
            frontLeftWheel.motorTorque = desiredTorque;
            frontRightWheel.motorTorque = desiredTorque;
            rearLeftWheel.motorTorque = desiredTorque;
            rearRightWheel.motorTorque = desiredTorque;
        }
        else
        {
            // Outside the running race the car only brakes, so it holds still before the start and
            // after the end.
            frontLeftWheel.motorTorque = 0;
            frontRightWheel.motorTorque = 0;
            rearLeftWheel.motorTorque = 0;
            rearRightWheel.motorTorque = 0;
            Break(100);
        }
    }

    /// <summary>
    /// Puts the same brake torque on all four wheels. FixedUpdate calls it with 0 before
    /// accelerating so that no brake torque from the last step remains.
    /// </summary>
    void Break(float amount)
    {
        frontLeftWheel.brakeTorque = amount;
        frontRightWheel.brakeTorque = amount;
        rearLeftWheel.brakeTorque = amount;
        rearRightWheel.brakeTorque = amount;
    }

    /// <summary>
    /// Turns the last ray result and the speed targets into a throttleInput between -1 and 1, then
    /// applies motor torque, brake torque and steering to the wheels.
    /// </summary>
    void FixedUpdate()
    {
        // Within 10 units the throttle is 1 / max(distance - 3, 1), negated. At 8 units that is
        // -0.2, which gives 2000 brake torque below; at 4 units or closer it is -1.
        if (closestDistanceToObstacle < 10)
        {
            //Slow down
            float thrn = 1f / Mathf.Max(closestDistanceToObstacle - 3f, 1f);
            thrn = Mathf.Clamp01(thrn);
            throttleInput = thrn * -1f;
        }
        else if (speedFromLastPassedWaypoint == 0)
        {
            //Drive normally
            if (speed < aiDesiredSpeed)
            {
                throttleInput = 1;
            }
            else
            {
                throttleInput = -1;
            }
        }
        else
        {
            //Drive according to waypoint speed
            if (speed < aiDesiredSpeed && speed < speedFromLastPassedWaypoint)
                throttleInput = 1;
            else
            {
                // Above either the random target or the waypoint limit the car brakes fully, so it
                // is held at the lower of the two.
                throttleInput = -1;
            }
        }

        steerInput = Mathf.Clamp(steerInput, -1, 1);

        // The car counts as stuck when the target is above 5, speed is under 0.5 while racing, it
        // is not already stuck, and at least 9 seconds have passed since the last stuck time.
        // desiredTorque is reset so that reversing ramps up from zero.
        if (aiDesiredSpeed > 5 && speed < 0.5f && GameGlobals.levelState == GameGlobalsLevelState.INGAME && Time.time - lastTimeStuck > 9f && !isStuck)
        {
            //Set AI car stuck to true
            isStuck = true;
            lastTimeStuck = Time.time;
            desiredTorque = 0;
        }

        // Reversing runs from 2 to 5 seconds after the stuck time. While isReversing is set, the
        // brake branch below releases the brakes, so the negative motor torque drives the car
        // backwards.
        if (isStuck && Time.time - lastTimeStuck > 2 && GameGlobals.levelState == GameGlobalsLevelState.INGAME)
        {
            //Reverse the car to get it loose
            throttleInput = -1;
            steerInput = 0;

            isReversing = true;

            // Set the AI to false after 5 sek
            if (Time.time - lastTimeStuck > 5)
            {
                isStuck = false;
                isReversing = false;
            }
        }

        // In turns sharper than 30 percent steering, throttle is capped at 0.1 so the car takes
        // the bend slowly. Braking values pass through unchanged.
        if (Mathf.Abs(steerInput) > 0.3f && throttleInput > 0.1f)
        {
            throttleInput = 0.1f;
        }

        if (throttleInput > 0)
        {
            Break(0);
            Accelerate();
        }
        else if (throttleInput < 0)//break
        {
            // While braking, desiredTorque eases toward a quarter of maxTorque and is applied as
            // reverse torque. Brake torque is 10000 times the size of the throttle, so -0.2 gives
            // 2000.
            desiredTorque = Mathf.Lerp(desiredTorque, maxTorque * 0.25f, Time.deltaTime);
            frontLeftWheel.motorTorque = -desiredTorque;
            frontRightWheel.motorTorque = -desiredTorque;
            rearLeftWheel.motorTorque = -desiredTorque;
            rearRightWheel.motorTorque = -desiredTorque;

            if (!isReversing)
                Break(10000 * Math.Abs(throttleInput));
            else
                Break(0);
        }
        else
        {
            //Neutral
            frontLeftWheel.motorTorque = 0;
            frontRightWheel.motorTorque = 0;
            rearLeftWheel.motorTorque = 0;
            rearRightWheel.motorTorque = 0;
            Break(0);
        }

        // The angle is limited to ±35 degrees. Each front wheel then closes 4 × deltaTime of the
        // gap per step, so steering changes gradually.
        steerAngle = steerInput * maxSteerAngle;
        steerAngle = Mathf.Clamp(steerAngle, -maxSteerAngle, maxSteerAngle);
        frontLeftWheel.steerAngle = Mathf.Lerp(frontLeftWheel.steerAngle, steerAngle, Time.deltaTime * 4f);
        frontRightWheel.steerAngle = Mathf.Lerp(frontRightWheel.steerAngle, steerAngle, Time.deltaTime * 4f);

        if (qualityLevel > 1)
        {
            UpdateWheelModelRotation(ref frontLeftWheel, ref frontLeftWheelModel, ref frontLeftWheelForwardRotation);
            UpdateWheelModelRotation(ref frontRightWheel, ref frontRightWheelModel, ref frontRightWheelForwardRotation);

            UpdateWheelModelRotation(ref rearLeftWheel, ref rearLeftWheelModel, ref backLeftWheelForwardRotation);
            UpdateWheelModelRotation(ref rearRightWheel, ref rearRightWheelModel, ref backRightWheelForwardRotation);
        }

        // Pushes the car down with 300 times its velocity magnitude, so the downward push grows
        // with speed.
        rigidBodyAI.AddForce(Vector3.down * Vector3.Magnitude(rigidBodyAI.velocity) * 300);
    }

    /// <summary>
    /// Every 0.5 seconds this casts a 50 unit ray forward against layers 9 and 18. It resets
    /// closestDistanceToObstacle to 1000 first, then keeps the nearest counted hit.
    /// </summary>
    void DoRayTest()
    {
        if (Time.time - timeLastRayTest > 0.5f)
        {
            bool hitDetected = false;
            forwardRay.origin = gameObject.transform.position + rayCastCarAddaption;
            forwardRay.direction = gameObject.transform.forward;
            closestDistanceToObstacle = 1000;

            int layerMask = (1 << 9) | (1 << 18);

            hitInfoForwardRay = Physics.RaycastAll(forwardRay, 50, layerMask);
            for (var i = 0; i < hitInfoForwardRay.Length; i++)
            {
                // Hits whose root object is this object are skipped, so the car's own colliders do
                // not count when this script sits on the root.
                if (hitInfoForwardRay[i].collider.gameObject.transform.root.gameObject.GetInstanceID() != gameObject.GetInstanceID())
                {
                    if (hitInfoForwardRay[i].collider.gameObject.transform.root.tag == "AICar" || hitInfoForwardRay[i].collider.gameObject.transform.root.tag == "Player")
                    {
                        hitDetected = true;
                    }

                    if (hitInfoForwardRay[i].collider.gameObject.tag == "Obstacle")
                    {
                        hitDetected = true;
                    }

                    // A closer counted hit replaces the stored distance and the cached car. The
                    // cached car is the AI_BasicCar found under an AICar root, or null for any
                    // other hit.
                    if (hitDetected && hitInfoForwardRay[i].distance < closestDistanceToObstacle)
                    {
                        closestDistanceToObstacle = hitInfoForwardRay[i].distance;

                        if (hitInfoForwardRay[i].collider.gameObject.transform.root.tag == "AICar")
                        {
                            aiBasicCarRayCached = hitInfoForwardRay[i].collider.transform.root.GetComponentInChildren<AI_BasicCar>();
                        }
                        else
                        {
                            aiBasicCarRayCached = null;
                        }
                    }
                }
            }

            timeLastRayTest = Time.time;
        }
    }

    void UpdateWheelModelRotation(ref WheelCollider wheelCollider, ref Transform wheelModel, ref float wheelForwardRotation)
    {
        // rpm × 360 / 60 gives degrees per second. For example, 600 rpm is 3600 degrees per
        // second, which is 72 degrees in a 0.02 second step. Repeat wraps the total into the range
        // 0 to 360.
        wheelForwardRotation = Mathf.Repeat(wheelForwardRotation + Time.deltaTime * wheelCollider.rpm * 360f / 60f, 360f);
        // The model takes the accumulated spin as its x rotation and the collider's steer angle as
        // its y rotation. Rear colliders are not steered in this class, so their y rotation stays
        // at the collider's value.
        wheelModel.localRotation = Quaternion.Euler(wheelForwardRotation, wheelCollider.steerAngle, 0f);
    }


    /// <summary>
    /// Add link: http://forum.unity3d.com/threads/aerodynamics-and-anti-roll-bars.163354/#post-1101337
    /// </summary>
    void AntiRoll(WheelCollider leftWheel, WheelCollider rightWheel)
    {
        // Each wheel's travel ratio is the ground hit height in the wheel's local space plus the
        // wheel radius, divided by suspensionDistance. A wheel that is off the ground counts as 0.
        float leftSuspensionTravelRatio = 1;
        float rightSuspensionTravelRatio = 1;
        WheelHit leftHit;
        bool isLeftGrounded = leftWheel.GetGroundHit(out leftHit);
        if (isLeftGrounded)
        {
            Vector3 leftLocalHitPoint = leftWheel.transform.InverseTransformPoint(leftHit.point);
            leftSuspensionTravelRatio = -(-leftLocalHitPoint.y - leftWheel.radius) / leftWheel.suspensionDistance;
        }
        else
        {
            leftSuspensionTravelRatio = 0f;
        }
        WheelHit rightHit;
        bool isRightGrounded = rightWheel.GetGroundHit(out rightHit);
        if (isRightGrounded)
        {
            Vector3 rightLocalHitPoint = rightWheel.transform.InverseTransformPoint(rightHit.point);
            rightSuspensionTravelRatio = -(-rightLocalHitPoint.y - rightWheel.radius) / rightWheel.suspensionDistance;
        }
        else
        {
            rightSuspensionTravelRatio = 0f;
        }
        // The difference of the two ratios times antiRoll is pushed up at the left wheel and down
        // at the right wheel, each only while that wheel is grounded. For example, ratios 0.6 and
        // 0.2 with antiRoll 5000 give a force of 2000.
        float antiRollForce = (leftSuspensionTravelRatio - rightSuspensionTravelRatio) * antiRoll;
        if (isLeftGrounded)
        {
            rigidBodyAI.AddForceAtPosition(leftWheel.transform.up * antiRollForce,
                leftWheel.transform.position);
        }
        if (isRightGrounded)
        {
            rigidBodyAI.AddForceAtPosition(rightWheel.transform.up * -antiRollForce,
                rightWheel.transform.position);
        }
        timeLastAntiRoll = Time.time;
    }

    /// <summary>
    /// Returns the target's sideways offset in the car's local space divided by its distance, which
    /// is the sine of the angle to the target and so lies between -1 and 1. Outside the running
    /// race it returns 0.
    /// </summary>
    float NavigateTowardsNextWaypoint()
    {
        float steerInput = 0f;

        if (GameGlobals.levelState != GameGlobalsLevelState.INGAME)
            return 0f;

        if (GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS)
        {
            //Use fake waypoint to go forward forever...
            endlessFakeWayPoint.x = aiPathOffset + endlessPathOffSet;
            endlessFakeWayPoint.y = gameObject.transform.position.y;

            if (isDrivingForwardDirection)
                endlessFakeWayPoint.z = gameObject.transform.position.z + 20f;
            else
                endlessFakeWayPoint.z = gameObject.transform.position.z - 20f;

            relativeWaypointPosition = transform.InverseTransformPoint(endlessFakeWayPoint);
            steerInput = relativeWaypointPosition.x / relativeWaypointPosition.magnitude;

            // In endless mode overtaking is checked on every navigation update, not only when a
            // point is reached.
            PerformTakeOver();
        }
        else
        {
            if (wayPoints != null)
            {
                relativeWaypointPosition = transform.InverseTransformPoint(wayPoints[currentWaypoint].position + wayPoints[currentWaypoint].right * aiPathOffset);
                steerInput = relativeWaypointPosition.x / relativeWaypointPosition.magnitude;

                // 49 is 7 squared, so a point counts as reached within 7 units. Its maxSpeed
                // becomes the speed cap, and the index wraps to 0 after the last point. When not
                // driving forward the index does not advance.
                if ((wayPoints[currentWaypoint].position + wayPoints[currentWaypoint].right * aiPathOffset - transform.position).sqrMagnitude < 49)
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
        }

        return steerInput;
    }

    void PerformTakeOver()
    {
        // Players and obstacles use the 50 unit trigger. An AI car ahead with a higher
        // aiDesiredSpeed blocks overtaking, and a car with a lower one is only overtaken within 20
        // units.
        float overTakeTrigger = 50;

        if (aiBasicCarRayCached != null)
        {
            if (aiDesiredSpeed < aiBasicCarRayCached.aiDesiredSpeed)
                return;

            overTakeTrigger = 20;
        }

        if (closestDistanceToObstacle < overTakeTrigger && Time.time - lastLaneChange > 2)
        {
            // Lanes step from -1 to 0 with at least 2 lanes, from 0 to 1 with at least 3, and from
            // 1 back to 0. With 3 lanes, lane 0 moves to lane 1 and the offset becomes one
            // aiLaneWidth. The 2 second timer restarts even when the lane stays the same.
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

    void SetPathNameToFollow(string name)
    {
        // Finds the path root by object name and takes every Waypoint below it, in hierarchy
        // order, as the route.
        wayPointRoot = GameObject.Find(name).transform;
        wayPoints = wayPointRoot.GetComponentsInChildren<Waypoint>();
    }

    void SetCurrentWayPoint(int waypointNumber)
    {
        // The index is used as it is, so it must lie within wayPoints.
        currentWaypoint = waypointNumber;
    }

    public void RestartAI()
    {
        // The counter makes the seed differ for several cars that restart within the same second
        // of unscaled time.
        GameGlobals.aiRandomCounter++;
        UnityEngine.Random.seed = (int)Time.unscaledTime + GameGlobals.aiRandomCounter;

        aiDesiredSpeed = UnityEngine.Random.Range(GameGlobals.aiRandomSpeedMin, GameGlobals.aiRandomSpeedMax);
        // The int version of Range excludes its maximum, so with 3 lanes this gives -1, 0 or 1.
        currentDrivingLane = UnityEngine.Random.Range(0, GameGlobals.aiNumberOfLanes) - 1;
        aiPathOffset = currentDrivingLane * GameGlobals.aiLaneWidth;
        rigidBodyAI = GetComponent<Rigidbody>();
        rigidBodyAI.velocity = Vector3.zero;
        rigidBodyAI.angularVelocity = Vector3.zero;

        //Adapt speed to vihicle type...
        if (gameObject.name.Contains("Bus") || gameObject.name.Contains("Truck")) //Racers
        {
            // Names containing Bus or Truck cap the target at 100, and PickUp or Van at 150, in
            // the same units as speed.
            aiDesiredSpeed = Mathf.Clamp(aiDesiredSpeed, 0, 100);
        }

        if (gameObject.name.Contains("PickUp") || gameObject.name.Contains("Van")) //Racers
        {
            aiDesiredSpeed = Mathf.Clamp(aiDesiredSpeed, 0, 150);
        }
    }

    void OnDrawGizmos()
    {
    }
}
