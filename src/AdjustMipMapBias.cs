using UnityEngine;

public class AdjustMipMapBias : MonoBehaviour 
{
	public float biasLevel = -2.0f;

	// Use this for initialization
	void Start () 
	{
	
		// Applied once on Start to the main texture of this renderer's material. A later change to
		// biasLevel has no effect.
		gameObject.GetComponent<Renderer>().material.mainTexture.mipMapBias = biasLevel;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
