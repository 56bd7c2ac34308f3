using UnityEngine;

/// <summary>
/// Shows queued achievement alerts one at a time. Each entry is "name|level", and level 1 to 3
/// picks a red, yellow or green tint.
/// </summary>
public class InGameAchievementHandler : MonoBehaviour {

	[Header("Labels")]
	public UILabel nameOfAchievementUILabel;
	
	[Header("Sprites")]
	public UISprite achievementStandardIconUISprite;
	public UISprite achievementIconUISprite;
	
	[Header("Objects")]
	public GameObject achievementObjects;
	
	[Header("Tweens")]
	public TweenTransform tweenTransform;
	
	Color red;
	Color yellow;
	Color green;
	
	// Use this for initialization
	void Start ()
	{
		red 	= Utils.HexToColor("FF0000FF");
		yellow 	= Utils.HexToColor("F0FF00FF");
		green 	= Utils.HexToColor("13FF00FF");
	}
	
	// Update is called once per frame
	void Update () {
	
		// Check if there are any achievements to be showed
		if(Achievements.achivementsAlerts.size > 0
			&& achievementObjects.activeInHierarchy == false)
		{
			Utils.DebugLog("Achievements.achivementsAlerts.size: " + Achievements.achivementsAlerts.size);
			
			string achievementName = string.Empty;
			int level = 0;
			
			string[] dataString = Achievements.achivementsAlerts[0].Split('|');
			achievementName = dataString[0];
			// An entry with no '|' or a non-numeric level throws here and stays at the head of the
			// queue, so it fails again on every frame.
			level = int.Parse(dataString[1]);
			
			// Set name of acheivement
			nameOfAchievementUILabel.text = achievementName;

			// Set other sprite
			achievementIconUISprite.spriteName = achievementName;
			
			Utils.DebugLog("achievementIconUISprite.name:" + achievementName);
			
			// Set star sprite for bronze, silver and gold
			if(level == 1)
			{
				achievementIconUISprite.color = red;
				achievementStandardIconUISprite.color = red;
			}
			else if(level == 2)
			{
				achievementIconUISprite.color = yellow;
				achievementStandardIconUISprite.color = yellow;
			}
			else if(level == 3)
			{
				achievementIconUISprite.color = green;
				achievementStandardIconUISprite.color = green;
			}
			
			// Reset tween
			tweenTransform.ResetToBeginning();
			
			// Play tween
			tweenTransform.PlayForward();

			// Display object			
			achievementObjects.SetActive(true);
			
			// Remove the first element
			Achievements.achivementsAlerts.RemoveAt(0);
			
		}
	
	}
	
	public void OnTweenPostionComplete()
	{
		Utils.DebugLog("InGameAchievementHandler OnTweenPostionComplete");
		achievementObjects.SetActive(false);
	}
}
