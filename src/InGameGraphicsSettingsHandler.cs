/*
 * Cycles the graphics quality level and toggles the debug panel, keeping their button labels in
 * step. The chosen quality level is saved to PlayerPrefs, and GameGlobals.SetQuality is called
 * after each change.
 */
using UnityEngine;

public class InGameGraphicsSettingsHandler : MonoBehaviour {
	
	[Header("Labels")]
	public UILabel uiLabelQuality;
	public UILabel uiLabelFPSButton;
	
	[Header("Containers")]
	public GameObject uiDebug;
	
	void Start () 
	{
		UpdateQuality();
	}
	
	public void OnChangeQuality()
	{
		int qualityLevel = QualitySettings.GetQualityLevel();
		
		qualityLevel++;
		
		// Wraps past the last quality level back to 0. On devices reported below 200 MB, any level
		// above 1 also wraps to 0, so only levels 0 and 1 are reachable. For example, 1 steps to
		// 2, which becomes 0.
		if(qualityLevel > QualitySettings.names.Length-1)
		{
			qualityLevel = 0;
		}
		
		if(GameGlobals.deviceMemoryInMB < 200)
		{
			if(qualityLevel > 1)
			{
				qualityLevel = 0;
			}
		}
		
		QualitySettings.SetQualityLevel(qualityLevel,true);
		// The level is read back after it is set, so the value saved is the level that actually
		// applies.
		PlayerPrefs.SetInt("GraphicsQualityLevel",QualitySettings.GetQualityLevel());
		PlayerPrefs.Save();
		GameGlobals.SetQuality();
		UpdateQuality();
		
	}
	
	public void UpdateQuality()
	{
		uiLabelQuality.text = "QUALITY: " + QualitySettings.names[QualitySettings.GetQualityLevel()];
	}
	
	public void UpdateDebug()
	{
		if(uiDebug.activeInHierarchy)
		{
			uiDebug.SetActive(false);
			uiLabelFPSButton.text = "FPS: SHOW";
		}
		else
		{
			uiDebug.SetActive(true);
			uiLabelFPSButton.text = "FPS: HIDE";
		}
	}
}
