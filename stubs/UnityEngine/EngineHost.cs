// Stands in for the engine (UnityEngine): the player loop and scene loading a host drives (EngineHost), simulated Time,
// Application, Debug and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class EngineHost {
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string pendingLevel;
		internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		static float fixedAccumulator;
		public static float frameTime = 1f / 30f;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		internal static bool Known(string name) {
			if (scenes.ContainsKey(name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			return false;
		}

		// Objects the builder makes wake (Awake, OnEnable) after it returns and start before the next input, as when the engine loads a scene.
		public static void LoadScene(string name) {
			if (!Known(name)) return;
			foreach (GameObject g in GameObject.all.ToArray()) if ((object)g.transform.parentT == null && !g.keep) g.Kill();
			Application.loadedLevelName = name;
			Time.levelStart = Time.time;
			MonoBehaviour.deferred = new List<MonoBehaviour>();
			try { scenes[name](); } finally {
				List<MonoBehaviour> woken = MonoBehaviour.deferred;
				MonoBehaviour.deferred = null;
				foreach (MonoBehaviour m in woken) m.Refresh();
			}
			MonoBehaviour.RunStarts();
		}

		public static void Frame() {
			Time.frameCount++;
			float dt = frameTime * Time.timeScale;
			Time.unscaledTime += frameTime;
			Time.time += dt;
			// Every object starts before its first FixedUpdate, physics step or collision message.
			for (fixedAccumulator += dt; fixedAccumulator >= Time.fixedDeltaTime; fixedAccumulator -= Time.fixedDeltaTime) {
				Time.deltaTime = Time.fixedDeltaTime;
				MonoBehaviour.RunStarts();
				MonoBehaviour.Broadcast("FixedUpdate");
				MonoBehaviour.RunStarts();
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			MonoBehaviour.RunStarts();
			MonoBehaviour.Broadcast("Update");
			MonoBehaviour.RunInvokes();
			MonoBehaviour.RunCoroutines(false);
			MonoBehaviour.Broadcast("LateUpdate");
			MonoBehaviour.RunCoroutines(true);
			Object.DestroyDue(false);
			AsyncOperation op = loading.Find(o => o.allowSceneActivation);
			string level = pendingLevel;
			pendingLevel = null;
			if (op != null) { loading.Remove(op); LoadScene(op.scene); op.progress = 1f; op.isDone = true; }
			else if (level != null) LoadScene(level);
			Input.EndFrame();
		}

		public static void Run(float seconds) { for (float t = 0f; t < seconds - 1e-4f; t += frameTime) Frame(); }

		public static void Reset() {
			foreach (GameObject g in GameObject.all.ToArray()) g.Kill();
			MonoBehaviour.ResetAll();
			Object.DestroyDue(true);
			Resources.Clear();
			scenes.Clear(); loading.Clear(); pendingLevel = null; fixedAccumulator = 0f;
			Time.time = Time.deltaTime = Time.unscaledTime = Time.levelStart = 0f; Time.frameCount = 0;
			Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
			Application.loadedLevelName = "";
			Input.Reset();
		}
	}

	public static class Time {
		internal static float levelStart;
		internal static int frameCount;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
	}

	public enum RuntimePlatform { LinuxPlayer, WindowsEditor, WindowsPlayer, IPhonePlayer, Android, WP8Player, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM }

	public static class Application {
		static RuntimePlatform? os;
		static string data;
		// A blank 1x1 PNG stands for the screen picture.
		const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC";

		public static RuntimePlatform platform {
			get {
				if (os == null) {
					string s = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
					os = string.IsNullOrEmpty(s) ? RuntimePlatform.LinuxPlayer : (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), s, true);
				}
				return os.Value;
			}
			// The platform can be set here and is read once from UNITY_PLATFORM, defaulting to
			// LinuxPlayer; Unity's Application.platform is read-only.
			set { os = value; }
		}
		public static string dataPath {
			get { return data ?? (data = Environment.GetEnvironmentVariable("UNITY_DATAPATH") ?? Directory.GetCurrentDirectory()); }
			// dataPath is settable here, unlike Unity's read-only property.
			set { data = value; }
		}
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// targetFrameRate is stored but never read: each Frame advances by EngineHost.frameTime
		/// whatever is set, whereas Unity paces frames to it.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;

		public static void LoadLevel(string name) { if (EngineHost.Known(name)) EngineHost.pendingLevel = name; }
		public static AsyncOperation LoadLevelAsync(string name) {
			AsyncOperation op = new AsyncOperation { scene = name };
			if (EngineHost.Known(name)) { op.progress = 0.9f; EngineHost.loading.Add(op); }
			return op;
		}
		/// <summary>
		/// OpenURL only prints the address; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }
		/// <summary>
		/// Quit only prints a line and the process keeps running; a Unity player exits.
		/// </summary>
		public static void Quit() { Console.WriteLine("[Application] Quit"); }
		public static void CaptureScreenshot(string filename) {
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
			File.WriteAllBytes(filename, Convert.FromBase64String(BlankPng));
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
