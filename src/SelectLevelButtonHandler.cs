/*
 * Sets up one level-select button from its slot number, the page index and the mode. It builds the
 * list of levels for the current mode, picks the entry at buttonNumber + 5 × page, and hides the
 * button when that index runs past the list. An unlocked level shows its name and zero to three
 * filled stars. A locked level shows the stars it needs and disables the button. A click loads the
 * chosen level.
 */
using UnityEngine;
using System.Collections.Generic;


public class SelectLevelButtonHandler : MonoBehaviour {

	/// <summary>
	/// Found in the children in Start, so UpdateButton must not run before Start.
	/// </summary>
	UIButton uiButtonSelectLevel;

	[Header ("Number")]
	public int buttonNumber;
	string levelName;

	[Header ("Container")]
	public UIWidget uiWidgetLocked;
	public UIWidget uiWidgetUnLocked;

	[Header ("Labels name")]
	public UILabel uiLabelLevelName;

	[Header ("Labels locked")]
	public UILabel uiLabelNumberOfStarsRequired;

	[Header ("Stars Unlocked")]
	public UISprite uiStarSprite1;
	public UISprite uiStarSprite2;
	public UISprite uiStarSprite3;

	List<string> levels = new List<string> ();
	int numberOfButtons=5;

	// Use this for initialization
	void Start () {
		
		uiButtonSelectLevel = gameObject.GetComponentInChildren<UIButton> ();

		UpdateButton ();
	}

	public void UpdateButton(){



		// For example, button 2 on page 1 gives 2 + 5 × 1 = 7, which is index 7 of the filtered
		// list.
		int counter = buttonNumber + (numberOfButtons * GameGlobals.selectLevelPageIndex);

		// Clearing first keeps repeated UpdateButton calls from adding the same levels again.
		levels.Clear ();
		// Filter out levels depending on mode (Endless or Levels)
		for (int i = 0; i < Levels.levelNames.Length; i++) {

			// Mode 0 keeps names containing "Endless" and any other mode keeps the rest, in the
			// order of Levels.levelNames.
			if (GameGlobals.selectLevelMode == 0) { //show endless levels

				if (Levels.levelNames [i].Contains ("Endless")) {
					levels.Add (Levels.levelNames [i]);
				}


			} else {
				
				if (!Levels.levelNames [i].Contains ("Endless")) {
					levels.Add (Levels.levelNames [i]);
				}
			}

		}



		//if this button should be enabled
		if (counter < levels.Count) {
			uiButtonSelectLevel.gameObject.SetActive (true);
			levelName = levels [counter];
			uiLabelLevelName.text = Levels.GetUserFriendlyLevelName(levelName);
			uiButtonSelectLevel.isEnabled = true;


			//levelunlocked
			if (Levels.IsLevelUnlocked (levelName)) {
				uiWidgetUnLocked.gameObject.SetActive (true);
				uiWidgetLocked.gameObject.SetActive (false);

				int unlockedStars=0;
				if (levelName.Contains ("Endless")) {
					// Endless levels read their stars with the endless game type. Other levels
					// use the default call.
					unlockedStars = Levels.GetUnlockedStars (levelName,0,GameTypes.GAMETYPE_ENDLESS);
				} else {
					unlockedStars = Levels.GetUnlockedStars (levelName); 
				}


				//show filled stars for the unlocked ones
				if (unlockedStars == 3) {
					uiStarSprite1.spriteName = "StarNewFilled";
					uiStarSprite2.spriteName = "StarNewFilled";
					uiStarSprite3.spriteName = "StarNewFilled";
				} else if (unlockedStars == 2) {
					uiStarSprite1.spriteName = "StarNewFilled";
					uiStarSprite2.spriteName = "StarNewFilled";
					uiStarSprite3.spriteName = "StarNewEmpty";
				} else if (unlockedStars == 1) {
					uiStarSprite1.spriteName = "StarNewFilled";
					uiStarSprite2.spriteName = "StarNewEmpty";
					uiStarSprite3.spriteName = "StarNewEmpty";
				} else {
					uiStarSprite1.spriteName = "StarNewEmpty";
					uiStarSprite2.spriteName = "StarNewEmpty";
					uiStarSprite3.spriteName = "StarNewEmpty";
				}

			} else {
				uiWidgetLocked.gameObject.SetActive (true);
				uiWidgetUnLocked.gameObject.SetActive (false);

				uiLabelNumberOfStarsRequired.text = Levels.GetStarsRequiredToUnlock (levelName).ToString();
				uiButtonSelectLevel.isEnabled = false;
			}


		} else {
			uiButtonSelectLevel.gameObject.SetActive (false);
		}
	}

	public void OnClick(){

		//choose what type of game will be played

		if (levelName.Contains("Endless")) {
			// Only endless levels change the game type. Other levels keep whatever type
			// GameGlobals already holds.
			GameGlobals.gameType=GameTypes.GAMETYPE_ENDLESS;
		} 

		GameGlobals.LoadScene (levelName);
	}
}
