// Stands in for the engine (UnityEngine): MonoBehaviour (messages found by name, Invoke, coroutines) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> deferred;	// set while a scene builder runs: Awake/OnEnable wait until it returns
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		bool awoken, started, live;

		class Invocation { public MonoBehaviour owner; public string name; public float at, every; }

		bool Live { get { return live && !dying && !gameObject.dying; } }

		internal override void Refresh() {
			if (destroyed) return;
			if (deferred != null) { if (!deferred.Contains(this)) deferred.Add(this); return; }
			if (gameObject.activeInHierarchy && !awoken) { awoken = true; Call(this, "Awake"); }
			bool act = gameObject.activeInHierarchy, now = act && enabled;
			if (!act) running.RemoveAll(c => c.owner == this);
			if (now == live) return;
			live = now;
			Call(this, now ? "OnEnable" : "OnDisable");
		}
		internal override void OnCloned() { awoken = started = live = false; }
		internal override void Kill() {
			if (destroyed) return;
			if (live) { live = false; Call(this, "OnDisable"); }
			if (awoken) Call(this, "OnDestroy");
			running.RemoveAll(c => c.owner == this);
			behaviours.Remove(this);
			base.Kill();
		}

		static MethodInfo Find(Type type, string name, int argc) {
			if (!methods.TryGetValue((type, name, argc), out MethodInfo m)) {
				for (Type t = type; m == null && t != null; t = t.BaseType)
					foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == name && x.GetParameters().Length == argc) { m = x; break; }
				methods[(type, name, argc)] = m;
			}
			return m;
		}
		// Calls the named method whatever its access; a returned IEnumerator runs as a coroutine; exceptions are logged as the engine does.
		internal static object Call(object target, string name, params object[] args) {
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m == null && args.Length == 1) { m = Find(target.GetType(), name, 0); args = new object[0]; }
			if (m == null) return null;
			try {
				object r = m.Invoke(target, args);
				return r is IEnumerator e && target is MonoBehaviour b ? b.StartCoroutine(e) : r;
			} catch (Exception x) {
				Debug.LogError((x is TargetInvocationException && x.InnerException != null ? x.InnerException : x).ToString());
				return null;
			}
		}

		public void Invoke(string methodName, float time) { invokes.Add(new Invocation { owner = this, name = methodName, at = Time.time + time }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invokes.Add(new Invocation { owner = this, name = methodName, at = Time.time + time, every = repeatRate });
		}
		/// <summary>
		/// A method that is not found gives null with nothing logged, while Unity logs an error
		/// that the coroutine couldn't be started.
		/// </summary>
		public Coroutine StartCoroutine(string methodName) { return Call(this, methodName) as Coroutine; }
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine };
			running.Add(c);
			c.Step();
			return c;
		}

		// Player loop steps, driven by EngineHost.Frame.
		internal static void Broadcast(string message) { foreach (MonoBehaviour m in behaviours.ToArray()) if (m.started && m.Live) Call(m, message); }
		// Objects made by a Start start too, in the same pass.
		internal static void RunStarts() {
			for (bool more = true; more;) {
				more = false;
				foreach (MonoBehaviour m in behaviours.ToArray()) if (!m.started && m.Live) { m.started = more = true; Call(m, "Start"); }
			}
		}
		internal static void RunInvokes() {
			foreach (Invocation i in invokes.ToArray()) {
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.at > Time.time || !i.owner.gameObject.activeInHierarchy) continue;
				if (i.every > 0f) i.at += i.every; else invokes.Remove(i);
				// A name with no matching method is passed over silently here, while Unity logs an
				// error that the invoked method couldn't be called.
				Call(i.owner, i.name);
			}
		}
		internal static void RunCoroutines(bool endOfFrame) {
			foreach (Coroutine c in running.ToArray())
				if (running.Contains(c) && c.endOfFrame == endOfFrame && (endOfFrame || c.frame < Time.frameCount) && (c.ready == null || c.ready())) c.Step();
		}
		internal static void ResetAll() { behaviours.Clear(); running.Clear(); invokes.Clear(); deferred = null; }

		internal static void Remove(Coroutine c) { running.Remove(c); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done, endOfFrame;
		internal int frame;
		internal Func<bool> ready;

		internal void Step() {
			bool more;
			try { more = routine.MoveNext(); } catch (Exception x) { Debug.LogError(x.ToString()); more = false; }
			if (!more) { done = true; MonoBehaviour.Remove(this); return; }
			object y = routine.Current;
			frame = Time.frameCount;
			endOfFrame = y is WaitForEndOfFrame;
			ready = null;
			if (y is WaitForSeconds w) { float t = Time.time + w.seconds; ready = () => Time.time >= t; }
			else if (y is Coroutine n) ready = () => n.done;
			else if (y is AsyncOperation a) ready = () => a.isDone;
			else if (y is WWW www) ready = () => www.isDone;
		}
	}

	public class AsyncOperation : YieldInstruction {
		internal string scene;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
