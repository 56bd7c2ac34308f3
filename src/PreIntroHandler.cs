using UnityEngine;

public class PreIntroHandler : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		// The short delay lets this scene show one frame before the intro loads.
		Invoke("LoadIntro",0.1f);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void LoadIntro ()
	{
		
		Application.LoadLevel("Intro");
		
	}
}
