// Stands in for the engine (UnityEngine): Object (identity, null once destroyed, Instantiate, Destroy at the end of the frame) and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int lastId;
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		internal int id = ++lastId;
		internal bool destroyed, dying;
		string objName;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		/// <summary>
		/// This is plain reference equality, so a destroyed object does not equal null here, unlike
		/// Unity, whose Equals treats a destroyed object as equal to null just as == does.
		/// </summary>
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : (object)a == b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (Dead(obj)) return;
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'"); return; }
			if (t <= 0f) obj.dying = true;
			doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		internal static void DestroyDue(bool all) {
			foreach (var d in doomed.ToArray())
				if (all || d.Value <= Time.time) { doomed.Remove(d); if (!all) d.Key.Kill(); }
		}
		internal virtual void Kill() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target) {
			GameObject g = target is Component c ? c.gameObject : target as GameObject;
			if ((object)g != null) g.transform.root.gameObject.keep = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			var l = new List<T>();
			foreach (GameObject g in GameObject.all) if (g.activeInHierarchy) l.AddRange(g.GetComponents<T>());
			return l.ToArray();
		}

		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone(original, t => { t.position = position; t.rotation = rotation; });
		}

		// Copies the whole hierarchy; fields referring to objects inside it are pointed at their copies.
		static Object Clone(Object original, Action<Transform> place) {
			Component oc = original as Component;
			GameObject src = (object)oc != null ? oc.gameObject : original as GameObject;
			// An object not on a GameObject gets a shallow member copy that keeps its name, unlike
			// Unity, which copies its serialized data and adds (Clone) to the name.
			if ((object)src == null) { Object o = (Object)original.MemberwiseClone(); o.id = ++lastId; return o; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (object v in map.Values)
				if (v is Component c && !(c is Transform))
					for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							f.SetValue(c, Copy(f.GetValue(c), map, 0));
			if (place != null) place(root.transform);
			root.Refresh();
			return (object)oc != null ? (Object)map[oc] : root;
		}

		static GameObject CopyTree(GameObject g, Transform parent, Dictionary<object, object> map) {
			GameObject n = new GameObject(g.name) { tag = g.tag, layer = g.layer, active = g.active };
			Transform t = n.transform, o = g.transform;
			t.localPosition = o.localPosition; t.localRotation = o.localRotation; t.localScale = o.localScale;
			if ((object)parent != null) { t.parentT = parent; parent.children.Add(t); }
			map[g] = n; map[o] = t;
			foreach (Component c in g.comps)
				if (!(c is Transform)) {
					// MemberwiseClone copies every field, private non-serialized ones included,
					// while Unity's Instantiate copies only serialized fields.
					Component k = (Component)c.MemberwiseClone();
					k.id = ++lastId; k.dying = false; k.gameObject = n; k.OnCloned();
					n.Attach(k); map[c] = k;
				}
			foreach (Transform ch in o.children) CopyTree(ch.gameObject, t, map);
			return n;
		}

		static object Copy(object v, Dictionary<object, object> map, int depth) {
			if (v == null || depth > 10) return v;
			if (v is Object o) return map.TryGetValue(o, out object n) ? n : v;
			Type t = v.GetType();
			if (v is Array a) {
				Array c = (Array)a.Clone();
				if (!t.GetElementType().IsPrimitive) for (int i = 0; i < c.Length; i++) c.SetValue(Copy(c.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(Copy(e, map, depth + 1));
				return l;
			}
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly) {
				object c = memberwiseClone.Invoke(v, null);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(c, Copy(f.GetValue(c), map, depth + 1));
				return c;
			}
			return v;
		}
	}

	public static class Resources {
		static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		// Host side: the prefab leaves the scene (build it inactive or inside a scene builder so it never wakes) and is stored active.
		public static void Register(string name, Object prefab) {
			prefabs[name] = prefab;
			if (prefab is GameObject g) { g.MakeAsset(); g.active = true; }
		}
		public static Object Load(string name) { return prefabs.TryGetValue(name, out Object o) ? o : null; }
		public static Object Load(string name, Type type) { Object o = Load(name); return type.IsInstanceOfType(o) ? o : null; }
		internal static void Clear() { prefabs.Clear(); }
	}
}
