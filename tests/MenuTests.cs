// The login, a later start, the Menu and its dialogs, the back key and the menu's components, played from the Player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using gartaren.eleven.ludo;
using UnityEngine;
using Xunit;

namespace ParchisiLive.Tests
{
	/// <summary>
	/// Each test drives a Device with text commands (tap, type, wait, back, resume) and then checks
	/// the visible screens, the label texts, the Device log and the global PlayerPrefs.
	/// </summary>
	public class MenuTests
	{
		// A first start that logs in as a guest with a photo and a typed name.
		static Device LoggedIn (string name, int photo, string prefs = null)
		{
			// The commands run in order, and each wait gives the screen that follows its second of
			// frames. The device that comes back has already passed the login and profile screens.
			return new Device (prefs).Do ("wait 1", "tap GuestButton", "tap Photo" + photo, "type NameInput " + name, "tap ConfirmProfile", "wait 1");
		}

		// The screens a player sees: active under the UI root and not faded out.
		static string Screens ()
		{
			List<string> names = new List<string> ();
			// Only the root named "UI Root" is searched, and only its direct children count as
			// screens.
			foreach (GameObject root in Engine.Roots) {
				if (root.name != "UI Root")
					continue;
				for (int i = 0; i < root.transform.childCount; i++) {
					Transform screen = root.transform.GetChild (i);
					UI2DSprite sprite = screen.GetComponent<UI2DSprite> ();
					// A screen that is still active but whose UI2DSprite has faded to alpha 0 is
					// left out. A screen with no UI2DSprite counts as soon as it is active in the
					// hierarchy.
					if (screen.gameObject.activeInHierarchy && (sprite == null || sprite.alpha > 0f))
						names.Add (screen.name);
				}
			}
			// The names are joined in hierarchy order, and the result is an empty string when no
			// screen is on show.
			return string.Join (",", names);
		}

		// The screens on show, in any order.
		static void AssertScreens (string expected)
		{
			// Both lists are sorted so the hierarchy order doesn't matter. Duplicate names are
			// kept, so a screen shown twice fails against one expected entry.
			Assert.Equal (expected.Split (',').OrderBy (n => n), Screens ().Split (',').OrderBy (n => n));
		}

		static string Gold (int gold)
		{
			// The n0 format adds group separators and drops decimals in the current culture, so
			// 1500 becomes "1,500" under en-US.
			return string.Format ("{0:n0}", gold);
		}

		static string Text (Device device, string name)
		{
			return device.Get<UILabel> (name).text;
		}

		/// <summary>
		/// Only MenuScreen may be on show. The level text is compared exactly, so callers pass
		/// "LEVEL 1" right after the profile screen and "Level 1" on a later start.
		/// </summary>
		static void AssertMenu (Device device, string name, string level, int gold)
		{
			AssertScreens ("MenuScreen");
			Assert.Equal (name, Text (device, "MenuScreen/Name"));
			Assert.Equal (level, Text (device, "MenuScreen/Level"));
			Assert.Equal (Gold (gold), Text (device, "MenuScreen/Gold"));
		}

		[Fact]
		public void GuestLoginShowsTheNamePhotoLevelOneAndTheStartingGold ()
		{
			// The two cases cover a name with a space and two different photo indices.
			foreach (var (name, photo) in new[] { ("Ana Maria", 5), ("Bea", 17) }) {
				Device device = LoggedIn (name, photo);
				AssertMenu (device, name, "LEVEL 1", 1000);
				Assert.Equal ("Avatar" + photo, device.Get<UI2DSprite> ("MenuScreen/Photo").sprite2D.name);
				Assert.Equal ("Guest", PlayerPrefs.GetString ("Login"));
				Assert.Equal (name, PlayerPrefs.GetString ("PlayerName"));
				Assert.Equal (photo, PlayerPrefs.GetInt ("PhotoID"));
				Assert.True (Guid.TryParse (PlayerPrefs.GetString ("PlayerID"), out _));
				// The registration line carries the name, the generated PlayerID, the login mode,
				// the photo and the fixed starting stat fields.
				Assert.Contains ("Registering : " + name + " " + PlayerPrefs.GetString ("PlayerID") + " Guest " + photo + " 0 0 1000 1000",
					device.Log.ToString ());
			}
		}

		[Fact]
		public void ALaterStartOpensTheMenuWithTheNameLevelAndGold ()
		{
			// The prefs of a finished login are reused, so this second Device starts past the
			// login screens.
			string prefs = LoggedIn ("Ana", 3).Prefs;
			Device device = new Device (prefs).Do ("wait 1");
			AssertMenu (device, "Ana", "Level 1", 1000);
			Assert.Equal ("Avatar3", device.Get<UI2DSprite> ("MenuScreen/Photo").sprite2D.name);
			Assert.Contains ("WATCH VIDEO", device.Show ());
		}

