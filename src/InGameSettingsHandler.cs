/*
 * Handles the in-game input and music settings. Input modes cycle, and each mode shows its
 * matching touch panel and label. The mode is saved to PlayerPrefs. The "musicEnabled" value in
 * PlayerPrefs is toggled together with the MusicHandler found on "Music Object", if that object
 * exists.
 */
using UnityEngine;
using System;

public class InGameSettingsHandler : MonoBehaviour {
	
	public UIPanel uiPanelTouch;
	public UIPanel uiPanelTouchNTilt;
	public UILabel uiLabelInputMode;
	public UILabel uiLabelMusic;
	
	private MusicHandler musicHandler;
	
	void Start () 
	{
		GameObject musicObject = GameObject.Find("Music Object");
		if(musicObject != null)
		{
			musicHandler = musicObject.GetComponent<MusicHandler>();
		}
		UpdateInputMode();
		UpdateMusic();
	}
	
	void Update () 
	{
	
	}
	
	public void OnChangeInputMode()
	{
		GameGlobals.inputMode ++;
		// The cycle treats KEYBOARD as the first mode and TOUCH as the last; stepping past TOUCH
		// wraps back to KEYBOARD.
		if(GameGlobals.inputMode > InputMode.TOUCH)
		{
			GameGlobals.inputMode = InputMode.KEYBOARD;
		}
		UpdateInputMode();
	}
	
	public void OnMusicOnOffClicked()
	{
		// Without a music object the saved setting is left as it is, and only the label is
		// refreshed.
		if(musicHandler != null)
		{
			if(PlayerPrefs.GetInt("musicEnabled") == 1)
			{
				PlayerPrefs.SetInt("musicEnabled",0);
				musicHandler.isMusicEnabled = false;
				musicHandler.StopAllMusic();
			}
			else
			{
				PlayerPrefs.SetInt("musicEnabled",1);
				musicHandler.isMusicEnabled = true;
			}
		}
		UpdateMusic();
	}
	
	public void UpdateInputMode()
	{
		// Both panels are hidden first, so only the panel for the current mode stays on.
		uiPanelTouch.gameObject.SetActive(false);
		uiPanelTouchNTilt.gameObject.SetActive(false);
		
		if(GameGlobals.inputMode == InputMode.TILT) 
		{
			uiPanelTouchNTilt.gameObject.SetActive(true);
			uiLabelInputMode.text = "INPUT: TILT";
		}
		if(GameGlobals.inputMode == InputMode.TOUCH) 
		{
			uiPanelTouch.gameObject.SetActive(true);
			
			uiLabelInputMode.text = "INPUT: TOUCH";
		}
		if(GameGlobals.inputMode == InputMode.KEYBOARD) 
		{
			uiPanelTouch.gameObject.SetActive(false);
			uiPanelTouchNTilt.gameObject.SetActive(false);
			uiLabelInputMode.text = "INPUT: JOY/KEYS";
		}
		// Saving here means each mode change, and Start, writes the current mode to PlayerPrefs.
		PlayerPrefs.SetInt("inputMode",GameGlobals.inputMode);
		PlayerPrefs.Save();
	}
	
	public void UpdateMusic()
	{
		if(PlayerPrefs.GetInt("musicEnabled") == 1)
		{
			uiLabelMusic.text = "MUSIC: OFF";
		}
		else
		{
			uiLabelMusic.text = "MUSIC: ON";
		}
	}
}
