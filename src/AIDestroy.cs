/*
 * Returns a pooled AI car to its spawner when it falls too far from the player, or when it hits an
 * obstacle within a second of being placed. The spawner sends the player and itself through the
 * SetPlayerCar and SetAISpawnHandler messages, and both must arrive before a check can retire the
 * car. Retiring re-tags the car as available, tells the spawner and deactivates the car.
 */
using UnityEngine;

public class AIDestroy : MonoBehaviour {

    private GameObject playerCar;
    private float lastDistanceCheck = 0;
    public float distanceFromPlayerSquare;
 

    private readonly Vector3 destroyedPosition = new Vector3(10000.0f, 10000.0f, 10000.0f);


    private GameObject spawnHandler;
 

    private float aIcarCreatedAtTime;

    void Start()
    {


        aIcarCreatedAtTime = Time.time;
    }

    // Update is called once per frame
    void Update () {
	

        // Distance is tested at most once every two seconds, not every frame.
        if(Time.time - lastDistanceCheck > 2.0f)
        {

    
            // Cars tagged available are idle in the pool and are skipped.
            if (playerCar != null && this.gameObject.tag != "AICar_Available")
            {

                if(GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS)
                {
                    float distanceZ = this.transform.position.z - playerCar.transform.position.z;
                    // A negative value means the car is behind the player on z; for example, a car
                    // at z 50 and a player at z 200 give -150, so the car is retired.
                    if(distanceZ < -100)
                    {
                        DestroyAICar("Player way ahead of AI");
                    }
                }else
                {

                    // Squared distances avoid a square root; a limit of 40000 equals 200 units.
                    distanceFromPlayerSquare = (playerCar.transform.position - this.transform.position).sqrMagnitude;
                    if (distanceFromPlayerSquare > GameGlobals.aiMaxDistanceSqr)
                    {
                        DestroyAICar("Max distance too large. Distance was:" + (playerCar.transform.position - this.transform.position).sqrMagnitude + " max was: " + GameGlobals.aiMaxDistanceSqr);
                    }
                }
            }
            lastDistanceCheck = Time.time;
        }
	}

    public void DestroyAICar(string reason)
    {
        this.gameObject.tag = "AICar_Available";
        spawnHandler.SendMessage("AICarDestroyed");
        this.gameObject.SetActive(false);
    }

    void SetPlayerCar(GameObject gameObject)
    {
        // Pooled cars are reused, so this restarts the one-second spawn window that CheckCollision
        // checks.
        this.aIcarCreatedAtTime = Time.time;
        this.playerCar = gameObject;
    }

    void SetAISpawnHandler(GameObject gameObjectIn)
    {
        this.spawnHandler = gameObjectIn;
    }

    void OnTriggerEnter(Collider other)
    {
       
        CheckCollision(other.gameObject.tag);
    }

    void OnCollisionEnter(Collision collision)
    {
        CheckCollision(collision.gameObject.tag);   
    }

    void CheckCollision(string tag)
    {
        if(Time.time - aIcarCreatedAtTime<1.0f)
        {

            if(tag == "Obstacle")
            {
                DestroyAICar("HIT_OBSTACLE_ONSPAWN");
            }
        }
    }

}
