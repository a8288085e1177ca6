/*
 * Builds and drives the visual Ludo board. StartGame allocates the shared tile and piece arrays,
 * spawns 96 tiles in four regions of 24, colours the safe and home tiles, and spawns four pieces
 * for each team that has not finished. It then numbers the track and, outside local multiplayer,
 * rotates the board by 90, 180 or 270 degrees for Red, Green or Yellow. Tile depths and label
 * orientation are chosen from PlayerTeam, so the game manager must have it set before StartGame.
 * During play, EnableRolls and DisableRollButtonChanges switch roll buttons, dice alpha and piece
 * colliders for the team whose turn it is. AnimateDice runs a coroutine that plays the dice, shows
 * the rolled faces and then hands off to the game manager or a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;

namespace gartaren.eleven.ludo {
	public class BoardManager : MonoBehaviour {
		/// <summary>
		/// Supplies the mode checks, PlayerTeam, CurrentTurn, move lists and screen objects read
		/// throughout this class; it must be assigned before StartGame.
		/// </summary>
		public GameManager _gameManager;
		/// <summary>
		/// Profile UI holding the per-seat roll buttons, player pictures, and the dice objects and
		/// animations that WaitWhileAnim plays.
		/// </summary>
		public ProfileHandler _profile;

		//Color cache for color conditioning
		Color colorWhite = Color.white, colorGrey = Color.grey;

		//Vector Cache for moving the vector around
		Vector3 turnIndicatorPosition = new Vector3 (0f, -274f, 0f);
		Vector3 animateTo = new Vector3 (-20f, 0f, 0f), forward = new Vector3 (-10f, 0f, 0f), backward = new Vector3 (10f, 0f, 0f);

		//Screens
		public GameObject tilePrefab, piecePrefab, logPrefab;

		//Spawned objects
		[HideInInspector] public TileManager[] tiles;
		/// <summary>
		/// These use the same indexing as tiles: a tile's index is regionIndex * 24 plus its
		/// position within the region, so region 2's first tile is 48.
		/// </summary>
		[HideInInspector] public GameObject[] tileObjects;
		[HideInInspector] public Transform[] tileTransforms;
		public Transform centerTile;
		/// <summary>
		/// One parent per region, indexed 0 to 3. HandleRegions adds that region's 24 tiles as
		/// children, and ResetGame destroys them.
		/// </summary>
		public GameObject[] regions;
		/// <summary>
		/// Grids that HandleRegions enables only after all 24 tiles of their region exist.
		/// </summary>
		public UIGrid[] regionGrids;
		/// <summary>
		/// teamColors tints pieces; regionColors tints bases, tiles and the team indicator. Both
		/// are indexed Blue 0, Red 1, Green 2, Yellow 3.
		/// </summary>
		public Color[] teamColors, regionColors;
		public UI2DSprite[] regionBases;
		public Transform[] regionHomes;
		public UIGrid[] regionHomeGrids;
		public GameObject[] regionWinnerIndicator;
		public UILabel[] teamScores;
		public Transform freeRoam;
		public GameObject[] playerTurnIndicators;
		public ColorTweener[] playerTurnTweeners;
		public UI2DSprite[] playerTurnSprite;
		/// <summary>
		/// Four piece holders, one per team in Blue, Red, Green, Yellow order. Each needs at least
		/// four children, one slot per piece.
		/// </summary>
		public Transform[] pieceParentGrids;
		/// <summary>
		/// Per-team piece arrays of length 4, created by Init. An entry stays null when that team
		/// had finished and its spawn was skipped, which is why later loops test for null.
		/// </summary>
		[HideInInspector] public PieceManager[] bluePieces;
		[HideInInspector] public GameObject[] bluePieceObjects;
		[HideInInspector] public PieceManager[] redPieces;
		[HideInInspector] public GameObject[] redPieceObjects;
		[HideInInspector] public PieceManager[] greenPieces;
		[HideInInspector] public GameObject[] greenPieceObjects;
		[HideInInspector] public PieceManager[] yellowPieces;
		[HideInInspector] public GameObject[] yellowPieceObjects;
		public UILabel[] rollValueLabel;
		public UI2DSprite turnIndicatorSprite;
		public GameObject logParent;
		public UIGrid logParentGrid;
		/// <summary>
		/// Roll buttons and the two dice sprite arrays are indexed by seat in team order (0 Blue to
		/// 3 Yellow), matching localRollIndex in EnableRolls and index in WaitWhileAnim.
		/// </summary>
		public UIButton[] rollButton;
		public UI2DSprite[] rollSprite;
		public UI2DSprite[] rollSpritex2;
		public UI2DSprite teamIndicatorSprite;
		public Transform board;
		public Transform centerSprite;
		/// <summary>
		/// WaitWhileAnim indexes this with a roll value minus one, so it needs at least six
		/// entries.
		/// </summary>
		public Sprite[] diceFaces;
		public GameObject turnIndicator;
		/// <summary>
		/// One indicator per seat for local multiplayer; TurnIndicatorChange keeps at most one of
		/// them active.
		/// </summary>
		public GameObject[] localTurnIndicators;

		//Settings
		bool gameStarted = false;
		/// <summary>
		/// When set in the Inspector, HandleRegions shows each tile's index label.
		/// </summary>
		public bool ShowTileLabels;
		/// <summary>
		/// Set by ResetGame and never cleared in this class; afterwards LocalizeBoard leaves the
		/// profile boxes where the first game placed them.
		/// </summary>
		bool isResetGame;

		/// <summary>
		/// Restarted from frame 1 on each PlayReachedHomeAnimation call.
		/// </summary>
		public GAFMovieClip homeAnimation;
		/// <summary>
		/// True while a dice roll is being animated; WaitTillTweenComplete will not re-enable rolls
		/// until it becomes false.
		/// </summary>
		public bool isRolling;
		/// <summary>
		/// True only during the first fake-player delay at the start of WaitWhileAnim.
		/// </summary>
		public bool waitForRollToComplete;

		/// <summary>
		/// Starts the game.
		/// </summary>
		public void StartGame () {
			// A repeated call is ignored only in online multiplayer; in other modes every call
			// runs the full setup again.
			if (gameStarted && _gameManager.IsOnlineMultiplayer ())
				return;
			
			gameStarted = true;
			// Order matters: Init allocates the arrays that SpawnBoardElements and SpawnPieces
			// fill, and the numbering and localizing below index into tiles.
			Init ();
			SpawnBoardElements ();
			SpawnPieces ();

			// Local multiplayer rotates profile boxes 0 and 1 by 180 degrees and places them at
			// fixed top positions. It moves the roll buttons and picture holders of seats 1 and 2
			// to fixed offsets, mirrors the first child of seat 1's holder with a negative x
			// scale, and enables rolls for the current turn. Other modes call LocalizeBoard
			// instead.
			if (_gameManager.IsLocalMultiplayer ()) {
				_gameManager.profileBox [0].transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 180f));
				_gameManager.profileBox[1].transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 180f));
				_gameManager.profileBox[0].transform.localPosition = new Vector3 (-81f, 272f, 0);
				_gameManager.profileBox[1].transform.localPosition = new Vector3 (110f, 272f, 0);
				_profile.rollButtons [1].transform.parent.localPosition = new Vector2 (-29.1f, 0.8f);
				_profile.playerDPs [1].transform.parent.parent.localPosition = new Vector2 (70.2f, 3.3f);
				_profile.playerDPs [1].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (-0.4f, 0.4f, 1);
				_profile.rollButtons [2].transform.parent.localPosition = new Vector2 (52.2f, 0.8f);
				_profile.playerDPs [2].transform.parent.parent.localPosition = new Vector2 (-46.7f, 3.3f);
				_profile.playerDPs [2].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (0.4f, 0.4f, 1);
				this.EnableRollButtonChanges ();
			} else {
				this.LocalizeBoard ();
			}

			// In online or fake multiplayer only the chat icon of the local team's seat is shown.
			// gameIndex stays -1 for any other team value, which leaves all four icons hidden.
			if (_gameManager.IsOnlineMultiplayer () || _gameManager._screenManager.fakeMultiplayer) {
				int gameIndex = -1;
				if (_gameManager.PlayerTeam == GameRules.Team.Blue) {
					gameIndex = 0;
				} else if (_gameManager.PlayerTeam == GameRules.Team.Red) {
					gameIndex = 1;
				} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {
					gameIndex = 2;
				} else if (_gameManager.PlayerTeam == GameRules.Team.Yellow) {
					gameIndex = 3;
				}
				for (int i = 0; i < 4; i++) {
					if (i == gameIndex) {
						_gameManager._screenManager.chatIcons[i].SetActive (true);
					} else {
						_gameManager._screenManager.chatIcons[i].SetActive (false);
					}	
				}
			} else {
				for (int i = 0; i < 4; i++) {
					_gameManager._screenManager.chatIcons[i].SetActive (false);
				}
			}



			// Non-local games number the track from the local team's move list. Local multiplayer
			// always uses Blue's list and puts fixed labels 65 to 68 on tiles 40 to 43.
			if (!_gameManager.IsLocalMultiplayer ())
				NumberHandler ();
			else {
				List<int> moves = _gameManager._movesHandler.blueMoves;
				tiles [40].tileNumber.text = "65";
				tiles [40].tileNumber.gameObject.SetActive (true);
				tiles [41].tileNumber.text = "66";
				tiles [41].tileNumber.gameObject.SetActive (true);
				tiles [42].tileNumber.text = "67";
				tiles [42].tileNumber.gameObject.SetActive (true);
				tiles [43].tileNumber.text = "68";
				tiles [43].tileNumber.gameObject.SetActive (true);

				// The last eight entries of the move list get no number. For example, with 60
				// entries, tiles moves[0] to moves[51] are labelled 1 to 52.
				int count = moves.Count - 8;
				for (int i = 0; i < count; i++) {
					TileManager tile = tiles [moves [i]];
					tile.tileNumber.gameObject.SetActive (true);
					tile.tileNumber.text = "" + (i + 1);
					// Together these ranges cover positions 13 to 29, 38 to 45 and 55 to 62. For
					// those tiles the label is mirrored by negating its local x.
					if ((i >= 13 && i <= 21) || (i >= 22 && i <= 29) || (i >= 38 && i < 46) || (i >= 55 && i < 63)) {
						tile.tileNumber.transform.localPosition = new Vector3 (-tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
					}		
				}
			}
		}

		/// <summary>
		/// Labels the track from the local team's point of view. It picks that team's move list,
		/// shows the unreachable marker on four tiles, and numbers each tile by its 1-based
		/// position in the list. It then mirrors or rotates labels by ranges of positions, with
		/// different ranges for each team.
		/// </summary>
		void NumberHandler () {
			// The new list is replaced in every branch; any team other than Blue, Red or Green
			// takes the Yellow branch.
			List<int> moves = new List<int> ();
			if (_gameManager.PlayerTeam == GameRules.Team.Blue) {
				moves = _gameManager._movesHandler.blueMoves;
				tiles [40].tileUnreachableIndex.SetActive (true);
				tiles [41].tileUnreachableIndex.SetActive (true);
				tiles [42].tileUnreachableIndex.SetActive (true);
				tiles [43].tileUnreachableIndex.SetActive (true);
			} else if (_gameManager.PlayerTeam == GameRules.Team.Red) {
				moves = _gameManager._movesHandler.redMoves;
				tiles [48].tileUnreachableIndex.SetActive (true);
				tiles [51].tileUnreachableIndex.SetActive (true);
				tiles [54].tileUnreachableIndex.SetActive (true);
				tiles [57].tileUnreachableIndex.SetActive (true);
			} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {
				moves = _gameManager._movesHandler.greenMoves;
				tiles [76].tileUnreachableIndex.SetActive (true);
				tiles [77].tileUnreachableIndex.SetActive (true);
				tiles [78].tileUnreachableIndex.SetActive (true);
				tiles [79].tileUnreachableIndex.SetActive (true);
			} else {
				moves = _gameManager._movesHandler.yellowMoves;
				// For Yellow, the markers on tiles 14, 17, 20 and 23 are also mirrored by negating
				// their local x.
				tiles [14].tileUnreachableIndex.SetActive (true);
				tiles [14].tileUnreachableIndex.transform.localPosition = new Vector3 (-tiles [14].tileUnreachableIndex.transform.localPosition.x, tiles [14].tileUnreachableIndex.transform.localPosition.y, 0);
				tiles [17].tileUnreachableIndex.SetActive (true);
				tiles [17].tileUnreachableIndex.transform.localPosition = new Vector3 (-tiles [17].tileUnreachableIndex.transform.localPosition.x, tiles [17].tileUnreachableIndex.transform.localPosition.y, 0);
				tiles [20].tileUnreachableIndex.SetActive (true);
				tiles [20].tileUnreachableIndex.transform.localPosition = new Vector3 (-tiles [20].tileUnreachableIndex.transform.localPosition.x, tiles [20].tileUnreachableIndex.transform.localPosition.y, 0);
				tiles [23].tileUnreachableIndex.SetActive (true);
				tiles [23].tileUnreachableIndex.transform.localPosition = new Vector3 (-tiles [23].tileUnreachableIndex.transform.localPosition.x, tiles [23].tileUnreachableIndex.transform.localPosition.y, 0);
			}
			// As in StartGame, the last eight moves stay unnumbered.
			int count = moves.Count - 8;
			// One 180-degree Z rotation, reused for every label that is turned over.
			Quaternion rotation = Quaternion.Euler (new Vector3 (0f, 0f, 180f));
			for (int i = 0; i < count; i++) {
				TileManager tile = tiles [moves [i]];
				tile.tileNumber.gameObject.SetActive (true);
				tile.tileNumber.text = "" + (i + 1);
				if (_gameManager.PlayerTeam == GameRules.Team.Blue) {
					if ((i >= 13 && i <= 21) || (i >= 22 && i <= 29) || (i >= 38 && i < 46) || (i >= 55 && i < 63)) {
						tile.tileNumber.transform.localPosition = new Vector3 (-tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
					}		
				} else if (_gameManager.PlayerTeam == GameRules.Team.Red) {
					if ((i >= 4 && i <= 11) || (i >= 30 && i <= 37)) {
						tile.tileNumber.transform.localRotation = rotation;
						tile.tileNumber.transform.localPosition = new Vector3 (-tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
					} else if ((i >= 13 && i <= 20) || (i >= 21 && i <= 28)) {
						// The position is rewritten with its own values, so in this range only the
						// 180-degree rotation changes the label.
						tile.tileNumber.transform.localPosition = new Vector3 (tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
						tile.tileNumber.transform.localRotation = rotation;
					} else if ((i >= 38 && i <= 45) || (i >= 55 && i <= 62)) {
						tile.tileNumber.transform.localPosition = new Vector3 (-tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
					}		
				} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {
					if ((i >= 4 && i <= 11) || (i >= 47 && i <= 54)) {
						tile.tileNumber.transform.localPosition = new Vector3 (-tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
						tile.tileNumber.transform.localRotation = rotation;
					} else if ((i >= 13 && i <= 20) || (i >= 38 && i <= 45)) {
						tile.tileNumber.transform.localRotation = rotation;
					} else if ((i >= 55 && i <= 62) || (i >= 21 && i <= 28)) {
						tile.tileNumber.transform.localPosition = new Vector3 (-tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
					}		
				} else {
					// The two ranges together cover positions 0 to 11.
					if ((i >= 0 && i <= 3) || (i >= 4 && i <= 11)) {
						tile.tileNumber.transform.localPosition = new Vector3 (-tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
						tile.tileNumber.transform.localRotation = rotation;
					} else if ((i >= 13 && i <= 20) || (i >= 55 && i <= 62)) {
						tile.tileNumber.transform.localRotation = rotation;
					} else if ((i >= 21 && i <= 28) || (i >= 38 && i <= 45)) {
						tile.tileNumber.transform.localPosition = new Vector3 (-tile.tileNumber.transform.localPosition.x, tile.tileNumber.transform.localPosition.y, 0);
					}		
				}
			}
			// Tiles 22, 87, 49 and 32 are among those SetSafeTiles passes to SetSafeTile. Their
			// numbers are hidden here even if the loop has just labelled them.
			tiles [22].tileNumber.gameObject.SetActive (false);
			tiles [87].tileNumber.gameObject.SetActive (false);
			tiles [49].tileNumber.gameObject.SetActive (false);
			tiles [32].tileNumber.gameObject.SetActive (false);
		}

		/// <summary>
		/// Turns the board toward the local team. The board gets 90, 180 or 270 degrees for Red,
		/// Green or Yellow, and the region bases get the complementary angle so the two total 360.
		/// Profile boxes shift by one, two or three seats, and the safe indicators on tiles 11, 32,
		/// 42 and 57 get a team-specific tilt. Blue leaves the board as placed.
		/// </summary>
		private void LocalizeBoard () {
			// Positions are copied before any box moves; otherwise later assignments would read a
			// box that had already been moved.
			Vector2[] playerPositions = new Vector2[4];
			for (int i = 0; i < 4; i++) {
				playerPositions [i] = _gameManager._screenManager._profile.playerProfileObjects [i].transform.localPosition;
				Debug.Log ("Positions - index : " + i + " and positions : " + playerPositions [i]);
			}
			if (_gameManager.PlayerTeam == GameRules.Team.Red) {
				board.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 90f));
				for (int i = 0; i < 4; i++) {
					regionBases [i].transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 270f));
				}
				// Skipped after ResetGame: the boxes already hold shifted positions, and shifting
				// again would rotate them a further step.
				if (!isResetGame) {
					// Each box takes the position of the seat before it: box 1 moves to where box
					// 0 was, and box 0 to where box 3 was.
					_gameManager._screenManager._profile.playerProfileObjects [1].transform.localPosition = playerPositions[0];
					_gameManager._screenManager._profile.playerProfileObjects [2].transform.localPosition = playerPositions[1];
					_gameManager._screenManager._profile.playerProfileObjects [3].transform.localPosition = playerPositions[2];
					_gameManager._screenManager._profile.playerProfileObjects [0].transform.localPosition = playerPositions[3];
				}
				_gameManager._screenManager._profile.rollButtons [2].transform.parent.localPosition = new Vector2 (52f, 0.8f);
				_gameManager._screenManager._profile.playerDPs [2].transform.parent.parent.localPosition = new Vector2 (-47.7f, 3.3f);
				_gameManager._screenManager._profile.playerDPs [2].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (0.4f, 0.4f, 1);
				_gameManager._screenManager._profile.rollButtons [0].transform.parent.localPosition = new Vector2 (-28.4f, 0.8f);
				_gameManager._screenManager._profile.playerDPs [0].transform.parent.parent.localPosition = new Vector2 (71f, 3.3f);
				_gameManager._screenManager._profile.playerDPs [0].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (-0.4f, 0.4f, 1);
				tiles [11].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, -19f));
				tiles [32].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, -19f));
				tiles [42].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, -19f));
				tiles [57].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, -19f));
			} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {
				board.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 180f));
				for (int i = 0; i < 4; i++) {
					regionBases [i].transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 180f));
				}
				if (!isResetGame) {
					// Shift by two seats: box 2 takes box 0's old position, and box 0 takes box
					// 2's.
					_gameManager._screenManager._profile.playerProfileObjects [2].transform.localPosition = playerPositions[0];;
					_gameManager._screenManager._profile.playerProfileObjects [3].transform.localPosition = playerPositions[1];;
					_gameManager._screenManager._profile.playerProfileObjects [0].transform.localPosition = playerPositions[2];;
					_gameManager._screenManager._profile.playerProfileObjects [1].transform.localPosition = playerPositions[3];;
				}
				_gameManager._screenManager._profile.rollButtons [2].transform.parent.localPosition = new Vector2 (52f, 0.8f);
				_gameManager._screenManager._profile.playerDPs [2].transform.parent.parent.localPosition = new Vector2 (-47.7f, 3.3f);
				_gameManager._screenManager._profile.playerDPs [2].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (0.4f, 0.4f, 1);
				_gameManager._screenManager._profile.rollButtons [3].transform.parent.localPosition = new Vector2 (52f, 0.8f);
				_gameManager._screenManager._profile.playerDPs [3].transform.parent.parent.localPosition = new Vector2 (-47.7f, 3.3f);
				_gameManager._screenManager._profile.playerDPs [3].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (0.4f, 0.4f, 1);
				_gameManager._screenManager._profile.rollButtons [0].transform.parent.localPosition = new Vector2 (-28.4f, 0.8f);
				_gameManager._screenManager._profile.playerDPs [0].transform.parent.parent.localPosition = new Vector2 (71f, 3.3f);
				_gameManager._screenManager._profile.playerDPs [0].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (-0.4f, 0.4f, 1);
				_gameManager._screenManager._profile.rollButtons [1].transform.parent.localPosition = new Vector2 (-28.4f, 0.8f);
				_gameManager._screenManager._profile.playerDPs [1].transform.parent.parent.localPosition = new Vector2 (71f, 3.3f);
				_gameManager._screenManager._profile.playerDPs [1].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (-0.4f, 0.4f, 1);
				tiles [11].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 35f));
				tiles [32].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 35f));
				tiles [42].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 35f));
				tiles [57].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 35f));
			} else if (_gameManager.PlayerTeam == GameRules.Team.Yellow) {
				board.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 270f));
				for (int i = 0; i < 4; i++) {
					regionBases [i].transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 90f));
				}
				if (!isResetGame) {
					// Shift by three seats: box 3 takes box 0's old position, and box 0 takes box
					// 1's.
					_gameManager._screenManager._profile.playerProfileObjects [3].transform.localPosition = playerPositions[0];;
					_gameManager._screenManager._profile.playerProfileObjects [0].transform.localPosition = playerPositions[1];;
					_gameManager._screenManager._profile.playerProfileObjects [1].transform.localPosition = playerPositions[2];;
					_gameManager._screenManager._profile.playerProfileObjects [2].transform.localPosition = playerPositions[3];;
				}
				_gameManager._screenManager._profile.rollButtons [3].transform.parent.localPosition = new Vector2 (52f, 0.8f);
				_gameManager._screenManager._profile.playerDPs [3].transform.parent.parent.localPosition = new Vector2 (-47.7f, 3.3f);
				_gameManager._screenManager._profile.playerDPs [3].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (0.4f, 0.4f, 1);
				_gameManager._screenManager._profile.rollButtons [1].transform.parent.localPosition = new Vector2 (-28.4f, 0.8f);
				_gameManager._screenManager._profile.playerDPs [1].transform.parent.parent.localPosition = new Vector2 (71f, 3.3f);
				_gameManager._screenManager._profile.playerDPs [1].transform.parent.parent.parent.GetChild (0).localScale = new Vector3 (-0.4f, 0.4f, 1);
				tiles [11].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 18f));
				tiles [32].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 18f));
				tiles [42].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 18f));
				tiles [57].safeTileIndicator.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 18f));
			}
			// In two-player games the turn indicator moves to x 116 and every profile box is
			// centred at x 0, keeping its y. This runs for every team, Blue included, after the
			// shift above.
			if (_gameManager.IsVs2 ()) {
				turnIndicator.transform.localPosition = new Vector3 (116f, -274f, 0f);
				_gameManager._screenManager._profile.playerProfileObjects [1].transform.localPosition = new Vector3 (0,_gameManager._screenManager._profile.playerProfileObjects [1].transform.localPosition.y, 0);
				_gameManager._screenManager._profile.playerProfileObjects [2].transform.localPosition = new Vector3 (0,_gameManager._screenManager._profile.playerProfileObjects [2].transform.localPosition.y, 0);
				_gameManager._screenManager._profile.playerProfileObjects [3].transform.localPosition = new Vector3 (0,_gameManager._screenManager._profile.playerProfileObjects [3].transform.localPosition.y, 0);
				_gameManager._screenManager._profile.playerProfileObjects [0].transform.localPosition = new Vector3 (0,_gameManager._screenManager._profile.playerProfileObjects [0].transform.localPosition.y, 0);
			}
		}

		/// <summary>
		/// Allocates fresh arrays on every start: 96 tiles (four regions of 24) and four pieces per
		/// team. The old references are dropped, so entries for pieces not spawned in this game
		/// stay null.
		/// </summary>
		void Init () {
			tiles = new TileManager[96];
			tileObjects = new GameObject[96];
			tileTransforms = new Transform[96];
			bluePieces = new PieceManager[4];
			redPieces = new PieceManager[4];
			greenPieces = new PieceManager[4];
			yellowPieces = new PieceManager[4];
			bluePieceObjects = new GameObject[4];
			redPieceObjects = new GameObject[4];
			greenPieceObjects = new GameObject[4];
			yellowPieceObjects = new GameObject[4];
		}

		/// <summary>
		/// Spawns the board elements.
		/// </summary>
		void SpawnBoardElements () {
			SpawnBases ();
			SpawnRegions ();
		}

		/// <summary>
		/// Spawns the regions.
		/// </summary>
		void SpawnRegions () {
			// 24 tiles in total for each region starting with region 0
			for (int i = 0; i < 4; i++)
				HandleRegions (i);

			Debug.Log ("Turn Off Tile Number");

			// Tile 0,47,31,69,71,72,88,2 are corner pieces that needed to be set region by region
			tiles [0].SetCornerTile (Vector3.zero);
			// Corner tiles span several regions (tile 88 is in region 3), so they are set only
			// after all four HandleRegions calls. Each gets its own rotation vector.
			tiles [47].SetCornerTile (new Vector3 (180f, 0f, 0f));
			tiles [31].SetCornerTile (new Vector3 (0f, 0f, 180f));
			tiles [69].SetCornerTile (new Vector3 (180f, 0f, 0f));
			tiles [71].SetCornerTile (new Vector3 (180f, 180f, 0f));
			tiles [72].SetCornerTile (new Vector3 (180f, 0f, 0f));
			tiles [88].SetCornerTile (new Vector3 (0f, 0f, 180f));
			tiles [2].SetCornerTile (new Vector3 (0f, 180f, 0f));
		}

		/// <summary>
		/// Handles the region.
		/// </summary>
		/// <param name="regionIndex">Region index.</param>
		void HandleRegions (int regionIndex) {
			// Builds one region. It creates its 24 tiles under the region object and rotates
			// regions 1 and 3 by +90 and -90 degrees. It assigns three depths per tile using a
			// team-specific formula and overrides six tiles of the local team's region. Finally it
			// marks the safe and home tiles and enables the grid.
			GameObject region = regions [regionIndex];
			UIGrid grid = regionGrids [regionIndex];
			Color color = regionColors [regionIndex];
			Quaternion Q90 = Quaternion.Euler (new Vector3 (0f, 0f, 90f)), NQ90 = Quaternion.Euler (new Vector3 (0f, 0f, -90f));
			//Tile Calculation with their labelling and GameObject generation
			for (int index = 0; index < 24; index++) {
				// Global index; for example, region 1, position 5 gives tile 29.
				int tileIndex = regionIndex * 24 + index;
				tileObjects [tileIndex] = NGUITools.AddChild (region, tilePrefab);
				tiles [tileIndex] = tileObjects [tileIndex].GetComponent<TileManager> ();
				tileTransforms [tileIndex] = tileObjects [tileIndex].transform;
				if (ShowTileLabels)
					tiles [tileIndex].tileLabel.gameObject.SetActive (true);
				// The label text is always set even when hidden, and the GameObject is named with
				// the same index.
				tiles [tileIndex].tileLabel.text = "" + tileIndex;
				tileObjects [tileIndex].name = "" + tileIndex;
				//Rotation Assignment
				if (regionIndex == 1)
					tileTransforms [tileIndex].localRotation = Q90;
				else if (regionIndex == 3)
					tileTransforms [tileIndex].localRotation = NQ90;
			}
			// Depth assignments are not a strict logic pattern this took time to figure out
			if (_gameManager.PlayerTeam == GameRules.Team.Blue) {
				// Blue: depth grows by 8 per position, so position 3 gets 30, 31, 32 and position
				// 23 gets 190, 191, 192.
				for (int index = 0; index < 24; index++) {
					int tileIndex = regionIndex * 24 + index;
					int modifier = 8 * (index);
					tiles [tileIndex].depthOne = 6 + modifier;
					tiles [tileIndex].depthTwo = 7 + modifier;
					tiles [tileIndex].depthThree = 8 + modifier;
				}
			} else if (_gameManager.PlayerTeam == GameRules.Team.Red) {
				// Red walks the positions from 23 down, and the modifier depends only on tileIndex
				// modulo 8. Tile 29 gives 29 % 8 = 5, a modifier of 10 * 3 = 30 and depths 36, 37,
				// 38. Any multiple of 8 gets the largest values, 86 to 88.
				for (int i = 0; i < 24; i++) {					
					int tileIndex = regionIndex * 24 + (23 - i);
					int modifier = 10 * (8 - tileIndex % 8);
					tiles [tileIndex].depthOne = 6 + modifier;
					tiles [tileIndex].depthTwo = 7 + modifier;
					tiles [tileIndex].depthThree = 8 + modifier;
				}
			} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {
				// Green reverses Blue: position p gets modifier 8 * (23 - p), so position 0 ends
				// at 190, 191, 192 and position 23 at 6, 7, 8.
				for (int i = 23; i >= 0; i--) {					
					int tileIndex = regionIndex * 24 + (23 - i);
					int modifier = 8 * (i);
					tiles [tileIndex].depthOne = 6 + modifier;
					tiles [tileIndex].depthTwo = 7 + modifier;
					tiles [tileIndex].depthThree = 8 + modifier;
				}
			} else {
				// Yellow and any other team use modifier 10 * (tileIndex % 8); tile 75 gives 75 %
				// 8 = 3 and depths 36, 37, 38.
				for (int i = 0; i < 24; i++) {					
					int tileIndex = regionIndex * 24 + i;
					int modifier = 10 * (tileIndex % 8);
					tiles [tileIndex].depthOne = 6 + modifier;
					tiles [tileIndex].depthTwo = 7 + modifier;
					tiles [tileIndex].depthThree = 8 + modifier;
				}
			} 
			// In the local team's own region, six tiles get fixed depths from 350 to 367, three
			// per tile. These are above every formula result, which is at most 192.
			if (regionIndex == 0 && _gameManager.PlayerTeam == GameRules.Team.Blue) {
				//For some reason, some of the depth value from calculation above are not matching values that we need so we manually assign it
				tiles [1].depthOne = 350;
				tiles [1].depthTwo = 351;
				tiles [1].depthThree = 352;
				tiles [4].depthOne = 353;
				tiles [4].depthTwo = 354;
				tiles [4].depthThree = 355;
				tiles [7].depthOne = 356;
				tiles [7].depthTwo = 357;
				tiles [7].depthThree = 358;
				tiles [10].depthOne = 359;
				tiles [10].depthTwo = 360;
				tiles [10].depthThree = 361;
				tiles [13].depthOne = 362;
				tiles [13].depthTwo = 363;
				tiles [13].depthThree = 364;
				tiles [16].depthOne = 365;
				tiles [16].depthTwo = 366;
				tiles [16].depthThree = 367;
			} else if (regionIndex == 1 && _gameManager.PlayerTeam == GameRules.Team.Red) {
				tiles [29].depthOne = 350;
				tiles [29].depthTwo = 351;
				tiles [29].depthThree = 352;
				tiles [28].depthOne = 353;
				tiles [28].depthTwo = 354;
				tiles [28].depthThree = 355;
				tiles [27].depthOne = 356;
				tiles [27].depthTwo = 357;
				tiles [27].depthThree = 358;
				tiles [26].depthOne = 359;
				tiles [26].depthTwo = 360;
				tiles [26].depthThree = 361;
				tiles [25].depthOne = 362;
				tiles [25].depthTwo = 363;
				tiles [25].depthThree = 364;
				tiles [24].depthOne = 365;
				tiles [24].depthTwo = 366;
				tiles [24].depthThree = 367;
			} else if (regionIndex == 2 && _gameManager.PlayerTeam == GameRules.Team.Green) {
				tiles [52].depthOne = 350;
				tiles [52].depthTwo = 351;
				tiles [52].depthThree = 352;
				tiles [49].depthOne = 353;
				tiles [49].depthTwo = 354;
				tiles [49].depthThree = 355;
				tiles [46].depthOne = 356;
				tiles [46].depthTwo = 357;
				tiles [46].depthThree = 358;
				tiles [43].depthOne = 359;
				tiles [43].depthTwo = 360;
				tiles [43].depthThree = 361;
				tiles [40].depthOne = 362;
				tiles [40].depthTwo = 363;
				tiles [40].depthThree = 364;
				tiles [37].depthOne = 365;
				tiles [37].depthTwo = 366;
				tiles [37].depthThree = 367;

			} else if (regionIndex == 3 && _gameManager.PlayerTeam == GameRules.Team.Yellow) {
				tiles [60].depthOne = 350;
				tiles [60].depthTwo = 351;
				tiles [60].depthThree = 352;
				tiles [61].depthOne = 353;
				tiles [61].depthTwo = 354;
				tiles [61].depthThree = 355;
				tiles [62].depthOne = 356;
				tiles [62].depthTwo = 357;
				tiles [62].depthThree = 358;
				tiles [63].depthOne = 359;
				tiles [63].depthTwo = 360;
				tiles [63].depthThree = 361;
				tiles [64].depthOne = 362;
				tiles [64].depthTwo = 363;
				tiles [64].depthThree = 364;
				tiles [65].depthOne = 365;
				tiles [65].depthTwo = 366;
				tiles [65].depthThree = 367;
			}
			//Set Safe Tiles and their colors
			SetSafeTiles (regionIndex);
			// Safe and home marking must follow tile creation. Every index each call touches lies
			// inside the region just built, so regions can be processed in order 0 to 3.
			SetHomeTiles (regionIndex);
			grid.enabled = true;
		}

		/// <summary>
		/// Marks three safe tiles per region. Two go through SetSafeTile; the third gets another
		/// region's colour (region 0 takes colour 3, region 1 colour 0, region 2 colour 1, region 3
		/// colour 2) and has its property set to Safe directly.
		/// </summary>
		void SetSafeTiles (int regionIndex) {
			if (regionIndex == 0) {
				tiles [9].SetSafeTile ();
				tiles [22].SetSafeTile ();
				tiles [11].SetTileColor (regionColors [3]);
				tiles [11].tileProperty = GameRules.TileStatus.Safe;
			} else if (regionIndex == 1) {
				tiles [28].SetSafeTile ();
				tiles [32].SetSafeTile ();
				tiles [44].SetTileColor (regionColors [0]);
				tiles [44].tileProperty = GameRules.TileStatus.Safe;
			} else if (regionIndex == 2) {
				tiles [62].SetSafeTile ();
				tiles [49].SetSafeTile ();
				tiles [60].SetTileColor (regionColors [1]);
				tiles [60].tileProperty = GameRules.TileStatus.Safe;
			} else if (regionIndex == 3) { 
				tiles [91].SetSafeTile ();
				tiles [87].SetSafeTile ();
				tiles [75].SetTileColor (regionColors [2]);
				tiles [75].tileProperty = GameRules.TileStatus.Safe;
			}
		}

		/// <summary>
		/// Marks seven home tiles per region: SetSafeTile first, then the previous region's colour,
		/// the safe indicator hidden and the property overwritten with Home. Regions 0 and 2 step
		/// by three (tiles 1 to 19 and 52 to 70); regions 1 and 3 are consecutive (33 to 39 and 80
		/// to 86).
		/// </summary>
		void SetHomeTiles (int regionIndex) {
			if (regionIndex == 0) {
				for (int i = 0; i < 7; i++) {
					tiles [3 * i + 1].SetSafeTile ();
					tiles [3 * i + 1].SetTileColor (regionColors [3]);
					tiles [3 * i + 1].safeTileIndicator.SetActive (false);
					tiles [3 * i + 1].tileProperty = GameRules.TileStatus.Home;
				}

			} else if (regionIndex == 1) {
				for (int i = 33; i < 40; i++) {
					tiles [i].SetSafeTile ();
					tiles [i].SetTileColor (regionColors [0]);
					tiles [i].safeTileIndicator.SetActive (false);
					tiles [i].tileProperty = GameRules.TileStatus.Home;
				}

			} else if (regionIndex == 2) {
				for (int i = 52; i < 71; i += 3) {
					tiles [i].SetSafeTile ();
					tiles [i].SetTileColor (regionColors [1]);
					tiles [i].safeTileIndicator.SetActive (false);
					tiles [i].tileProperty = GameRules.TileStatus.Home;
				}

			} else if (regionIndex == 3) {
				for (int i = 80; i < 87; i++) {
					tiles [i].SetSafeTile ();
					tiles [i].SetTileColor (regionColors [2]);
					tiles [i].safeTileIndicator.SetActive (false);
					tiles [i].tileProperty = GameRules.TileStatus.Home;
				}
			}
		}

		/// <summary>
		/// Spawns the bases.
		/// </summary>
		void SpawnBases () {
			// Bases take regionColors in region order.
			for (int i = 0; i < 4; i++)
				regionBases [i].color = regionColors [i];
		}

		/// <summary>
		/// Spawns the pieces.
		/// </summary>
		void SpawnPieces () {
			SpawnBluePieces ();
			SpawnRedPieces ();
			SpawnGreenPieces ();
			SpawnYellowPieces ();
		}

		/// <summary>
		/// Spawns the blue pieces.
		/// </summary>
		void SpawnBluePieces () {
			// A team that has already finished gets no pieces, so its array entries stay null.
			if (_gameManager.blueHasFinishedGame)
				return;
			// The handler defaults to AI. Single player gives Player only to the local team, and
			// local multiplayer makes every team Player. Online mode uses this client's Photon
			// player slot, which is the same value for every team spawned on this client, and AI
			// when no slot matches.
			GameRules.TeamHandler team = GameRules.TeamHandler.AI;
			if (_gameManager.IsSingleplayer ()) {
				if (_gameManager.PlayerTeam == GameRules.Team.Blue)
					team = GameRules.TeamHandler.Player;
			} else if (_gameManager.IsOnlineMultiplayer ()) {
				if (_gameManager._photon.IsPlayer1 ())
					team = GameRules.TeamHandler.Player1;
				else if (_gameManager._photon.IsPlayer2 ())
					team = GameRules.TeamHandler.Player2;
				else if (_gameManager._photon.IsPlayer3 ())
					team = GameRules.TeamHandler.Player3;
				else if (_gameManager._photon.IsPlayer4 ())
					team = GameRules.TeamHandler.Player4;
			} else if (_gameManager.IsLocalMultiplayer ()) {
				team = GameRules.TeamHandler.Player;
			}
			for (int i = 0; i < 4; i++) {
				// Each piece is added under child i of the team's holder, and its world rotation
				// is reset to identity after spawning.
				bluePieceObjects [i] = NGUITools.AddChild(pieceParentGrids[0].GetChild (i).gameObject, piecePrefab);
				bluePieces [i] = bluePieceObjects [i].GetComponent<PieceManager> ();
				bluePieces [i].SetPieceProperties (GameRules.Team.Blue, teamColors [0], i, _gameManager, team);
				bluePieces [i].transform.rotation = Quaternion.Euler (Vector3.zero);
			}
		}

		/// <summary>
		/// Spawns the red pieces.
		/// </summary>
		void SpawnRedPieces () {
			if (_gameManager.redHasFinishedGame)
				return;
			GameRules.TeamHandler team = GameRules.TeamHandler.AI;
			if (_gameManager.IsSingleplayer ()) {
				if (_gameManager.PlayerTeam == GameRules.Team.Red)
					team = GameRules.TeamHandler.Player;
			} else if (_gameManager.IsOnlineMultiplayer ()) {
				if (_gameManager._photon.IsPlayer1 ())
					team = GameRules.TeamHandler.Player1;
				else if (_gameManager._photon.IsPlayer2 ())
					team = GameRules.TeamHandler.Player2;
				else if (_gameManager._photon.IsPlayer3 ())
					team = GameRules.TeamHandler.Player3;
				else if (_gameManager._photon.IsPlayer4 ())
					team = GameRules.TeamHandler.Player4;
			} else if (_gameManager.IsLocalMultiplayer ()) {
				team = GameRules.TeamHandler.Player;
			}
			for (int i = 0; i < 4; i++) {
				redPieceObjects [i] = NGUITools.AddChild(pieceParentGrids[1].GetChild (i).gameObject, piecePrefab);
				redPieces [i] = redPieceObjects [i].GetComponent<PieceManager> ();
				redPieces [i].SetPieceProperties (GameRules.Team.Red, teamColors [1], i, _gameManager, team);
				// Unlike Blue, Red pieces start with their colliders off; outside online play,
				// EnableRolls turns them on only on Red's turn.
				redPieces [i].pieceCollider.enabled = false;
				redPieces [i].transform.rotation = Quaternion.Euler (Vector3.zero);
			}
		}

		/// <summary>
		/// Spawns the green pieces.
		/// </summary>
		void SpawnGreenPieces () {
			if (_gameManager.greenHasFinishedGame)
				return;
			GameRules.TeamHandler team = GameRules.TeamHandler.AI;
			if (_gameManager.IsSingleplayer ()) {
				if (_gameManager.PlayerTeam == GameRules.Team.Green)
					team = GameRules.TeamHandler.Player;
			} else if (_gameManager.IsOnlineMultiplayer ()) {
				if (_gameManager._photon.IsPlayer1 ())
					team = GameRules.TeamHandler.Player1;
				else if (_gameManager._photon.IsPlayer2 ())
					team = GameRules.TeamHandler.Player2;
				else if (_gameManager._photon.IsPlayer3 ())
					team = GameRules.TeamHandler.Player3;
				else if (_gameManager._photon.IsPlayer4 ())
					team = GameRules.TeamHandler.Player4;
			} else if (_gameManager.IsLocalMultiplayer ()) {
				team = GameRules.TeamHandler.Player;
			}
			for (int i = 0; i < 4; i++) {
				greenPieceObjects [i] = NGUITools.AddChild(pieceParentGrids[2].GetChild (i).gameObject, piecePrefab);
				greenPieces [i] = greenPieceObjects [i].GetComponent<PieceManager> ();
				greenPieces [i].SetPieceProperties (GameRules.Team.Green, teamColors [2], i, _gameManager, team);
				// Green pieces also start with their colliders disabled.
				greenPieces [i].pieceCollider.enabled = false;
				greenPieces [i].transform.rotation = Quaternion.Euler (Vector3.zero);
			}
		}

		/// <summary>
		/// Spawns the yellow pieces.
		/// </summary>
		void SpawnYellowPieces () {
			if (_gameManager.yellowHasFinishedGame)
				return;
			GameRules.TeamHandler team = GameRules.TeamHandler.AI;
			if (_gameManager.IsSingleplayer ()) {
				if (_gameManager.PlayerTeam == GameRules.Team.Yellow)
					team = GameRules.TeamHandler.Player;
			} else if (_gameManager.IsOnlineMultiplayer ()) {
				if (_gameManager._photon.IsPlayer1 ())
					team = GameRules.TeamHandler.Player1;
				else if (_gameManager._photon.IsPlayer2 ())
					team = GameRules.TeamHandler.Player2;
				else if (_gameManager._photon.IsPlayer3 ())
					team = GameRules.TeamHandler.Player3;
				else if (_gameManager._photon.IsPlayer4 ())
					team = GameRules.TeamHandler.Player4;
			} else if (_gameManager.IsLocalMultiplayer ()) {
				team = GameRules.TeamHandler.Player;
			}
			for (int i = 0; i < 4; i++) {
				yellowPieceObjects [i] = NGUITools.AddChild(pieceParentGrids[3].GetChild (i).gameObject, piecePrefab);
				yellowPieces [i] = yellowPieceObjects [i].GetComponent<PieceManager> ();
				yellowPieces [i].SetPieceProperties (GameRules.Team.Yellow, teamColors [3], i, _gameManager, team);
				yellowPieces [i].pieceCollider.enabled = false;
				yellowPieces [i].transform.rotation = Quaternion.Euler (Vector3.zero);
			}
		}

		/// <summary>
		/// Disables the roll button changes.
		/// </summary>
		public void DisableRollButtonChanges () {
			// Turns off every seat's roll button and, outside online play, every spawned piece's
			// collider, then hides the turn indicator. EnableRolls calls this first so that only
			// the current team ends up active.
			for (int i = 0; i < 4; i++) {
				rollButton [i].enabled = false;
				rollButton [i].tweenTarget = null;//This is done because we allow them to access the animation independantly without EnableRoll or DiableRoll
				if (!_gameManager.IsOnlineMultiplayer ()) {
					if (bluePieces [i] != null)
						bluePieces [i].pieceCollider.enabled = false;	
					if (redPieces [i] != null)
						redPieces [i].pieceCollider.enabled = false;
					if (greenPieces [i] != null)
						greenPieces [i].pieceCollider.enabled = false;
					if (yellowPieces [i] != null)
						yellowPieces [i].pieceCollider.enabled = false;
				}
			}
			turnIndicator.SetActive (false);
		}

		public void DimDice () {
			for (int i = 0; i < 4; i++) {
				// Drops both dice sprites of all four seats to half alpha; EnableRolls restores
				// full alpha for one seat.
				rollSprite [i].alpha = 0.5f;
				rollSpritex2 [i].alpha = 0.5f;
			}
		}

		/// <summary>
		/// Polls every 0.2 s until no tween is running and no roll is animating, then enables
		/// rolls, so button changes wait for the current animation.
		/// </summary>
		private IEnumerator WaitTillTweenComplete () {
			while (_gameManager.isTweening || isRolling || _gameManager.isTweenPlaying) {
				yield return new WaitForSeconds (0.2f);
			}
			EnableRolls ();
		}

		private void EnableRolls () {
			// Stays -1 unless the current team matches a branch; a branch accepts its team only on
			// the player's turn or in local multiplayer.
			int localRollIndex = -1;
			// Resetting every seat first ensures the previous team's button and colliders are off
			// before one seat is turned back on.
			DisableRollButtonChanges ();
			DimDice ();
			PieceManager[] pieceLoc = null;
			if (_gameManager.IsBlueTurn () && (_gameManager.IsPlayerTurn () || _gameManager.IsLocalMultiplayer ())) {
				pieceLoc = bluePieces;
				localRollIndex = 0;
			} else if (_gameManager.IsRedTurn () && (_gameManager.IsPlayerTurn () || _gameManager.IsLocalMultiplayer ())) {
				pieceLoc = redPieces;
				localRollIndex = 1;
			} else if (_gameManager.IsGreenTurn () && (_gameManager.IsPlayerTurn () || _gameManager.IsLocalMultiplayer ())) {
				pieceLoc = greenPieces;
				localRollIndex = 2;
			} else if (_gameManager.IsYellowTurn () && (_gameManager.IsPlayerTurn () || _gameManager.IsLocalMultiplayer ())) {
				pieceLoc = yellowPieces;
				localRollIndex = 3;
			}

			// The seat index follows team order, so Red's turn enables rollButton[1] and shows its
			// two dice sprites at full alpha.
			rollButton [localRollIndex].enabled = true;
			rollButton [localRollIndex].tweenTarget = null;//This is done because we allow them to access the animation independantly without EnableRoll or DiableRoll
			rollSprite [localRollIndex].color = Color.white;
			rollSprite [localRollIndex].alpha = 1f;
			rollSpritex2 [localRollIndex].alpha = 1f;

			// The shared turn indicator appears only on the player's own turn outside local
			// multiplayer. Two-player games place it at x 116; others use the cached (0, -274).
			if (!_gameManager.IsLocalMultiplayer () && _gameManager.IsPlayerTurn ()) {
				turnIndicator.SetActive (true);
				if (_gameManager.IsVs2 ())
					turnIndicator.transform.localPosition = new Vector3 (116f, -274f, 0f);
				else
					turnIndicator.transform.localPosition = turnIndicatorPosition;
			}
			// Pieces become clickable only outside online play; null entries from finished teams
			// are skipped.
			if (!_gameManager.IsOnlineMultiplayer () && pieceLoc != null) {
				for (int i = 0; i < 4; i++) {
					if (pieceLoc [i] != null)
						pieceLoc [i].pieceCollider.enabled = true;
				}
			}
			// Local multiplayer uses the per-seat indicators instead; any turn other than Blue,
			// Red or Green maps to seat 3.
			if (_gameManager.IsLocalMultiplayer ()) {
				if (_gameManager.IsBlueTurn ())
					this.TurnIndicatorChange (0);
				else if (_gameManager.IsRedTurn ())
					this.TurnIndicatorChange (1);
				else if (_gameManager.IsGreenTurn ())
					this.TurnIndicatorChange (2);
				else
					this.TurnIndicatorChange (3);
			}
		}

		/// <summary>
		/// Enables the roll button changes.
		/// </summary>
		public void EnableRollButtonChanges () {
			// StartGame calls this in local multiplayer to open the first turn.
			EnableRolls ();
		}

		/// <summary>
		/// Resets the game.
		/// </summary>
		public void ResetGame () {
			// Recorded so the next LocalizeBoard keeps the profile boxes where they are.
			isResetGame = true;
			//remove every child pieces from region 
			for (int i = 0; i < 4; i++) {
				Transform regionTrans = regions [i].transform;
				int count = regionTrans.childCount;
				// Unity's Destroy takes effect at the end of the frame, so the child count and
				// GetChild indices stay stable while this loop runs.
				for (int child = 0; child < count; child++) {
					UnityEngine.Object.Destroy (regionTrans.GetChild (child).gameObject);
				}
				// The length check requires arrays sized by Init; null entries belong to teams
				// that were not spawned.
				if (bluePieces.Length == 4 && bluePieces [i] != null) {
					UnityEngine.Object.Destroy (bluePieces [i].gameObject);
				}
				if (redPieces.Length == 4 && redPieces [i] != null) {
					UnityEngine.Object.Destroy (redPieces [i].gameObject);
				}
				if (greenPieces.Length == 4 && greenPieces [i] != null) {
					UnityEngine.Object.Destroy (greenPieces [i].gameObject);
				}
				if (yellowPieces.Length == 4 && yellowPieces [i] != null) {
					UnityEngine.Object.Destroy (yellowPieces [i].gameObject);
				}
			}
			DisableRollButtonChanges ();

			//Reset the board state back to default
			for (int i = 0; i < 4; i++) {
				regionWinnerIndicator [i].gameObject.SetActive (false);
			}

		}

		public void PlayReachedHomeAnimation () {
			homeAnimation.gotoAndPlay (1);
		}

		/// <summary>
		/// Shows only the indicator at index and centres it horizontally, keeping its y. An index
		/// outside 0 to 3 hides all four.
		/// </summary>
		public void TurnIndicatorChange (int index) {
			for (int i = 0; i < 4; i++) {
				if (i == index) {
					localTurnIndicators [i].SetActive (true);
					Transform trans = localTurnIndicators [i].transform;
					trans.localPosition = new Vector3 (0f, trans.localPosition.y, 0f);
				} else {
					localTurnIndicators [i].SetActive (false);
				}
			}
		}

		/// <summary>
		/// Fetches the pieces.
		/// </summary>
		/// <returns>The pieces.</returns>
		public PieceManager[] FetchPieces () {
			// Returns the pieces of the local player's team; an unmatched team falls back to Blue.
			switch (_gameManager.PlayerTeam) {
			case GameRules.Team.Blue:
				return bluePieces;
			case GameRules.Team.Red:
				return redPieces;
			case GameRules.Team.Green:
				return greenPieces;
			case GameRules.Team.Yellow:
				return yellowPieces;
			default:
				return bluePieces;
			}
		}

		/// <summary>
		/// Returns the pieces of the team whose turn it currently is
		/// </summary>
		/// <returns></returns>
		public PieceManager[] FetchRoundPieces () {
			// Unlike FetchPieces, this follows CurrentTurn, so on AI turns or in local multiplayer
			// it returns the moving team's pieces.
			switch (_gameManager.CurrentTurn) {
			case GameRules.Team.Blue:
				return bluePieces;
			case GameRules.Team.Red:
				return redPieces;
			case GameRules.Team.Green:
				return greenPieces;
			case GameRules.Team.Yellow:
				return yellowPieces;
			default:
				return bluePieces;
			}
		}

		/// <summary>
		/// Sets the player team.
		/// </summary>
		/// <param name="team">Team.</param>
		public void SetPlayerTeam (GameRules.Team team) {
			// Colours the team indicator from regionColors in Blue, Red, Green, Yellow order; any
			// other value leaves the colour unchanged.
			switch (team) {
			case GameRules.Team.Blue:
				teamIndicatorSprite.color = regionColors [0];
				break;
			case GameRules.Team.Red:
				teamIndicatorSprite.color = regionColors [1];
				break;
			case GameRules.Team.Green:
				teamIndicatorSprite.color = regionColors [2];
				break;
			case GameRules.Team.Yellow:
				teamIndicatorSprite.color = regionColors [3];
				break;
			}
		}

		/// <summary>
		/// Returns at once. The outcome is delivered later by WaitWhileAnim, through DiceRolled,
		/// the no-moves path or callback.
		/// </summary>
		public void AnimateDice (int index, bool isLocal, int rollNumber, int rollNumber2, OnQueueJobComplete callback) {
			StartCoroutine (WaitWhileAnim (index, isLocal, rollNumber, rollNumber2, callback));
		}

		/// <summary>
		/// Animates a roll on seat index. Fake opponents first wait two seconds in total. Both dice
		/// animations then play until the first one and any tween finish, and the faces for
		/// rollNumber and rollNumber2 are shown. A local roll reports to the game manager; a
		/// non-local roll invokes callback.
		/// </summary>
		IEnumerator WaitWhileAnim (int index, bool isLocal, int rollNumber, int rollNumber2, OnQueueJobComplete callback) {
			this.isRolling = true;
			waitForRollToComplete = true;
			// A fake opponent is either a non-player turn in fake multiplayer or, on the Photon
			// master client, a Green or Yellow seat flagged fake. It gets a 1 s pause here while
			// waitForRollToComplete is true.
			if ((_gameManager._screenManager.fakeMultiplayer && !_gameManager.IsPlayerTurn ()) || (_gameManager.IsOnlineMultiplayer () && PhotonNetwork.isMasterClient && ((_gameManager.IsGreenTurn () && _gameManager.greenIsFake) || (_gameManager.IsYellowTurn () && _gameManager.yellowIsFake)))) {
				yield return new WaitForSeconds (1f);
			}
			waitForRollToComplete = false;
			// The same condition adds a second 1 s pause after waitForRollToComplete has been
			// cleared.
			if ((_gameManager._screenManager.fakeMultiplayer && !_gameManager.IsPlayerTurn ()) || (_gameManager.IsOnlineMultiplayer () && PhotonNetwork.isMasterClient && ((_gameManager.IsGreenTurn () && _gameManager.greenIsFake) || (_gameManager.IsYellowTurn () && _gameManager.yellowIsFake)))) {
				yield return new WaitForSeconds (1f);
			}
			_gameManager._screenManager._sound.DiceRoll ();
			_profile.diceObjects [index].SetActive (true);
			_profile.diceObjects2 [index].SetActive (true);
			_profile.diceAnims [index].Play ();
			_profile.diceAnims2 [index].Play ();
			this.isRolling = true;
			// Polls every 0.1 s. Only the first dice animation is checked, and a running tween
			// keeps the dice visible longer.
			while (_profile.diceAnims [index].isPlaying || _gameManager.isTweening) {
				yield return new WaitForSeconds (0.1f);
			}
			_profile.diceObjects [index].SetActive (false);
			_profile.diceObjects2 [index].SetActive (false);
			// A roll value of 7 shows the same face as 6 (diceFaces[5]); any other value v shows
			// diceFaces[v - 1], so 3 shows index 2.
			if (rollNumber == 7) {
				rollSprite [index].sprite2D = diceFaces [5];
			} else {
				rollSprite [index].sprite2D = diceFaces [rollNumber - 1];
			}
			rollSpritex2 [index].sprite2D = diceFaces [rollNumber2 - 1];
			yield return new WaitForSeconds (0.1f);
			// Cleared only after the faces have been visible for 0.1 s, which releases
			// WaitTillTweenComplete.
			this.isRolling = false;
			// A pending double roll adds 0.3 s and clears the flag here.
			if (_gameManager.isRollingx2) {
				yield return new WaitForSeconds (0.3f);
				_gameManager.isRollingx2 = false;
			}
			if (isLocal) {
				// When sixCounter is 2 and the roll is doubles, the dice are dimmed and the AI's
				// no-moves path runs, but only online or on the player's turn; in other modes
				// nothing further happens in this branch.
				if (_gameManager.sixCounter == 2 && _gameManager.IsDoubles ()) {
					if (_gameManager.IsOnlineMultiplayer () || _gameManager.IsPlayerTurn ()) {
						DimDice ();
						_gameManager._AI.CallNoPossibleMoves ();
					}
				} else {
					_gameManager.DiceRolled ();
				}

			} else {
				// Non-local rolls end by invoking callback if one was given.
				if (callback != null)
					callback ();
			}
		}
	}
}
