// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (not the real engine): components and coroutines.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject {
			get { return owner; }
			internal set { owner = value; }
		}

		public Transform transform {
			get { return owner.transform; }
		}

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T> ()
		{
			return owner.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field: changing it calls nothing, while Unity's enabled property calls OnEnable
		/// or OnDisable on the behaviour.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal Action update;
		internal bool updateLooked;

		// Runs the routine to its first yield at once; null (and a log line, as in Unity) if the object is inactive.
		public Coroutine StartCoroutine (IEnumerator routine)
		{
			return Engine.StartCoroutine (this, routine, null);
		}

		public Coroutine StartCoroutine (string methodName)
		{
			MethodInfo m = Engine.FindMethod (GetType (), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom (m.ReturnType)) {
				Debug.Log ("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine (this, (IEnumerator)m.Invoke (this, null), methodName);
		}

		// Unity's rule: stops only the coroutines of this behaviour that were started with this method name.
		public void StopCoroutine (string methodName)
		{
			Engine.StopCoroutines (this, co => co.methodName == methodName);
		}

		public void StopCoroutine (IEnumerator routine)
		{
			Engine.StopCoroutines (this, co => co.routine == routine);
		}

		public void StopCoroutine (Coroutine routine)
		{
			Engine.StopCoroutines (this, co => co == routine);
		}
	}
}
