using UnityEngine;

namespace gartaren.eleven.ludo {
	public class TileManager : MonoBehaviour {
		public UILabel tileLabel, tileNumber;
		public GameObject tileUnreachableIndex, safeTileIndicator;
		public Transform tileContentParent;
		public UIGrid tileContentGrid;
		public UI2DSprite tileBackground, tileBackground2, tileBackground3;
		public Color originalColor = Color.white;
		public GameRules.TileStatus tileProperty;
		public int depthOne, depthTwo, depthThree;

		/// <summary>
		/// Turns the tile's background to fit the corner of the track.
		/// </summary>
		public void SetCornerTile (Vector3 rotation) {
			tileBackground.transform.localRotation = Quaternion.Euler (rotation);
		}

		public void SetSafeTile () {
			safeTileIndicator.SetActive (true);
			tileProperty = GameRules.TileStatus.Safe;
		}

		public void SetTileColor (Color color) {
			originalColor = color;
			tileBackground.color = color;
			tileBackground2.color = color;
			tileBackground3.color = color;
		}

		/// <summary>
		/// The tile's index on the board: BoardManager names each tile object with it.
		/// </summary>
		public int GetIndex () {
			return int.Parse (gameObject.name);
		}
	}
}
