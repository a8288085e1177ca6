// Stand-in for Unity's UnityEngine.Transform (not the real engine): hierarchy, local and world position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1f, 1f, 1f);

		internal Transform ()
		{
		}

		// Reparenting keeps the local position, rotation and scale (enough for a 2D UI).
		public Transform parent {
			get { return parentTransform; }
			set { SetParent (value); }
		}

		public void SetParent (Transform newParent)
		{
			if (ReferenceEquals (newParent, parentTransform))
				return;
			for (Transform t = newParent; !ReferenceEquals (t, null); t = t.parentTransform)
				if (ReferenceEquals (t, this))
					throw new System.InvalidOperationException ("Cannot make " + name + " a child of itself");
			if (!ReferenceEquals (parentTransform, null))
				parentTransform.children.Remove (this);
			else
				Engine.RemoveRoot (gameObject);
			parentTransform = newParent;
			if (!ReferenceEquals (newParent, null))
				newParent.children.Add (this);
			else
				Engine.AddRoot (gameObject);
			Engine.HierarchyChanged (gameObject);
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild (int index)
		{
			return children [index];
		}

		// World position: the parent chain of local position, rotation and scale.
		public Vector3 position {
			get { return ReferenceEquals (parentTransform, null) ? localPosition : parentTransform.TransformPoint (localPosition); }
			set { localPosition = ReferenceEquals (parentTransform, null) ? value : parentTransform.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return ReferenceEquals (parentTransform, null) ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = ReferenceEquals (parentTransform, null) ? value : Quaternion.Inverse (parentTransform.rotation) * value; }
		}

		public void Rotate (float xAngle, float yAngle, float zAngle)
		{
			localRotation = localRotation * Quaternion.Euler (xAngle, yAngle, zAngle);
		}

		Vector3 TransformPoint (Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale (localScale, p);
			return ReferenceEquals (parentTransform, null) ? v : parentTransform.TransformPoint (v);
		}

		Vector3 InverseTransformPoint (Vector3 p)
		{
			Vector3 v = ReferenceEquals (parentTransform, null) ? p : parentTransform.InverseTransformPoint (p);
			v = Quaternion.Inverse (localRotation) * (v - localPosition);
			return new Vector3 (Divide (v.x, localScale.x), Divide (v.y, localScale.y), Divide (v.z, localScale.z));
		}

		// A zero scale (a screen that grows from nothing) has no inverse: that axis is left at 0.
		static float Divide (float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
