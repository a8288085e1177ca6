// Facebook login through the sign-in stand-in (PARCHISI_FB_ACCOUNT), registered with the backend stand-in started in this process; Share.
using System;
using System.IO;
using System.Net.Http;
using LudoServer;
using UnityEngine;
using Xunit;

namespace ParchisiLive.Tests
{
	public class FacebookTests
	{
		// The backend on a free port and the device's settings; all put back afterwards.
		sealed class Setting : IDisposable
		{
			/// <summary>
			/// names and kept are parallel arrays: kept[i] holds the value names[i] had before the
			/// test, and Dispose writes it back (a null value removes the variable).
			/// </summary>
			readonly string[] names = { "PARCHISI_HOSTS", "PARCHISI_FB_ACCOUNT", "PARCHISI_OFFLINE" };
			readonly string[] kept;
			/// <summary>
			/// The port is public so that a test can query the backend directly, without going
			/// through the game.
			/// </summary>
			public readonly int Port;

			public Setting (string account, bool offline = false)
			{
				kept = Array.ConvertAll (names, Environment.GetEnvironmentVariable);
				Port = Backend.Start (0, "1.1");
				Environment.SetEnvironmentVariable ("PARCHISI_HOSTS", "www.ludo-games.example=127.0.0.1:" + Port + ",ludo-games.example=127.0.0.1:" + Port);
				Environment.SetEnvironmentVariable ("PARCHISI_FB_ACCOUNT", account);
				// A null value removes the variable, so the Application stub reports the network
				// as reachable; "1" makes it NotReachable.
				Environment.SetEnvironmentVariable ("PARCHISI_OFFLINE", offline ? "1" : null);
			}

			public void Dispose ()
			{
				Backend.Stop ();
				for (int i = 0; i < names.Length; i++)
					Environment.SetEnvironmentVariable (names [i], kept [i]);
			}
		}

		[Fact]
		public void FacebookLoginShowsTheAccountOnTheMenuRegistersItAndIsKeptForTheNextStart ()
		{
			using (Setting setting = new Setting ("1001:Ana")) {
				Device device = new Device ().Do ("wait 0.5", "tap FacebookButton");
				Assert.Contains ("Facebook login: Ana (1001)", device.Log.ToString ());
				// graph.facebook.com is not in the host map, so the WWW stub's MapUrl gives null
				// and the picture request fails at once, while login still reaches the menu.
				Assert.Contains ("www : Cannot resolve destination host", device.Log.ToString ());	// the picture from graph.facebook.com
				Assert.StartsWith ("[MenuScreen] Ana | LEVEL 1 | 1,000 |", device.Show ());
				device.Until (() => device.Log.ToString ().Contains ("Posted : Registered"));
				Assert.Contains ("Registering : Ana 1001 Facebook 0 0 0 1000 1000", device.Log.ToString ());
				// A plain GET straight to the loopback port shows what the backend stored. Asking
				// for a random player on behalf of another id returns Ana's record, with the
				// Facebook id 1001 as playerid.
				using (HttpClient http = new HttpClient ())
				using (HttpResponseMessage answer = http.Send (new HttpRequestMessage (HttpMethod.Get, "http://127.0.0.1:" + setting.Port + "/games/Ultimate_Ludo/DatabaseManager.php?command=GetRandomID&playerid=someone"))) {
					string kept = new StreamReader (answer.Content.ReadAsStream ()).ReadToEnd ();
					Assert.Contains ("{\"name\":\"Ana\",\"mode\":\"Facebook\",\"exp\":\"1000\",\"photoID\":\"0\",\"playerid\":\"1001\"}", kept);
				}

				// A second Device on the same prefs file stands for the next start of the app,
				// which goes straight to the menu with no taps.
				Device later = new Device (device.Prefs).Do ("wait 0.5");
				Assert.StartsWith ("[MenuScreen] Ana | Level 1 | 1,000 |", later.Show ());
				// PlayerPrefs now reads that shared file, since the last Device points
				// PARCHISI_PREFS at it.
				Assert.Equal ("Facebook", PlayerPrefs.GetString ("Login"));
			}
		}

		[Fact]
		public void WithoutAnAccountOrOfflineTheLoginScreenStays ()
		{
			using (new Setting (null)) {
				Device device = new Device ().Do ("wait 0.5", "tap FacebookButton", "wait 1");
				Assert.Contains ("Facebook login cancelled", device.Log.ToString ());
				Assert.Equal ("[LoginScreen] <GuestButton> | <FacebookButton>", device.Show ());
				// With no account the login is cancelled and no Login value is written, so
				// GetString gives its empty default.
				Assert.Equal (string.Empty, PlayerPrefs.GetString ("Login"));
			}
			using (new Setting ("1001:Ana", offline: true)) {
				Device device = new Device ().Do ("wait 0.5", "tap FacebookButton", "wait 1");
				// Offline, the no-internet screen covers the login screen, and no Facebook login
				// line is logged at all.
				Assert.Equal ("[LoginScreen] <GuestButton> | <FacebookButton>\n[Backdrop] \n[NoInternetScreen] NO INTERNET CONNECTION", device.Show ());
				Assert.DoesNotContain ("Facebook login", device.Log.ToString ());
			}
		}

		[Fact]
		public void ShareFromTheMenuPostsTheGamesLinkBeforeAndAfterInit ()
		{
			using (new Setting (null)) {
				// Confirming without choosing a photo or typing a name is enough to reach the
				// menu.
				Device device = new Device ().Do ("wait 0.5", "tap GuestButton", "wait 0.5", "tap ConfirmProfile", "wait 0.5");
				Assert.StartsWith ("[MenuScreen]", device.Show ());
				device.Do ("tap Share", "wait 0.5", "tap Share", "wait 0.5");
				string[] shares = Array.FindAll (device.Log.ToString ().Split ('\n'), line => line.StartsWith ("Facebook share: "));
				Assert.Equal (2, shares.Length);
				// IndexOf gives -1 when a line is missing, which fails the lower bound of 0. The
				// first "IsShare called" must come before the first "Share link called".
				Assert.InRange (device.Log.ToString ().IndexOf ("IsShare called"), 0, device.Log.ToString ().IndexOf ("Share link called"));	// through init, then at once
				Assert.All (shares, line => Assert.StartsWith ("Facebook share: Parchisi Live https://fb.me/your-app-link - Hey, want to join me playing this game?", line));
				Assert.StartsWith ("[MenuScreen]", device.Show ());
			}
		}
	}
}
