/*
 * Penalises the player car when it hits AI cars or obstacles: each counted hit, at least two
 * seconds after the last one, cuts two seconds from endlessTimeWhenGameOver and raises carDamage.
 * The component removes itself in multiplayer.
 */
using UnityEngine;
using EVP;

public class CarColliderChecker : MonoBehaviour 
{
	private float lastCollission;
	private VehicleStandardInputFK vehicleInput;
	// Use this for initialization
	void Start () 
	{
		vehicleInput=GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleStandardInputFK>();
		if(GameGlobals.gameType==GameTypes.GAMETYPE_MULTIPLAYER)
		{
			Destroy(this);
		}
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		if (collision.collider.tag == "AICar" || collision.collider.tag == "Obstacle")
		{
			if((Time.time-lastCollission)>2.0f)
			{
				GameGlobals.endlessTimeWhenGameOver-=2.0f;
				lastCollission=Time.time;
				// Damage grows in shrinking steps and stops near 0.92: below 0.6 it adds 0.3, up
				// to 0.8 it adds 0.1, up to 0.9 it adds 0.02, and above 0.9 it adds nothing.
				if(vehicleInput.carDamage<0.6f)
				{
					vehicleInput.carDamage+=0.3f;
				}
				else if(vehicleInput.carDamage<=0.8f)
				{
					vehicleInput.carDamage+=0.1f;					
					
				}
				else if(vehicleInput.carDamage<=0.9f)
				{
					vehicleInput.carDamage+=0.02f;					
					
				}
			}
			
			
		}
		
		
	}
}
