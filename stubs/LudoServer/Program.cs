// Stand-in for the game's web backend (not the real service): console host for LudoServer.Backend.
using System;
using System.Threading;

namespace LudoServer {
	public static class Program {
		public static int Main (string[] args) {
			int port = 5080;
			string version = "1.1";
			string data = null;
			for (int i = 0; i < args.Length; i++) {
				string value = i + 1 < args.Length ? args [i + 1] : null;
				if (args [i] == "--port" && int.TryParse (value, out port) && port >= 0 && port <= 65535) {
					i++;
				} else if (args [i] == "--version" && value != null) {
					version = value;
					i++;
				} else if (args [i] == "--data" && value != null) {
					data = value;
					i++;
				} else {
					Console.Error.WriteLine ("usage: LudoServer [--port N (default 5080)] [--version V (default 1.1)] [--data players.json]");
					return 2;
				}
			}
			int bound = Backend.Start (port, version, data);
			Console.WriteLine ("LudoServer ready on http://127.0.0.1:" + bound + "/ (version " + version + (data != null ? ", players kept in " + data : "") + ")");
			var quit = new ManualResetEventSlim ();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set (); };
			quit.Wait ();
			Backend.Stop ();
			return 0;
		}
	}
}
