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
				GameGlobals.inputMode=GameGlobalsInputMode.INPUT_MODE_TOUCHSCREEN;
				doSave=true;
			}
			else if(Input.GetMouseButton(0))
			{
				GameGlobals.inputMode=GameGlobalsInputMode.INPUT_MODE_MOUSE;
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
