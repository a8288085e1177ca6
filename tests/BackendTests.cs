// The registration, the backend's random players, the update check and the ad, against the backend stand-in
// (stubs/LudoServer) started in this process.
using System;
using gartaren.eleven.ludo;
using LudoServer;
using UnityEngine;
using Xunit;

namespace ParchisiLive.Tests
{
	public class BackendTests
	{
		// The backend on a free port, the game's host names pointed at it; the settings are put back afterwards.
		sealed class Server : IDisposable
		{
			/// <summary>
			/// Each setting's value from before the test is kept so that Dispose can put it back; a
			/// kept null removes the variable again, as SetEnvironmentVariable does with null.
			/// </summary>
			readonly string hosts = Environment.GetEnvironmentVariable ("PARCHISI_HOSTS");
			readonly string photon = Environment.GetEnvironmentVariable ("PARCHISI_PHOTON");

			public Server (string version, bool down = false)
			{
				// Start is given port 0, and the port it returns is the one written into the host
				// map below.
				int port = Backend.Start (0, version);
				// With down, the backend is started and stopped at once, so the mapped port has
				// nothing listening; the WWW stub's send then throws and each request ends with
				// "Cannot connect to destination host".
				if (down)
					Backend.Stop ();
				// Both host names go to the same loopback port; the WWW stub rewrites even an
				// https address to plain http on the mapped port, so HTTPS requests reach this
				// backend too.
				Environment.SetEnvironmentVariable ("PARCHISI_HOSTS", "www.ludo-games.example=127.0.0.1:" + port + ",ludo-games.example=127.0.0.1:" + port);
				// No relay: matchmaking stays out of a room, as when nobody else is online.
				Environment.SetEnvironmentVariable ("PARCHISI_PHOTON", "127.0.0.1:1");
			}

			public void Dispose ()
			{
				// The backend is stopped before the settings are restored, so a request still
				// running cannot reach another test's server through the old map.
				Backend.Stop ();
				Environment.SetEnvironmentVariable ("PARCHISI_HOSTS", hosts);
				Environment.SetEnvironmentVariable ("PARCHISI_PHOTON", photon);
			}
		}

		static Device GuestLogin (string name, int photo)
		{
			// The photo number chosen here comes back as the photo id in the registration line and
			// in the random player's data.
			Device device = new Device ().Do ("wait 0.5", "tap GuestButton", "wait 0.5", "tap Photo" + photo, "type NameInput " + name, "tap ConfirmProfile");
			// Registration is an HTTP round trip in real time, so Until keeps the game running for
			// up to 10 s until the reply is logged.
			device.Until (() => device.Log.ToString ().Contains ("Posted : Registered"));
			return device;
		}

		[Fact]
		public void GuestLoginIsKeptByTheBackendAndAnotherDeviceGetsItAsARandomPlayer ()
		{
			using (new Server ("1.1")) {
				Device ana = GuestLogin ("Ana", 3);
				Assert.StartsWith ("[MenuScreen] Ana | LEVEL 1 | 1,000", ana.Show ());
				Assert.Contains ("Registering : Ana " + PlayerPrefs.GetString ("PlayerID") + " Guest 3 0 0 1000 1000", ana.Log.ToString ());
				// PlayerPrefs reads the file of the Device made last, so Ana's id is read here,
				// before Ben's Device points PARCHISI_PREFS at its own file.
				string anaId = PlayerPrefs.GetString ("PlayerID");

				Device ben = GuestLogin ("Ben", 5);
				ben.Do ("tap Online", "wait 1", "tap VersusPlay", "wait 1", "tap RoomButton", "wait 15.5");
				Assert.StartsWith ("[FindingMatchScreen] FINDING PLAYERS", ben.Show ());
				DatabaseManager database = ben.Get<DatabaseManager> ("DatabaseManager");
				// Until polls until the random-player reply has filled fakePlayerID.
				ben.Until (() => database.fakePlayerID != null && database.fakePlayerID.Length > 0);
				// Ana is the only other player this backend knows, so the random player is her,
				// with the values registered above: Guest, photo 3 and level 1.
				Assert.Equal (new[] { anaId }, database.fakePlayerID);
				Assert.Equal (new[] { "Ana" }, database.fakePlayerNames);
				Assert.Equal (new[] { "Guest" }, database.fakePlayerModes);
				Assert.Equal (new[] { 3 }, database.fakePlayerPhotoID);
				Assert.Equal (new[] { 1 }, database.fakePlayerLevels);
				// The player's id and stats go to the backend over HTTPS only.
				Assert.Contains ("https://www.ludo-games.example/games/Ultimate_Ludo/DatabaseManager.php", WWW.Asked);
				Assert.DoesNotContain (WWW.Asked, url => url.StartsWith ("http://www.ludo-games.example/games/Ultimate_Ludo/DatabaseManager.php"));
			}
		}

