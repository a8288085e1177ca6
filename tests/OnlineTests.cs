// Online play between two devices through the Photon relay (stubs/PhotonServer),
// each test with a relay and a backend of its own. One device is the Player's host in this process, its frames run in
// real time (the network needs it: `wait` would fast-forward); the other is a Player process (examples/Player, the
// Player.dll built beside these tests) fed its commands on standard input, as the README shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using gartaren.eleven.ludo;
using UnityEngine;
using Xunit;

namespace ParchisiLive.Tests
{
	public class OnlineTests : IDisposable
	{
		// Game seconds a real second, on both devices (a test may change it before its devices start).
		static float speed;
		// Real seconds to wait at most for what the network or the other device brings (a wait ends as soon as it comes).
		const float Patience = 10f;
		static readonly Stopwatch clock = Stopwatch.StartNew ();
		/// <summary>
		/// Static, so game time runs on across calls and tests. Every Live rebases realStart,
		/// including one nested inside another (a Show inside a condition), so nesting never makes
		/// time jump.
		/// </summary>
		static double gameTime, realStart;

		readonly List<Remote> remotes = new List<Remote> ();
		readonly string oldPhoton, oldHosts;
		readonly int backendPort;

		public OnlineTests ()
		{
			// Reset for every test, since speed is static and some tests lower or raise it. xunit
			// builds a new instance per test, so this runs before each one.
			speed = 8f;
			// xunit's test thread and the test host's message loop hold two of the pool's threads for good, which on a
			// two-core machine leaves the backend and the Players' output waiting for the pool to grow (half a second a time).
			ThreadPool.SetMinThreads (16, 16);
			// Kept so Dispose can put them back: environment variables are process-wide and
			// outlive the test.
			oldPhoton = Environment.GetEnvironmentVariable ("PARCHISI_PHOTON");
			oldHosts = Environment.GetEnvironmentVariable ("PARCHISI_HOSTS");
			// Port 0 lets each server take a free port; the ports returned are what the devices
			// are pointed at.
			int photonPort = PhotonServer.Relay.Start (0);
			backendPort = LudoServer.Backend.Start (0, "1.1");
			Environment.SetEnvironmentVariable ("PARCHISI_PHOTON", "127.0.0.1:" + photonPort);
			// Both host names go to the local backend, with or without the www prefix.
			Environment.SetEnvironmentVariable ("PARCHISI_HOSTS", "www.ludo-games.example=127.0.0.1:" + backendPort + ",ludo-games.example=127.0.0.1:" + backendPort);
		}

		public void Dispose ()
		{
			// The Players are sent quit while the relay and backend still run.
			foreach (Remote remote in remotes)
				remote.Dispose ();
			// This process's device leaves the relay before it stops. Its Photon state is static
			// and would otherwise carry into the next test.
			PhotonNetwork.Disconnect ();
			PhotonServer.Relay.Stop ();
			LudoServer.Backend.Stop ();
			Environment.SetEnvironmentVariable ("PARCHISI_PHOTON", oldPhoton);
			Environment.SetEnvironmentVariable ("PARCHISI_HOSTS", oldHosts);
		}

		// ---------------------------------------------------------------- the devices

		// The device in this process, logged in as a guest.
		static Device Here (string name)
		{
			Device device = new Device ().Do ("wait 1", "tap GuestButton", "tap Photo2", "type NameInput " + name, "tap ConfirmProfile");
			Live (1f);
			return device;
		}

		// A Player process, logged in as a guest (registered with the backend).
		Remote There (string name)
		{
			// Each Player gets a prefs file of its own, so two Players never share PlayerPrefs;
			// Dispose deletes it.
			Remote remote = new Remote (Path.Combine (Path.GetTempPath (), "parchisi-" + Guid.NewGuid () + ".prefs.json"));
			remotes.Add (remote);
			remote.Do ("wait 1", "tap GuestButton", "tap Photo7", "type NameInput " + name, "tap ConfirmProfile", "wait 1");
			Assert.True (Live (30f * speed, () => remote.Log.Contains ("Posted : Registered")), "the Player did not start:\n" + remote.Log);
			return remote;
		}

		// The device's commands, each followed by half a second of frames (screens come in with an animation).
		static void Steps (Device device, params string[] commands)
		{
			foreach (string command in commands) {
				device.Do (command);
				Live (0.5f);
			}
		}

		// Runs this process's frames in real time at `speed` until `until` holds (true) or `seconds` of game time have passed;
		// `until` is asked between frames as they come (after each frame with everyFrame, for what shows only briefly).
		static bool Live (float seconds, Func<bool> until = null, bool everyFrame = false)
		{
			double end = gameTime + seconds;
			// Rebases real time on game time as it stands, so time that passed outside Live (a
			// sleep, a pause, another test) is never caught up. Example: gameTime 40 at speed 8
			// puts realStart 5 s back, so the first target is 40.
			realStart = clock.Elapsed.TotalSeconds - gameTime / speed;
			while (gameTime < end) {
				if (until != null && until ())
					return true;
				// Capped at end, though the inner loop can still pass end by less than one
				// FrameStep.
				double target = Math.Min ((clock.Elapsed.TotalSeconds - realStart) * speed, end);
				// Example at speed 8: gameTime 10 and target 13 move realStart on by 2.5 / 8 =
				// 0.3125 s, and only half a game second of frames runs before the next check.
				if (target - gameTime > 0.5) {   // fell behind (a slow moment): go on from here, as a device's frame rate drops
					realStart += (target - gameTime - 0.5) / speed;
					target = gameTime + 0.5;
				}
				while (gameTime < target) {
					Engine.Frame ();
					gameTime += Engine.FrameStep;
					if (everyFrame && until ())
						return true;
				}
				// Gives up the thread briefly so the relay, the backend and the Players' output
				// handlers get to run between batches of frames.
				Thread.Sleep (2);
			}
			// Asked once more after time runs out, so a condition that came true in the last
			// frames still counts. With no condition, running the time through is success.
			return until == null || until ();
		}

