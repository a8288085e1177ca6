// Stand-in for Unity's PlayerPrefs (not the real engine): one JSON file per device.
// The file is PARCHISI_PREFS (default parchisi.prefs.json in the current directory), read on first use, written on every change.
using System;
using System.Collections.Generic;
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

		// Strings are JSON strings, ints JSON integers.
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
							else if (p.Value.ValueKind == JsonValueKind.Number)
								values [p.Name] = p.Value.GetInt32 ();
						}
					}
				}
				return values;
			}
		}

		/// <summary>
		/// Written to disk at once, unlike Unity, which keeps changes in memory until
		/// PlayerPrefs.Save or quitting.
		/// </summary>
		static void Set (string key, object value)
		{
			Values [key] = value;
			string path = Path.GetFullPath (FilePath);
			File.WriteAllText (path + ".tmp", JsonSerializer.Serialize (values, new JsonSerializerOptions { WriteIndented = true }));
			File.Move (path + ".tmp", path, true);
		}

		public static string GetString (string key)
		{
			object v;
			return Values.TryGetValue (key, out v) && v is string ? (string)v : "";
		}

		public static void SetString (string key, string value)
		{
			Set (key, value ?? "");
		}

		public static int GetInt (string key)
		{
			object v;
			return Values.TryGetValue (key, out v) && v is int ? (int)v : 0;
		}

		public static void SetInt (string key, int value)
		{
			Set (key, value);
		}
	}
}