		[Fact]
		public void UpdatePromptComesOnlyWhenTheBackendsVersionDiffers ()
		{
			using (new Server ("1.1")) {
				Device device = new Device ();
				DatabaseManager database = device.Get<DatabaseManager> ("DatabaseManager");
				// Application.version is "1.1" unless PARCHISI_VERSION is set. Waiting for the
				// backend's code to arrive and then one more second shows that a matching version
				// brings no prompt.
				device.Until (() => database.ServerCode == "1.1");
				device.Do ("wait 1");
				Assert.DoesNotContain ("UpdateAppScreen", device.Show ());
			}
			using (new Server ("1.2")) {
				Device device = new Device ();
				// With the backend at "1.2" and the game at "1.1", the prompt appears once the
				// reply is in.
				device.Until (() => device.Show ().Contains ("[UpdateAppScreen] A NEW VERSION IS AVAILABLE | <UpdateNow> | <UpdateLater>"));
				device.Do ("tap UpdateNow");
				Assert.Contains ("OpenURL: https://play.google.com/store/apps/details?id=ludo.star.king", device.Log.ToString ());
				device.Do ("tap UpdateLater", "wait 1");
				Assert.Equal ("[LoginScreen] <GuestButton> | <FacebookButton>", device.Show ());
			}
		}

		[Fact]
		public void AdPhotoFromTheBackendShowsOnTheMenuWithItsBorderAndOpensItsLink ()
		{
			using (new Server ("1.1")) {
				Device device = GuestLogin ("Ana", 3);
				device.Until (() => device.Show ().Contains ("<AdPhoto>"));
				UI2DSprite photo = device.Get<UI2DSprite> ("AdPhoto");
				// The WWW stub names a texture after its address and takes the width from the PNG
				// header, so this shows that the image came from the backend's ad.png.
				Assert.Equal ("http://www.ludo-games.example/games/Ultimate_Ludo/ad.png", photo.sprite2D.texture.name);
				Assert.Equal (64, photo.sprite2D.texture.width);
				float blue = device.Get<UI2DSprite> ("AdBlueBorder").fillAmount, green = device.Get<UI2DSprite> ("AdGreenBorder").fillAmount;
				// The fill amounts are read 0.2 game seconds apart, so the borders are seen to
				// move in opposite directions.
				device.Do ("wait 0.2");
				Assert.True (device.Get<UI2DSprite> ("AdBlueBorder").fillAmount < blue, "the blue border does not run down");
				Assert.True (device.Get<UI2DSprite> ("AdGreenBorder").fillAmount > green, "the green border does not fill up");

				device.Do ("tap AdPhoto");
				Assert.Contains ("OpenURL: https://play.google.com/store/apps/details?id=com.example.othergame", device.Log.ToString ());
			}
		}

		[Fact]
		public void WithTheBackendDownTheGameGoesOn ()
		{
			// The version differs here, but with no reply from the backend the menu below shows no
			// update prompt.
			using (new Server ("1.2", down: true)) {
				Device device = new Device ().Do ("wait 0.5", "tap GuestButton", "wait 0.5", "tap Photo3", "type NameInput Ana", "tap ConfirmProfile");
				// Splitting on the message gives one more piece than there are matches, so more
				// than 4 pieces means at least 4 failed requests have been logged.
				device.Until (() => device.Log.ToString ().Split ("www : Cannot connect to destination host").Length > 4);
				device.Do ("wait 1");
				Assert.Equal ("[MenuScreen] Ana | LEVEL 1 | 1,000 | <EditProfile> | <SinglePlayer> | <Online> | <PassAndPlay> | <PlayWithFriends> | <Settings> | <Share> | <VideoReward>", device.Show ());
				Assert.Equal ("Guest", PlayerPrefs.GetString ("Login"));

				device.Do ("tap SinglePlayer", "wait 1", "tap VersusPlay", "wait 1", "tap TeamBlue", "wait 1");
				Assert.StartsWith ("[GameScreen]", device.Show ());
			}
		}
	}
}