		// A Player process: commands to its standard input; what it prints is kept in Log.
		sealed class Remote : IDisposable
		{
			readonly Process process;
			readonly StringBuilder log = new StringBuilder ();
			int marks;
			public readonly string Prefs;

			public Remote (string prefs)
			{
				Prefs = prefs;
				ProcessStartInfo start = new ProcessStartInfo ("dotnet") {
					RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
				};
				start.ArgumentList.Add (Path.Combine (AppContext.BaseDirectory, "Player.dll"));
				start.ArgumentList.Add ("--speed");
				// Invariant culture so the Player always gets a '.' decimal point, whatever the
				// machine's locale.
				start.ArgumentList.Add (speed.ToString (CultureInfo.InvariantCulture));
				start.Environment ["PARCHISI_PREFS"] = prefs;
				process = Process.Start (start);
				// The handlers run on pool threads while Log is read on the test thread, hence the
				// lock. A null Data marks the end of the stream. They are attached before the
				// reads begin so no line is missed.
				process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.AppendLine (e.Data); };
				process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.AppendLine ("stderr: " + e.Data); };
				process.BeginOutputReadLine ();
				process.BeginErrorReadLine ();
			}

			public string Log {
				get { lock (log) return log.ToString (); }
			}

			// The commands in one write, so the Player runs them one after another (a tap with its own frame) before frames fall due.
			public Remote Do (params string[] commands)
			{
				process.StandardInput.Write (string.Concat (commands.Select (command => command + "\n")));
				process.StandardInput.Flush ();
				return this;
			}

			// The screens it shows now (what `show` prints), after the commands given, while this process's frames run on.
			public string Show (params string[] before)
			{
				// A fresh mark per call, so the wait below finds this call's answer and not an
				// earlier one still in the log.
				string mark = "mark" + (++marks);
				Do (before.Concat (new[] { "show", mark }).ToArray ());
				// Patience * speed game seconds is Patience real seconds at any speed, e.g. 80
				// game seconds at speed 8.
				Assert.True (Live (Patience * speed, () => Log.Contains ("> " + mark + "\n")), "the Player does not answer:\n" + Log);
				string text = Log;
				int end = text.IndexOf ("> " + mark + "\n");
				// Searched backwards from the mark, so it finds this call's own "show" even when
				// the log holds many.
				int begin = text.LastIndexOf ("> show\n", end) + "> show\n".Length;
				// Only the screen lines right after the echo count: the first line not in
				// brackets, or a [PunRPC] line, ends the answer.
				return string.Join ("\n", text.Substring (begin, end - begin).Split ('\n')
					.TakeWhile (line => line.StartsWith ("[") && !line.StartsWith ("[PunRPC]")));
			}

			// Shows until the screen satisfies `until`, for up to Patience; the last screen.
			public string ShowUntil (Func<string, bool> until)
			{
				string screen = Show ();
				// screen is assigned inside the condition so the last screen seen comes back even
				// when `until` never held.
				Live (Patience * speed, () => until (screen = Show ()));
				return screen;
			}

			// Its PlayerPrefs as kept in the file.
			public int Pref (string key)
			{
				using (JsonDocument doc = JsonDocument.Parse (File.ReadAllText (Prefs)))
					return doc.RootElement.GetProperty (key).GetInt32 ();
			}

