/*
 * Plays the child AudioSources as a looping playlist from a random start index, moving to the next
 * track whenever the current one stops, both in the main menu and in game, if music is enabled in
 * PlayerPrefs.
 */
using UnityEngine;

public class MusicHandler : MonoBehaviour 
{

	private AudioSource[] audioSources;
	private int index;
	public bool isMusicEnabled=true;
	// Use this for initialization
	void Start () 
	{
		if(Application.loadedLevelName == "Tutorial_City" && !PlayerPrefs.HasKey("SkipTutorial"))
		{
			Destroy(gameObject);
		}
			audioSources = gameObject.GetComponentsInChildren<AudioSource>();
			index= Random.Range(0,audioSources.Length);
			// A missing key reads as 0, so music stays off until musicEnabled is saved as 1.
			if(PlayerPrefs.GetInt("musicEnabled")==1)
			{
				isMusicEnabled=true;
			}
			else
			{
				isMusicEnabled=false;
			}
			Utils.DebugLog("isMusicEnabled="+isMusicEnabled);
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GameGlobals.isMainMenuMusicPaused==true)
		{
			StopAllMusic();

		}
		if(Application.loadedLevelName=="MainMenu" && !audioSources[index].isPlaying  && isMusicEnabled && GameGlobals.isMainMenuMusicPaused==false)
		{
			// Wraps around: with three sources, index 2 moves to 0.
			index++;
			if(index>audioSources.Length-1)
			{
				index=0;
			
			}
			audioSources[index].Play();

		}
		if(audioSources[index].isPlaying==false  && GameGlobals.levelState==GameGlobalsLevelState.INGAME && isMusicEnabled )
		{
			index++;
			if(index>audioSources.Length-1)
			{
				index=0;
				
			}
			audioSources[index].Play();
		}
	}
	
	public void StopAllMusic()
	{
		for(int i =0;i<audioSources.Length;i++)
		{
			audioSources[i].Stop();
		}
	}



}
