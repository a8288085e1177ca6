/*
 * Keeps wins, losses, gold and experience in fields mirrored in PlayerPrefs. FetchData loads them,
 * and every change goes through SaveData, which writes all four back and refreshes the gold label.
 * Fees and prizes come from inspector arrays indexed by room or place.
 */
using UnityEngine;

namespace gartaren.eleven.ludo {
	public class StatsManager : MonoBehaviour {
		public GameManager _gameManager;

		public int wins, loses, gold, experience;

		//Inspector values
		public int dailyGift, videoReward;
		public int startingGold = 1000;
		public int startingExperience = 1000;
		public int winExperience = 100, loseExperience = 25;
		public int[] roomEntryFees = { 100, 500, 2500 };
		public int[] roomPrizes = { 200, 1000, 5000 };
		public int[] singleplayerPrizes = { 100, 50, 25 };

		public void FetchData () {
			wins = PlayerPrefs.GetInt ("Wins");
			loses = PlayerPrefs.GetInt ("Loses");
			gold = PlayerPrefs.GetInt ("Gold");
			experience = PlayerPrefs.GetInt ("Experience");
		}

		void SaveData () {
			PlayerPrefs.SetInt ("Wins", wins);
			PlayerPrefs.SetInt ("Loses", loses);
			PlayerPrefs.SetInt ("Gold", gold);
			PlayerPrefs.SetInt ("Experience", experience);
			// Uses thousands separators of the current culture, so 12500 shows as "12,500" in
			// English. This needs _gameManager and its screen manager to be set.
			_gameManager._screenManager.goldLabel.text = string.Empty + string.Format ("{0:n0}", gold);
		}

		public void SetInitialStats () {
			wins = 0;
			loses = 0;
			gold = startingGold;
			experience = startingExperience;
			SaveData ();
		}

		public void RecieveGift () {
			gold += dailyGift;
			SaveData ();
		}

		public void VideoReward () {
			gold += videoReward;
			SaveData ();
		}

		public void DeductCoins (int room) {
			// With the default fees, room must be 0, 1 or 2.
			gold -= roomEntryFees [room];
			SaveData ();
		}

		public int SingleplayerWin (int place) {
			// place is 1-based, so place 1 takes the first prize, 100 coins by default.
			int coins = singleplayerPrizes [place - 1];
			wins++;
			gold += coins;
			experience += winExperience;
			SaveData ();
			return coins;
		}

		public int SingleplayerLose () {
			loses++;
			experience += loseExperience;
			SaveData ();
			return 0;
		}

		public int MultiplayerWin (int place, int room) {
			// Integer division: room 1's prize of 1000 at place 3 pays 333.
			int coins = roomPrizes [room] / place;
			wins++;
			gold += coins;
			experience += winExperience;
			SaveData ();
			return coins;
		}

		public int MultiplayerLose () {
			loses++;
			experience += loseExperience;
			SaveData ();
			return 0;
		}
	}
}
