/*
 * Colors the first material of carRenderer's renderer. On Start, a car tagged "Player" takes the
 * hex color saved under the selected car's name plus "_color", or white if none is saved.
 * useFixedColor then replaces that with fixedColor on any car.
 */
using System;
using UnityEngine;

public class CarColorFK : MonoBehaviour {
	public Renderer carRenderer;
	private Color randomColor = Color.white;
	public bool useFixedColor;
	public Color fixedColor = Color.white;

	private void Awake () 
	{
	}

	private void Start () 
	{
		// Is player then set color

		if(tag == "Player") {
			if(PlayerPrefs.HasKey(PlayerPrefs.GetString ("SelectedCar") + "_color")) {
				carRenderer.transform.GetComponent<Renderer>().materials[0].color = Utils.HexToColor(PlayerPrefs.GetString (PlayerPrefs.GetString ("SelectedCar") + "_color"));
			} else {
				carRenderer.transform.GetComponent<Renderer>().materials[0].color = Color.white;
			}
		}

		// This runs after the player branch, so fixedColor overrides a saved color.
		if(useFixedColor) {
			carRenderer.transform.GetComponent<Renderer>().materials[0].color = fixedColor;
		}
	}

	private void Update () 
	{
	}
	
	private void ChangeColor () 
	{
		// Create random color
		randomColor.r = UnityEngine.Random.Range(0.0f, 1.0f + 0.01f);
		randomColor.g = UnityEngine.Random.Range(0.0f, 1.0f + 0.01f);
		randomColor.b = UnityEngine.Random.Range(0.0f, 1.0f + 0.01f);
		
		// Clamp values below or above what is needed
		randomColor.r = Mathf.Clamp(randomColor.r, 0.2f, 0.9f);
		randomColor.g = Mathf.Clamp(randomColor.g, 0.2f, 0.9f);
		randomColor.b = Mathf.Clamp(randomColor.b, 0.2f, 0.9f);

		carRenderer.transform.GetComponent<Renderer>().materials[0].color = randomColor;
	}
	
	private void SetColor(Color color) {
		carRenderer.transform.GetComponent<Renderer>().materials[0].color = color;
	}
}
