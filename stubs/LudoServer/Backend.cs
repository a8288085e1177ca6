// Stand-in for the game's web backend (DatabaseManager.php, UpdateManager.php on www.ludo-games.example; not the real service): HTTP through .NET's HttpListener.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace LudoServer {
	public static class Backend {
		// The ad picture is named with the game's host: the game's WWW maps that host to this server (PARCHISI_HOSTS).
		const string AdPhotoUrl = "http://www.ludo-games.example/games/Ultimate_Ludo/ad.png";
		const string AdLink = "https://play.google.com/store/apps/details?id=com.example.othergame";
		static readonly string[] Fields = { "playerid", "name", "mode", "photoIndex", "wins", "loses", "gold", "exp" };
		static readonly string[] Numbers = { "photoIndex", "wins", "loses", "gold", "exp" };
		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		// A blank white 64 x 64 PNG.
		static readonly byte[] AdPng = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAAS0lEQVR42u3PMQ0AAAwDoPo33UrYvQQckD4XAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAYHLAMpT0sIcNbcEAAAAAElFTkSuQmCC");

		static readonly object gate = new object ();
		static HttpListener listener;
		static Dictionary<string, Dictionary<string, string>> players;
		static string serverVersion;
		static string dataFile;

		// port 0 picks a free port; returns the port listened on. dataFile (optional) keeps the players across restarts.
		public static int Start (int port, string version, string dataFile = null) {
			lock (gate) {
				if (listener != null) {
					throw new InvalidOperationException ("LudoServer already started");
				}
				serverVersion = version;
				Backend.dataFile = dataFile;
				players = new Dictionary<string, Dictionary<string, string>> ();
				if (dataFile != null && File.Exists (dataFile)) {
					foreach (var p in JsonSerializer.Deserialize<List<Dictionary<string, string>>> (File.ReadAllText (dataFile))) {
						players [p ["playerid"]] = p;
					}
				}
				if (port == 0) {
					var probe = new TcpListener (IPAddress.Loopback, 0);
					probe.Start ();
					port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop ();
				}
				// Any host name: the game's requests name its own host (www.ludo-games.example), mapped to this port.
				listener = new HttpListener ();
				listener.Prefixes.Add ("http://*:" + port + "/");
				listener.Start ();
				_ = Serve (listener);
				return port;
			}
		}

		public static void Stop () {
			lock (gate) {
				if (listener == null) {
					return;
				}
				listener.Close ();
				listener = null;
			}
		}

		static async Task Serve (HttpListener l) {
			while (true) {
				HttpListenerContext context;
				try {
					context = await l.GetContextAsync ();
				} catch (Exception) {
					return;
				}
				try {
					Handle (context);
				} catch (Exception) {
					// A request broken off (Stop closes them all) ends that request only.
				}
			}
		}

		static void Handle (HttpListenerContext context) {
			HttpListenerRequest request = context.Request;
			NameValueCollection args = HttpUtility.ParseQueryString (request.Url.Query);
			// The game posts only url-encoded forms (WWWForm).
			if (request.HasEntityBody) {
				using (var body = new StreamReader (request.InputStream, Encoding.UTF8)) {
					NameValueCollection form = HttpUtility.ParseQueryString (body.ReadToEnd ());
					foreach (string key in form) {
						args [key] = form [key];
					}
				}
			}
			string path = request.Url.AbsolutePath, command = args ["command"];
			int status = 200;
			string type = "application/json; charset=utf-8";
			string text = null;
			if (path.EndsWith ("/ad.png")) {
				type = "image/png";
			} else if (path.EndsWith ("/DatabaseManager.php") && command == "RegisterID") {
				type = "text/plain; charset=utf-8";
				text = Register (args, out status);
			} else if (path.EndsWith ("/DatabaseManager.php") && command == "GetRandomID") {
				text = RandomPlayers (args ["playerid"] ?? "");
			} else if (path.EndsWith ("/UpdateManager.php") && command == "GetServerCode_AndroidStars") {
				text = Wrap ("Server", new Dictionary<string, string> { { "version", serverVersion } });
			} else if (path.EndsWith ("/UpdateManager.php") && command == "GetAdvertisement") {
				text = Wrap ("Ad", new Dictionary<string, string> { { "photo", AdPhotoUrl }, { "link", AdLink } });
			} else {
				status = 404;
				type = "text/plain; charset=utf-8";
				text = "Not found";
			}
			Console.WriteLine ("LudoServer: " + request.HttpMethod + " " + request.RawUrl + " -> " + status);
			byte[] answer = text == null ? AdPng : Encoding.UTF8.GetBytes (text);
			context.Response.StatusCode = status;
			context.Response.ContentType = type;
			context.Response.Close (answer, false);
		}

		static string Register (NameValueCollection args, out int status) {
			status = 400;
			var player = new Dictionary<string, string> ();
			foreach (string field in Fields) {
				string value = args [field];
				if (value == null) {
					return "Missing " + field;
				}
				if (Numbers.Contains (field) && !int.TryParse (value, out _)) {
					return "Not a number: " + field;
				}
				player [field] = value;
			}
			if (player ["playerid"] == "") {
				return "Empty playerid";
			}
			bool known;
			lock (gate) {
				known = players.ContainsKey (player ["playerid"]);
				players [player ["playerid"]] = player;
				if (dataFile != null) {
					string temp = dataFile + ".tmp";
					File.WriteAllText (temp, JsonSerializer.Serialize (players.Values.ToList (), JsonOptions));
					File.Move (temp, dataFile, true);
				}
			}
			status = 200;
			return known ? "Updated" : "Registered";
		}

		static string RandomPlayers (string asking) {
			List<Dictionary<string, string>> others;
			lock (gate) {
				others = players.Values.Where (p => p ["playerid"] != asking).ToList ();
			}
			var info = others.OrderBy (_ => Random.Shared.Next ()).Take (3).Select (p => new Dictionary<string, string> {
				{ "name", p ["name"] }, { "mode", p ["mode"] }, { "exp", p ["exp"] }, { "photoID", p ["photoIndex"] }, { "playerid", p ["playerid"] }
			});
			return JsonSerializer.Serialize (new Dictionary<string, object> { { "Players", new { info } } }, JsonOptions);
		}

		static string Wrap (string name, Dictionary<string, string> item) {
			return JsonSerializer.Serialize (new Dictionary<string, object> { { name, new { info = new[] { item } } } }, JsonOptions);
		}
	}
}
