// Stand-in for Unity's player loop: keeps the live objects, sends Unity's messages in Unity's order and
// runs one frame at a time with a fixed time step, as the host asks (Tick, Run, Quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		/// <summary>The time one frame advances, so that runs repeat.</summary>
		public const float FrameStep = 1f / 30f;
		/// <summary>Raised once a frame after LateUpdate (tweens and animation stand-ins run on it).</summary>
		public static event Action OnFrame;
		/// <summary>Raised by Clear, so that what the stand-ins keep in statics (running tweens) goes too.</summary>
		public static event Action Cleared;

		internal static readonly List<GameObject> liveObjects = new List<GameObject>();
		internal static readonly HashSet<MonoBehaviour> invokers = new HashSet<MonoBehaviour>();
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> delayedDestroy = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal class Invocation { public string method; public float due; public float rate; }

		internal static void Register(GameObject go) { if (!liveObjects.Contains(go)) liveObjects.Add(go); }
		internal static int RootIndex(GameObject go) { return liveObjects.Where(g => g.transform.parent == null).ToList().IndexOf(go); }

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
				foreach (GameObject g in Tree(child.gameObject)) yield return g;
		}

		internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in liveObjects.ToArray())
			{
				if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static IEnumerable<Behaviour> Behaviours()
		{
			foreach (GameObject go in liveObjects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour b && !b.destroyed && b.enabledValue && b.owner == go) yield return b;
			}
		}

		// ---- messages ----
		static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethod);
			return methods[key] = m;
		}

		/// <summary>Calls a message by name, as Unity does; an exception is logged and the loop goes on.</summary>
		internal static object Message(Component c, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = (withArg || arg != null ? Find(c.GetType(), name, 1) : null) ?? Find(c.GetType(), name, 0);
			if (m == null) return null;
			try { return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static object Call(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name, arg != null ? 1 : 0) ?? Find(c.GetType(), name, 1);
			if (m == null) { Debug.LogError("Trying to call method " + c.GetType().Name + "." + name + " that does not exist"); return null; }
			try { return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void Wake(Component c)
		{
			if (c.destroyed) return;
			if (!c.awakened)
			{
				c.awakened = true;
				if (c is MonoBehaviour) Message(c, "Awake");
			}
			if (c is Behaviour b && b.enabledValue && c.owner != null && c.owner.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.enableCalled || b.destroyed) return;
			b.enableCalled = true;
			if (b is MonoBehaviour) Message(b, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			if (b is MonoBehaviour) Message(b, "OnDisable");
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (GameObject g in Tree(go).ToList())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) Wake(c);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (GameObject g in Tree(go).ToList())
				foreach (Component c in g.components.ToArray())
				{
					if (c is Behaviour b) Disable(b);
					if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				foreach (GameObject g in Tree(go).Reverse().ToList())
				{
					foreach (Component c in g.components.ToArray()) Kill(c);
					g.destroyed = true;
					liveObjects.Remove(g);
				}
				go.transform.SetParentRaw(null);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is Behaviour b) Disable(b);
				Kill(c);
				c.owner?.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
			if (c.awakened && c is MonoBehaviour) Message(c, "OnDestroy");
			c.destroyed = true;
		}

		// ---- coroutines ----
		internal static void Step(Coroutine co)
		{
			if (!running.Contains(co)) running.Add(co);
			while (!co.finished)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.Stop(); return; }
				if (co.finished) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.Stop(); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = current;
				co.since = Time.time;
				co.sinceFrame = Time.frameCount;
				return;
			}
		}

		static bool Ready(Coroutine co, string phase)
		{
			object w = co.wait;
			switch (w)
			{
				case WaitForEndOfFrame _: return phase == "end";
				case WaitForFixedUpdate _: return phase == "fixed" && Time.frameCount > co.sinceFrame;
				case WaitForSeconds s: return phase == "update" && Time.time >= co.since + s.seconds - 1e-5f;
				case CustomYieldInstruction c: return phase == "update" && !c.keepWaiting;
				case Coroutine other: return phase == "update" && other.finished;
				case AsyncOperation op: return phase == "update" && op.isDone;
				default: return phase == "update" && Time.frameCount > co.sinceFrame;
			}
		}

		static void Resume(string phase)
		{
			foreach (Coroutine co in running.ToArray())
				if (!co.finished && Ready(co, phase)) Step(co);
			running.RemoveAll(c => c.finished);
		}

		// ---- the frame ----
		/// <summary>Runs one frame.</summary>
		public static void Tick()
		{
			Time.Advance(FrameStep);
			foreach (Behaviour b in Behaviours().ToList())
				if (b.started && b is MonoBehaviour && !b.destroyed) Message(b, "FixedUpdate");
			Resume("fixed");
			foreach (Behaviour b in Behaviours().ToList())
				if (!b.started && !b.destroyed && b.isActiveAndEnabled)
				{
					b.started = true;
					if (b is MonoBehaviour mb && Message(b, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
				}
			foreach (Behaviour b in Behaviours().ToList())
				if (b.started && b is MonoBehaviour && b.isActiveAndEnabled) Message(b, "Update");
			RunInvokes();
			Resume("update");
			foreach (Behaviour b in Behaviours().ToList())
				if (b.started && b is MonoBehaviour && b.isActiveAndEnabled) Message(b, "LateUpdate");
			try { OnFrame?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
			Resume("end");
			EndOfFrame();
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in invokers.ToList())
			{
				if (mb.destroyed) { invokers.Remove(mb); continue; }
				foreach (Invocation inv in mb.invocations.ToList())
				{
					if (Time.time + 1e-5f < inv.due || !mb.invocations.Contains(inv)) continue;
					if (inv.rate > 0f) inv.due += inv.rate; else mb.invocations.Remove(inv);
					Call(mb, inv.method, null);
				}
				if (mb.invocations.Count == 0) invokers.Remove(mb);
			}
		}

		static void EndOfFrame()
		{
			foreach (var pair in delayedDestroy.ToList())
				if (Time.time >= pair.Key) { delayedDestroy.Remove(pair); pendingDestroy.Add(pair.Value); }
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			SceneManagement.SceneManager.LoadPending();
		}

		/// <summary>Runs frames for the given seconds of game time.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / FrameStep - 1e-4f);
			for (int i = 0; i < frames; i++) Tick();
		}

		/// <summary>Sends OnApplicationPause to every live script, as when the app goes to the background and back.</summary>
		public static void Pause(bool paused)
		{
			foreach (Behaviour b in Behaviours().ToList()) if (b is MonoBehaviour) Message(b, "OnApplicationPause", paused, true);
			foreach (Behaviour b in Behaviours().ToList()) if (b is MonoBehaviour) Message(b, "OnApplicationFocus", !paused, true);
			if (paused) PlayerPrefs.Save();
		}

		/// <summary>Quits: OnApplicationQuit to every live script, then every object is destroyed.</summary>
		public static void Quit()
		{
			foreach (Behaviour b in Behaviours().ToList()) if (b is MonoBehaviour) Message(b, "OnApplicationQuit");
			PlayerPrefs.Save();
			Clear();
		}

		/// <summary>Destroys every object and starts the clock again (a new run of the app).</summary>
		public static void Clear()
		{
			foreach (GameObject go in liveObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			liveObjects.Clear(); invokers.Clear(); running.Clear(); pendingDestroy.Clear(); delayedDestroy.Clear();
			Resources.ClearCache();
			Time.Reset();
			SceneManagement.SceneManager.Reset();
			Cleared?.Invoke();
		}
	}

	/// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float since;
		internal int sinceFrame;
		internal bool finished;
		internal string methodName;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
		internal void Stop()
		{
			finished = true;
			owner.coroutines.Remove(this);
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time - 1e-5f; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void Finish() { isDone = true; progress = 1f; completed?.Invoke(this); }
	}
}
