/*
 * Shows the coin count from PlayerPrefs and lets the number glide toward the stored value each
 * frame, rather than jumping to it.
 */
using UnityEngine;

public class CoinCounter : MonoBehaviour {

	private float numberOfCoinsDisplayed;
	private UILabel uiLabelCoins;
	
	void Start () 
	{
		uiLabelCoins = GetComponent<UILabel>();
		numberOfCoinsDisplayed = PlayerPrefs.GetInt( "coins" );
		
	}
	
	void Update () 
	{
		// Moves a fraction of the remaining gap each frame. For example, showing 0 with 100 stored
		// and deltaTime 0.02, the factor is 0.04, so the label reads 4.
		numberOfCoinsDisplayed = Mathf.Lerp(numberOfCoinsDisplayed, PlayerPrefs.GetInt( "coins" ), Time.deltaTime * 2f);
		uiLabelCoins.text = Mathf.RoundToInt(numberOfCoinsDisplayed).ToString();
	}
}
