using UnityEngine;

public class FollowTarget : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Uses the camera's up vector so the pointer stays upright relative to the view.
		gameObject.transform.LookAt(GameGlobals.currentTarget.transform, GameGlobals.mainCamera.transform.up);
		
		// Reassigned every frame; the last FollowTarget to update wins.
		GameGlobals.carPointerToTarget = gameObject;
	}
}
