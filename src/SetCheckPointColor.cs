using UnityEngine;

public class SetCheckPointColor : MonoBehaviour
{
	private CheckPointScript checkPointScript;
	private MeshRenderer[] meshRenderers;
	/// <summary>
	/// Parsed once per instance at construction.
	/// </summary>
	private Color customGreen = Utils.HexToColor("28FF00FF");

	/// <summary>
	/// -1 forces the first Update to apply colours, since checkpoint numbers start at 0 or above.
	/// </summary>
	private int nextCheckPointNumberStored = -1;
	
	// Use this for initialization
	void Start ()
	{
		checkPointScript = gameObject.GetComponent<CheckPointScript>();
		// Only this checkpoint's own renderers: its siblings under the shared parent colour themselves.
		meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (nextCheckPointNumberStored != GameGlobals.nextCheckPointNumber)
		{
			for (int i = 0; i < meshRenderers.Length; i++)
			{
				// The test is the same for every renderer; only this checkpoint's number decides
				// green or red.
				if (GameGlobals.nextCheckPointNumber == checkPointScript.CheckPointNumber)
				{
					meshRenderers[i].material.color = customGreen;
					meshRenderers[i].material.SetColor("_EmissionColor", customGreen);
				}
				else
				{
					meshRenderers[i].material.color = Color.red;
					meshRenderers[i].material.SetColor("_EmissionColor", Color.red);
				}
			}
			// Stored so materials are rewritten only when the next checkpoint changes.
			nextCheckPointNumberStored = GameGlobals.nextCheckPointNumber;
		}
	}
}
