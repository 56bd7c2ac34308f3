// Stands in for the engine (UnityEngine): GameObject, the named, tagged, activatable holder of components; SendMessageOptions.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true, keep, isAsset;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			all.Add(this);
			transform = (Transform)Create(typeof(Transform));
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !isAsset && ((object)transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { if (active != value) { active = value; Refresh(); } }

		internal void Refresh() {
			foreach (Component c in comps.ToArray()) c.Refresh();
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.Refresh();
		}

		Component Create(Type t) {
			Component.adding = this;
			try { return Attach((Component)Activator.CreateInstance(t, true)); } finally { Component.adding = null; }
		}
		internal Component Attach(Component c) {
			comps.Add(c);
			if (c is MonoBehaviour m && !isAsset) MonoBehaviour.behaviours.Add(m);
			return c;
		}
		internal void MakeAsset() {
			isAsset = true;
			all.Remove(this);
			foreach (Component c in comps) if (c is MonoBehaviour m) MonoBehaviour.behaviours.Remove(m);
			foreach (Transform ch in transform.children) ch.gameObject.MakeAsset();
		}

		public Component AddComponent(Type t) { Component c = Create(t); c.Refresh(); return c; }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type t) { foreach (Component c in comps) if (t.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) {
			foreach (Component c in comps) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in comps) if (c is T x) l.Add(x); return l.ToArray(); }
		public T GetComponentInChildren<T>() { T[] a = GetComponentsInChildren<T>(false); return a.Length > 0 ? a[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive); return l.ToArray(); }
		void Collect<T>(List<T> l, bool inactive) {
			if (!inactive && !activeInHierarchy) return;
			foreach (Component c in comps) if (c is T x) l.Add(x);
			foreach (Transform ch in transform.children) ch.gameObject.Collect(l, inactive);
		}

		public void SendMessage(string methodName) { Send(methodName); }
		public void SendMessage(string methodName, object value) { Send(methodName, value); }
		/// <summary>
		/// The options are ignored, and a message with no receiver is dropped silently; in Unity
		/// the default RequireReceiver logs an error.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value); }
		void Send(string m, params object[] args) { foreach (Component c in comps.ToArray()) MonoBehaviour.Call(c, m, args); }

		/// <summary>
		/// The name must match as a whole; Unity's Find also takes a path of names separated by
		/// '/'.
		/// </summary>
		public static GameObject Find(string name) { return all.Find(g => g.name == name && g.activeInHierarchy); }
		/// <summary>
		/// An undefined tag simply finds nothing in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return all.Find(g => g.tag == tag && g.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return all.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		internal override void Kill() {
			if (destroyed) return;
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.Kill();
			foreach (Component c in comps.ToArray()) c.Kill();
			destroyed = true;
			all.Remove(this);
			if ((object)transform.parentT != null) transform.parentT.children.Remove(transform);
		}
	}
}
