// Stand-in for the game's web backend (DatabaseManager.php, UpdateManager.php on www.ludo-games.example; not the real service): a tiny HTTP/1.1 server on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LudoServer {
	public static class Backend {
		// The ad picture is named with the game's host: the game's WWW maps that host to this server (PARCHISI_HOSTS).
		const string AdPhotoUrl = "http://www.ludo-games.example/games/Ultimate_Ludo/ad.png";
		const string AdLink = "https://play.google.com/store/apps/details?id=com.example.othergame";
		static readonly string[] Fields = { "playerid", "name", "mode", "photoIndex", "wins", "loses", "gold", "exp" };
		static readonly string[] Numbers = { "photoIndex", "wins", "loses", "gold", "exp" };
		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly byte[] AdPng = BlankPng (64, 64);

		static readonly object gate = new object ();
		static TcpListener listener;
		static CancellationTokenSource stopping;
		static readonly List<TcpClient> clients = new List<TcpClient> ();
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
				listener = new TcpListener (IPAddress.Loopback, port);
				listener.Start ();
				stopping = new CancellationTokenSource ();
				_ = AcceptLoop (listener, stopping.Token);
				return ((IPEndPoint)listener.LocalEndpoint).Port;
			}
		}

		public static void Stop () {
			lock (gate) {
				if (listener == null) {
					return;
				}
				stopping.Cancel ();
				listener.Stop ();
				listener = null;
				foreach (TcpClient c in clients) {
					c.Close ();
				}
				clients.Clear ();
			}
		}

		static async Task AcceptLoop (TcpListener l, CancellationToken token) {
			while (!token.IsCancellationRequested) {
				TcpClient client;
				try {
					client = await l.AcceptTcpClientAsync (token);
				} catch (Exception) {
					return;
				}
				lock (gate) {
					clients.Add (client);
				}
				// A thread of its own: Serve blocks on the open connection, and on the thread pool (2 threads to start with on 2 cores) it would hold back
				// the HTTP client's own work in the same process (the game's WWW) until the pool grows, about a second at a time.
				new Thread (() => Serve (client)) { IsBackground = true, Name = "LudoServer client" }.Start ();
			}
		}

		static void Serve (TcpClient client) {
			try {
				using (client) {
					Stream stream = new BufferedStream (client.GetStream ());
					while (true) {
						string requestLine = ReadLine (stream);
						if (string.IsNullOrEmpty (requestLine)) {
							return;
						}
						var headers = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);
						string line;
						while (!string.IsNullOrEmpty (line = ReadLine (stream))) {
							int colon = line.IndexOf (':');
							if (colon > 0) {
								headers [line.Substring (0, colon).Trim ()] = line.Substring (colon + 1).Trim ();
							}
						}
						byte[] body = ReadBody (stream, headers);
						string[] parts = requestLine.Split (' ');
						int status;
						string type;
						byte[] answer;
						if (parts.Length != 3) {
							status = 400; type = "text/plain; charset=utf-8"; answer = Encoding.UTF8.GetBytes ("Bad request");
						} else {
							Handle (parts [0], parts [1], headers, body, out status, out type, out answer);
						}
						Console.WriteLine ("LudoServer: " + parts [0] + " " + (parts.Length > 1 ? parts [1] : "") + " -> " + status);
						bool close = headers.TryGetValue ("Connection", out string conn) && conn.Equals ("close", StringComparison.OrdinalIgnoreCase);
						string head = "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request") + "\r\n" +
							"Content-Type: " + type + "\r\nContent-Length: " + answer.Length + "\r\n" + (close ? "Connection: close\r\n" : "") + "\r\n";
						stream.Write (Encoding.ASCII.GetBytes (head));
						if (parts [0] != "HEAD") {
							stream.Write (answer);
						}
						stream.Flush ();
						if (close) {
							return;
						}
					}
				}
			} catch (Exception) {
				// A broken request or a connection closed under it (Stop closes them all) ends that connection only.
			} finally {
				lock (gate) {
					clients.Remove (client);
				}
			}
		}

		static void Handle (string method, string target, Dictionary<string, string> headers, byte[] body, out int status, out string type, out byte[] answer) {
			int q = target.IndexOf ('?');
			string path = q >= 0 ? target.Substring (0, q) : target;
			var args = ParseForm (q >= 0 ? target.Substring (q + 1) : "");
			if (method == "POST" && headers.TryGetValue ("Content-Type", out string ct)) {
				var form = ct.StartsWith ("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) ? ParseForm (Encoding.UTF8.GetString (body))
					: ct.StartsWith ("multipart/form-data", StringComparison.OrdinalIgnoreCase) ? ParseMultipart (ct, body) : new Dictionary<string, string> ();
				foreach (var kv in form) {
					args [kv.Key] = kv.Value;
				}
			}
			args.TryGetValue ("command", out string command);
			status = 200;
			type = "application/json; charset=utf-8";
			string text = null;
			if (method != "GET" && method != "POST" && method != "HEAD") {
				status = 404;
			} else if (path.EndsWith ("/ad.png")) {
				type = "image/png";
				answer = AdPng;
				return;
			} else if (path.EndsWith ("/DatabaseManager.php") && command == "RegisterID") {
				type = "text/plain; charset=utf-8";
				text = Register (args, out status);
			} else if (path.EndsWith ("/DatabaseManager.php") && command == "GetRandomID") {
				args.TryGetValue ("playerid", out string asking);
				text = RandomPlayers (asking ?? "");
			} else if (path.EndsWith ("/UpdateManager.php") && command == "GetServerCode_AndroidStars") {
				text = Wrap ("Server", new Dictionary<string, string> { { "version", serverVersion } });
			} else if (path.EndsWith ("/UpdateManager.php") && command == "GetAdvertisement") {
				text = Wrap ("Ad", new Dictionary<string, string> { { "photo", AdPhotoUrl }, { "link", AdLink } });
			} else {
				status = 404;
			}
			if (status == 404) {
				type = "text/plain; charset=utf-8";
				text = "Not found";
			}
			answer = Encoding.UTF8.GetBytes (text);
		}

		static string Register (Dictionary<string, string> args, out int status) {
			status = 400;
			var player = new Dictionary<string, string> ();
			foreach (string field in Fields) {
				if (!args.TryGetValue (field, out string value)) {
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

		static Dictionary<string, string> ParseForm (string text) {
			var result = new Dictionary<string, string> ();
			foreach (string pair in text.Split ('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf ('=');
				string key = WebUtility.UrlDecode (eq >= 0 ? pair.Substring (0, eq) : pair);
				result [key] = eq >= 0 ? WebUtility.UrlDecode (pair.Substring (eq + 1)) : "";
			}
			return result;
		}

		// Text fields of a multipart/form-data body: `--boundary`, headers naming the field, a blank line, the value.
		static Dictionary<string, string> ParseMultipart (string contentType, byte[] body) {
			var result = new Dictionary<string, string> ();
			int b = contentType.IndexOf ("boundary=", StringComparison.OrdinalIgnoreCase);
			if (b < 0) {
				return result;
			}
			string boundary = "--" + contentType.Substring (b + 9).Split (';') [0].Trim ().Trim ('"');
			string text = Encoding.UTF8.GetString (body);
			foreach (string part in text.Split (boundary)) {
				int blank = part.IndexOf ("\r\n\r\n");
				int name = part.IndexOf ("name=", StringComparison.OrdinalIgnoreCase);
				if (blank < 0 || name < 0 || name > blank) {
					continue;
				}
				string field = part.Substring (name + 5).Split (';', '\r') [0].Trim ().Trim ('"');
				string value = part.Substring (blank + 4);
				result [field] = value.EndsWith ("\r\n") ? value.Substring (0, value.Length - 2) : value;
			}
			return result;
		}

		static string ReadLine (Stream stream) {
			var bytes = new List<byte> ();
			int b;
			while ((b = stream.ReadByte ()) != -1 && b != '\n') {
				if (bytes.Count > 65536) {
					throw new IOException ("Line too long");
				}
				bytes.Add ((byte)b);
			}
			if (b == -1 && bytes.Count == 0) {
				return null;
			}
			return Encoding.Latin1.GetString (bytes.ToArray ()).TrimEnd ('\r');
		}

		static byte[] ReadBody (Stream stream, Dictionary<string, string> headers) {
			var body = new MemoryStream ();
			if (headers.TryGetValue ("Transfer-Encoding", out string te) && te.Contains ("chunked", StringComparison.OrdinalIgnoreCase)) {
				int size;
				while ((size = Convert.ToInt32 (ReadLine (stream).Split (';') [0].Trim (), 16)) > 0) {
					Copy (stream, body, size);
					ReadLine (stream);
				}
				while (!string.IsNullOrEmpty (ReadLine (stream))) {
				}
			} else if (headers.TryGetValue ("Content-Length", out string cl)) {
				Copy (stream, body, int.Parse (cl));
			}
			return body.ToArray ();
		}

		static void Copy (Stream from, Stream to, int count) {
			var buffer = new byte[count];
			from.ReadExactly (buffer, 0, count);
			to.Write (buffer, 0, count);
		}

		// A white RGB PNG: signature, IHDR, one zlib IDAT (filter byte 0 per row), IEND, each chunk with its CRC-32.
		static byte[] BlankPng (int width, int height) {
			var raw = new byte[height * (1 + width * 3)];
			for (int i = 0; i < raw.Length; i++) {
				raw [i] = (byte)(i % (1 + width * 3) == 0 ? 0 : 255);
			}
			var z = new MemoryStream ();
			using (var zlib = new ZLibStream (z, CompressionLevel.Optimal, true)) {
				zlib.Write (raw, 0, raw.Length);
			}
			var png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BigEndian (ihdr, 0, (uint)width);
			BigEndian (ihdr, 4, (uint)height);
			ihdr [8] = 8; // bit depth
			ihdr [9] = 2; // colour type RGB
			Chunk (png, "IHDR", ihdr);
			Chunk (png, "IDAT", z.ToArray ());
			Chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		static void Chunk (Stream png, string kind, byte[] data) {
			var b = new byte[12 + data.Length];
			BigEndian (b, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes (kind, 0, 4, b, 4);
			Buffer.BlockCopy (data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= b [i];
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			BigEndian (b, 8 + data.Length, ~crc);
			png.Write (b, 0, b.Length);
		}

		static void BigEndian (byte[] b, int at, uint v) {
			b [at] = (byte)(v >> 24);
			b [at + 1] = (byte)(v >> 16);
			b [at + 2] = (byte)(v >> 8);
			b [at + 3] = (byte)v;
		}
	}
}
