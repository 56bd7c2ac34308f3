// Stands in for the engine (UnityEngine): Component, Behaviour (enabled) and Transform (a local pose composed through its parents).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal static GameObject adding;
		GameObject go;
		protected Component() { go = adding; }

		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		/// <summary>
		/// The options argument is ignored, and nothing is logged when no component has the method;
		/// in Unity the default RequireReceiver logs an error in that case.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value); }

		internal virtual void Refresh() { }
		internal virtual void OnCloned() { }
		internal override void Kill() {
			if (destroyed) return;
			destroyed = true;
			if (!(this is Transform)) go.comps.Remove(this);
		}
	}

	public class Behaviour : Component {
		bool on = true;
		public bool enabled { get { return on; } set { if (on != value) { on = value; Refresh(); } } }
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// lossyScale is private here, while Unity's Transform exposes it publicly.
		/// </summary>
		Vector3 lossyScale { get { return (object)parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
		public Vector3 position {
			get { return (object)parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return (object)parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position; Quaternion rot = rotation;
			if ((object)parentT != null) parentT.children.Remove(this);
			parentT = p;
			if ((object)p != null) p.children.Add(this);
			if (worldPositionStays) { position = pos; rotation = rot; }
			gameObject.Refresh();
		}
		public Transform root { get { Transform t = this; while ((object)t.parentT != null) t = t.parentT; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
		public Vector3 TransformPoint(Vector3 p) { return rotation * Vector3.Scale(lossyScale, p) + position; }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
		}
	}
}
