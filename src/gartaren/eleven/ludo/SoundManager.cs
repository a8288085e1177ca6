/*
 * Holds one AudioSource per game sound, with one method per sound that plays its source. Each
 * field must be assigned before its method runs, and calling Play again restarts that source's
 * clip.
 */
using UnityEngine;

namespace gartaren.eleven.ludo {
	public class SoundManager : MonoBehaviour {
		public AudioSource buttonClickSound,
		                   winSound,
		                   diceRollSound,
		                   pawnMoveSound,
		                   houseSound,
		                   smashSound,
		                   bgMusic;

		public void ButtonClick () {
			buttonClickSound.Play ();
		}

		public void OnWin () {
			winSound.Play ();
		}

		public void DiceRoll () {
			diceRollSound.Play ();
		}

		public void PawnMove () {
			pawnMoveSound.Play ();
		}

		public void OnHouse () {
			houseSound.Play ();
		}

		public void OnSmash () {
			smashSound.Play ();
		}

		public void PlayBGMusic () {
			bgMusic.Play ();
		}
	}
}
