/*
 * Starts the app on fresh Device instances and checks start-up: the four move paths read from
 * resource text files, the login screen and a single notification scheduled on first start, and
 * the pause and resume log lines. The path test rewrites blueMoves.txt on disk and then puts the
 * saved text back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.SimpleAndroidNotifications;
using gartaren.eleven.ludo;
using Xunit;

namespace ParchisiLive.Tests
{
	public class StartTests
	{
		[Fact]
		public void MovesHandlerLoadsTheFourPathsFromResources ()
		{
			MovesHandler moves = new Device ().Get<MovesHandler> ("MovesHandler");
			foreach (List<int> path in new[] { moves.blueMoves, moves.redMoves, moves.greenMoves, moves.yellowMoves }) {
				// Each colour's path must hold 72 entries with -1 in its final slot.
				Assert.Equal (72, path.Count);
				Assert.Equal (-1, path [71]);
			}
			Assert.Equal (new[] { 44, 60, 75, 11 }, new[] { moves.blueMoves [0], moves.redMoves [0], moves.greenMoves [0], moves.yellowMoves [0] });
			Assert.Equal (39, moves.blueMoves [70]);

			// A path saved with Windows line ends, blank lines and a line end at its end reads the same.
			List<int> blue = new List<int> (moves.blueMoves);
			string file = Path.Combine (AppContext.BaseDirectory, "Resources", "blueMoves.txt"), text = File.ReadAllText (file);
			try {
				// Every \n becomes \r\n\r\n, a Windows line end plus a blank line, and one more
				// \r\n is appended before a fresh Device reloads the file.
				File.WriteAllText (file, text.Replace ("\n", "\r\n\r\n") + "\r\n");
				Assert.Equal (blue, new Device ().Get<MovesHandler> ("MovesHandler").blueMoves);
			} finally {
				// Writes the saved text back even when the assertion throws, so later reads see
				// the unchanged path.
				File.WriteAllText (file, text);
			}
		}

		[Fact]
		public void FirstStartShowsLoginAndSchedulesTheNotificationForADay ()
		{
			Device device = new Device ().Do ("wait 1");
			Assert.StartsWith ("[LoginScreen] <GuestButton> | <FacebookButton>", device.Show ());
			// Assert.Single fails unless start-up scheduled exactly one notification.
			NotificationParams scheduled = Assert.Single (NotificationManager.Scheduled);
			Assert.Equal (TimeSpan.FromHours (24), scheduled.Delay);
			Assert.Contains ("friends are waiting", scheduled.Message);

			// Pressing back on the login screen leaves that screen showing.
			device.Do ("back", "wait 1");
			Assert.StartsWith ("[LoginScreen]", device.Show ());
		}

		[Fact]
		public void PauseAndResumeReachTheGame ()
		{
			Device device = new Device ().Do ("wait 1", "pause", "resume");
			Assert.Contains ("mPauseTime Saved", device.Log.ToString ());
			Assert.Contains ("mPauseTime Resumed", device.Log.ToString ());
		}
	}
}
