// Stand-in for Unity's UnityEngine.GameObject (not the real engine): name, activity, components, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		readonly Transform trans;
		bool active = true;
		internal bool activeCached = true;

		// A new object is a root of the scene.
		public GameObject (string name) : this (name, true)
		{
		}

		internal GameObject (string name, bool root)
		{
			this.name = name;
			trans = new Transform ();
			trans.gameObject = this;
			components.Add (trans);
			if (root)
				Engine.AddRoot (this);
		}

		public Transform transform {
			get { return trans; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return activeCached && !destroyed; }
		}

		public void SetActive (bool value)
		{
			if (active == value)
				return;
			active = value;
			Engine.HierarchyChanged (this);
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent (typeof(T), true);
		}

		// The constructor runs (field initialisers); Awake at once if the object is active (not while a level is built
		// or a copy is made: then Awake comes when the whole hierarchy is ready, as in Unity).
		internal Component AddComponent (Type type, bool awake)
		{
			Component c = (Component)Activator.CreateInstance (type, true);
			Cloner.EmptyCollections (c);
			c.gameObject = this;
			components.Add (c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				Engine.AddBehaviour (mb);
				if (awake)
					Engine.AwakeTree (this);
			}
			return c;
		}

		public T GetComponent<T> ()
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent (Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType (c) && !c.destroyed)
					return c;
			return null;
		}

		// Calls the parameterless method of that name (any visibility) on every MonoBehaviour of an active object.
		public void SendMessage (string methodName, SendMessageOptions options)
		{
			bool received = false;
			Engine.EnterCall ();
			try {
				if (activeInHierarchy) {
					foreach (Component c in components.ToArray ()) {
						if (!(c is MonoBehaviour) || c.destroyed)
							continue;
						MethodInfo m = Engine.FindMethod (c.GetType (), methodName, 0);
						if (m == null)
							continue;
						received = true;
						Engine.Invoke (m, c, null);
					}
				}
				if (!received && options == SendMessageOptions.RequireReceiver)
					Debug.Log ("SendMessage " + methodName + " has no receiver!");
			} finally {
				Engine.ExitCall ();
			}
		}
	}
}
