// Stand-in for the Photon cloud (not the real product): console host for PhotonServer.Relay.
using System;
using System.Threading;

namespace PhotonServer {
	public static class Program {
		public static int Main (string[] args) {
			int port = 5055;
			for (int i = 0; i < args.Length; i++) {
				if (args [i] == "--port" && i + 1 < args.Length && int.TryParse (args [i + 1], out port) && port >= 0 && port <= 65535) {
					i++;
				} else {
					Console.Error.WriteLine ("usage: PhotonServer [--port N (default 5055)]");
					return 2;
				}
			}
			int bound = Relay.Start (port);
			Console.WriteLine ("Photon relay ready on 127.0.0.1:" + bound);
			var quit = new ManualResetEventSlim ();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set (); };
			quit.Wait ();
			Relay.Stop ();
			return 0;
		}
	}
}
