using System;
using System.Linq;
using System.Globalization;
using UnityEngine;

// The typed commands a player gives the game, and what "show" prints of the screen.
public static class Host {
	public static Action<string> output = Console.WriteLine;

	// Runs one command; false on quit.
	public static bool Execute(string line) {
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#")) {
			return true;
		}
		string arg = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
		switch(words[0].ToLowerInvariant()) {
		case "press": case "hold": case "release":
			KeyCode key;
			if(!Enum.TryParse(arg, true, out key)) {
				output("Unknown key: " + arg);
				return true;
			}
			if(words[0] == "press") { Input.PressKey(key); } else if(words[0] == "hold") { Input.HoldKey(key); } else { Input.ReleaseKey(key); }
			EngineHost.Frame();
			break;
		case "click":
			Click(arg);
			EngineHost.Frame();
			break;
		case "type":
			if(words.Length < 3) {
				output("Usage: type <input> <text>");
				return true;
			}
			GameObject field = FindActive(words[1]);
			UIInput input = field == null ? null : field.GetComponent<UIInput>();
			if(input == null) {
				output("No input named " + words[1]);
				return true;
			}
			input.value = words[2];
			EngineHost.Frame();
			break;
		case "wait":
			float seconds;
			if(!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
				output("Usage: wait <seconds>");
				return true;
			}
			Wait(seconds);
			break;
		case "show":
			Show();
			break;
		case "quit":
			return false;
		default:
			if(!Scenes.Command(words[0].ToLowerInvariant(), arg)) {
				output("Unknown command: " + words[0]);
			}
			break;
		}
		return true;
	}

	// Online (connecting or connected to the relay) frames keep to real time, so the other player's messages arrive as they would.
	public static void Wait(float seconds) {
		DateTime due = DateTime.UtcNow;
		for(float t = 0f; t < seconds - 1e-4f; t += EngineHost.frameTime) {
			EngineHost.Frame();
			due = PhotonNetwork.connected || PhotonNetwork.connecting ? due.AddSeconds(EngineHost.frameTime) : DateTime.UtcNow;
			TimeSpan ahead = due - DateTime.UtcNow;
			if(ahead > TimeSpan.Zero) {
				System.Threading.Thread.Sleep(ahead);
			}
		}
	}

	// As NGUI's click: OnClick to the button's object, whose button runs the handlers its scene wires. A disabled button does nothing.
	public static void Click(string name) {
		GameObject button = FindActive(name);
		if(button == null) {
			output("No button named " + name);
			return;
		}
		UIButton uiButton = button.GetComponent<UIButton>();
		if(uiButton != null && !uiButton.isEnabled) {
			output(name + " is disabled");
			return;
		}
		button.SendMessage("OnClick");
	}

	// The first active object of that name.
	public static GameObject FindActive(string name) {
		Transform found = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name);
		return found == null ? null : found.gameObject;
	}

	// The loaded scene and what a player sees: active panels, widgets and label texts in hierarchy order.
	public static void Show() {
		output("Scene: " + Application.loadedLevelName);
		foreach(Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) {
			Show(root, 0);
		}
	}

	// A colour as RRGGBB, with AA after it when not opaque.
	public static string Hex(Color32 c) {
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + (c.a == 255 ? string.Empty : c.a.ToString("X2"));
	}

	private static void Show(Transform t, int depth) {
		if(!t.gameObject.activeSelf) {
			return;
		}
		string text = null;
		UILabel label = t.GetComponent<UILabel>();
		UISprite sprite = t.GetComponent<UISprite>();
		UIButton button = t.GetComponent<UIButton>();
		if(t.GetComponent<UIPanel>() != null) {
			text = "[" + t.name + "]";
		} else if(label != null) {
			text = t.name + ": " + label.text;
		} else if(button != null) {
			text = "<" + t.name + ">" + (button.isEnabled ? string.Empty : " (disabled)");
		} else if(sprite != null) {
			string hex = Hex(sprite.color);
			text = t.name + " (" + sprite.spriteName + ")" + (hex == "FFFFFF" ? string.Empty : " #" + hex);
		}
		if(text != null) {
			output(new string(' ', depth * 2) + text);
			depth++;
		}
		for(int i = 0; i < t.childCount; i++) {
			Show(t.GetChild(i), depth);
		}
	}
}
