using UnityEngine;

public class CheckPointSpawnHandlerEndless : MonoBehaviour {
	
	public GameObject checkPointPrefab; //gameobjects used as prefabs must be set using the inspector.
	/// <summary>
	/// Spacing along z; checkpoint i sits at 500 * (i + 1), so the first is at 500 and the 300th at
	/// 150000.
	/// </summary>
	private float distanceBetweenCheckpoints = 500f; 
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	
	void Awake()
	{
		// Gated on the scene name, unlike the spawner, which checks GameGlobals.gameType.
		if (!Application.loadedLevelName.Contains("Endless"))
		{
			Utils.DebugLog("GameMode: " + GameGlobals.gameType + " will not use AI cars endless cars, destroying this!");
			// Removes only this component, not the GameObject.
			Destroy(this);
			return;
		}
		
		// Spawn 300 checkpoints to be sure they will not run out.
		for (int i = 0; i < 300; i++)
		{	
			Vector3 pos;
			pos.z = distanceBetweenCheckpoints + (i*distanceBetweenCheckpoints);
			pos.x = 0;
			pos.y = 1.9f;
			
			// A bug occured where the speeding car wouldn't trigger the checkpoints, so the rotation was added
			GameObject newObject = (GameObject)Instantiate(checkPointPrefab, pos, Quaternion.Euler(0,90,0));
			newObject.transform.parent = this.gameObject.transform;
			CheckPointScript checkPointScript = newObject.GetComponentInChildren<CheckPointScript>();
			// Numbered from 1 so the first matches reachedCheckPointNum 0 plus 1.
			checkPointScript.CheckPointNumber = (i+1);
		}
	}
}
