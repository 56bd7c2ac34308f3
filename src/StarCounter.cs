/*
 * Shows unlocked stars over available stars, e.g. "12/45", set once in Start and not refreshed
 * afterwards.
 */
using UnityEngine;


public class StarCounter : MonoBehaviour {

	UILabel uiLabelStars;

	// Use this for initialization
	void Start () {
		uiLabelStars = GetComponent<UILabel> ();

		uiLabelStars.text=Levels.GetTotalUnlockedStars().ToString()+"/"+Levels.GetTotalAvailableStars().ToString();
	}

	void Update () {

	}

}
