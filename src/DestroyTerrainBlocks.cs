using UnityEngine;

public class DestroyTerrainBlocks : MonoBehaviour {

	private GameObject playerCar;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (playerCar == null)
		{
			// Retries each frame until a Player-tagged object exists.
			playerCar = GameObject.FindGameObjectWithTag("Player");
		}
		else
		{
			float distance = this.transform.position.z - playerCar.transform.position.z;
			// Removes the block once it is more than 500 units behind the player in z.
			if (distance < -500)
			{
				Destroy(this.gameObject);
			}	
		}
	}
}
