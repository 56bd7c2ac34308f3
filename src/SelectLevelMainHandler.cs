/*
 * Keeps the level mode and the page toggle in GameGlobals, where the level buttons read them.
 * Update sets the selected mode's tab to the pressed look every frame. Each select handler first
 * resets both tabs to normal, so the tab that was pressed before loses its pressed look on the
 * next frame.
 */
using UnityEngine;


public class SelectLevelMainHandler : MonoBehaviour {

	public UIButton uiButtonEndless;
	public UIButton uiButtonCheckpoint;

	// Update is called once per frame
	void Update () {

		if (GameGlobals.selectLevelMode == 0) {
			uiButtonEndless.state= UIButtonColor.State.Pressed;
		} else {
			uiButtonCheckpoint.state= UIButtonColor.State.Pressed;
		}

	}

	public void OnCycleLevePageClicked(){
		//toggle between 0 and 1
		if (GameGlobals.selectLevelPageIndex == 0) {
			GameGlobals.selectLevelPageIndex = 1;
		} else {
			GameGlobals.selectLevelPageIndex = 0;
		}
	}

	public void OnSelectedEndlessLevels(){
		GameGlobals.selectLevelMode=0;
		uiButtonEndless.state= UIButtonColor.State.Normal;
		uiButtonCheckpoint.state= UIButtonColor.State.Normal;
	}

	public void OnSelectedRaceLevels(){
		GameGlobals.selectLevelMode=1;
		uiButtonEndless.state= UIButtonColor.State.Normal;
		uiButtonCheckpoint.state= UIButtonColor.State.Normal;
	}
}
