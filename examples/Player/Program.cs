// Runs the game as a device would: frames in real time (--speed N runs N game seconds per real second),
// one command a line from standard input; what the game logs and opens is printed.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static void Main (string[] args)
		{
			float speed = 1f;
			// A --speed given last, with nothing after it, is ignored; a value float.Parse cannot
			// read throws.
			for (int i = 0; i + 1 < args.Length; i++)
				if (args [i] == "--speed")
					speed = float.Parse (args [i + 1], CultureInfo.InvariantCulture);

			BlockingCollection<string> lines = new BlockingCollection<string> ();
			Thread reader = new Thread (() => {
				string line;
				while ((line = Console.ReadLine ()) != null)
					lines.Add (line);
				lines.CompleteAdding ();
			});
			// Background, so a ReadLine still blocked on input does not keep the process alive
			// once the loop ends.
			reader.IsBackground = true;
			reader.Start ();

			Host host = new Host (Console.WriteLine);
			Stopwatch clock = Stopwatch.StartNew ();
			double gameTime = 0, waitUntil = 0;
			while (true) {
				if (gameTime < waitUntil) {
					Thread.Sleep (1);
				} else if (lines.TryTake (out string command, 5)) {
					Console.WriteLine ("> " + command);
					string[] words = command.Trim ().Split (' ', StringSplitOptions.RemoveEmptyEntries);
					// A wait lets the game run on in its own time; in the background the time passes for real.
					if (words [0] == "wait" && words.Length > 1 && !Engine.Paused)
						waitUntil = gameTime + float.Parse (words [1], CultureInfo.InvariantCulture);
					else if (!host.Do (command))
						break;
					// While paused, game time follows the clock, so resuming runs no backlog of
					// frames.
					if (Engine.Paused)
						gameTime = clock.Elapsed.TotalSeconds * speed;
				} else if (lines.IsCompleted) {
					break;
				}
				// Lines that came together run one after another: the frames that fell due meanwhile (a slow command) wait.
				while (!Engine.Paused && (gameTime < waitUntil || lines.Count == 0) && gameTime + Engine.FrameStep <= clock.Elapsed.TotalSeconds * speed) {
					// At --speed 2, one real second lets gameTime reach 2 seconds, which is 2 /
					// FrameStep frames.
					Engine.Frame ();
					gameTime += Engine.FrameStep;
				}
				if (Engine.Paused)
					gameTime = clock.Elapsed.TotalSeconds * speed;
			}
			Console.Out.Flush ();
		}
	}
}