		[Fact]
		public void ADayLaterTheDailyGiftCountsUpAndAddsToTheGold ()
		{
			string prefs = LoggedIn ("Ana", 3).Prefs;
			PlayerPrefs.SetString ("PlayDate", Convert.ToString (DateTime.Now.AddDays (-2)));
			Device device = new Device (prefs).Do ("wait 1.2");
			AssertScreens ("MenuScreen,Backdrop,DailyBonusScreen");
			// The gift is already in the gold label, 1000 + 500, while the dialog is still
			// counting.
			Assert.Equal (Gold (1500), Text (device, "MenuScreen/Gold"));
			int counted = int.Parse (Text (device, "DailyBonusScreen/Dialog/Reward"));
			// At 1.2 seconds the reward label is partway through its count, somewhere from 1 to
			// 490.
			Assert.InRange (counted, 1, 490);
			device.Do ("wait 2");
			Assert.Equal ("500", Text (device, "DailyBonusScreen/Dialog/Reward"));
			// Collecting the gift rewrites PlayDate to today, which is what blocks a second gift
			// later in this test.
			Assert.Equal (DateTime.Now.Date, Convert.ToDateTime (PlayerPrefs.GetString ("PlayDate")).Date);

			device.Do ("tap CollectGift", "wait 1");
			AssertMenu (device, "Ana", "Level 1", 1500);
			Assert.Equal (1500, PlayerPrefs.GetInt ("Gold"));

			// The same day again: no second gift.
			new Device (prefs).Do ("wait 1");
			AssertScreens ("MenuScreen");
			Assert.Equal (1500, PlayerPrefs.GetInt ("Gold"));
		}

		[Fact]
		public void AWatchedVideoGivesTheVideoReward ()
		{
			// After the rewarded video plays to the end, 250 is added to the gold at once, 1000
			// becomes 1250, and the dialog counts up to it.
			Device device = LoggedIn ("Ana", 3).Do ("tap VideoReward");
			Assert.Contains ("Ad: rewarded video played to the end", device.Log.ToString ());
			AssertScreens ("MenuScreen,Backdrop,RewardScreen");
			Assert.Equal (Gold (1250), Text (device, "MenuScreen/Gold"));
			device.Do ("wait 3");
			Assert.Equal ("250", Text (device, "RewardScreen/Dialog/Reward"));
			device.Do ("tap CollectReward", "wait 1");
			AssertMenu (device, "Ana", "LEVEL 1", 1250);
			Assert.Equal (1250, PlayerPrefs.GetInt ("Gold"));
		}

		[Fact]
		public void ProfileEditComesFilledInAndKeepsTheStats ()
		{
			// The prefs are written by hand to a fresh temp file, with PlayDate set to now so that
			// no daily gift dialog gets in the way.
			string prefs = Path.Combine (Path.GetTempPath (), "parchisi-" + Guid.NewGuid () + ".prefs.json");
			string id = Guid.NewGuid ().ToString ();
			File.WriteAllText (prefs, "{\"Login\":\"Guest\",\"PlayerID\":\"" + id + "\",\"PlayerName\":\"Ana\",\"PhotoID\":4,\"Level\":1," +
				"\"Wins\":3,\"Loses\":2,\"Gold\":4321,\"Experience\":2500,\"PlayDate\":\"" + Convert.ToString (DateTime.Now) + "\"}");
			Device device = new Device (prefs).Do ("wait 1");
			// The menu shows "Level 2" even though the file's Level key is 1.
			AssertMenu (device, "Ana", "Level 2", 4321);

			device.Do ("tap EditProfile", "wait 1");
			AssertScreens ("ProfileScreen");
			Assert.Equal ("Ana", Text (device, "NameInput/Label"));
			Assert.Equal ("Avatar4", device.Get<UI2DSprite> ("ProfilePhoto").sprite2D.name);

			device.Do ("tap Photo7", "type NameInput Bea", "tap ConfirmProfile", "wait 1");
			AssertMenu (device, "Bea", "LEVEL 2", 4321);
			Assert.Equal ("Avatar7", device.Get<UI2DSprite> ("MenuScreen/Photo").sprite2D.name);
			// After the edit only the name and the photo change. The id, wins, loses, gold and
			// experience stay as they were written.
			Assert.Equal (new object[] { id, "Bea", 7, 3, 2, 4321, 2500 }, new object[] { PlayerPrefs.GetString ("PlayerID"),
				PlayerPrefs.GetString ("PlayerName"), PlayerPrefs.GetInt ("PhotoID"), PlayerPrefs.GetInt ("Wins"), PlayerPrefs.GetInt ("Loses"),
				PlayerPrefs.GetInt ("Gold"), PlayerPrefs.GetInt ("Experience") });
		}

