// Stand-in for Unity's player loop (not the real engine): frames, levels, pause and back key for the host.
// Also the bookkeeping behind GameObject and MonoBehaviour: Awake/Start/Update, coroutines, deferred Destroy and LoadLevel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameStep = 1f / 60f;
		public static float Now;
		public static event Action BeforeFrame;
		public static Action<string> Output = Console.WriteLine;

		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action> ();
		static readonly List<GameObject> roots = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly List<Object> pendingDestroy = new List<Object> ();
		static int pendingLevel = -1;
		static bool? pendingPause;
		static bool inFrame, loadingLevel, flushing, backPending;
		static int callDepth;
		static double now;
		internal static bool backThisFrame;
		internal static long frameCount;
		internal static double time;

		public static List<GameObject> Roots {
			get { return new List<GameObject> (roots); }
		}

		public static bool Paused { get; private set; }

		public static void RegisterLevel (int index, Action build)
		{
			levels [index] = build;
		}

		// Destroys all scene objects and runs the level's builder; Awake follows for the built objects, as in a
		// Unity scene load. Called during a frame (or a tap or broadcast), it happens at the end of it.
		public static void LoadLevel (int index)
		{
			if (!levels.ContainsKey (index))
				throw new ArgumentException ("Level " + index + " is not registered");
			if (Deferring) {
				pendingLevel = index;
				return;
			}
			foreach (GameObject root in roots.ToArray ())
				DestroyNow (root);
			pendingDestroy.Clear ();
			loadingLevel = true;
			try {
				levels [index] ();
			} finally {
				loadingLevel = false;
			}
			foreach (GameObject root in roots.ToArray ())
				AwakeTree (root);
		}

		// One frame: BeforeFrame; Awake left over; Start; Update; GoKit tweens (GoKit is updated in Unity's Update, so a
		// tween lands before a WaitForSeconds of its length returns); coroutines; deferred Destroy and LoadLevel.
		public static void Frame ()
		{
			if (inFrame)
				return;
			inFrame = true;
			try {
				now += FrameStep;
				Now = (float)now;
				if (BeforeFrame != null) {
					try {
						BeforeFrame ();
					} catch (Exception e) {
						LogException (e);
					}
				}
				if (!Paused) {
					frameCount++;
					time += Time.deltaTime;
					backThisFrame = backPending;
					backPending = false;
					foreach (MonoBehaviour mb in behaviours.ToArray ())
						if (!mb.awoken && mb.gameObject.activeCached)
							AwakeTree (mb.gameObject);
					StartAndUpdate ();
					Go.Advance (Time.deltaTime);
					RunCoroutines ();
				}
			} finally {
				backThisFrame = false;
				inFrame = false;
			}
			Flush ();
		}

		// Frames until that much unscaled game time has passed (it passes while paused too, without game frames).
		public static void Run (float seconds)
		{
			double end = now + seconds;
			while (now < end - 1e-6)
				Frame ();
		}

		// Calls `method` (any visibility, matching argument count) on every enabled behaviour of an active object.
		public static void Broadcast (string method, params object[] args)
		{
			if (args == null)
				args = new object[0];
			EnterCall ();
			try {
				foreach (MonoBehaviour mb in behaviours.ToArray ()) {
					if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy)
						continue;
					MethodInfo m = FindMethod (mb.GetType (), method, args.Length);
					if (m != null)
						Invoke (m, mb, args);
				}
			} finally {
				ExitCall ();
			}
		}

		public static void SetPaused (bool paused)
		{
			Broadcast ("OnApplicationPause", paused);
			Paused = paused;
		}

		public static void PressBack ()
		{
			backPending = true;
		}

		// Destroys everything and forgets the levels; clock and time scale back to the start (tests).
		public static void Reset ()
		{
			foreach (GameObject root in roots.ToArray ())
				DestroyNow (root);
			roots.Clear ();
			behaviours.Clear ();
			coroutines.Clear ();
			pendingDestroy.Clear ();
			levels.Clear ();
			pendingLevel = -1;
			pendingPause = null;
			backPending = backThisFrame = false;
			Paused = false;
			callDepth = 0;
			now = 0;
			Now = 0f;
			time = 0;
			frameCount = 0;
			Time.timeScale = 1f;
			Go.Clear ();
			PlayerPrefs.Forget ();
			Facebook.Unity.FB.Forget ();
		}

		// --- bookkeeping for the other stand-in classes ---

		static bool Deferring {
			get { return inFrame || callDepth > 0 || flushing; }
		}

		// A tap (SendMessage) or broadcast from outside a frame is handled like a frame's work: what it destroys or
		// loads happens when it returns.
		internal static void EnterCall ()
		{
			callDepth++;
		}

		internal static void ExitCall ()
		{
			callDepth--;
			if (callDepth == 0 && !inFrame)
				Flush ();
		}

		static void Flush ()
		{
			if (flushing)
				return;
			flushing = true;
			try {
				while (pendingDestroy.Count > 0) {
					Object[] batch = pendingDestroy.ToArray ();
					pendingDestroy.Clear ();
					foreach (Object o in batch)
						DestroyNow (o);
				}
			} finally {
				flushing = false;
			}
			if (pendingLevel >= 0) {
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevel (level);
			}
			if (pendingPause.HasValue) {
				bool pause = pendingPause.Value;
				pendingPause = null;
				SetPaused (pause);
			}
		}

		internal static void PauseAfterCall (bool pause)
		{
			pendingPause = pause;
			if (!Deferring)
				Flush ();
		}

		internal static void AddRoot (GameObject go)
		{
			roots.Add (go);
		}

		internal static void RemoveRoot (GameObject go)
		{
			roots.Remove (go);
		}

		internal static void AddBehaviour (MonoBehaviour mb)
		{
			behaviours.Add (mb);
		}

		internal static void Destroy (Object obj)
		{
			if (obj == null)
				return;
			if (obj is Transform)
				throw new InvalidOperationException ("Can't destroy Transform component of '" + obj.name + "'");
			if (Deferring) {
				if (!pendingDestroy.Contains (obj))
					pendingDestroy.Add (obj);
			} else {
				DestroyNow (obj);
			}
		}

		/// <summary>
		/// OnDestroy is never called here, unlike Unity, which calls it on each awoken behaviour
		/// that is destroyed.
		/// </summary>
		static void DestroyNow (Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null) {
				Transform parent = go.transform.parent;
				if (ReferenceEquals (parent, null))
					roots.Remove (go);
				else
					parent.children.Remove (go.transform);
				MarkDestroyed (go);
				behaviours.RemoveAll (b => b.destroyed);
			} else if (obj is Component) {
				Component c = (Component)obj;
				c.gameObject.components.Remove (c);
				MarkDestroyed (c);
				behaviours.RemoveAll (b => b.destroyed);
			} else {
				obj.destroyed = true;
			}
		}

		static void MarkDestroyed (GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
				MarkDestroyed (c);
			foreach (Transform child in go.transform.children)
				MarkDestroyed (child.gameObject);
		}

		static void MarkDestroyed (Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour)
				StopCoroutines ((MonoBehaviour)c, co => true);
		}

		// After SetActive or a parent change: the cached activity of the subtree, coroutines of what went inactive
		// stop, Awake for what became active for the first time.
		internal static void HierarchyChanged (GameObject go)
		{
			Transform parent = go.transform.parent;
			UpdateActivity (go, ReferenceEquals (parent, null) || parent.gameObject.activeCached);
			AwakeTree (go);
		}

		/// <summary>
		/// Going inactive only stops coroutines here; Unity would also call OnDisable, and OnEnable
		/// when the object is active again.
		/// </summary>
		static void UpdateActivity (GameObject go, bool parentActive)
		{
			go.activeCached = parentActive && go.activeSelf;
			if (!go.activeCached) {
				foreach (Component c in go.components)
					if (c is MonoBehaviour)
						StopCoroutines ((MonoBehaviour)c, co => true);
			}
			foreach (Transform child in go.transform.children)
				UpdateActivity (child.gameObject, go.activeCached);
		}

		/// <summary>
		/// Only Awake runs; Unity calls OnEnable right after Awake on each enabled behaviour.
		/// </summary>
		internal static void AwakeTree (GameObject go)
		{
			if (loadingLevel || go.destroyed || !go.activeCached)
				return;
			foreach (Component c in go.components.ToArray ()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.awoken || mb.destroyed || !go.activeCached)
					continue;
				mb.awoken = true;
				MethodInfo m = FindMethod (mb.GetType (), "Awake", 0);
				if (m != null)
					Invoke (m, mb, null);
			}
			foreach (Transform child in go.transform.children.ToArray ())
				AwakeTree (child.gameObject);
		}

		/// <summary>
		/// Only Start and Update are called; Unity also calls FixedUpdate and LateUpdate, which
		/// never run in this stub.
		/// </summary>
		static void StartAndUpdate ()
		{
			MonoBehaviour[] all = behaviours.ToArray ();
			foreach (MonoBehaviour mb in all) {
				if (mb.started || !mb.awoken || mb.destroyed || !mb.enabled || !mb.gameObject.activeCached)
					continue;
				mb.started = true;
				MethodInfo m = FindMethod (mb.GetType (), "Start", 0);
				if (m == null)
					continue;
				object result = Invoke (m, mb, null);
				if (result is IEnumerator && mb.gameObject.activeInHierarchy)
					StartCoroutine (mb, (IEnumerator)result, null);
			}
			foreach (MonoBehaviour mb in all) {
				if (!mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeCached)
					continue;
				if (!mb.updateLooked) {
					mb.updateLooked = true;
					MethodInfo m = FindMethod (mb.GetType (), "Update", 0);
					if (m != null)
						mb.update = (Action)Delegate.CreateDelegate (typeof(Action), mb, m);
				}
				if (mb.update == null)
					continue;
				try {
					mb.update ();
				} catch (Exception e) {
					LogException (e);
				}
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				throw new ArgumentNullException ("routine");
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) {
				Debug.Log ("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine (owner, routine, methodName);
			coroutines.Add (co);
			co.Step ();
			return co;
		}

		internal static void StopCoroutines (MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals (co.owner, owner) && !co.done && which (co))
					co.done = true;
		}

		static void RunCoroutines ()
		{
			foreach (Coroutine co in coroutines.ToArray ()) {
				if (!co.done && co.Ready)
					co.Step ();
			}
			coroutines.RemoveAll (co => co.done);
		}

		// --- reflection helpers: messages are found by name, any visibility, most derived class first ---

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo> ();

		internal static MethodInfo FindMethod (Type type, string name, int parameterCount)
		{
			var key = (type, name, parameterCount);
			MethodInfo found;
			if (methods.TryGetValue (key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters ().Length == parameterCount && !m.ContainsGenericParameters) {
						found = m;
						break;
					}
				}
				if (found != null)
					break;
			}
			methods [key] = found;
			return found;
		}

		// Like Unity, an exception in a message is logged and the game goes on.
		internal static object Invoke (MethodInfo m, object target, object[] args)
		{
			try {
				return m.Invoke (target, args);
			} catch (TargetInvocationException e) {
				LogException (e.InnerException);
			} catch (ArgumentException e) {
				LogException (e);
			}
			return null;
		}

		internal static void LogException (Exception e)
		{
			Output (e.GetType ().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
