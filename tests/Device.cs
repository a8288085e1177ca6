// A device for the tests: the Player's host in this process, with its own prefs file, driven by the Player's commands.
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Text;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace ParchisiLive.Tests
{
	/// <summary>
	/// Environment variables and PlayerPrefs are process-wide, which is why test parallelization is
	/// turned off for the assembly.
	/// </summary>
	public class Device
	{
		public readonly StringBuilder Log = new StringBuilder ();
		public readonly Host Host;
		public readonly string Prefs;

		public Device (string prefs = null)
		{
			// A fresh prefs file per device unless one is passed. A new Device on an old path is a
			// later start on the same data.
			Prefs = prefs ?? Path.Combine (Path.GetTempPath (), "parchisi-" + Guid.NewGuid () + ".prefs.json");
			// Process-wide: the device made last decides which prefs file is in use.
			Environment.SetEnvironmentVariable ("PARCHISI_PREFS", Prefs);
			Host = new Host (line => Log.AppendLine (line));
		}

		public Device Do (params string[] commands)
		{
			foreach (string command in commands)
				Host.Do (command);
			return this;
		}

		// The game runs on while replies come in real time (10 s at most).
		public void Until (Func<bool> done)
		{
			Stopwatch clock = Stopwatch.StartNew ();
			while (!done ()) {
				// Fails with the log and the screen once 10 real seconds have passed.
				Assert.True (clock.Elapsed.TotalSeconds < 10, "timed out; log:\n" + Log + "\nscreen:\n" + Show ());
				Do ("wait 0.05");
				// Each round moves game time by 0.05 s and lets 5 ms of real time pass for
				// replies.
				Thread.Sleep (5);
			}
		}

		public string Show ()
		{
			return Host.Show ();
		}

		public T Get<T> (string name) where T : Component
		{
			GameObject go = Host.Find (name);
			Assert.True (go != null, name + " is not on screen:\n" + Show ());
			return go.GetComponent<T> ();
		}
	}
}
