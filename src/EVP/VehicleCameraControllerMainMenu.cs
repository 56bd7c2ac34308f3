using UnityEngine;

namespace EVP
{
	/// <summary>
	/// The main menu camera. In orbit mode (the garage open) it circles the shown car; leaving orbit
	/// mode puts it back where the scene placed it.
	/// </summary>
	public class VehicleCameraControllerMainMenu : MonoBehaviour
	{
		public Transform target;					// Where the garage shows its car
		public float orbitDistance = 6f;
		public float orbitHeight = 2f;
		public float orbitSpeed = 20f;				// Degrees per second

		private bool isOrbitMode;
		private float orbitAngle;
		private Vector3 restPosition;
		private Quaternion restRotation;

		void Awake()
		{
			restPosition = transform.position;
			restRotation = transform.rotation;
		}

		public void OnEnableOrbitMode()
		{
			isOrbitMode = true;
		}

		public void OnDisableOrbitMode()
		{
			isOrbitMode = false;
			transform.position = restPosition;
			transform.rotation = restRotation;
		}

		void LateUpdate()
		{
			if (!isOrbitMode || target == null)
				return;

			orbitAngle += orbitSpeed * Time.deltaTime;
			transform.position = target.position + Quaternion.Euler(0, orbitAngle, 0) * new Vector3(0, orbitHeight, -orbitDistance);
			transform.LookAt(target);
		}
	}
}