			public void Dispose ()
			{
				try {
					if (!process.HasExited) {
						// The Player may exit between the check and the write, which makes the
						// write throw; the catch lets Dispose go on to the process and the file.
						// Without an exit within 3 s it is killed.
						process.StandardInput.WriteLine ("quit");
						process.StandardInput.Flush ();
						if (!process.WaitForExit (3000))
							process.Kill ();
					}
				} catch (Exception) {
				}
				process.Dispose ();
				// File.Delete does not throw when the file was never written.
				File.Delete (Prefs);
			}
		}

		// The Player process looks for a random match of 2 or 4 players first, so it makes the room and is its master
		// (Player1, blue); then this device joins (Player2: green in 2 players, red in 4).
		(Remote, Device, GameManager) RandomMatch (int players, bool toTheBoard = true)
		{
			Remote remote = There ("Bea");
			Device here = Here ("Ana");
			remote.Do ("tap Online", "wait 0.5", "tap Versus" + players, "wait 0.5", "tap VersusPlay", "wait 0.5", "tap RoomButton");
			// Waits until the Player is in its room, so this device's search joins that room
			// rather than making one.
			Assert.True (Live (Patience * speed, () => remote.Log.Contains ("Joined Room :1")), remote.Log);
			Steps (here, "tap Online", "tap Versus" + players, "tap VersusPlay", "tap RoomButton");
			GameManager gm = here.Get<GameManager> ("GameManager");
			if (toTheBoard) {
				Assert.True (Live (Patience * speed, () => gm.roundStarted), here.Show ());
				Assert.Contains ("[GameScreen]", remote.ShowUntil (s => s.Contains ("[GameScreen]")));
			}
			return (remote, here, gm);
		}

		// ---------------------------------------------------------------- what the game keeps and shows

		// Where each piece is, as PhotonManager sends the board: its step on the colour's path, -1 in base, -2 home.
		static string Board (GameManager gm)
		{
			StringBuilder sb = new StringBuilder ();
			// Colours not in the match are skipped: no array, an empty one, or a first piece that
			// is null (Unity's == null also holds for a destroyed object).
			foreach (PieceManager[] pieces in new[] { gm._board.bluePieces, gm._board.redPieces, gm._board.greenPieces, gm._board.yellowPieces }) {
				if (pieces == null || pieces.Length == 0 || pieces [0] == null)
					continue;
				foreach (PieceManager piece in pieces)
					sb.Append (piece.Team.ToString () [0] + (piece.GetIndex () == -1 && piece.PieceStatus == GameRules.PieceStatus.Housed ? "-2" : "" + piece.GetIndex ()) + " ");
			}
			return sb.ToString ().Trim ();
		}

		// The board this device has against the master's: it goes to the background and back at once, which asks the
		// master for its board (GameManager.OnApplicationPause -> PhotonManager.GetLatestBoard); UpdateBoard logs the answer.
		static void AssertSameBoardAsMaster (Device device, GameManager gm)
		{
			// The master's answer ends with the current turn as a number, so the same suffix is
			// added here.
			string mine = Board (gm) + " C" + (int)gm.CurrentTurn;
			// Counted before the pause so the wait only ends on an answer that came after it.
			int before = Count (device.Log.ToString (), "Update Board : ");
			device.Do ("pause", "resume");
			Assert.True (Live (Patience * speed, () => Count (device.Log.ToString (), "Update Board : ") > before), "no board came from the master");
			Assert.Equal (mine, LastBoardFromMaster (device));
		}

		static string LastBoardFromMaster (Device device)
		{
			string log = device.Log.ToString ();
			return log.Substring (log.LastIndexOf ("Update Board : ") + "Update Board : ".Length).Split ('\n') [0].Trim ();
		}

		static int Count (string text, string part)
		{
			int n = 0;
			// Searching on from i + 1 counts overlapping matches too.
			for (int i = text.IndexOf (part); i >= 0; i = text.IndexOf (part, i + 1))
				n++;
			return n;
		}

		// An object on this device's screen that answers a tap (as the host's `tap` finds it).
		static bool Tappable (string name)
		{
			GameObject go = Player.Host.Find (name);
			UIButton button = go == null ? null : go.GetComponent<UIButton> ();
			BoxCollider box = go == null ? null : go.GetComponent<BoxCollider> ();
			// A button without a BoxCollider still counts; a disabled button never does.
			return button != null && button.enabled && (box == null || box.enabled);
		}

		static string Text (Device device, string name)
		{
			return device.Get<UILabel> (name).text;
		}

		// The path `tap` takes for an object (below the UI root).
		static string PathOf (Transform t)
		{
			// Stops at the child of the root, so the path leaves the root out.
			return t.parent.parent == null ? t.name : PathOf (t.parent) + "/" + t.name;
		}

		static string Slider (int roll)
		{
			// The slider value for a roll, a little past roll / 6, written with a '.' decimal
			// point whatever the locale. Example: 5 gives 0.84333..., 1 gives 0.17666....
			return (roll / 6f + 0.01f).ToString (CultureInfo.InvariantCulture);
		}

		// Registers a player with the backend as the game's DatabaseManager.RegisterPlayer posts it.
		void Register (string name)
		{
			using (HttpClient http = new HttpClient ()) {
				FormUrlEncodedContent form = new FormUrlEncodedContent (new Dictionary<string, string> {
					["command"] = "RegisterID", ["playerid"] = Guid.NewGuid ().ToString (), ["name"] = name, ["mode"] = "Guest",
					["photoIndex"] = "4", ["wins"] = "0", ["loses"] = "0", ["gold"] = "1000", ["exp"] = "3000" });
				Assert.True (http.PostAsync ("http://127.0.0.1:" + backendPort + "/games/Ultimate_Ludo/DatabaseManager.php", form).Result.IsSuccessStatusCode);
			}
		}

		// ---------------------------------------------------------------- playing

		// One step of this device's colour, with its cheat panel on: a roll of what houses a piece, else 5 while a piece
		// is in base, else 6; then the pop-up's first die, or the most advanced piece that can move.
		static void PlayHere (Device device, string colour, PieceManager[] pieces)
		{
			if (Tappable ("Roll" + colour)) {
				PieceManager near = pieces.Where (p => p.PieceStatus == GameRules.PieceStatus.Awake && p.GetIndex () >= 65).OrderByDescending (p => p.GetIndex ()).FirstOrDefault ();
				// A piece at step 65 or later gets the roll that takes it to 71: step 68 asks for
				// 3.
				int roll = near != null ? 71 - near.GetIndex () : pieces.Any (p => p.PieceStatus == GameRules.PieceStatus.Sleep) ? 5 : 6;
				device.Do ("type Cheat" + colour + "Roll " + Slider (roll), "tap Roll" + colour);
			} else if (Tappable ("Roll1")) {
				device.Do ("tap Roll1");
			} else {
				// The most advanced of the pieces the game marks as playable. When there is none,
				// nothing is tapped and the next loop asks again.
				PieceManager piece = pieces.Where (p => p.piecePlayableIndicator.activeInHierarchy && p.pieceButton.enabled).OrderByDescending (p => p.GetIndex ()).FirstOrDefault ();
				if (piece != null)
					device.Do ("tap " + PathOf (piece.transform));
			}
		}

		// The Player process (the master, blue) and this device (green) play the match until it ends: blue brings one
		// piece out and on with its first roll (5 and 5) and then rolls ones; green plays to win (PlayHere).
		// Before each of blue's turns this device's board is checked against the master's.
		static void PlayToTheEnd (Remote remote, Device here, GameManager gm)
		{
			here.Do ("tap CheatGreenToggle");
			remote.Do ("tap CheatBlueToggle", "type CheatBlueRoll " + Slider (5));
			// checkedThisTurn limits the board check to once per blue turn and is cleared on
			// green's. outAndOn turns true on blue's second roll or once the piece at step 0 is
			// tapped, so that piece is tapped at most once.
			bool firstRoll = true, outAndOn = false, checkedThisTurn = false;
			Stopwatch watch = Stopwatch.StartNew ();
			while (!gm.GameOver) {
				// A bound in real seconds, whatever the speed.
				Assert.True (watch.Elapsed.TotalSeconds < 100, "the match does not end: " + Board (gm) + "\n" + here.Show ());
				// A tenth of a real second of frames between looks.
				Live (0.1f * speed);
				if (gm.CurrentTurn == GameRules.Team.Green) {
					checkedThisTurn = false;
					PlayHere (here, "Green", gm._board.greenPieces);
					continue;
				}
				string screen = remote.Show ();
				if (screen.Contains ("<RollBlue>")) {
					if (!checkedThisTurn)
						AssertSameBoardAsMaster (here, gm);
					checkedThisTurn = true;
					// The cheat roll is set to 1 right after the tap, so only blue's first roll
					// uses the 5 set above.
					remote.Do ("tap RollBlue", "type CheatBlueRoll " + Slider (1));
					if (!firstRoll)
						outAndOn = true;
					firstRoll = false;
				} else if (!outAndOn && gm._board.bluePieces.Any (p => p.GetIndex () == 0)) {
					remote.Do ("tap 44/Content/Piece");
					outAndOn = true;
				}
			}
		}

		// The Player process rolls for blue (what its cheat panel says) whenever it can, until `until` holds.
		static bool RemoteRollsUntil (Remote remote, Func<bool> until, float seconds)
		{
			// remote.Show runs frames itself while it waits for the Player, so a single check can
			// take a while of game time.
			return Live (seconds, () => {
				if (until ())
					return true;
				if (remote.Show ().Contains ("<RollBlue>"))
					remote.Do ("tap RollBlue");
				return false;
			});
		}

		// ---------------------------------------------------------------- a random match

		[Fact]
		public void TwoDevicesFindEachOtherAndPlayTheSameMatchToItsEnd ()
		{
			Remote remote = There ("Bea");
			Device here = Here ("Ana");
			remote.Do ("tap Online", "wait 0.5", "tap VersusPlay", "wait 0.5", "tap RoomButton");
			// A timer past 00:00 shows the Player's search is counting.
			string searching = remote.ShowUntil (s => s.Contains ("FINDING PLAYERS | 00:0") && !s.Contains ("00:00"));
			Assert.StartsWith ("[FindingMatchScreen] FINDING PLAYERS | 00:0", searching);
			Assert.Contains (" | Bea | ? | SEARCHING", searching);
			Assert.Contains ("Sharing data :- Name : Bea; onlineTag :Player1", remote.Log);

			Steps (here, "tap Online", "tap VersusPlay");
			Assert.Contains ("[SelectRoomScreen] <RoomButton>", here.Show ());
			here.Do ("tap RoomButton");
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("SETTING UP BOARD | Ana | Bea")), here.Show ());
			Assert.StartsWith ("[FindingMatchScreen] SETTING UP BOARD | Ana | Bea", here.Show ());
			// The second to join the room.
			Assert.Equal ("Player2", PhotonNetwork.player.NickName);
			Assert.Contains ("SETTING UP BOARD | Bea | Ana", remote.ShowUntil (s => s.Contains ("SETTING UP BOARD")));

			GameManager gm = here.Get<GameManager> ("GameManager");
			Assert.True (Live (Patience * speed, () => gm.roundStarted));
			// Gold after joining; winning adds 200 to make the 1100 below.
			Assert.Equal (900, PlayerPrefs.GetInt ("Gold"));
			Assert.Equal ("Bea", Text (here, "BlueBox/Holder/Name"));
			Assert.Equal ("Ana", Text (here, "GreenBox/Holder/Name"));
			Assert.False (Tappable ("RollGreen"));
			Assert.False (Tappable ("RollBlue"));
			string board = remote.ShowUntil (s => s.Contains ("[GameScreen]"));
			Assert.Contains ("<RollBlue>", board);
			Assert.Contains ("YOUR TURN", board);
			Assert.DoesNotContain ("<RollGreen>", board);

			PlayToTheEnd (remote, here, gm);
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("[GameOverScreen]")), here.Show ());
			Assert.Contains ("[GameOverScreen] CONGRATULATIONS | YOU WON 200 COINS | WINS: 1 | LOSES: 0", here.Show ());
			Assert.Equal (1100, PlayerPrefs.GetInt ("Gold"));
			Assert.Contains ("[LostGameScreen] YOU LOST | WINS: 0 | LOSES: 1", remote.ShowUntil (s => s.Contains ("[LostGameScreen]")));
			Assert.Equal (900, remote.Pref ("Gold"));
		}

		// ---------------------------------------------------------------- a room filled with bots

		[Fact]
		public void AFourPlayerRoomOfTwoIsFilledWithBotsAfter20SecondsThatTheMasterPlaysOnBothDevices ()
		{
			Register ("Cleo");
			Register ("Dani");
			Register ("Eva");
			var (remote, here, gm) = RandomMatch (4, false);
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("| Ana | Bea | ? | SEARCHING")), here.Show ());
			Assert.StartsWith ("[FindingMatchScreen] FINDING PLAYERS | 00:0", here.Show ());
			Assert.Equal ("Player2", PhotonNetwork.player.NickName);
			// Not started within 8 game seconds (one real second at speed 8), then started within
			// 30 more.
			Assert.False (Live (8f, () => gm.roundStarted));
			Assert.True (Live (30f, () => gm.roundStarted), here.Show ());
			Assert.True (gm.greenIsFake && gm.yellowIsFake);
			string green = Text (here, "GreenBox/Holder/Name"), yellow = Text (here, "YellowBox/Holder/Name");
			// The backend's players other than the master: Ana too (she is also this device's player).
			Assert.Contains (green, new[] { "Ana", "Cleo", "Dani", "Eva" });
			Assert.Contains (yellow, new[] { "Ana", "Cleo", "Dani", "Eva" });
			Assert.NotEqual (green, yellow);
			Assert.Equal ("Bea", Text (here, "BlueBox/Holder/Name"));
			Assert.Equal ("Ana", Text (here, "RedBox/Holder/Name"));
			string board = remote.ShowUntil (s => s.Contains ("[GameScreen]"));
			Assert.Contains ("| " + green + " |", board);
			Assert.Contains ("| " + yellow + " |", board);

			// A round: blue and red roll on their devices, the bots roll on the master and both boards follow.
			here.Do ("tap CheatRedToggle");
			remote.Do ("tap CheatBlueToggle", "type CheatBlueRoll " + Slider (1));
			Assert.True (RemoteRollsUntil (remote, () => Tappable ("RollRed"), Patience * speed), here.Show ());
			here.Do ("type CheatRedRoll " + Slider (1), "tap RollRed");
			// Game seconds. Red rolls ones whenever its button comes up, until the turn is back
			// with blue after the bots' turns.
			Assert.True (Live (90f, () => {
				if (Tappable ("RollRed"))
					here.Do ("tap RollRed");
				return gm.CurrentTurn == GameRules.Team.Blue;
			}), Board (gm));
			Assert.Contains ("Recieved Turn OnRollDice: Green", here.Log.ToString ());
			Assert.Contains ("Recieved Turn OnRollDice: Yellow", here.Log.ToString ());
			Assert.Contains ("<RollBlue>", remote.ShowUntil (s => s.Contains ("<RollBlue>")));
			AssertSameBoardAsMaster (here, gm);
		}

		// ---------------------------------------------------------------- no opponent: bots

		[Fact]
		public void WithNoOpponentIn20SecondsTheMatchIsAgainstBotsNamedAfterTheBackendsPlayers ()
		{
			speed = 5f;   // the backend's players are asked for at 15 s and must be there at 20 s
			// Alone on the backend: the bot is a "Guest".
			Device here = Here ("Ana");
			Steps (here, "tap Online", "tap VersusPlay", "tap RoomButton");
			Assert.Contains ("[FindingMatchScreen] FINDING PLAYERS | 00:00 | Ana | ? | SEARCHING", here.Show ());
			Assert.True (Live (30f, () => here.Show ().Contains ("[GameScreen]")), here.Show ());
			GameManager gm = here.Get<GameManager> ("GameManager");
			ScreenManager sm = here.Get<ScreenManager> ("ScreenManager");
			Assert.True (sm.fakeMultiplayer);
			Assert.False (PhotonNetwork.inRoom);
			// With two players, the opponent has whichever of blue and green this device's player
			// lacks.
			Assert.Equal (new[] { "Ana", "Guest" }, new[] { gm.PlayerTeam, gm.PlayerTeam == GameRules.Team.Blue ? GameRules.Team.Green : GameRules.Team.Blue }
				.Select (team => Text (here, team + "Box/Holder/Name")));
			Assert.Equal (900, PlayerPrefs.GetInt ("Gold"));

			// With others registered the bot takes one's name.
			Register ("Cleo");
			here = Here ("Bo");
			Steps (here, "tap Online", "tap VersusPlay", "tap RoomButton");
			// The seat shows "?" until the bot's name is chosen.
			Assert.True (Live (30f, () => Text (here, "Vs2/Seat2/Name") != "?"), here.Show ());
			string bot = Text (here, "Vs2/Seat2/Name");
			Assert.Contains (bot, new[] { "Ana", "Cleo" });
			Assert.True (Live (10f, () => here.Show ().Contains ("[GameScreen]")), here.Show ());
			gm = here.Get<GameManager> ("GameManager");
			Assert.Equal (bot, Text (here, (gm.PlayerTeam == GameRules.Team.Blue ? "Green" : "Blue") + "Box/Holder/Name"));
		}

		// ---------------------------------------------------------------- chat

		[Fact]
		public void ChatPhrasesAndEmoticonsShowOnBothDevices ()
		{
			speed = 2f;   // a phrase shows for under two seconds
			var (remote, here, gm) = RandomMatch (2);
			Assert.False (Tappable ("ChatBlue"));
			Steps (here, "tap ChatGreen");
			Assert.Contains ("[ChatScreen]", here.Show ());
			Steps (here, "tap Phrase1");
			Assert.Equal ("Good luck!", Text (here, "GreenBox/ChatBubble/Text"));
			Assert.Contains ("| Good luck! |", remote.ShowUntil (s => s.Contains ("Good luck!")));

			remote.Do ("tap ChatBlue", "wait 0.5", "tap EmoticonTab", "wait 0.2", "tap Emoticon");
			Assert.True (Live (Patience * speed, () => Player.Host.Find ("BlueBox/EmoticonBubble") != null), here.Show ());
			Assert.Equal ("Emoticon0", here.Get<UI2DSprite> ("BlueBox/EmoticonBubble/EmoticonShown").sprite2D.name);
			Assert.DoesNotContain ("[ChatScreen]", remote.ShowUntil (s => !s.Contains ("[ChatScreen]")));
		}

		// ---------------------------------------------------------------- leaving, missed turns, lost connection

		[Fact]
		public void AbandoningIsALossAndTheOpponentLeftWinsWithTheLeaversPiecesGone ()
		{
			var (remote, here, gm) = RandomMatch (2);
			remote.Do ("tap Pause", "wait 0.5");
			Assert.Contains ("[PauseOnlineScreen] <Continue> | <Abandon>", remote.ShowUntil (s => s.Contains ("PauseOnlineScreen")));
			remote.Do ("tap Abandon", "wait 1");
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("[GameOverScreen]")), here.Show ());
			Assert.Contains ("[GameOverScreen] CONGRATULATIONS | OPPONENT DISCONNECTED. YOU WON 200 COINS | WINS: 1 | LOSES: 0", here.Show ());
			// Unity's == null holds for destroyed objects, so this passes once the leaver's pieces
			// are destroyed.
			Assert.All (gm._board.bluePieces, piece => Assert.True (piece == null));
			Assert.Equal ("QUIT", Text (here, "BlueResult/Quit"));
			Assert.Equal (1100, PlayerPrefs.GetInt ("Gold"));

			string menu = remote.ShowUntil (s => s.StartsWith ("[MenuScreen]"));
			Assert.StartsWith ("[MenuScreen] Bea | ", menu);
			Assert.Contains (" | 900 | ", menu);
			Assert.Equal (1, remote.Pref ("Loses"));
		}

		[Fact]
		public void APlayerLeavingWhileMatchingMovesTheOthersUp ()
		{
			Remote first = There ("Bea");
			Remote second = There ("Cleo");
			Device here = Here ("Ana");
			first.Do ("tap Online", "wait 0.5", "tap Versus4", "wait 0.5", "tap VersusPlay", "wait 0.5", "tap RoomButton");
			Assert.True (Live (Patience * speed, () => first.Log.Contains ("Joined Room :1")), first.Log);
			second.Do ("tap Online", "wait 0.5", "tap Versus4", "wait 0.5", "tap VersusPlay", "wait 0.5", "tap RoomButton");
			Assert.True (Live (Patience * speed, () => second.Log.Contains ("Joined Room :2")), second.Log);
			Steps (here, "tap Online", "tap Versus4", "tap VersusPlay", "tap RoomButton");
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("| Ana | Bea | Cleo | ? | SEARCHING")), here.Show ());
			// Third to join; after Bea leaves, this device moves up to Player2 below.
			Assert.Equal ("Player3", PhotonNetwork.player.NickName);

			// The back key asks first; keep searching, then stop.
			first.Do ("back", "wait 0.5");
			Assert.Contains ("[LeaveMatchmakingScreen] STOP SEARCHING? | <StopSearching> | <KeepSearching>", first.ShowUntil (s => s.Contains ("LeaveMatchmakingScreen")));
			first.Do ("tap KeepSearching", "wait 0.5");
			Assert.DoesNotContain ("LeaveMatchmakingScreen", first.ShowUntil (s => !s.Contains ("LeaveMatchmakingScreen")));
			first.Do ("back", "wait 0.5", "tap StopSearching");
			// The third seat empties when the two still there move up.
			Assert.True (Live (Patience * speed, () => Text (here, "Vs4/Seat3/Name") == "?"), here.Show ());
			Assert.Contains ("| Ana | Cleo | ? | SEARCHING", here.Show ());
			Assert.Equal ("Player2", PhotonNetwork.player.NickName);
			Assert.StartsWith ("[MenuScreen] Bea", first.ShowUntil (s => s.StartsWith ("[MenuScreen]")));
		}

		[Fact]
		public void ThreeMissedTurnsTimeOut ()
		{
			speed = 20f;
			var (remote, here, gm) = RandomMatch (2);
			remote.Do ("tap CheatBlueToggle", "type CheatBlueRoll " + Slider (1));
			Stopwatch watch = Stopwatch.StartNew ();
			while (!here.Show ().Contains ("[DisconnectScreen]")) {
				// 30 real seconds, 600 game seconds at speed 20. This device never rolls for
				// green, so its turns time out.
				Assert.True (watch.Elapsed.TotalSeconds < 30, here.Show ());
				Live (0.1f * speed);
				if (gm.CurrentTurn == GameRules.Team.Blue && remote.Show ().Contains ("<RollBlue>"))
					remote.Do ("tap RollBlue");
			}
			Assert.Contains ("[DisconnectScreen] TIMED OUT | <DisconnectMenu>", here.Show ());
			Assert.Equal (1, PlayerPrefs.GetInt ("Loses"));
			Assert.Contains ("OPPONENT DISCONNECTED. YOU WON 200 COINS", remote.ShowUntil (s => s.Contains ("[GameOverScreen]")));
			// The first two missed turns were played on (the turn passed on both devices), the third put the player out;
			// the remote logged them before the leave that ended its match.
			Assert.Equal (2, System.Text.RegularExpressions.Regex.Matches (remote.Log, "Recieved Turn OnPostMove: Green .*causeOfDC : True").Count);
		}

		[Fact]
		public void TheRelayGoingAwayLosesTheConnectionOnBothDevices ()
		{
			var (remote, here, gm) = RandomMatch (2);
			PhotonServer.Relay.Stop ();
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("[DisconnectScreen]")), here.Show ());
			Assert.Contains ("[DisconnectScreen] LOST CONNECTION | <DisconnectMenu>", here.Show ());
			Assert.Equal (1, PlayerPrefs.GetInt ("Loses"));
			Assert.Contains ("[DisconnectScreen] LOST CONNECTION", remote.ShowUntil (s => s.Contains ("[DisconnectScreen]")));
			Steps (here, "tap DisconnectMenu");
			Assert.StartsWith ("[MenuScreen] Ana", here.Show ());
		}

		// ---------------------------------------------------------------- pause and resume

		[Fact]
		public void AfterAPauseUnder30SecondsTheBoardComesFromTheMasterAnd30OrMoreDisconnects ()
		{
			var (remote, here, gm) = RandomMatch (2);
			// Blue brings a piece out and on (5 and 5), then rolls ones; then it is green's turn.
			remote.Do ("tap CheatBlueToggle", "type CheatBlueRoll " + Slider (5), "tap RollBlue", "type CheatBlueRoll " + Slider (1), "wait 1.5", "tap 44/Content/Piece");
			// 20 game seconds, 2.5 real seconds at speed 8.
			Assert.True (RemoteRollsUntil (remote, () => Tappable ("RollGreen"), 20f), Board (gm));
			string board = Board (gm);
			// The other three blue pieces are still in base (-1).
			Assert.StartsWith ("B7 B-1 B-1 B-1 ", board);

			// A few seconds in the background: on resuming the board is asked of the master and put back.
			here.Do ("pause");
			// Real time while no frames run. Live's rebasing keeps these seconds from being
			// fast-forwarded afterwards.
			Thread.Sleep (2000);
			here.Do ("resume");
			Assert.Contains ("Difference found : 2", here.Log.ToString ());
			// everyFrame, because the updating screen shows only briefly.
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("[UpdatingScreen]"), true), here.Show ());
			Assert.True (Live (2f, () => !here.Show ().Contains ("[UpdatingScreen]")), here.Show ());
			Assert.Equal (board + " C" + (int)GameRules.Team.Green, LastBoardFromMaster (here));
			Assert.Equal (board, Board (gm));
			PieceManager piece = gm._board.bluePieces [0];
			// Once the board is put back, the piece sits under its tile's content again.
			Assert.Same (piece.currentTileParent.tileContentParent, piece.transform.parent);
			Assert.True (Tappable ("RollGreen"));
			Assert.DoesNotContain ("[DisconnectScreen]", here.Show ());

			// 30 seconds or more: the connection is lost; the opponent is left alone and wins.
			here.Do ("pause");
			// Just past the 30 seconds the test is about.
			Thread.Sleep (30500);
			here.Do ("resume");
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("[DisconnectScreen]")), here.Show ());
			Assert.Contains ("[DisconnectScreen] LOST CONNECTION", here.Show ());
			Assert.Equal (1, PlayerPrefs.GetInt ("Loses"));
			Assert.Contains ("OPPONENT DISCONNECTED. YOU WON 200 COINS", remote.ShowUntil (s => s.Contains ("[GameOverScreen]")));
		}

		// ---------------------------------------------------------------- offline

		[Fact]
		public void OfflineOnlineAndPlayWithFriendsGiveTheNoInternetDialog ()
		{
			Device here = Here ("Ana");
			// Process-wide, so it is cleared in finally for the tests after this one.
			Environment.SetEnvironmentVariable ("PARCHISI_OFFLINE", "1");
			try {
				foreach (string button in new[] { "Online", "PlayWithFriends" }) {
					Steps (here, "tap " + button);
					Assert.Contains ("[NoInternetScreen]", here.Show ());
					Assert.DoesNotContain ("VersusScreen", here.Show ());
					Assert.DoesNotContain ("PrivateRoomScreen", here.Show ());
					Steps (here, "back");
					Assert.StartsWith ("[MenuScreen] Ana", here.Show ());
					Assert.DoesNotContain ("NoInternetScreen", here.Show ());
				}
			} finally {
				Environment.SetEnvironmentVariable ("PARCHISI_OFFLINE", null);
			}
		}

		// ---------------------------------------------------------------- private rooms

		[Fact]
		public void APrivateRoomCodeBringsAFriendIntoTheSameMatchPlayedToItsEnd ()
		{
			Remote remote = There ("Bea");
			Device here = Here ("Ana");
			remote.Do ("tap PlayWithFriends", "wait 0.5", "tap CreateRoom", "wait 0.5");
			Assert.Contains ("[VersusScreen] <Versus2> | <Versus3> | <Versus4> | <VersusPlay> | CREATE | <VersusBack>", remote.ShowUntil (s => s.Contains ("CREATE")));
			Assert.Contains ("[WaitingForFriendScreen] CREATING ROOM", remote.Show ("tap VersusPlay"));
			string created = remote.ShowUntil (s => s.Contains ("ROOM CODE: "));
			// The code is the four characters after the label.
			string code = created.Substring (created.IndexOf ("ROOM CODE: ") + "ROOM CODE: ".Length, 4);
			Assert.Contains ("[PrivateCreateRoomScreen] ROOM CODE: " + code + " | <ShareCode> | <StartRoom>", created);
			remote.Do ("tap ShareCode", "tap StartRoom");
			Assert.True (Live (Patience * speed, () => remote.Log.Contains ("enter this Room Code " + code + ".")), remote.Log);
			Assert.Contains ("Share (Share Text): Invitation to play Parchisi Live - I want to play Parchisi Live with you!", remote.Log);
			Assert.Contains ("[WaitingForFriendScreen] WAITING FOR FRIENDS TO JOIN | <CancelWaiting>", remote.ShowUntil (s => s.Contains ("WAITING FOR")));

			Steps (here, "tap PlayWithFriends", "tap JoinRoom");
			Assert.Contains ("[PrivateJoinRoomScreen] {RoomCode} | ROOM CODE | <JoinButton>", here.Show ());
			Steps (here, "type RoomCode " + code, "tap JoinButton");
			GameManager gm = here.Get<GameManager> ("GameManager");
			Assert.True (Live (Patience * speed, () => gm.roundStarted), here.Show ());
			Assert.Equal (GameRules.Modes.PrivateOnlineMultiplayer, gm.Mode);
			Assert.Equal (code, PhotonNetwork.room.Name);
			Assert.Equal ("Bea", Text (here, "BlueBox/Holder/Name"));
			Assert.Equal ("Ana", Text (here, "GreenBox/Holder/Name"));
			Assert.Contains ("<RollBlue>", remote.ShowUntil (s => s.Contains ("[GameScreen]")));

			PlayToTheEnd (remote, here, gm);
			Assert.True (Live (Patience * speed, () => here.Show ().Contains ("[GameOverScreen]")), here.Show ());
			Assert.Contains ("[GameOverScreen] CONGRATULATIONS | YOU WON 200 COINS | WINS: 1 | LOSES: 0", here.Show ());
			Assert.Contains ("[LostGameScreen] YOU LOST | WINS: 0 | LOSES: 1", remote.ShowUntil (s => s.Contains ("[LostGameScreen]")));
		}

		[Fact]
		public void AWrongOrUntouchedRoomCodeGivesTheRoomFailedDialog ()
		{
			Device here = Here ("Ana");
			// The untouched "ROOM CODE", a code typed then cleared (the label shows "ROOM CODE" again), then a code no room has;
			// the dialog's button or the back key: the private room screen.
			foreach (var (typing, leave) in new[] { (new[] { "show" }, "tap RoomFailedOk"), (new[] { "type RoomCode 12", "type RoomCode" }, "tap RoomFailedOk"), (new[] { "type RoomCode 1234" }, "back") }) {
				Steps (here, "tap PlayWithFriends", "tap JoinRoom");
				Steps (here, typing);
				Steps (here, "tap JoinButton");
				Assert.True (Live (Patience * speed, () => here.Show ().Contains ("[RoomFailedScreen]")), here.Show ());
				Assert.Contains ("[RoomFailedScreen] ROOM NOT FOUND | <RoomFailedOk>", here.Show ());
				Assert.False (PhotonNetwork.inRoom);
				Steps (here, leave);
				Assert.Contains ("[PrivateRoomScreen] <CreateRoom> | <JoinRoom>", here.Show ());
				Assert.DoesNotContain ("RoomFailedScreen", here.Show ());
				Steps (here, "back");
				Assert.StartsWith ("[MenuScreen] Ana", here.Show ());
			}
			Assert.Contains ("Room Name : 0", here.Log.ToString ());
			Assert.Contains ("Room Name : 1234", here.Log.ToString ());

			// The back key on the versus screen of a room to create leads to the private room screen.
			Steps (here, "tap PlayWithFriends", "tap CreateRoom", "back");
			Assert.Contains ("[PrivateRoomScreen]", here.Show ());
			Assert.DoesNotContain ("VersusScreen", here.Show ());

			// While the room is made, on its code and while waiting for the friend the back key leaves it for the Menu.
			here.Do ("tap CreateRoom");
			// Only half a second before VersusPlay and none after it, so the screen is read while
			// the room is still being made; Steps would add time after the tap.
			Live (0.5f);
			here.Do ("tap VersusPlay");
			Assert.Contains ("[WaitingForFriendScreen] CREATING ROOM", here.Show ());
			Steps (here, "back");
			Assert.StartsWith ("[MenuScreen] Ana", here.Show ());
			foreach (var (then, screen) in new[] { ("show", "[PrivateCreateRoomScreen] ROOM CODE: "), ("tap StartRoom", "[WaitingForFriendScreen] WAITING FOR FRIENDS TO JOIN") }) {
				Steps (here, "tap PlayWithFriends", "tap CreateRoom", "tap VersusPlay");
				Assert.True (Live (Patience * speed, () => here.Show ().Contains ("[PrivateCreateRoomScreen] ROOM CODE: ")), here.Show ());
				Assert.True (PhotonNetwork.inRoom);
				Steps (here, then);
				Assert.Contains (screen, here.Show ());
				Steps (here, "back");
				Assert.StartsWith ("[MenuScreen] Ana", here.Show ());
				Assert.False (PhotonNetwork.inRoom);
			}
		}
	}
}
