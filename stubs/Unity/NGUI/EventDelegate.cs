// Stand-in for NGUI's EventDelegate (not the real NGUI): a button action, a method of a behaviour.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback ();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	MethodInfo mMethod;
	Callback mCallback;

	// A method of a behaviour is kept as target and method (so a copy of the hierarchy calls the copy's);
	// any other callback (a lambda) is kept as it is.
	public EventDelegate (Callback call)
	{
		mTarget = call.Target as MonoBehaviour;
		if (mTarget != null) {
			mMethod = call.Method;
			mMethodName = call.Method.Name;
		} else {
			mCallback = call;
		}
	}

	public EventDelegate (MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public bool Execute ()
	{
		if (mCallback != null) {
			mCallback ();
			return true;
		}
		if (mTarget == null)
			return false;
		if (mMethod == null) {
			mMethod = mTarget.GetType ().GetMethod (mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (mMethod == null) {
				Debug.Log ("Could not find method '" + mMethodName + "' on " + mTarget.GetType ());
				return false;
			}
		}
		try {
			mMethod.Invoke (mTarget, null);
		} catch (TargetInvocationException e) {
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
		}
		return true;
	}

	public static void Execute (List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray ())
			if (del != null)
				del.Execute ();
	}

	// The same action for a copied hierarchy: a target inside it becomes the copy's.
	internal EventDelegate CopyFor (Dictionary<UnityEngine.Object, UnityEngine.Object> map)
	{
		EventDelegate copy = (EventDelegate)MemberwiseClone ();
		UnityEngine.Object target;
		if (mTarget != null && map.TryGetValue (mTarget, out target))
			copy.mTarget = (MonoBehaviour)target;
		return copy;
	}
}
