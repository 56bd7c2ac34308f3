// Stands in for the engine's standard image effects: the effect base and the shared distortion pass.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour {
	public Material material;
}

public static class ImageEffects {
	// The distortion itself lives in the material's shader; here the pass copies source to destination through it.
	public static void RenderDistortion (Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius) {
		Graphics.Blit(source, destination, material);
	}
}
