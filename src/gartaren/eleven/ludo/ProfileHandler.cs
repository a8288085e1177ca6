using UnityEngine;

namespace gartaren.eleven.ludo {
	public class ProfileHandler : MonoBehaviour {
		public GameManager _gameManager;

		//Player boxes in Blue, Red, Green, Yellow order
		public GameObject[] playerProfileObjects;
		public GameObject[] giftButtons;
		public UI2DSprite[] playerDPs;
		public UILabel[] playerNames;
		public UILabel[] playerLevels;
		public UIButton[] rollButtons;
		public GameObject[] diceObjects;
		public GameObject[] diceObjects2;
		public Animation[] diceAnims;
		public Animation[] diceAnims2;

		/// <summary>
		/// Puts the local player's picture, name and level into its team's box for a match against the computer.
		/// </summary>
		public void DoProfileChanges () {
			int playerIndex = (int)_gameManager.PlayerTeam;
			playerDPs [playerIndex].sprite2D = _gameManager._screenManager.profilePicture.sprite2D;
			playerNames [playerIndex].text = _gameManager.Name;
			playerLevels [playerIndex].text = "LEVEL " + _gameManager.Level;
		}
	}
}
