using UnityEngine;

/// <summary>
/// Sits on the main camera. Counts the track's checkpoints, numbers the finish line for the
/// direction driven and points GameGlobals.currentTarget (the arrow's target) at the next
/// checkpoint.
/// </summary>
public class SetupCheckPoints : MonoBehaviour {
	private CheckPointScript[] checkPoints;

	void Start() {
		checkPoints = FindObjectsOfType<CheckPointScript>();

		// The finish line is not counted: checkpoints are numbered 1..numberOfCheckPoints.
		GameGlobals.numberOfCheckPoints = 0;
		foreach(CheckPointScript checkPoint in checkPoints) {
			if(!checkPoint.isFinishLine) {
				GameGlobals.numberOfCheckPoints++;
			}
		}

		// CheckPointScript takes the finish line after the highest checkpoint when driving normally
		// (number count + 1), and after checkpoint 1 when reversed (number 0).
		foreach(CheckPointScript checkPoint in checkPoints) {
			if(checkPoint.isFinishLine) {
				checkPoint.CheckPointNumber = GameGlobals.isPlayingReversedMode ? 0 : GameGlobals.numberOfCheckPoints + 1;
			}
		}

		// StartLevel sets these only for normal mode; the Starts of this and LevelStartScript run
		// in either order, so both directions are set here.
		if(GameGlobals.isPlayingReversedMode) {
			GameGlobals.reachedCheckPointNum = GameGlobals.numberOfCheckPoints + 1;
			GameGlobals.nextCheckPointNumber = GameGlobals.numberOfCheckPoints;
		}
		else {
			GameGlobals.reachedCheckPointNum = 0;
			GameGlobals.nextCheckPointNumber = 1;
		}

		UpdateTarget();
	}

	public void UpdateTarget() {
		foreach(CheckPointScript checkPoint in checkPoints) {
			if(checkPoint.CheckPointNumber == GameGlobals.nextCheckPointNumber) {
				GameGlobals.currentTarget = checkPoint.gameObject;
			}
		}
	}
}
