using System;
using UnityEngine;

// Attribute AddComponentMenu is to control where effect appears in Components menu.
//This Image Effects Script is turning the rendered image of the camera into a vortex swirling like effect.
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Vortex")]
public class VortexEffect : ImageEffectBase
{
	// Variables for size of vortex, angle of vortex, and the center point of the vortex (in that order)
	public Vector2 radius = new Vector2(0.4F, 0.4F);
	public float angle = 50;
	public Vector2 center = new Vector2(0.5F, 0.5F);
	
	// Called by camera to apply image effect, here blitting the image to destination with the help of an image effect material.
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// This is the same call as the twirl effect. Only the material and the larger default
		// radius of 0.4 differ, and the fields are read on every render.
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