		[Fact]
		public void SettingsOpenTheRulesAndThePages ()
		{
			// The name contains a space so that the mail body checks its encoding as %20.
			Device device = LoggedIn ("Ana Maria", 3).Do ("tap Settings", "wait 1");
			AssertScreens ("MenuScreen,Backdrop,SettingsScreen");
			// Rules replaces Settings over the backdrop, and back returns to Settings rather than
			// to the Menu.
			device.Do ("tap Rules");
			AssertScreens ("MenuScreen,Backdrop,RulesScreen");
			device.Do ("back");
			AssertScreens ("MenuScreen,Backdrop,SettingsScreen");

			// The log is cleared so that only these five taps leave OpenURL lines, which are
			// compared in order.
			device.Log.Clear ();
			device.Do ("tap SupportMail", "tap PrivacyPolicy", "tap LikePage", "tap RateApp", "tap MoreGames");
			Assert.Equal (new[] {
				"OpenURL: mailto:support%40studio.example?subject=Ludo%20Stars%20Support&body=Hi%2C%0A%20Player%20name%3A%20Ana%20Maria",
				"OpenURL: http://studio.example/privacy-policy/",
				"OpenURL: https://www.facebook.com/ExampleGamesPage/",
				"OpenURL: https://play.google.com/store/apps/details?id=parcheesi.live.star&hl=en",
				"OpenURL: https://play.google.com/store/apps/dev?id=DEVELOPER_ID&hl=en"
			}, device.Log.ToString ().Split ('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
				.Where (line => line.StartsWith ("OpenURL")));

			device.Do ("back", "wait 1");
			AssertScreens ("MenuScreen");
			Assert.Contains ("WATCH VIDEO", device.Show ());
		}

		[Fact]
		public void OfflineTheLikeRateAndMoreGamesPagesGiveTheNoInternetDialog ()
		{
			Device device = LoggedIn ("Ana", 3);
			// Offline mode is switched on only after the login. The finally block clears it so
			// that later tests run online.
			Environment.SetEnvironmentVariable ("PARCHISI_OFFLINE", "1");
			try {
				foreach (string page in new[] { "LikePage", "RateApp", "MoreGames" }) {
					device.Do ("tap Settings", "wait 1", "tap " + page, "wait 1");
					AssertScreens ("MenuScreen,Backdrop,NoInternetScreen");
					// Back on the dialog goes straight to the Menu, so each page reopens Settings
					// first.
					device.Do ("back", "wait 1");
					AssertScreens ("MenuScreen");
				}
				Assert.DoesNotContain ("OpenURL", device.Log.ToString ());
				// Back on the bare Menu brings up the exit dialog.
				device.Do ("back", "wait 1");
				AssertScreens ("MenuScreen,Backdrop,ExitScreen");
			} finally {
				Environment.SetEnvironmentVariable ("PARCHISI_OFFLINE", null);
			}
		}

		[Fact]
		public void TheBackKeyLeavesEachMenuScreenAndExitsToTheBackground ()
		{
			// Back on the profile screen keeps it open. Confirming without a typed name then gives
			// "Guest".
			Device device = new Device ().Do ("wait 1", "tap GuestButton", "back", "wait 1");
			AssertScreens ("ProfileScreen");
			device.Do ("tap ConfirmProfile", "wait 1");
			AssertMenu (device, "Guest", "LEVEL 1", 1000);

			// Each walk alternates a command with the screen expected over the backdrop. A final
			// command with no screen after it must leave only MenuScreen. For example, the first
			// walk's last "back" at index 6 has no index 7, so the check is for MenuScreen.
			string[][] walks = {
				new[] { "tap SinglePlayer", "VersusScreen", "tap VersusPlay", "SelectTeamScreen", "back", "VersusScreen", "back" },
				new[] { "tap PassAndPlay", "PassAndPlayScreen", "back" },
				new[] { "tap Online", "VersusScreen", "tap VersusPlay", "SelectRoomScreen", "back", "VersusScreen", "back" },
				new[] { "tap PlayWithFriends", "PrivateRoomScreen", "tap JoinRoom", "PrivateJoinRoomScreen", "back", "PrivateRoomScreen", "back" },
				new[] { "tap VideoReward", "RewardScreen", "back" },
			};
			foreach (string[] walk in walks) {
				for (int i = 0; i < walk.Length; i += 2) {
					device.Do (walk [i], "wait 1");
					AssertScreens (i + 1 < walk.Length ? "MenuScreen,Backdrop," + walk [i + 1] : "MenuScreen");
				}
			}

			device.Do ("tap EditProfile", "wait 1", "back", "wait 1");
			AssertScreens ("MenuScreen");

			// The log is cleared so that the native ad lines checked below come from this exit
			// dialog.
			device.Log.Clear ();
			device.Do ("back", "wait 1");
			AssertScreens ("MenuScreen,Backdrop,ExitScreen");
			Assert.Contains ("Ad: native ad shown", device.Log.ToString ());
			device.Do ("back", "wait 1");
			AssertScreens ("MenuScreen");
			Assert.Contains ("Ad: native ad hidden", device.Log.ToString ());

			// ExitYes sends the app to the background and pauses the engine, and the Menu stays
			// underneath.
			device.Do ("back", "wait 1", "tap ExitYes");
			Assert.Contains ("moveTaskToBack(True)", device.Log.ToString ());
			Assert.Contains ("mPauseTime Saved", device.Log.ToString ());
			Assert.True (Engine.Paused);
			AssertScreens ("MenuScreen");
			// The device is resumed so that it isn't left paused.
			device.Do ("resume");
		}

		[Fact]
		public void StatsAreKeptInThePrefsAcrossStarts ()
		{
			Device device = LoggedIn ("Ana", 3);
			StatsManager stats = device.Get<StatsManager> ("StatsManager");
			// The stats are changed directly through StatsManager, and the gold label is checked
			// at once with no frames in between.
			Assert.Equal (100, stats.SingleplayerWin (1));
			Assert.Equal (0, stats.MultiplayerLose ());
			stats.DeductCoins (1);
			Assert.Equal (2500, stats.MultiplayerWin (2, 2));
			Assert.Equal (Gold (3100), Text (device, "MenuScreen/Gold"));

			Device later = new Device (device.Prefs).Do ("wait 1");
			stats = later.Get<StatsManager> ("StatsManager");
			// A later start reads these same values back from the prefs. With 1225 experience the
			// level is still 1.
			Assert.Equal (new[] { 2, 1, 3100, 1225 }, new[] { stats.wins, stats.loses, stats.gold, stats.experience });
			AssertMenu (later, "Ana", "Level 1", 3100);
		}

		[Fact]
		public void TheRewardSettingsAndRotationComponentsPlay ()
		{
			Device device = LoggedIn ("Ana", 3).Do ("tap VideoReward");
			RewardAnimation reward = device.Get<RewardAnimation> ("RewardScreen");
			// The reward dialog starts above the screen, with the gold icon at zero scale and the
			// back button hidden.
			Assert.True (reward.dialogBoxTrans.localPosition.y > 1000f);
			Near (Vector3.zero, reward.goldIcon.transform.localScale);
			Assert.False (reward.backButton.activeSelf);
			device.Do ("wait 1.2");
			Assert.InRange (int.Parse (reward.rewardLabel.text), 1, 240);
			float before = Angle (reward.glowGroup.transform);
			device.Do ("wait 0.5");
			// Half a second turns the glow by about 30 degrees, which is close to 60 degrees a
			// second.
			Assert.InRange (Angle (reward.glowGroup.transform) - before, 29f, 31f);
			device.Do ("wait 1");
			Near (Vector3.zero, reward.dialogBoxTrans.localPosition);
			Near (new Vector3 (1f, 1f, 1f), reward.goldIcon.transform.localScale);
			Near (new Vector3 (0.6f, 0.6f, 1f), reward.getItButton.transform.localScale);
			Assert.Equal ("250", reward.rewardLabel.text);

			device.Do ("tap CollectReward", "wait 1", "tap Settings");
			Transform settings = device.Get<SettingsAnimation> ("SettingsScreen").transform;
			Assert.False (settings.GetChild (0).gameObject.activeSelf);
			// The settings children start inactive at y = -1500.
			Assert.Equal (-1500f, settings.GetChild (0).localPosition.y);
			device.Do ("wait 1");
			for (int i = 0; i < settings.childCount; i++)
				Near (new Vector3 (0f, 250f - 100f * i, 0f), settings.GetChild (i).localPosition);
			device.Do ("back", "wait 1");
			// Back fades the settings screen to alpha 0, which Screens then counts as hidden.
			Assert.Equal (0f, settings.GetComponent<UI2DSprite> ().alpha);
		}

		static void Near (Vector3 expected, Vector3 actual)
		{
			// Unity's Vector3 == compares with a small tolerance, so near values pass.
			Assert.True (expected == actual, "expected " + expected + ", got " + actual);
		}

		// The turn of a transform about z, in degrees.
		static float Angle (Transform t)
		{
			// The local x axis is rotated by the transform. For a z turn of 30 degrees this gives
			// about (0.866, 0.5, 0).
			Vector3 right = t.localRotation * new Vector3 (1f, 0f, 0f);
			// Atan2 of that vector returns the turn in degrees, within -180 to 180. For (0.866,
			// 0.5) it gives 30.
			return (float)(Math.Atan2 (right.y, right.x) * 180.0 / Math.PI);
		}
	}
}
