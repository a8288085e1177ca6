// Stand-in for Unity's UnityEngine.Object (not the real engine): Unity null semantics, Destroy and Instantiate.
using System;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		// Destroyed objects compare equal to null, like Unity's.
		static bool IsNull (Object o)
		{
			return ReferenceEquals (o, null) || o.destroyed;
		}

		public static bool operator == (Object a, Object b)
		{
			bool an = IsNull (a), bn = IsNull (b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool (Object o)
		{
			return !IsNull (o);
		}

		public override bool Equals (object other)
		{
			return base.Equals (other);
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		public override string ToString ()
		{
			return name + " (" + GetType ().Name + ")";
		}

		// Deferred to the end of the frame (or of the tap/broadcast being handled); children go with their object.
		public static void Destroy (Object obj)
		{
			Engine.Destroy (obj);
		}

		// The first live behaviour of that type on an active object.
		public static T FindObjectOfType<T> () where T : Object
		{
			return (T)(object)Engine.behaviours.Find (b => b is T && !b.destroyed && b.gameObject.activeInHierarchy);
		}

		// A deep copy of the object's hierarchy, named name + "(Clone)", a root of the scene.
		public static Object Instantiate (Object original)
		{
			if (IsNull (original))
				throw new ArgumentException ("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			return Cloner.Clone (source, source.name + "(Clone)") [original];
		}
	}
}
