// Stands in for NGUI (the UI asset): tweens that blend from one value to another over a duration, then call their finished handlers.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<System.Action> onFinished = new List<System.Action>();
	float mFactor, mLast;
	bool mForward = true;

	protected void OnEnable () {
		mLast = Time.unscaledTime;
	}

	// An enabled tween plays; at its end it disables itself and calls onFinished.
	protected void Update () {
		float now = Time.unscaledTime;
		float dt = ignoreTimeScale ? now - mLast : Time.deltaTime;
		mLast = now;
		mFactor += (duration > 0f ? dt / duration : 1f) * (mForward ? 1f : -1f);
		bool done = mForward ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor);
		if (!done) return;
		enabled = false;
		foreach (System.Action a in onFinished.ToArray()) a();
	}

	public void ResetToBeginning () {
		mFactor = mForward ? 0f : 1f;
		OnUpdate(mFactor);
	}

	public void PlayForward () {
		mForward = true;
		enabled = true;
	}

	protected abstract void OnUpdate (float f);
}

// Tints the widget on its object.
public class TweenColor : UITweener {
	public Color from = Color.white, to = Color.white;

	protected override void OnUpdate (float f) {
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = new Color(Mathf.Lerp(from.r, to.r, f), Mathf.Lerp(from.g, to.g, f), Mathf.Lerp(from.b, to.b, f), Mathf.Lerp(from.a, to.a, f));
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate (float f) {
		transform.localScale = Vector3.Lerp(from, to, f);
	}
}

public class TweenPosition : UITweener {
	public Vector3 from, to;

	protected override void OnUpdate (float f) {
		transform.localPosition = Vector3.Lerp(from, to, f);
	}
}

// Moves and turns its object from one transform's place to another's.
public class TweenTransform : UITweener {
	public Transform from, to;

	protected override void OnUpdate (float f) {
		if (from == null || to == null) return;
		transform.position = Vector3.Lerp(from.position, to.position, f);
		transform.rotation = Quaternion.Lerp(from.rotation, to.rotation, f);
	}
}
