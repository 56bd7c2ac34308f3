using System;
using UnityEngine;

// Attribute AddComponentMenu is to control where effect appears in Components menu.
//This Image Effects Script is turning the rendered image of the camera into a rotating twirl effect.
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Twirl")]
public class TwirlEffect : ImageEffectBase
{
// Variables for size of twirl, angle of twirl, and the center point of the twirl. (in that order)
	public Vector2 radius = new Vector2(0.3F, 0.3F);
	/// <summary>
	/// angle, center and radius are read on every render, so inspector edits apply on the next
	/// frame. The work is shared with the vortex effect through ImageEffects.RenderDistortion.
	/// </summary>
	public float angle = 50;
	public Vector2 center = new Vector2(0.5F, 0.5F);
	
	// Called by camera to apply image effect, here blitting the image to destination with the help of an image effect material.
    void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
