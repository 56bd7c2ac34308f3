// Stands in for NGUI (the UI asset): widgets, labels, sprites with a names-only atlas, panels, scroll views and the text input.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int depth;
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
	public string spriteName;
	public UIAtlas atlas;
}

public class UISpriteData {
	public string name;
}

// Art is not loaded: an atlas holds the names of its sprites, filled by whoever builds the scene.
public class UIAtlas : MonoBehaviour {
	public List<string> spriteNames = new List<string>();

	public UISpriteData GetSprite (string name) {
		return spriteNames.Contains(name) ? new UISpriteData { name = name } : null;
	}
}

public class UIPanel : MonoBehaviour {
}

public class UIScrollView : MonoBehaviour {
}

// A text field: its value shows on its label and is saved under the PlayerPrefs key savedAs, whose value it shows when it starts.
public class UIInput : MonoBehaviour {
	public UILabel label;
	public string savedAs;
	string mValue = "";

	void Start () {
		if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs);
	}

	public string value {
		get { return mValue; }
		set {
			mValue = value;
			if (label != null) label.text = value;
			if (string.IsNullOrEmpty(savedAs)) return;
			if (string.IsNullOrEmpty(value)) PlayerPrefs.DeleteKey(savedAs); else PlayerPrefs.SetString(savedAs, value);
		}
	}
}
