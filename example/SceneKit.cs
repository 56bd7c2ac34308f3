using System;
using System.Reflection;
using UnityEngine;

// Builds a scene's objects in code as the scene file would hold them. Art is a blank placeholder.
public static class SceneKit {
	// The engine wakes a scene's objects after its builder returns, so every reference is set before Awake runs.
	public static GameObject Root(string name, string tag = null) {
		GameObject root = new GameObject(name);
		if(tag != null) {
			root.tag = tag;
		}
		return root;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.SetActive(active);
		return child;
	}

	public static T Add<T>(GameObject parent, string name, bool active = true) where T : Component {
		return Child(parent, name, active).AddComponent<T>();
	}

	public static UILabel Label(GameObject parent, string name, string text) {
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName, bool active = true) {
		UISprite sprite = Add<UISprite>(parent, name, active);
		sprite.spriteName = spriteName;
		return sprite;
	}

	// A sound of that length (it plays while the length lasts).
	public static AudioSource Sound(GameObject parent, string name, float length = 1f) {
		AudioSource sound = Add<AudioSource>(parent, name);
		sound.clip = new AudioClip(name, length);
		return sound;
	}

	// A button that calls the handler its scene wires, as NGUI's click list would.
	public static GameObject Button(GameObject parent, string name, Action onClick) {
		GameObject button = Child(parent, name);
		button.AddComponent<UIButton>().onClick.Add(onClick);
		return button;
	}

	// Fills every unset public reference of the component with a fresh object named after the field, under its own object.
	public static T Fill<T>(T component, params string[] skip) where T : Component {
		foreach(FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type type = field.FieldType;
			if(Array.IndexOf(skip, field.Name) >= 0 || type.IsAbstract || !(type == typeof(GameObject) || type.IsSubclassOf(typeof(Component)))) {
				continue;
			}
			if(field.GetValue(component) as UnityEngine.Object != null) {
				continue;
			}
			GameObject child = Child(component.gameObject, field.Name);
			if(type == typeof(GameObject)) {
				field.SetValue(component, child);
			} else if(type == typeof(Transform)) {
				field.SetValue(component, child.transform);
			} else {
				field.SetValue(component, child.AddComponent(type));
			}
		}
		return component;
	}
}
