// Stand-in for the engine's script runtime: MonoBehaviour (lifecycle messages, coroutines, Invoke) and the
// frame loop EngineLoop that the start (host/) and the tests drive. Not the engine: a plain, single-threaded loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, enableCalled, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = this };
			co.stack.Push(routine);
			EngineLoop.coroutines.Add(co);
			EngineLoop.Step(co);
			return co;
		}

		/// <summary>Starts the coroutine method of that name, passing it the value (when it takes one).</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.Find(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
		}

		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.invokes.Add(new EngineLoop.Invocation { mb = this, method = methodName, due = Time.time + time, rate = repeatRate });
		}
		public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.mb == this); }
		public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.mb == this && i.method == methodName); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		internal static float mDelta, mTime, mScale = 1, mUnscaledDelta, mFixedDelta = 0.02f;
		public static float deltaTime => mDelta;
		public static float unscaledDeltaTime => mUnscaledDelta;
		public static float time => mTime;
		/// <summary>A frame longer than this counts as this long (as the engine caps a slow frame).</summary>
		public const float maximumDeltaTime = 1 / 3f;
		public static float timeScale { get { return mScale; } set { mScale = value < 0 ? 0 : value; } }
	}

	/// <summary>
	/// The frame loop, driven by the start (host/) and the tests: build a scene between BeginScene and EndScene,
	/// then call Frame(dt) for each frame. Reset forgets everything, for a fresh scene in the same process.
	/// </summary>
	public static class EngineLoop
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static bool loading;
		internal static int frame;
		static float fixedTime;
		static Collider2D mouseDownOn;

		internal class Invocation { internal MonoBehaviour mb; internal string method; internal float due, rate; }

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }
		/// <summary>Exceptions thrown by the game's code that the loop caught and logged, as the engine does.</summary>
		public static int ExceptionCount { get; private set; }
		/// <summary>Every live GameObject, in creation order.</summary>
		public static IReadOnlyList<GameObject> Objects => objects;

		public static void Reset()
		{
			foreach (GameObject g in objects) { g.mDestroyed = true; foreach (Component c in g.comps) c.mDestroyed = true; }
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			Physics2D.colliders.Clear(); Physics2D.bodies.Clear(); Physics2D.contacts.Clear();
			Camera.all.Clear(); Animator.all.Clear(); AudioSource.all.Clear();
			loading = false; frame = 0; fixedTime = 0; mouseDownOn = null; QuitRequested = false; ExceptionCount = 0;
			Time.mDelta = Time.mTime = Time.mUnscaledDelta = 0; Time.mScale = 1;
			Input.Clear(); Resources.Clear(); Application.Init();
			EventSystems.EventSystem.pointerOverUI = false;
		}

		public static void BeginScene() { loading = true; }
		/// <summary>Awake then OnEnable for each script of every active object, in creation order (as a scene load).</summary>
		public static void EndScene()
		{
			loading = false;
			foreach (GameObject g in objects.ToArray())
				if (!g.mDestroyed && g.activeInHierarchy) ActivateOne(g);
		}

		/// <summary>Marks a GameObject as a prefab asset: outside the scene (no scripts run, no physics), while
		/// Instantiate gives an active copy in the scene.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			bool was = go.activeInHierarchy;
			go.isPrefab = true;
			HierarchyChanged(go, was);
			return go;
		}

		/// <summary>One frame of dt seconds (at most Time.maximumDeltaTime): Start, FixedUpdate and physics every 0.02 s
		/// of scaled time, mouse messages, Start, Update, Invoke, coroutines, animators, LateUpdate, Destroy; then the
		/// frame's input (Down/Up) is cleared.</summary>
		public static void Frame(float dt)
		{
			frame++;
			dt = Math.Min(dt, Time.maximumDeltaTime);
			Time.mUnscaledDelta = dt;
			Time.mDelta = dt * Time.mScale;
			Time.mTime += Time.mDelta;
			float now = Time.mTime;
			RunStarts();
			while (fixedTime + Time.mFixedDelta <= now + 1e-5f)
			{
				fixedTime += Time.mFixedDelta;
				Time.mTime = fixedTime;
				Time.mDelta = Time.mFixedDelta;
				ForEachRunning("FixedUpdate");
				Physics2D.Step(Time.mFixedDelta);
			}
			Time.mTime = now;
			Time.mDelta = dt * Time.mScale;
			MouseEvents();
			RunStarts();
			ForEachRunning("Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || i.due > now) continue;
				if (i.mb.mDestroyed) { invokes.Remove(i); continue; }
				if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
				if (!Call(i.mb, i.method, null, false)) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.method + " couldn't be called.");
			}
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && Ready(co)) Step(co);
			coroutines.RemoveAll(c => c.done);
			foreach (Animator a in Animator.all)
				if (a.mEnabled && a.go.activeInHierarchy && a.runtimeAnimatorController != null) a.time += Time.mDelta * a.speed;
			ForEachRunning("LateUpdate");
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			Input.EndFrame();
		}

		// ---- lifecycle ----

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (c is Collider2D col) Physics2D.colliders.Add(col);
			if (c is Rigidbody2D rb) Physics2D.bodies.Add(rb);
			if (c is Camera cam) Camera.all.Add(cam);
			if (c is Animator an) Animator.all.Add(an);
			if (c is AudioSource au) AudioSource.all.Add(au);
		}

		internal static void HierarchyChanged(GameObject g, bool wasActive)
		{
			if (loading || g.mDestroyed) return;
			bool now = g.activeInHierarchy;
			if (now && !wasActive) Activate(g);
			else if (!now && wasActive) Deactivate(g);
		}

		internal static void Activate(GameObject g)
		{
			if (!g.activeInHierarchy || g.mDestroyed) return;
			ActivateOne(g);
			foreach (Transform c in g.mTransform.children.ToArray()) Activate(c.go);
		}

		static void ActivateOne(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour mb && !mb.mDestroyed && g.activeInHierarchy) AwakeAndEnable(mb);
		}

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null, false); }
			if (mb.mEnabled && !mb.mDestroyed && mb.go.activeInHierarchy) CallEnable(mb);
		}

		internal static void CallEnable(MonoBehaviour mb)
		{
			if (mb.enableCalled) return;
			mb.enableCalled = true;
			Call(mb, "OnEnable", null, false);
		}

		internal static void CallDisable(MonoBehaviour mb)
		{
			if (!mb.enableCalled) return;
			mb.enableCalled = false;
			Call(mb, "OnDisable", null, false);
		}

		static void Deactivate(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour mb) { StopCoroutines(mb); CallDisable(mb); }
			foreach (Transform c in g.mTransform.children.ToArray()) Deactivate(c.go);
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.mDestroyed) return;
			if (o is GameObject g)
			{
				if (g.mTransform.mParent != null) g.mTransform.mParent.children.Remove(g.mTransform);
				g.mTransform.mParent = null;
				DestroyTree(g);
			}
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component c) { DestroyComponent(c); c.go.comps.Remove(c); }
			else o.mDestroyed = true;
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Component c in g.comps.ToArray()) DestroyComponent(c);
			foreach (Transform t in g.mTransform.children.ToArray()) DestroyTree(t.go);
			g.mDestroyed = true;
			objects.Remove(g);
		}

		static void DestroyComponent(Component c)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				invokes.RemoveAll(i => i.mb == mb);
				CallDisable(mb);
				if (mb.awoken) Call(mb, "OnDestroy", null, false);
				behaviours.Remove(mb);
			}
			c.mDestroyed = true;
			if (c is Collider2D col) Physics2D.colliders.Remove(col);
			if (c is Rigidbody2D rb) Physics2D.bodies.Remove(rb);
			if (c is Camera cam) Camera.all.Remove(cam);
			if (c is Animator an) Animator.all.Remove(an);
			if (c is AudioSource au) AudioSource.all.Remove(au);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && mb.awoken && mb.mEnabled && !mb.mDestroyed && mb.go.activeInHierarchy)
				{
					mb.started = true;
					MethodInfo m = Find(mb.GetType(), "Start");
					if (m != null && m.GetParameters().Length == 0 && Invoke(mb, m, null) is IEnumerator e) mb.StartCoroutine(e);
				}
		}

		static void ForEachRunning(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.mEnabled && !mb.mDestroyed && mb.go.activeInHierarchy) Call(mb, message, null, false);
		}

		// ---- messages by reflection ----

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>The instance method of that name (private ones and base classes' too) taking none or one argument.</summary>
		internal static MethodInfo Find(Type type, string name)
		{
			var key = (type, name);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return methods[key] = found;
		}

		/// <summary>Calls the named method if the script has one; false if not.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArg)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return false;
			if (m.GetParameters().Length == 1 && withArg == false) arg = null;
			object r = Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
			if (r is IEnumerator e && mb.go.activeInHierarchy) mb.StartCoroutine(e);
			return true;
		}

		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException ex) { LogException(ex.InnerException); }
			catch (ArgumentException ex) { LogException(ex); }
			return null;
		}

		/// <summary>Logs an exception of the game's code as the engine does, and counts it.</summary>
		public static void LogException(Exception ex)
		{
			ExceptionCount++;
			Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
		}

		// ---- coroutines ----

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
		}

		static bool Ready(Coroutine co)
		{
			switch (co.wait)
			{
				case float until: return Time.mTime >= until;
				case WWW w: return w.WaitFrame();
				case Coroutine c: return c.done;
				default: return frame > co.frame;
			}
		}

		/// <summary>Runs the coroutine to its next yield (nested IEnumerators run inside it).</summary>
		internal static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { LogException(ex); co.done = true; return; }
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y is WaitForSeconds w ? Time.mTime + w.seconds : y;
				co.frame = frame;
				return;
			}
		}

		// ---- mouse messages to the collider under the mouse ----

		static void MouseEvents()
		{
			if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0)) return;
			Camera cam = Camera.main;
			Collider2D under = cam == null ? null : Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero).collider;
			if (Input.GetMouseButtonDown(0))
			{
				mouseDownOn = under;
				if (under != null) Send(under.gameObject, "OnMouseDown");
			}
			if (Input.GetMouseButtonUp(0) && mouseDownOn != null)
			{
				Collider2D down = mouseDownOn;
				mouseDownOn = null;
				if (down != null)
				{
					Send(down.gameObject, "OnMouseUp");
					if (down == under) Send(down.gameObject, "OnMouseUpAsButton");
				}
			}
		}

		/// <summary>An engine message to every script of an active object (no error when none has it).</summary>
		internal static void Send(GameObject g, string message, object arg = null)
		{
			if (g == null || !g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour mb && !mb.mDestroyed) Call(mb, message, arg, arg != null);
		}
	}
}
