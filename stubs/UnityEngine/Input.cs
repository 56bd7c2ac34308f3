// Stands in for the engine (UnityEngine): PlayerPrefs kept in a plain text file, and Input fed by the host instead of devices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine {
	public static class PlayerPrefs {
		static string path, loadedFrom;
		static Dictionary<string, object> prefs;
		static bool dirty;
		static PlayerPrefs() { AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (dirty) Save(); }; }
		// One "type<TAB>key<TAB>value" line per key, type i/f/s; tabs, newlines and backslashes escaped.
		public static string filePath {
			get { if (path == null) { string e = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS"); path = string.IsNullOrEmpty(e) ? "PlayerPrefs.txt" : e; } return path; }
			set { path = value; }
		}
		static Dictionary<string, object> Prefs {
			get {
				if (prefs != null && loadedFrom == filePath) return prefs;
				prefs = new Dictionary<string, object>(); loadedFrom = filePath; dirty = false;
				if (File.Exists(loadedFrom)) foreach (string line in File.ReadAllLines(loadedFrom)) {
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string v = Regex.Unescape(p[2]);
					prefs[Regex.Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
				return prefs;
			}
		}
		static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static void Set(string key, object value) { Prefs[key] = value; dirty = true; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object o) && o is int v ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out object o) && o is float v ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object o) && o is string v ? v : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) dirty = true; }
		public static void Save() {
			File.WriteAllLines(filePath, Prefs.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Esc(p.Key) + "\t" + Esc(p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
			dirty = false;
		}
	}

	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
		public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
	}

	// The host presses keys, touches and mouse buttons between frames; EngineHost.Frame calls EndFrame at the end of each frame.
	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();
		static List<Touch> touches = new List<Touch>();
		static bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		public static Vector3 acceleration, mousePosition;

		public static void PressKey(KeyCode k) { down.Add(k); up.Add(k); tapped.Add(k); }
		public static void HoldKey(KeyCode k) { if (held.Add(k)) down.Add(k); }
		public static void ReleaseKey(KeyCode k) { if (held.Remove(k)) up.Add(k); }
		public static void SetTouches(params Touch[] t) { touches = new List<Touch>(t); }
		public static void SetMouseButton(int button, bool pressed) {
			if (pressed && !mouse[button]) mouseDown[button] = true;
			if (!pressed && mouse[button]) mouseUp[button] = true;
			mouse[button] = pressed;
		}
		internal static void EndFrame() {
			down.Clear(); up.Clear(); tapped.Clear();
			Array.Clear(mouseDown); Array.Clear(mouseUp);
			touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touches.Count; i++) touches[i] = new Touch(touches[i].fingerId, touches[i].position, TouchPhase.Stationary);
		}
		internal static void Reset() {
			held.Clear(); EndFrame(); touches.Clear(); Array.Clear(mouse);
			acceleration = mousePosition = Vector3.zero;
		}

		// Key names as the engine writes them: "a", "1", "up", "left ctrl", "escape", "space", ...
		static KeyCode Key(string name) {
			string n = name.ToLowerInvariant();
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
			return Enum.TryParse(n.Replace("ctrl", "control").Replace(" ", ""), true, out KeyCode k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
		public static bool GetKey(KeyCode k) { return held.Contains(k) || tapped.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
		static float Keys(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
		// Keyboard axes give -1, 0 or 1; no joystick is connected, so its axes read 0.
		public static float GetAxis(string axis) {
			// Keys switch the axis between -1, 0 and 1 at once, unlike Unity's GetAxis, which
			// eases the value toward its target over several frames.
			switch (axis) {
				case "Vertical": return Keys(KeyCode.W, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow);
				case "Horizontal": return Keys(KeyCode.D, KeyCode.RightArrow) - Keys(KeyCode.A, KeyCode.LeftArrow);
				case "Jump": return Keys(KeyCode.Space, KeyCode.Space);
				// An axis name this switch does not know reads 0 here, while Unity throws an
				// ArgumentException for an axis that is not set up.
				default: return 0f;
			}
		}
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static string[] GetJoystickNames() { return new string[0]; }
	}
}
