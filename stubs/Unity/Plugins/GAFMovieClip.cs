// Stand-in for GAF's movie clip component (GAF.Core.GAFMovieClip, not the real GAF player): records the frame it was asked to play from.
using UnityEngine;

namespace GAF.Core {
	public class GAFMovieClip : MonoBehaviour {
		public int playedFrom = -1;
		public int playCount;

		public void gotoAndPlay (int frame) {
			playedFrom = frame;
			playCount++;
		}
	}
}
