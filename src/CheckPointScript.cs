/*
 * Advances lap and checkpoint progress when the player's car enters this trigger, but only if this
 * checkpoint is next in order. Progress lives in shared GameGlobals fields: forward mode accepts
 * reachedCheckPointNum+1 and reversed mode accepts reachedCheckPointNum-1. A finish line resets
 * those counters and counts a lap, finishing the race and sending the high score once the level's
 * lap total is met. Each accepted checkpoint then refreshes the target through SetupCheckPoints.
 */
using UnityEngine;

public class CheckPointScript : MonoBehaviour
{
	public int CheckPointNumber = 0;
	public bool isFinishLine = false;
	
	private SetupCheckPoints setupCheckPoints;
	
	private GameObject playerCar;
	private bool hasPlayerFinishedRace = false;
	
	private InGameGUIHandler inGameGUIHandler;
	private SendHighScore sendHighScore;
	
	// Use this for initialization
	void Start ()
	{
		// These objects are found through the main camera and by scene object names, so they must
		// exist when Start runs.
		setupCheckPoints = Camera.main.GetComponent<SetupCheckPoints>();
		inGameGUIHandler = GameObject.Find("UI Root (2D) - In Game").GetComponent<InGameGUIHandler>();
		playerCar = GameGlobals.playerCar;
		sendHighScore = GameObject.Find("Main Camera").GetComponent<SendHighScore>();
	}
	
	/*
	
	MAIN IDEA:
	When going straight with increasing checkpoint numbers the NEXT checkpoint is always the HIGHEST checkpoint reached +1
	When going reversed the NEXT checkpoint is always the LOWEST checkpoint reached -1
	
	*/
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Audio") // Ugh: Audio detectors on corners crashes game!
		{
			return;
		}
		
		// Checking the root's tag lets any child collider of the player car trigger the
		// checkpoint.
		if (collider.transform.root.tag == "Player")
		{
			
			Utils.DebugLog("GameGlobals.reachedCheckPointNum: " + GameGlobals.reachedCheckPointNum + " of total: " + GameGlobals.numberOfCheckPoints);
				
			// If reached this checkpoint in the right order
			if (GameGlobals.isPlayingReversedMode == true)
			{
				if ((GameGlobals.reachedCheckPointNum-1) == CheckPointNumber)
				{				
					if (isFinishLine == true)
					{
						// Setting reached to total+1 makes the last checkpoint the next one
						// accepted: with 8 checkpoints, reached becomes 9, and checkpoint 8
						// matches 9-1.
						GameGlobals.reachedCheckPointNum = GameGlobals.numberOfCheckPoints + 1;
						GameGlobals.nextCheckPointNumber = GameGlobals.numberOfCheckPoints;
						
						GameGlobals.lapNumber++;
						if (GameGlobals.lapNumber >= GameGlobals.levelTotalNumberOfLaps)
						{
							hasPlayerFinishedRace = true;
							GameGlobals.PlayerFinishedRace();
						 	sendHighScore.Send();
						}
						
						inGameGUIHandler.OnLapCompleted();
						
						Utils.DebugLog("Lap # " + GameGlobals.lapNumber + " of " + GameGlobals.levelTotalNumberOfLaps);
					}
					else
					{
						GameGlobals.reachedCheckPointNum = CheckPointNumber;
						GameGlobals.nextCheckPointNumber--;
					}
				
					Utils.DebugLog("Player reched checkpoint:" + CheckPointNumber + " reversed mode! Next is: " + GameGlobals.nextCheckPointNumber);
	
					
					setupCheckPoints.UpdateTarget();
					
					// The flag belongs to this instance, so only the finish line that ended the
					// race stays silent.
					if (hasPlayerFinishedRace == false)
					{
						GetComponent<AudioSource>().Play();
					}
				}
			}
			// Playing normal mode
			else
			{
				if ((GameGlobals.reachedCheckPointNum+1) == CheckPointNumber)
				{
				
					if (isFinishLine == true)
					{
						// Resetting reached to 0 makes checkpoint 1 the next one accepted, so the
						// new lap starts from the beginning.
						GameGlobals.reachedCheckPointNum = 0;
						GameGlobals.nextCheckPointNumber = 1;

						GameGlobals.lapNumber++;
						if (GameGlobals.lapNumber >= GameGlobals.levelTotalNumberOfLaps)
						{
							hasPlayerFinishedRace = true;
							GameGlobals.PlayerFinishedRace();
						 	sendHighScore.Send();
						}
						
						inGameGUIHandler.OnLapCompleted();
						
						Utils.DebugLog("Lap # " + GameGlobals.lapNumber + " of " + GameGlobals.levelTotalNumberOfLaps);
					}
					else
					{
						GameGlobals.reachedCheckPointNum = CheckPointNumber;
						GameGlobals.nextCheckPointNumber++;
						
						// The endless mode awards per-checkpoint progress.
						if (GameGlobals.gameType == GameTypes.GAMETYPE_ENDLESS)
						{
							GameGlobals.PlayerReachNextCheckPointEndless();
							inGameGUIHandler.OnPassedCheckPointEndless();
						}
					}
					
					setupCheckPoints.UpdateTarget();
					
					Utils.DebugLog("Player reched checkpoint:" + CheckPointNumber);
					
					if (hasPlayerFinishedRace == false)
					{
						GetComponent<AudioSource>().Play();
					}
				}
			}
		}
	}
}
