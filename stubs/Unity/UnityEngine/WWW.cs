// Stand-in for Unity's WWW and WWWForm (not the real engine): real HTTP on a background task.
// Host names are mapped to loopback addresses by PARCHISI_HOSTS (host=127.0.0.1:port,...); any other host is not reachable.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();

		public void AddField (string fieldName, string value)
		{
			fields.Add (new KeyValuePair<string, string> (fieldName, value ?? ""));
		}

		public void AddField (string fieldName, int i)
		{
			AddField (fieldName, i.ToString (System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	public sealed class WWW
	{
		const string DefaultHosts = "www.ludo-games.example=127.0.0.1:5080,ludo-games.example=127.0.0.1:5080";
		static readonly HttpClient client = new HttpClient (new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds (30) };

		// Every address the game has asked for, in order, as a device's network log would show them.
		public static readonly List<string> Asked = new List<string> ();

		readonly string url;
		volatile bool done;
		string errorText;
		byte[] data = new byte[0];

		public WWW (string url) : this (url, null)
		{
		}

		// GET, or POST of the form as application/x-www-form-urlencoded.
		public WWW (string url, WWWForm form)
		{
			this.url = url;
			Asked.Add (url);
			string target = MapUrl (url);
			if (target == null) {
				errorText = "Cannot resolve destination host";
				done = true;
				return;
			}
			HttpRequestMessage request = new HttpRequestMessage (form == null ? HttpMethod.Get : HttpMethod.Post, target);
			request.Headers.Host = new Uri (url).Authority;
			if (form != null)
				request.Content = new FormUrlEncodedContent (form.fields);
			Task.Run (() => Send (request));
		}

		async Task Send (HttpRequestMessage request)
		{
			try {
				using (HttpResponseMessage response = await client.SendAsync (request)) {
					data = await response.Content.ReadAsByteArrayAsync ();
					if (!response.IsSuccessStatusCode)
						errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception) {
				errorText = "Cannot connect to destination host";
			}
			done = true;
		}

		// http://<mapped address><path and query>, or null for a host that is not in the map.
		static string MapUrl (string url)
		{
			Uri uri;
			if (!Uri.TryCreate (url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
				return null;
			string hosts = Environment.GetEnvironmentVariable ("PARCHISI_HOSTS") ?? DefaultHosts;
			foreach (string entry in hosts.Split (',', StringSplitOptions.RemoveEmptyEntries)) {
				string[] pair = entry.Split ('=', 2);
				if (pair.Length == 2 && string.Equals (pair [0].Trim (), uri.Host, StringComparison.OrdinalIgnoreCase))
					return "http://" + pair [1].Trim () + uri.PathAndQuery;
			}
			return null;
		}

		public bool isDone {
			get { return done; }
		}

		// null once the request has succeeded (2xx).
		public string error {
			get { return done ? errorText : null; }
		}

		public byte[] bytes {
			get { return done ? data : new byte[0]; }
		}

		public string text {
			get { return System.Text.Encoding.UTF8.GetString (bytes); }
		}

		// The width and height come from the PNG's IHDR chunk; anything but a PNG is an error.
		public Texture2D texture {
			get {
				byte[] b = bytes;
				byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
				bool png = b.Length >= 24 && b [12] == 'I' && b [13] == 'H' && b [14] == 'D' && b [15] == 'R';
				for (int i = 0; png && i < signature.Length; i++)
					png = b [i] == signature [i];
				if (!png)
					throw new InvalidOperationException ("WWW.texture: the data from " + url + " is not a PNG image");
				Texture2D tex = new Texture2D (BigEndian (b, 16), BigEndian (b, 20));
				tex.name = url;
				return tex;
			}
		}

		static int BigEndian (byte[] b, int at)
		{
			return (b [at] << 24) | (b [at + 1] << 16) | (b [at + 2] << 8) | b [at + 3];
		}

		// Spaces become '+', like Unity's.
		public static string EscapeURL (string s)
		{
			return WebUtility.UrlEncode (s);
		}
	}
}
