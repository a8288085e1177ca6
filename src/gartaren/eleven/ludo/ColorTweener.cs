using UnityEngine;
using System.Collections;

namespace gartaren.eleven.ludo {
	public class ColorTweener : MonoBehaviour {
		public Color fromColor = Color.white;
		public Color toColor = Color.grey;
		public float pulseTime = 0.5f;

		UI2DSprite sprite;

		/// <summary>
		/// Pulses the sprite's colour between the two colours (restarts when called again).
		/// </summary>
		public void StartColorTween () {
			sprite = GetComponent<UI2DSprite> ();
			StopCoroutine ("ColorTween");
			StartCoroutine ("ColorTween");
		}

		IEnumerator ColorTween () {
			while (true) {
				sprite.color = toColor;
				yield return new WaitForSeconds (pulseTime);
				sprite.color = fromColor;
				yield return new WaitForSeconds (pulseTime);
			}
		}
	}
}
