// Stand-in for Unity's instantiation (not the real engine): a deep copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// New component instances (constructors and field initialisers run), then the public and [SerializeField] fields
	// are copied; references to objects inside the copied hierarchy (also in arrays, Lists, [Serializable] classes
	// and EventDelegates) point at the copies; non-serializable fields keep what the constructor gave them.
	static class Cloner
	{
		internal static Dictionary<Object, Object> Clone (GameObject source, string name)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			GameObject copy = Copy (source, null, map);
			copy.name = name;
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>> (map)) {
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields (pair.Key, pair.Value, pair.Key.GetType (), map);
			}
			Engine.AwakeTree (copy);
			return map;
		}

		static GameObject Copy (GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject (source.name, parent == null);
			if (!source.activeSelf)
				copy.SetActive (false);
			map [source] = copy;
			Transform st = source.transform, ct = copy.transform;
			map [st] = ct;
			// The root copy uses the source's local position, rotation and scale as its world
			// ones, whereas Unity's Instantiate places the clone at the original's world position
			// and rotation.
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			if (parent != null)
				ct.SetParent (parent);
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed)
					continue;
				Component cc = copy.AddComponent (c.GetType (), false);
				if (c is Behaviour)
					((Behaviour)cc).enabled = ((Behaviour)c).enabled;
				map [c] = cc;
			}
			foreach (Transform child in source.transform.children)
				Copy (child.gameObject, ct, map);
			return copy;
		}

		static bool Serialized (FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined (typeof(NonSerializedAttribute)))
				return false;
			return f.IsPublic || f.IsDefined (typeof(SerializeField));
		}

		// A scene's serialized arrays and lists are never null: Unity gives them empty ones.
		internal static void EmptyCollections (Component c)
		{
			for (Type t = c.GetType (); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialized (f) || f.GetValue (c) != null)
						continue;
					if (f.FieldType.IsArray)
						f.SetValue (c, Array.CreateInstance (f.FieldType.GetElementType (), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition () == typeof(List<>))
						f.SetValue (c, Activator.CreateInstance (f.FieldType));
				}
			}
		}

		// Fields declared from the component's own class down to (not including) Unity's base classes.
		static void CopyFields (object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialized (f))
						continue;
					object value;
					if (TryMap (f.GetValue (from), f.FieldType, map, out value))
						f.SetValue (to, value);
				}
			}
		}

		static bool TryMap (object value, Type type, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			// A null field stays null in the copy here, whereas Unity's serialization gives a null
			// array, List or [Serializable] class field an empty array, an empty list or a new
			// instance.
			if (value == null || value is string || value.GetType ().IsPrimitive || value.GetType ().IsEnum)
				return true;
			if (value is Object) {
				Object copy;
				if (map.TryGetValue ((Object)value, out copy))
					result = copy;
				return true;
			}
			if (value is EventDelegate) {
				result = ((EventDelegate)value).CopyFor (map);
				return true;
			}
			if (value is Array) {
				Array a = (Array)value;
				Type element = type.GetElementType ();
				Array copy = Array.CreateInstance (element, a.Length);
				for (int i = 0; i < a.Length; i++) {
					object v;
					if (TryMap (a.GetValue (i), element, map, out v))
						copy.SetValue (v, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(List<>)) {
				Type element = type.GetGenericArguments () [0];
				IList copy = (IList)Activator.CreateInstance (type);
				foreach (object item in (IList)value) {
					object v;
					copy.Add (TryMap (item, element, map, out v) ? v : null);
				}
				result = copy;
				return true;
			}
			// Structs are copied whole, with no remapping of Object references inside them,
			// whereas Unity serializes [Serializable] structs field by field.
			if (type.IsValueType)
				return true;
			if (IsOwnSerializable (value.GetType ())) {
				object copy = Activator.CreateInstance (value.GetType (), true);
				CopyFields (value, copy, value.GetType (), map);
				result = copy;
				return true;
			}
			return false;
		}

		// A [Serializable] class of the game's own (not a .NET collection or delegate).
		static bool IsOwnSerializable (Type type)
		{
			return type.IsDefined (typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
				&& !typeof(Delegate).IsAssignableFrom (type) && !typeof(IEnumerable).IsAssignableFrom (type)
				&& (type.Namespace == null || !type.Namespace.StartsWith ("System"));
		}
	}
}
