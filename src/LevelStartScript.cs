/*
 * On scene start, sets up the level, then starts the race.
 */
using UnityEngine;

public class LevelStartScript : MonoBehaviour 
{
	
	void Start () 
	{
		

		GameGlobals.SetupLevel();
		GameGlobals.StartRace();

	}
}
