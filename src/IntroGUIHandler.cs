/*
 * Loads the "MainMenu" scene when the intro animation reports completion.
 */
using UnityEngine;

public class IntroGUIHandler : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
	
	}
	
	public void OnAnimationComplete()
	{
		Application.LoadLevel("MainMenu");
	}
}
