// Stands in for the engine (UnityEngine): cameras with a simple projection onto the screen, screen and quality settings, renderers and
// materials that hold their values (nothing is drawn), audio sources timed on simulated time (no sound), particles, and the Android bridge that logs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Screen {
		/// <summary>
		/// Plain assignable fields with a fixed 1280x720 here, unlike Unity, where these are
		/// read-only properties giving the real screen size.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public static class QualitySettings {
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 3;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public static class RenderSettings {
		public static bool fog;
	}

	// Perspective (or orthographic) projection of the camera's local space onto Screen.width x Screen.height, pixels from bottom-left.
	public class Camera : Behaviour {
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic;
		public static Camera main {
			get {
				foreach (GameObject g in GameObject.all)
					if (g != null && g.activeInHierarchy && g.tag == "MainCamera") { Camera c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
				return null;
			}
		}
		float PixelsPerUnit(float z) { return Screen.height * 0.5f / (orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z); }
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 l = transform.InverseTransformDirection(p - transform.position);
			float k = PixelsPerUnit(l.z);
			return new Vector3(Screen.width * 0.5f + l.x * k, Screen.height * 0.5f + l.y * k, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) {
			float k = PixelsPerUnit(s.z);
			return transform.position + transform.TransformDirection(new Vector3((s.x - Screen.width * 0.5f) / k, (s.y - Screen.height * 0.5f) / k, s.z));
		}
		public Ray ScreenPointToRay(Vector3 s) {
			if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)), transform.forward);
			return new Ray(transform.position, (ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position).normalized);
		}
	}

	public class Texture : Object {
		public int width, height;
		public float mipMapBias;
	}
	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class RenderTexture : Texture {
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Shader : Object {
		/// <summary>
		/// Always gives a new Shader with the given name in this stub, unlike Unity, which gives
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture = new Texture2D(1, 1);
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; color = source.color; mainTexture = source.mainTexture; colors = new Dictionary<string, Color>(source.colors); }
		public void SetColor(string property, Color value) { if (property == "_Color") color = value; else colors[property] = value; }
		public Color GetColor(string property) { return property == "_Color" ? color : colors.TryGetValue(property, out Color c) ? c : default(Color); }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material[] mats;
		int owner;
		// Each renderer has its own material instances, also after being cloned from another.
		public Material[] materials {
			get {
				if (mats == null) mats = new[] { new Material() };
				else if (owner != GetInstanceID()) mats = mats.Select(m => new Material(m)).ToArray();
				owner = GetInstanceID();
				return mats;
			}
			set { mats = value; owner = GetInstanceID(); }
		}
		public Material material { get { return materials[0]; } set { materials = new[] { value }; } }
	}
	public class MeshRenderer : Renderer { }

	public static class Graphics {
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which renders the source into dest through the
		/// material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat = null, int pass = -1) { }
	}

	public static class Gizmos {
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public class AudioClip : Object {
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	// Plays nothing; isPlaying holds from Play (or the delayed start) while the clip's length lasts, on unscaled simulated time.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool playing;
		float start;
		public bool isPlaying { get { return playing && clip != null && (loop || Time.unscaledTime < start + clip.length); } }
		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay) { playing = true; start = Time.unscaledTime + delay; }
		public void Stop() { playing = false; }
	}

	public class ParticleSystem : Component {
		public float startRotation;
		public int particleCount;
		/// <summary>
		/// The count only grows in this stub, unlike Unity, where particleCount falls as particles
		/// die.
		/// </summary>
		public void Emit(int count) { particleCount += count; }
	}

	// Logs each call as "[AndroidJava] ..."; a returned object or string stands for the call that produced it.
	public class AndroidJavaObject {
		protected string description;
		protected AndroidJavaObject() { }
		public AndroidJavaObject(string className, params object[] args) { description = "new " + className + Args(args); Debug.Log("[AndroidJava] " + description); }
		protected static string Args(object[] args) { return "(" + string.Join(", ", args.Select(a => Convert.ToString(a))) + ")"; }
		static T Result<T>(string what) {
			if (typeof(T) == typeof(string)) return (T)(object)what;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject { description = what };
			return default(T);
		}
		public void Call(string method, params object[] args) { Debug.Log("[AndroidJava] " + description + "." + method + Args(args)); }
		public T CallStatic<T>(string method, params object[] args) { string s = description + "." + method + Args(args); Debug.Log("[AndroidJava] " + s); return Result<T>(s); }
		public T GetStatic<T>(string field) { string s = description + "." + field; Debug.Log("[AndroidJava] " + s); return Result<T>(s); }
		public override string ToString() { return description; }
	}
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) { description = className; }
	}
}
