using UnityEngine;

namespace EVP
{
    /// <summary>
    /// Holds various check points and preferences for the vehicle chase camera
    /// </summary>
    public class VehicleViewConfig : MonoBehaviour
    {
        public float viewDistance = 10f;		// The needed distance for the camera to see the vehicle at given height.
        public float viewHeight = 3.5f;			// The height at which the camera will initially rest.
        public float viewDamping = 3f;			// Camera damping. I.E. the overall speed of the camera (lower == slower).
        public float viewMinDistance = 3.8f;	// The min distance for the invididual wheel cameras.
        /// <summary>
        /// Both optional transforms may stay unassigned.
        /// </summary>
        public Transform lookAtPoint;			// An optional transform that the camera can rotate to (useful for showing specific vehicle features).
        public Transform driverView;			// An optional transform indicating the drivers view point (usually eyes) with fixed forward rotation.
        /// <summary>
        /// Unlike the other numeric settings, this has no default and starts at 0 unless set in the
        /// Inspector.
        /// </summary>
        public float viewMinHeight;				// The min Y position from which to calculate the camera distance.
    }
}
