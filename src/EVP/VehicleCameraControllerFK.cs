using UnityEngine;
using EVP;

namespace EVPFK
{
	/// <summary>
	/// The race's main camera: follows the player's car using the car's VehicleViewConfig.
	/// ChangeCamera steps through the modes; the Inside view is seen through insideCamera.
	/// </summary>
	public class VehicleCameraControllerFK : MonoBehaviour
	{
		public enum Mode { SmoothFollow, Inside, Blimp, MouseOrbit };

		public Mode mode = Mode.SmoothFollow;
		public Transform target;					// Taken from GameGlobals.playerCar when unset
		public Camera insideCamera;					// Enabled only in the Inside mode
		public float blimpHeight = 40f;
		public float orbitSpeed = 120f;				// Degrees per unit of mouse movement per second

		private VehicleViewConfig viewConfig;
		private float orbitAngle;

		public void ChangeCamera()
		{
			mode = (Mode)(((int)mode + 1) % System.Enum.GetValues(typeof(Mode)).Length);
		}

		void LateUpdate()
		{
			if (target == null && GameGlobals.playerCar != null)
				target = GameGlobals.playerCar.transform;
			if (target == null)
				return;
			if (viewConfig == null)
				viewConfig = target.GetComponent<VehicleViewConfig>();

			insideCamera.enabled = (mode == Mode.Inside);
			Transform lookAt = viewConfig.lookAtPoint != null ? viewConfig.lookAtPoint : target;
			Vector3 wanted = target.position - target.forward * viewConfig.viewDistance + Vector3.up * viewConfig.viewHeight;

			if (mode == Mode.Inside)
			{
				Transform driver = viewConfig.driverView != null ? viewConfig.driverView : target;
				insideCamera.transform.position = driver.position;
				insideCamera.transform.rotation = driver.rotation;
				return;
			}
			else if (mode == Mode.Blimp)
			{
				wanted = target.position + Vector3.up * blimpHeight - target.forward * viewConfig.viewDistance;
			}
			else if (mode == Mode.MouseOrbit)
			{
				if (Input.GetMouseButton(0))
					orbitAngle += Input.GetAxis("Mouse X") * orbitSpeed * Time.deltaTime;
				wanted = target.position + Quaternion.Euler(0, target.eulerAngles.y + orbitAngle, 0) * new Vector3(0, viewConfig.viewHeight, -viewConfig.viewDistance);
			}

			// The views ease toward their place; lower viewDamping is slower
			transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(viewConfig.viewDamping * Time.deltaTime));
			transform.LookAt(lookAt);
		}
	}
}
