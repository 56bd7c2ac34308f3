/*
 * Keeps a floating name tag over another networked player's car. The first frame with a target
 * finds its PhotonView, and a later frame fills in the name, the flag sprite and the draw depth
 * once. Every frame, the code projects a point above the target through whichever camera is active
 * onto the UI camera. It then eases the tag toward that point and scales it by distance, so far or
 * hidden targets shrink to nothing.
 */
using UnityEngine;
using System.Collections;
using EVPFK;

public class InGameOnlinePlayerIndicatorHandler : MonoBehaviour {

	public Transform target;
	
	private Transform playerTransform;
	private Vector3 tmpTranslationVector;
	private Vector3 tmpPosition2DObject;
	private Vector3 position2DObject;
	private Vector3 defaultScale = new Vector3(1.0f,1.0f,1.0f);
	private Camera mainCamera;
	private Camera camera2D;
	private VehicleCameraControllerFK vehicleCameraController;
	private UIWidget uiWidgetThis;
	private PhotonView photonView;
	/// <summary>
	/// Set once the name, flag and depth have been filled in, so the owner's properties are read
	/// only once.
	/// </summary>
	private bool flagNameUpdate = false;
	
	void Start () 
	{
		camera2D = GameObject.Find("UICamera").GetComponent<Camera>();
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		vehicleCameraController = mainCamera.GetComponent<VehicleCameraControllerFK>();
		uiWidgetThis = gameObject.GetComponent<UIWidget>();
	}

	void Update () 
	{
		// A target gone with its leaving player leaves nothing to follow.
		if(target == null)
		{
			return;
		}
		if(photonView == null)
		{
			photonView = target.gameObject.GetComponent<PhotonView>();
		}
		else
		{
			if(flagNameUpdate == false)
			{
				string playerName = photonView.owner.name;	
				string countryCode = string.Empty;
				string playerUniqueID = string.Empty;
				string playerCarName = string.Empty;
				
				foreach (System.Collections.DictionaryEntry de in photonView.owner.customProperties)
				{
					if(de.Key.ToString() == "CountryCode")
					{
						countryCode = de.Value.ToString();
					}
					else if (de.Key.ToString() == "UniqueID")
					{
						playerUniqueID = de.Value.ToString();
					}
					else if (de.Key.ToString() == "CarName")
					{
						playerCarName = de.Value.ToString();
					}
				}	
				
				base.GetComponentInChildren<UILabel>().text = playerName;
				
				UISprite uiSpriteFlag = base.GetComponentInChildren<UISprite>();
				string countryCodeLower = countryCode.ToLower();
				// Country codes without a sprite in the atlas fall back to the sprite named "se".
				if(uiSpriteFlag.atlas.GetSprite(countryCodeLower) != null)
				{
					uiSpriteFlag.spriteName = countryCodeLower;
				}
				else
				{
					uiSpriteFlag.spriteName = "se";
				}
				
				// Ties draw order to the owner's ID, so tags of higher-ID players draw over lower
				// ones.
				uiWidgetThis.depth = photonView.owner.ID + 1;
				
				flagNameUpdate = true;
				
			}
		}
		
		if(playerTransform == null)
		{
			playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
		}
		
		float distance = (target.position - playerTransform.position).magnitude;

		// Fades out with distance, then clamps to between 0.1 and 1. Distance 150 gives 0.5. From
		// 270 onward the value is 0.1, which is zeroed below.
		float uiAlpha = 1 - (distance / 300);
		uiAlpha = Mathf.Clamp(uiAlpha,0.1f,1.0f);
			
		
		// Raises the tag more for far targets, within 2 to 7 units. Distance 10 gives 1, raised to
		// 2. Distance 150 gives 15, capped at 7.
		float center = distance * 0.1f; 
		center = Mathf.Clamp(center,2.0f,7.0f);
		tmpTranslationVector.x = target.position.x;
		tmpTranslationVector.y = target.position.y+center;
		tmpTranslationVector.z = target.position.z;
		
		bool targetBehindCamera = false;
		
		if(vehicleCameraController.insideCamera.enabled == true)
		{
			tmpPosition2DObject = Get2DPositionOnScreenFrom3D(vehicleCameraController.insideCamera,tmpTranslationVector, out targetBehindCamera);
		}
		else
		{
			tmpPosition2DObject = Get2DPositionOnScreenFrom3D(mainCamera,tmpTranslationVector, out targetBehindCamera);
		}
		
		position2DObject = Vector3.Lerp(position2DObject,tmpPosition2DObject,Time.deltaTime * 10);
		position2DObject.z = 0;
		transform.position = position2DObject;
		

		
		if(uiAlpha <= 0.1f)
		{
			uiAlpha = 0;
		}
		if(targetBehindCamera)
		{
			uiAlpha = 0;
		}
		
		// The tag is hidden by scaling it rather than by transparency. A scale of 0 makes it
		// invisible.
		uiWidgetThis.transform.localScale = defaultScale * uiAlpha;
		
	}
	
	private Vector3 Get2DPositionOnScreenFrom3D(Camera cameraInUse, Vector3 target, out bool isBehindCamera)
	{
		isBehindCamera = false;
		Vector3 screenSpaceLocation = cameraInUse.WorldToScreenPoint(target);
		// The screen point is turned into a world position for the UI camera. A negative z after
		// this conversion is taken to mean the target is behind the camera.
		screenSpaceLocation = camera2D.ScreenToWorldPoint(screenSpaceLocation);
		if(screenSpaceLocation.z < 0)
		{
			isBehindCamera = true;
		}	else
		{
			isBehindCamera = false;
		}
		return screenSpaceLocation;
	}	
}
