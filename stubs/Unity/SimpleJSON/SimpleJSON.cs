// Stand-in for SimpleJSON (not the real library): JSON.Parse and the node members the scripts read.
// Parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse (string aJSON)
		{
			using (JsonDocument doc = JsonDocument.Parse (aJSON)) {
				return JSONNode.From (doc.RootElement);
			}
		}
	}

	// A missing key or index reads as an empty node: Value "", Count 0, AsArray an empty array, like SimpleJSON's.
	public class JSONNode
	{
		internal string value = "";

		public virtual JSONNode this [string aKey] {
			get { return new JSONNode (); }
		}

		public virtual JSONNode this [int aIndex] {
			get { return new JSONNode (); }
		}

		public virtual string Value {
			get { return value; }
		}

		public virtual int Count {
			get { return 0; }
		}

		/// <summary>
		/// AsArray on an object or string node gives an empty array here, whereas SimpleJSON gives
		/// null.
		/// </summary>
		public virtual JSONArray AsArray {
			get { return new JSONArray (); }
		}

		internal static JSONNode From (JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				JSONClass obj = new JSONClass ();
				foreach (JsonProperty p in e.EnumerateObject ())
					obj.items [p.Name] = From (p.Value);
				return obj;
			case JsonValueKind.Array:
				JSONArray array = new JSONArray ();
				foreach (JsonElement item in e.EnumerateArray ())
					array.items.Add (From (item));
				return array;
			case JsonValueKind.String:
				return new JSONNode { value = e.GetString () };
			default:
				return new JSONNode { value = e.GetRawText () };
			}
		}
	}

	public class JSONArray : JSONNode
	{
		internal readonly List<JSONNode> items = new List<JSONNode> ();

		public override JSONNode this [int aIndex] {
			get { return aIndex >= 0 && aIndex < items.Count ? items [aIndex] : new JSONNode (); }
		}

		public override int Count {
			get { return items.Count; }
		}

		public override JSONArray AsArray {
			get { return this; }
		}
	}

	/// <summary>
	/// An int index on an object reads as an empty node here, whereas SimpleJSON returns the entry
	/// at that position.
	/// </summary>
	public class JSONClass : JSONNode
	{
		internal readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode> ();

		public override JSONNode this [string aKey] {
			get {
				JSONNode node;
				return items.TryGetValue (aKey, out node) ? node : new JSONNode ();
			}
		}

		public override int Count {
			get { return items.Count; }
		}
	}
}
