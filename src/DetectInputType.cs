/*
 * Each frame until an input mode is stored, picks TOUCH on any touch or KEYBOARD on a held left
 * mouse button, then saves it so detection stops.
 */
using UnityEngine;

public class DetectInputType : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!PlayerPrefs.HasKey("inputMode"))
		{
			bool doSave=false;
			if(Input.touchCount>0)
			{
				GameGlobals.inputMode=InputMode.TOUCH;
				doSave=true;
			}
			else if(Input.GetMouseButton(0))
			{
				GameGlobals.inputMode=InputMode.KEYBOARD;
				doSave=true;
			}
			if(doSave)
			{
				PlayerPrefs.SetInt("inputMode",GameGlobals.inputMode);
				PlayerPrefs.Save();
			}
		}

	}
}
