// Stand-in for Unity's PlayerPrefs (not the real engine): one JSON file per device.
// The file is PARCHISI_PREFS (default parchisi.prefs.json in the current directory), read on first use, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath {
			get { return Environment.GetEnvironmentVariable ("PARCHISI_PREFS") ?? "parchisi.prefs.json"; }
		}

		// Engine.Reset: read the file again on next use.
		internal static void Forget ()
		{
			values = null;
		}

		// Strings are JSON strings, ints JSON integers, floats JSON numbers with a point.
		static Dictionary<string, object> Values {
			get {
				if (values != null)
					return values;
				values = new Dictionary<string, object> ();
				if (File.Exists (FilePath)) {
					using (JsonDocument doc = JsonDocument.Parse (File.ReadAllText (FilePath))) {
						foreach (JsonProperty p in doc.RootElement.EnumerateObject ()) {
							if (p.Value.ValueKind == JsonValueKind.String)
								values [p.Name] = p.Value.GetString ();
							else if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32 (out int i) && !p.Value.GetRawText ().Contains ('.'))
								values [p.Name] = i;
							else if (p.Value.ValueKind == JsonValueKind.Number)
								values [p.Name] = p.Value.GetSingle ();
						}
					}
				}
				return values;
			}
		}

		static void Set (string key, object value)
		{
			Values [key] = value;
			Save ();
		}

		public static void Save ()
		{
			if (values == null)
				return;
			using (MemoryStream stream = new MemoryStream ()) {
				using (Utf8JsonWriter w = new Utf8JsonWriter (stream, new JsonWriterOptions { Indented = true })) {
					w.WriteStartObject ();
					foreach (KeyValuePair<string, object> kv in values) {
						if (kv.Value is string)
							w.WriteString (kv.Key, (string)kv.Value);
						else if (kv.Value is int)
							w.WriteNumber (kv.Key, (int)kv.Value);
						else {
							w.WritePropertyName (kv.Key);
							string f = ((float)kv.Value).ToString ("R", CultureInfo.InvariantCulture);
							w.WriteRawValue (f.Contains ('.') || f.Contains ('E') ? f : f + ".0");
						}
					}
					w.WriteEndObject ();
				}
				string path = Path.GetFullPath (FilePath);
				string temp = path + ".tmp";
				File.WriteAllBytes (temp, stream.ToArray ());
				File.Move (temp, path, true);
			}
		}

		public static bool HasKey (string key)
		{
			return Values.ContainsKey (key);
		}

		public static void DeleteAll ()
		{
			Values.Clear ();
			Save ();
		}

		public static string GetString (string key)
		{
			return GetString (key, "");
		}

		public static string GetString (string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue (key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString (string key, string value)
		{
			Set (key, value ?? "");
		}

		public static int GetInt (string key)
		{
			return GetInt (key, 0);
		}

		public static int GetInt (string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue (key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			Set (key, value);
		}

		public static float GetFloat (string key)
		{
			return GetFloat (key, 0f);
		}

		public static float GetFloat (string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue (key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetFloat (string key, float value)
		{
			Set (key, value);
		}
	}
}
