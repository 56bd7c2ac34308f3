using UnityEngine;

/// <summary>
/// One point of an AI path (the children of an AIWayPointRoot, in hierarchy order). AI cars steer
/// at position, offset along right by their lane, and keep below maxSpeed (km/h) once it is passed.
/// </summary>
public class Waypoint : MonoBehaviour {
	public float maxSpeed = 0.0f;

	public Vector3 position { get { return transform.position; } }
	public Vector3 right { get { return transform.right; } }
}
