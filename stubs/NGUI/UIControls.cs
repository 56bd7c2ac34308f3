// Stands in for NGUI (the UI asset): buttons, the UI camera, grids, the helper statics and its list type.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour {
	public enum State { Normal, Hover, Pressed, Disabled }
	public Color defaultColor = Color.white;
	public State state;
}

// A click (OnClick sent to the button's object) runs the handlers the scene wired, unless the button is disabled.
public class UIButton : UIButtonColor {
	public List<System.Action> onClick = new List<System.Action>();

	public bool isEnabled {
		get { return state != State.Disabled; }
		set { state = value ? State.Normal : State.Disabled; }
	}

	void OnClick () {
		if (!isEnabled) return;
		foreach (System.Action a in onClick.ToArray()) a();
	}
}

public class UICamera : MonoBehaviour {
	public static Camera currentCamera;

	void OnEnable () {
		currentCamera = GetComponent<Camera>();
	}
}

public class UIGrid : MonoBehaviour {
	public int maxPerLine;
	public float cellWidth = 200f, cellHeight = 200f;

	public List<Transform> GetChildList () {
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
		return list;
	}

	// Lays the children out in rows of maxPerLine (0: one row), in hierarchy order.
	public void Reposition () {
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++) {
			int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
			list[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, 0f);
		}
	}
}

public static class NGUITools {
	public static GameObject AddChild (GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = prefab.transform.localScale;
		return go;
	}

	// Children leave the parent at once, so a grid filled again in the same frame counts only the new ones.
	public static void DestroyChildren (Transform t) {
		while (t.childCount > 0) {
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}
}

public class BetterList<T> {
	List<T> items = new List<T>();

	public int size { get { return items.Count; } }
	public T this[int i] { get { return items[i]; } }
	public void Add (T item) { items.Add(item); }
	public void RemoveAt (int i) { items.RemoveAt(i); }
	public void Clear () { items.Clear(); }
}
