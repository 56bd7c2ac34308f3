// Stands in for the EVP vehicle physics asset: a small car model driven by its inputs on the fixed step.
using UnityEngine;

namespace EVP {
	public class VehicleController : MonoBehaviour {
		public float steerInput;		// -1 (left) .. 1 (right)
		public float throttleInput;		// -1 (reverse) .. 1
		public float brakeInput;		// 0 .. 1
		public float handbrakeInput;	// 0 .. 1
		public float maxSpeedForward = 30f;		// m/s reached at full throttle
		public float acceleration = 8f;			// m/s² from standstill at full throttle
		public float brakeDeceleration = 20f, handbrakeDeceleration = 10f;
		public float turnRate = 60f;			// degrees per second at full lock from 5 m/s
		public float speed { get; private set; }	// m/s along the car's forward, negative in reverse
		float steer, throttle, brake;			// the inputs applied: a non-finite input is not, the last valid one stays

		// Drive with a drag that caps speed at maxSpeedForward, brakes toward standstill, yaw from steer and speed.
		// The car moves through its Rigidbody's velocity when it has a moving one, else by its transform.
		void FixedUpdate () {
			float dt = Time.fixedDeltaTime;
			if (float.IsFinite(steerInput)) steer = steerInput;
			if (float.IsFinite(throttleInput)) throttle = throttleInput;
			if (float.IsFinite(brakeInput)) brake = brakeInput;
			speed += (Mathf.Clamp(throttle, -1f, 1f) * acceleration - speed * acceleration / maxSpeedForward) * dt;
			speed = Mathf.MoveTowards(speed, 0f, (Mathf.Clamp01(brake) * brakeDeceleration + Mathf.Clamp01(handbrakeInput) * handbrakeDeceleration) * dt);
			transform.Rotate(Vector3.up, Mathf.Clamp(steer, -1f, 1f) * turnRate * Mathf.Clamp(speed / 5f, -1f, 1f) * dt);
			Vector3 velocity = transform.forward * speed;
			Rigidbody body = GetComponent<Rigidbody>();
			if (body != null && !body.isKinematic) body.velocity = velocity;
			else transform.position += velocity * dt;
		}

		public void ResetVehicle () {
			transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
			speed = 0f;
			Rigidbody body = GetComponent<Rigidbody>();
			if (body != null) body.velocity = Vector3.zero;
		}
	}
}
