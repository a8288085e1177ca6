/*
 * Plays a scale-in for the object it sits on: the scale is set to zero, then a tween added to Go
 * grows it to (1, 1, 1) over animTimer seconds.
 */
using UnityEngine;

namespace gartaren.eleven.ludo {
	public class CrownAnimation : MonoBehaviour {
		public float animTimer = 0.3f;

		Vector3 vectZero = Vector3.zero;
		Vector3 finalVect = new Vector3 (1f, 1f, 1f);

		/// <summary>
		/// Scales the crown in from nothing.
		/// </summary>
		public void PlayCrownAnimation () {
			transform.localScale = vectZero;
			ScaleTweenProperty scaleProperty = new ScaleTweenProperty (finalVect, false);
			GoTweenConfig config = new GoTweenConfig ();
			config.addTweenProperty (scaleProperty);
			GoTween tween = new GoTween (transform, animTimer, config);
			Go.addTween (tween);
		}
	}
}
