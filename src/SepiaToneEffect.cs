using System;
using UnityEngine;

// Attribute AddComponentMenu is to control where effect appears in Components menu.
//This Image Effects Script is to define the color of the image that a camera renders.
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Sepia Tone")]
public class SepiaToneEffect : ImageEffectBase
{
	// Called by camera to apply image effect, here blitting the image to destination with the help of an image effect material.
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// The color for the the image is determined by the material.
		Graphics.Blit(source, destination, material);
	}
}
