// Stands in for the engine (UnityEngine): plain physics. Rigidbodies integrate velocity on the fixed step (no gravity, no collision
// response); a rigidbody on wheel colliders is driven by them; colliders are axis-aligned boxes; overlaps starting between a rigidbody's
// box and another box send the trigger/collision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public struct Bounds {
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Intersects(Bounds b) {
			Vector3 a0 = min, a1 = max, b0 = b.min, b1 = b.max;
			return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
		}
		static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far) {
			if (Mathf.Abs(d) < 1e-8f) return o >= lo && o <= hi;
			float a = (lo - o) / d, b = (hi - o) / d;
			near = Mathf.Max(near, Mathf.Min(a, b)); far = Mathf.Min(far, Mathf.Max(a, b));
			return near <= far;
		}
		// Distance along the ray to the box's near side (negative when the origin is inside).
		public bool IntersectRay(Ray ray, out float distance) {
			float n = float.NegativeInfinity, f = float.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
			bool hit = Slab(o.x, d.x, lo.x, hi.x, ref n, ref f) && Slab(o.y, d.y, lo.y, hi.y, ref n, ref f) && Slab(o.z, d.z, lo.z, hi.z, ref n, ref f) && f >= 0;
			distance = hit ? n : 0f;
			return hit;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		Vector3 force, torque;
		public Vector3 worldCenterOfMass { get { return transform.position + transform.TransformDirection(centerOfMass); } }
		static void Apply(ref Vector3 acc, ref Vector3 vel, Vector3 f, ForceMode mode, float mass) {
			if (mode == ForceMode.Force) acc += f;
			else if (mode == ForceMode.Acceleration) acc += f * mass;
			else if (mode == ForceMode.Impulse) vel += f / mass;
			else vel += f;
		}
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) { Apply(ref force, ref velocity, f, mode, mass); }
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { Apply(ref torque, ref angularVelocity, t, mode, mass); }
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }
		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode = ForceMode.Force) {
			AddForce(f, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, f), mode);
		}
		// Wheels grip: the speed along forward grows by the wheels' motor torque, falls toward 0 by their brake torque, sideways speed is
		// lost, the car yaws by the steered wheels' angle over the wheelbase, and grounded wheels stop it sinking.
		void Drive(float dt) {
			WheelCollider[] wheels = GetComponentsInChildren<WheelCollider>();
			if (wheels.Length == 0) return;
			float push = 0f, brake = 0f, steer = 0f, front = float.MinValue, back = float.MaxValue;
			int steered = 0;
			bool grounded = false;
			foreach (WheelCollider w in wheels) {
				push += w.motorTorque / w.radius;
				brake += Mathf.Abs(w.brakeTorque) / w.radius;
				if (w.steerAngle != 0f) { steer += w.steerAngle; steered++; }
				float z = transform.InverseTransformPoint(w.transform.position).z;
				front = Mathf.Max(front, z); back = Mathf.Min(back, z);
				grounded = grounded || w.GetGroundHit(out WheelHit hit);
			}
			float v = Mathf.MoveTowards(Vector3.Dot(velocity, transform.forward) + push / mass * dt, 0f, brake / mass * dt);
			if (steered > 0) transform.rotation = Quaternion.AngleAxis(v * Mathf.Tan(steer / steered * Mathf.Deg2Rad) / Mathf.Max(front - back, 1f) * Mathf.Rad2Deg * dt, transform.up) * transform.rotation;
			float fall = grounded ? Mathf.Max(velocity.y, 0f) : velocity.y;
			velocity = transform.forward * v + Vector3.up * fall;
		}
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
		internal void Step(float dt) {
			if (!isKinematic) {
				velocity = (velocity + force * (dt / mass)) * Mathf.Clamp01(1f - drag * dt);
				Drive(dt);
				angularVelocity = (angularVelocity + torque * (dt / mass)) * Mathf.Clamp01(1f - angularDrag * dt);
				transform.position = transform.position + velocity * dt;
				if (angularVelocity.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
			}
			force = torque = Vector3.zero;
		}
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;
		public Vector3 center, size = Vector3.one;
		public Rigidbody attachedRigidbody {
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		// Axis-aligned: position plus the scaled center, size times the product of the local scales up the hierarchy; rotation ignored.
		public Bounds bounds {
			get {
				Vector3 s = Vector3.one;
				for (Transform t = transform; t != null; t = t.parent) s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
				Vector3 c = new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
				return new Bounds(transform.position + transform.TransformDirection(c), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public class BoxCollider : Collider { }

	public struct WheelHit {
		public Vector3 point;
		public Collider collider;
	}

	// Holds what the scripts set; touches the ground when a ray down the wheel's up axis meets another object's box within radius + suspension.
	public class WheelCollider : Collider {
		public float radius = 0.5f, suspensionDistance = 0.3f;
		float motor, brake, steer;
		// A non-finite value is not applied: the wheel keeps the last valid one.
		public float motorTorque { get { return motor; } set { if (float.IsFinite(value)) motor = value; } }
		public float brakeTorque { get { return brake; } set { if (float.IsFinite(value)) brake = value; } }
		public float steerAngle { get { return steer; } set { if (float.IsFinite(value)) steer = value; } }
		public float rpm {
			get { Rigidbody r = attachedRigidbody; return r == null ? 0f : Vector3.Dot(r.velocity, transform.forward) / (2f * Mathf.PI * radius) * 60f; }
		}
		public bool GetGroundHit(out WheelHit hit) {
			hit = new WheelHit();
			float best = radius + suspensionDistance;
			foreach (RaycastHit h in Physics.RaycastAll(new Ray(transform.position, -transform.up), best))
				if (h.collider.transform.root != transform.root && h.distance <= best) { best = h.distance; hit.point = h.point; hit.collider = h.collider; }
			return hit.collider != null;
		}
	}

	// Keeps the connected body at the pose it had relative to this object when the joint first stepped.
	public class FixedJoint : Component {
		public Rigidbody connectedBody;
		bool linked;
		Vector3 offset;
		Quaternion relative;
		internal void Step() {
			if (connectedBody == null) return;
			Transform t = connectedBody.transform;
			if (!linked) { offset = transform.InverseTransformDirection(t.position - transform.position); relative = Quaternion.Inverse(transform.rotation) * t.rotation; linked = true; }
			t.position = transform.position + transform.TransformDirection(offset);
			t.rotation = transform.rotation * relative;
			Rigidbody own = GetComponent<Rigidbody>();
			if (own != null) connectedBody.velocity = own.velocity;
		}
	}

	public class Collision {
		public Collider collider;
		public Vector3 relativeVelocity;
		public Collision(Collider collider, Vector3 relativeVelocity) { this.collider = collider; this.relativeVelocity = relativeVelocity; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
		public Vector3 point;
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : System.Array.IndexOf(names, name); }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static List<Collider> stepping;
		static List<Bounds> boxes;

		// Colliders that take part: enabled, on active objects; wheels only touch the ground through GetGroundHit.
		static List<Collider> Colliders() {
			return GameObject.all.Where(g => g != null && g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled && !(c is WheelCollider)).ToList();
		}

		// Hits every box the ray enters within maxDistance (not those it starts inside), in no particular order.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			Ray r = new Ray(ray.origin, ray.direction.normalized);
			List<RaycastHit> hits = new List<RaycastHit>();
			List<Collider> cols = stepping ?? Colliders();
			if (stepping != null && boxes == null) boxes = cols.Select(c => c.bounds).ToList();
			for (int i = 0; i < cols.Count; i++) {
				Collider c = cols[i];
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && (stepping != null ? boxes[i] : c.bounds).IntersectRay(r, out float d) && d >= 0f && d <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = d, point = r.origin + r.direction * d });
			}
			return hits.ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = RaycastAll(ray, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
			return hitInfo.collider != null;
		}

		internal static void Simulate(float dt) {
			List<GameObject> live = GameObject.all.Where(g => g != null && g.activeInHierarchy).ToList();
			// No script runs while the bodies step, so the wheels' ground rays share one collider list with the boxes from the step's start.
			List<Collider> cols = Colliders();
			boxes = null;
			stepping = cols;
			try { foreach (Rigidbody r in live.SelectMany(g => g.GetComponents<Rigidbody>()).ToList()) r.Step(dt); } finally { stepping = null; }
			foreach (FixedJoint j in live.SelectMany(g => g.GetComponents<FixedJoint>()).ToList()) j.Step();
			List<Rigidbody> owners = cols.Select(c => c.attachedRigidbody).ToList();
			boxes = cols.Select(c => c.bounds).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++) {
				if ((object)owners[i] == null) continue;
				for (int j = 0; j < cols.Count; j++) {
					if (j == i || (object)owners[j] == owners[i] || ((object)owners[j] != null && j < i) || !boxes[i].Intersects(boxes[j])) continue;
					now.Add((cols[i], cols[j]));
					if (!touching.Contains((cols[i], cols[j]))) entered.Add((cols[i], cols[j]));
				}
			}
			touching = now;
			foreach ((Collider a, Collider b) in entered) {
				if (a == null || b == null) continue;
				if (a.isTrigger || b.isTrigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); continue; }
				Vector3 v = Velocity(a) - Velocity(b);
				Send(a, "OnCollisionEnter", new Collision(b, v));
				Send(b, "OnCollisionEnter", new Collision(a, -v));
			}
		}
		static Vector3 Velocity(Collider c) { Rigidbody r = c.attachedRigidbody; return r == null ? Vector3.zero : r.velocity; }
		// To the collider's object and, when elsewhere, to its rigidbody's object, as the engine does.
		static void Send(Collider c, string message, object arg) {
			if (c == null) return;
			c.gameObject.SendMessage(message, arg);
			Rigidbody r = c.attachedRigidbody;
			if (r != null && r.gameObject != c.gameObject) r.gameObject.SendMessage(message, arg);
		}
	}
}
