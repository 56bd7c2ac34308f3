/*
 * Shows one achievement: the label takes the achievement's name, and the sprite is tinted by the
 * level saved in PlayerPrefs under that same name.
 */
using UnityEngine;

public class AchievementItemHandler : MonoBehaviour 
{
	
	[Header("Achievement")]
	public string achievementName;

	[Header("Sprites")]
	public UISprite uiAchievementSprite;
	
	private UILabel uiLabelAcivementName;
	Color red;
	Color yellow;
	Color green;
	void Start () 
	{
		red = Utils.HexToColor("FF0000FF");
		yellow = Utils.HexToColor("F0FF00FF");
		green = Utils.HexToColor("13FF00FF");
		uiLabelAcivementName = GetComponentInChildren<UILabel>();
		uiLabelAcivementName.text = achievementName;
		
		// PlayerPrefs.GetInt returns 0 for a missing key, so an unearned achievement, or any value
		// other than 1 to 3, leaves the sprite's color unchanged.
		int userScore = PlayerPrefs.GetInt(achievementName);
		
		if(userScore == 1)
		{
			uiAchievementSprite.color = red;
		}
		else if (userScore == 2)
		{
			uiAchievementSprite.color = yellow;
		}
		else if (userScore == 3)
		{
			uiAchievementSprite.color = green;
		}
		
	}
}
