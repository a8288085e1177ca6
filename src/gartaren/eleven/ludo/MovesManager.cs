/*
 * Moves a player's piece along its color's tile path, settles what happens on the tile where it
 * lands, and decides which pieces may be played for the current roll. CalculateMoves builds the
 * list of tile ids to visit, updates the roll flags and move count shared on GameManager, and
 * starts the PerformMoves coroutine. PerformMoves hops the piece one tile at a time, places it
 * through the Empty, Occupied, Safe or Home handlers or houses it, then hands on control through
 * ExtraMove, PostMove, Photon RPCs or the given callback. A capture runs PutPieceToSleep,
 * OnSendHome and TweenPieceHome, which walk the captured piece back along its path while
 * isSendingHome holds PerformMoves before its hand-off. Housing and capturing overwrite
 * GameRules.diceValue with 10 and 20 and reset moveCount, which grants a bonus move;
 * AutomatePlayersMove and ShowPlayablePieces run before a move to auto-play, mark pieces or pass
 * the turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace gartaren.eleven.ludo
{

	/// <summary>
	/// Unity component whose coroutines (PerformMoves, PieceScaleAnim, TweenPieceHome) run on this
	/// object and talk to each other only through the flags isAnimating and isSendingHome and
	/// through GameManager fields.
	/// </summary>
	public class MovesManager : MonoBehaviour
	{

		/**
		Important References
		*/
		public GameManager _gameManager;
		/// <summary>
		/// Supplies the four per-color paths: lists that map a piece's path index (0 is the tile a
		/// woken piece lands on) to a board tile id, which then indexes _board.tiles and
		/// _board.tileTransforms.
		/// </summary>
		public MovesHandler _movesHandler;
		/// <summary>
		/// Gives the tiles and their transforms, the free-roam parent used while a piece is moving,
		/// the region homes and their grids, the team score labels and the sleeping-piece slot
		/// grids.
		/// </summary>
		public BoardManager _board;
		/// <summary>
		/// Used for the no-possible-moves flow, for auto-playing the player's turn, and for the
		/// HasOppnInSafeTile check in ShowPlayablePieces.
		/// </summary>
		public AIManager _AI;

		/// <summary>
		/// Gates the outgoing OnMove RPC and the turn hand-off RPCs; this class clears it when the
		/// local player's last move of the turn finishes or when the turn is passed with nothing to
		/// move.
		/// </summary>
		[HideInInspector]
		public bool isLocalPlayerMove;
		/// <summary>
		/// Set to true each time CalculateMoves starts a move; this class never resets it.
		/// </summary>
		public bool WaitForCallback;

		/// <summary>
		/// Set by OnMove when the move ends exactly on the last path index. PerformMoves reads it
		/// to send the final step into the home region, and OnHousePiece clears it; it always
		/// refers to the most recent OnMove call.
		/// </summary>
		private bool housePiece;
		private int callCounts;

		//Animation Variables
		private float animationTimer = 0.25f;

		private Vector3 scale3Quater = new Vector3 (0.75f, 0.75f, 0.75f);
		private Vector3 scaleHalf = new Vector3 (0.5f, 0.5f, 0.5f);
		/// <summary>
		/// Full size; pieces are reset to it when they leave a tile, at the end of every hop, and
		/// when a tile drops to one or two pieces.
		/// </summary>
		public Vector3 scaleOne = new Vector3 (1, 1, 1);
		/// <summary>
		/// All four house targets are the origin, so a housed piece slides to the local origin of
		/// its region-home parent.
		/// </summary>
		private Vector3 blueHouse = new Vector3 (0, 0, 0);
		private Vector3 redHouse = new Vector3 (0, 0, 0);
		private Vector3 greenHouse = new Vector3 (0, 0, 0);
		private Vector3 yellowHouse = new Vector3 (0, 0, 0);

		private bool isAnimating;
		/// <summary>
		/// Scale reached halfway through each hop; z stays 1 so only x and y grow.
		/// </summary>
		private Vector3 scaleMidTrans = new Vector3 (1.5f, 1.5f, 1);

		private float parts = 0.00125f;

		/// <summary>
		/// Half of the 0.25 s step, so the two halves of PieceScaleAnim add up to exactly one step
		/// wait in PerformMoves.
		/// </summary>
		private float animTimerHalf = 0.125f;

		/// <summary>
		/// Size for housed pieces and for the two pieces of a blockade on the listed tile ids in
		/// OnOccupiedTile.
		/// </summary>
		private Vector3 scale_75 = new Vector3 (0.75f, 0.75f, 1f);
		/// <summary>
		/// Background colour of a tile that holds two same-team pieces; OnLeaveTile restores white
		/// or originalColor when one of them leaves.
		/// </summary>
		private Color blockedTile = Color.grey;
		private Vector3 vectZero = Vector3.zero;
		/// <summary>
		/// True while a captured piece walks back to its slot; PerformMoves waits on it before
		/// handing off the turn.
		/// </summary>
		public bool isSendingHome;

		/// <summary>
		/// Counts from the latest ShowPlayablePieces run; the no-move hand-off at the end of that
		/// method reads them.
		/// </summary>
		private int playableCounter;
		private int unplayableCounter;
		/// <summary>
		/// Handle to the running PerformMoves coroutine so StopPerformMoves can stop it.
		/// </summary>
		private Coroutine performMoves;

		/// <summary>
		/// Moves a piece by GameRules.diceValue: currentIndex -1 means the piece is asleep and goes
		/// to its path's first tile, any other value advances it diceValue tiles. isLocal is read
		/// only in the no-move branch; callback is passed on to PerformMoves for moves replayed
		/// from another client.
		/// </summary>
		public void CalculateMoves (int currentIndex, GameObject pieceObject, Transform pieceTrans,
		                            PieceManager pieceManager, bool isLocal, OnQueueJobComplete callback)
		{
			List<int> moves = new List<int> ();

			#region No Valid Moves
			// Rejects a move that would reach index 72 or more; e.g. index 68 with a roll of 4
			// gives 72, so the method returns with no flag or count changed.
			if (!AwakePieceHasValidMove (pieceManager)) {
				return;
			}
			#endregion

			#region Wake Piece
			// -1 marks an asleep piece, so this is a wake move of exactly one tile.
			if (currentIndex == -1) {
				moves = OnWakePiece (moves);
			}
			#endregion
			#region Normal Move
			else {
				// Normal move: the list holds every tile passed, ending at the destination.
				moves = OnMove (moves, currentIndex);
			}
			#endregion

			#region Piece Move
			if (moves.Count != 0) {
				// Sends the move to the other clients before any local state changes, with piece
				// ID, current turn, roll and OnlineTag.
				if (_gameManager.IsOnlineMultiplayer () && isLocalPlayerMove) {
					_gameManager._photon.photonView.RPC ("OnMove", PhotonTargets.Others, pieceManager.ID, _gameManager.CurrentTurn, GameRules.diceValue, _gameManager.OnlineTag);

				}
				WaitForCallback = true;
				// Gets the piece's index from before the move, so -1 still marks a wake move; it
				// marks the die used and lowers moveCount.
				HandleBooleanOperations (pieceManager.GetIndex ());

				// diceValue is zeroed only after HandleBooleanOperations has read it, so a special
				// roll of 10 or 20 is spent once and can't be played again.
				if (IsASpecialMove ()) {
					_gameManager.movedForSpecialRoll = true;
					GameRules.diceValue = 0;
				}
				// Handle kept so StopPerformMoves can stop this coroutine.
				performMoves = StartCoroutine (PerformMoves (pieceObject, pieceTrans, moves, pieceManager, callback));
			}
			#endregion
			#region No Possible Moves
			else {
				if (isLocal) {
					// With one move left, the AI manager's no-possible-moves flow takes over; with
					// more, any special roll is dropped, one move is spent and the next move of
					// the turn is offered.
					if (_gameManager.moveCount == 1) {
						_AI.CallNoPossibleMoves ();
					} else {
						if (GameRules.diceValue == 10 || GameRules.diceValue == 20)
							GameRules.diceValue = 0;
						_gameManager.moveCount--;
						_gameManager.ExtraMove ();
					}
				}
			}
			#endregion
		}

		//Wake Piece
		private List<int> OnWakePiece (List<int> moves)
		{
			// Adds the current color's first path tile as the single entry; the last else covers
			// yellow and any other turn.
			if (_gameManager.IsBlueTurn ()) {
				moves.Add (_movesHandler.blueMoves [0]);
			} else if (_gameManager.IsRedTurn ()) {
				moves.Add (_movesHandler.redMoves [0]);				
			} else if (_gameManager.IsGreenTurn ()) {
				moves.Add (_movesHandler.greenMoves [0]);				
			} else {
				moves.Add (_movesHandler.yellowMoves [0]);				
			}
			return moves;
		}

		//Normal Move
		private List<int> OnMove (List<int> moves, int currentIndex)
		{
			// Reset first so a true left over from an earlier move can't house this piece.
			housePiece = false;
			int lastIndex = 0;
			// Example: currentIndex 10 and diceValue 4 give lastIndex 14.
			lastIndex = GameRules.diceValue + currentIndex;	
			// The blue path's length bounds every color, so all four path lists must have the same
			// length.
			if (lastIndex > _movesHandler.blueMoves.Count - 1) {
				return null;
			}
			// Landing exactly on the final path index houses the piece.
			if (lastIndex == _movesHandler.blueMoves.Count - 1) {
				housePiece = true;
			}

			List<int> currentPath = new List<int> ();
			if (_gameManager.IsBlueTurn ()) {
				currentPath = _movesHandler.blueMoves;
			} else if (_gameManager.IsRedTurn ()) {
				currentPath = _movesHandler.redMoves;				
			} else if (_gameManager.IsGreenTurn ()) {
				currentPath = _movesHandler.greenMoves;				
			} else {
				currentPath = _movesHandler.yellowMoves;				
			}

			// Collects every tile passed, not only the destination, so PerformMoves can hop
			// through each; for 10 and 4 this is path[11] to path[14], four ids.
			for (int i = currentIndex + 1; i <= lastIndex; i++) {
				moves.Add (currentPath [i]);
			}
			return moves;
		}

		/// <summary>
		/// 10 and 20 are written by this class after a housing and after a capture; they count as
		/// bonus rolls, not die faces.
		/// </summary>
		public bool IsASpecialMove ()
		{
			if (GameRules.diceValue == 20 || GameRules.diceValue == 10) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Marks which die a move used and lowers GameManager.moveCount; it must run before a
		/// special diceValue is zeroed, since IsASpecialMove reads diceValue.
		/// </summary>
		private void HandleBooleanOperations (int currentIndex)
		{	
			/*
			 * If a move, mark the double roll 
			 */
			if (!IsASpecialMove ()) {
				
				/*  WakePiece  & Doubles*/
				if (currentIndex == -1) {
					// Waking on the sum spends both dice; e.g. a 2 and a 3 sum to 5, so both
					// movedForRoll flags are set.
					if (GameRules.diceValuex1 + GameRules.diceValuex2 == 5) {
						_gameManager.movedForRoll1 = true;
						_gameManager.movedForRoll2 = true;
					} else if (GameRules.diceValuex1 == 5) {
						if (!_gameManager.movedForRoll1) {
							_gameManager.movedForRoll1 = true;
						}
					} else if (GameRules.diceValuex2 == 5) {
						if (!_gameManager.movedForRoll2) {
							_gameManager.movedForRoll2 = true;
						}
					}
				}
				/* Normal move*/
				else {
					// A normal move marks the die whose face equals diceValue; die 1 is checked
					// first, so when both faces match it is die 1 that is marked.
					if (GameRules.diceValuex1 == GameRules.diceValue) {
						if (!_gameManager.movedForRoll1) {
							_gameManager.movedForRoll1 = true;
						}
					} else if (GameRules.diceValuex2 == GameRules.diceValue) {
						if (!_gameManager.movedForRoll2) {
							_gameManager.movedForRoll2 = true;
						}
					}
				}
			}
			/* decrement count if and only if it is not a special roll, and not a wakepiece and doubles*/
			if (GameRules.diceValuex1 + GameRules.diceValuex2 == 5 && currentIndex == -1) {
				// Waking on the summed 5 uses up all the turn's moves at once, e.g. rolling 1 and
				// 4 to wake leaves moveCount at 0.
				_gameManager.moveCount = 0;
			} else {
				// Every other move, special ones included, costs one move.
				_gameManager.moveCount--;
			}
		}

		//Perform movement
		private IEnumerator PerformMoves (GameObject pieceObject, Transform pieceTrans,
		                                  List<int> moves, PieceManager pieceManager,
		                                  OnQueueJobComplete callback)
		{	
			// Polls every 0.1 s until the dice stop rolling and no other move tween runs, then
			// takes isTweening so a later move waits behind this one.
			while (_board.isRolling || _gameManager.isTweening)
				yield return new WaitForSeconds (0.1f);
		
			_gameManager.isTweening = true;
			// isTweenPlaying is raised when moveCount reads 2 after the decrement in
			// HandleBooleanOperations, and lowered at the end once moveCount reaches 0.
			if (_gameManager.moveCount == 2)
				_gameManager.isTweenPlaying = true;

			if (IsASpecialMove ())
				_gameManager.movedForSpecialRoll = true;

			int numberOfMoves = moves.Count;
			// While moving the piece is full size, parented to the free-roam layer and given fixed
			// depths 460 to 462.
			pieceTrans.localScale = scaleOne;
			pieceTrans.parent = _board.freeRoam;
			pieceManager.piecePartOne.depth = 460;
			pieceManager.piecePartTwo.depth = 461;
			pieceManager.piecePartThree.depth = 462;
			// OnLeaveTile runs after the reparent, so the old tile's child count no longer
			// includes this piece and the pieces left there can be laid out again; the tile's grid
			// is re-enabled.
			TileManager previousTile = OnLeaveTile (pieceManager);
			if (previousTile != null) {
				previousTile.tileContentGrid.enabled = true;
			}
			// One hop per tile id at 0.25 s each; e.g. four ids take about one second before
			// placement.
			for (int i = 0; i < numberOfMoves; i++) {
				if (housePiece) {	
					// When housing, the last id is not hopped to: the piece is reparented to its
					// color's region home and slid to the local origin.
					if (i == numberOfMoves - 1) {
						if (_gameManager.IsBlueTurn ()) {
							pieceTrans.parent = _board.regionHomes [0];
							pieceObject.transform.localPositionTo (animationTimer, blueHouse, false);

						} else if (_gameManager.IsRedTurn ()) {
							pieceTrans.parent = _board.regionHomes [1];
							pieceObject.transform.localPositionTo (animationTimer, redHouse, false);
						} else if (_gameManager.IsGreenTurn ()) {
							pieceTrans.parent = _board.regionHomes [2];
							pieceObject.transform.localPositionTo (animationTimer, greenHouse, false);
						} else if (_gameManager.IsYellowTurn ()) {
							pieceTrans.parent = _board.regionHomes [3];
							pieceObject.transform.localPositionTo (animationTimer, yellowHouse, false);
						}
						// Housed pieces are shown at half size while sliding in; OnHousePiece
						// later sets scale_75.
						pieceTrans.localScale = scaleHalf;
						_gameManager._screenManager._sound.OnHouse ();
						_gameManager.movedForSpecialRoll = false;
						//special roll is 10 for housing a piece
						GameRules.diceValue = 10;
						// Housing grants a bonus roll of 10: moveCount becomes 1 if both dice are
						// spent, else 2, and hasPlayedThisRound is cleared so the bonus can be
						// played.
						if (_gameManager.movedForRoll1 && _gameManager.movedForRoll2) {
							_gameManager.moveCount = 1;
							_gameManager.hasPlayedThisRound = false;
						} else {
							_gameManager.moveCount = 2;
							_gameManager.hasPlayedThisRound = false;
						}
						yield return new WaitForSeconds (animationTimer);
						//enable all grids at home
						for (int j = 0; j < 4; j++) {
							// After the slide, all four home grids are enabled so each region lays
							// out its pieces.
							_board.regionHomeGrids [j].enabled = true;
						}
					} else {
						// Each hop runs as its own coroutine; the wait below lets its full 0.25 s
						// play before the next hop starts.
						StartCoroutine (PieceScaleAnim (pieceObject, pieceTrans.position, _board.tileTransforms [moves [i]].position));
						_gameManager._screenManager._sound.PawnMove ();
						yield return new WaitForSeconds (animationTimer);
					}
				} else {
					StartCoroutine (PieceScaleAnim (pieceObject, pieceTrans.position, _board.tileTransforms [moves [i]].position));
					_gameManager._screenManager._sound.PawnMove ();
					yield return new WaitForSeconds (animationTimer);
				}	
			}	
		
			// Waits for the hop flag to clear, then 0.1 s more before placing the piece.
			while (isAnimating) {
				yield return new WaitForSeconds (0.1f);
			}
			yield return new WaitForSeconds (.1f);

			/**  Place properly in the tile parent  **/
			if (!housePiece) {

				// Any exception thrown while placing is caught and dropped, so control still
				// reaches the turn hand-off below.
				try {
					// numberOfMoves now indexes the last id, the destination tile.
					numberOfMoves--;
					pieceTrans.parent = _board.tiles [moves [numberOfMoves]].tileContentParent;
					pieceManager.currentTileParent = _board.tiles [moves [numberOfMoves]];
					// Index -1 was a wake, so the piece is now on path index 0; otherwise the
					// index grows by the tiles hopped, e.g. 10 + 3 + 1 = 14.
					if (pieceManager.GetIndex () == -1) {
						pieceManager.SetIndex (0);
					} else {
						pieceManager.SetIndex (pieceManager.GetIndex () + numberOfMoves + 1);
					}
					/* Proper depths */
					if (_board.tiles [moves [numberOfMoves]].tileProperty == GameRules.TileStatus.Empty) {
						// An empty tile takes the piece at its base depths and becomes Occupied;
						// Safe and Home tiles keep their status and use their own handlers.
						pieceManager.piecePartOne.depth = _board.tiles [moves [numberOfMoves]].depthOne;
						pieceManager.piecePartTwo.depth = _board.tiles [moves [numberOfMoves]].depthTwo;
						pieceManager.piecePartThree.depth = _board.tiles [moves [numberOfMoves]].depthThree;
						/* Mark tile as occupied */
						_board.tiles [moves [numberOfMoves]].tileProperty = GameRules.TileStatus.Occupied;
					}
					/* Occupied Tile */
					else if (_board.tiles [moves [numberOfMoves]].tileProperty == GameRules.TileStatus.Occupied) {
						// Same team forms a stack and blockade; another team is captured.
						OnOccupiedTile (_board.tiles [moves [numberOfMoves]], pieceManager);
					} 
					/* Safe Tile */
					else if (_board.tiles [moves [numberOfMoves]].tileProperty == GameRules.TileStatus.Safe) {
						// A safe tile captures only in one case, checked in OnSafeTile.
						OnSafeTile (_board.tiles [moves [numberOfMoves]], pieceManager);
					} 
					/* Home Tile (1 -3) */
					else if (_board.tiles [moves [numberOfMoves]].tileProperty == GameRules.TileStatus.Home) {
						// Home tiles stack several pieces and change scale and grid width with
						// their count.
						OnHomeTile (_board.tiles [moves [numberOfMoves]], pieceManager);
					}

				} catch (Exception) {
					//Do nothing
				}
			} else {
				// Counts the housed piece, may declare a win and sets its depth in the home
				// region.
				OnHousePiece (pieceManager, pieceTrans);
			}

			// Waits one step, then for any capture walk-back, because TweenPieceHome rewrites
			// moveCount and diceValue and the hand-off below must read those values.
			yield return new WaitForSeconds (animationTimer);
			while (isSendingHome) {
				yield return new WaitForSeconds (0.1f);
			}
			_gameManager.isTweening = false;

			// A further 0.3 s pause when isTweeningx2 is set, which is then cleared.
			if (_gameManager.isTweeningx2) {
				yield return new WaitForSeconds (0.3f);
				_gameManager.isTweeningx2 = false;
			}

			if (_gameManager.moveCount == 0)
				_gameManager.isTweenPlaying = false;
			
			// Moves left: an offline player or the local online player goes on with ExtraMove; a
			// move replayed from another client only signals its queue through callback.
			if (_gameManager.moveCount > 0) {
				if (!_gameManager.IsOnlineMultiplayer () || (_gameManager.IsOnlineMultiplayer () && isLocalPlayerMove)) {
					//continue move
					_gameManager.ExtraMove ();
				} else if (_gameManager.IsOnlineMultiplayer () && !isLocalPlayerMove) {
					if (callback != null) {
						callback.Invoke ();
					}
				}
			} else if (_gameManager.moveCount == 0) {	
				// Turn over: offline modes post the move directly.
				if (_gameManager.IsSingleplayer () || _gameManager.IsLocalMultiplayer ()) {
					_gameManager.PostMove (null, false);
				}

				// For the local online player the flag is cleared first, the other clients are
				// told the animation ended and get the post-move state, and PostMove runs here
				// too.
				if (_gameManager.IsOnlineMultiplayer () && isLocalPlayerMove) {
					isLocalPlayerMove = false;
					//notify other user the tweening has been completed, and next person can play
					//Transfer the turn data to the other person to play
					_gameManager._photon.photonView.RPC ("TweenComplete", PhotonTargets.Others);
					_gameManager._photon.photonView.RPC ("OnPostMove", PhotonTargets.Others, _gameManager.OnlineTag, _gameManager.CurrentTurn, GameRules.diceValue, false);
					_gameManager.PostMove (null, false);
				} else if (_gameManager.IsOnlineMultiplayer () && !isLocalPlayerMove) {
					if (callback != null) {
						callback.Invoke ();
					}
				}
			}
		}


		/*Transition effect for tween*/
		private IEnumerator PieceScaleAnim (GameObject piece, Vector3 currentPos, Vector3 pos)
		{
			// Splits one hop into two linear 0.125 s tweens: to the midpoint while growing to
			// scaleMidTrans, then to the destination while shrinking back to scaleOne. isAnimating
			// is shared by all hops and is cleared when each one ends.
			isAnimating = true;
			Transform trans = piece.transform;

			/* Move to mid-point */
			PositionTweenProperty positionProperty = new PositionTweenProperty ((currentPos + pos) / 2, false, false);
			ScaleTweenProperty scaleProperty = new ScaleTweenProperty (scaleMidTrans, false);
			GoTweenConfig config = new GoTweenConfig ();
			config.addTweenProperty (positionProperty);
			config.setEaseType (GoEaseType.Linear);
			config.addTweenProperty (scaleProperty);
			GoTween tween = Go.to (trans, animTimerHalf, config);
			yield return new WaitForSeconds (animTimerHalf);
			// Each tween is destroyed after its wait, before the next one is built on the same
			// transform.
			tween.destroy ();
			/* Complete the transition */
			positionProperty = new PositionTweenProperty (pos, false, false);
			scaleProperty = new ScaleTweenProperty (scaleOne, false);
			config = new GoTweenConfig ();
			config.addTweenProperty (positionProperty);
			config.setEaseType (GoEaseType.Linear);
			config.addTweenProperty (scaleProperty);
			tween = Go.to (trans, animTimerHalf, config);
			yield return new WaitForSeconds (animTimerHalf);
			tween.destroy ();
			// A zero-second wait still defers to a later frame before the flag clears.
			yield return new WaitForSeconds (0);
			isAnimating = false;
		}

		//Stop Movement
		public void StopPerformMoves ()
		{
			// Stops only the movement coroutine; hop and send-home coroutines that already started
			// keep running. isTweening is cleared so the next PerformMoves is not held in its wait
			// loop.
			if (performMoves != null)
				StopCoroutine (performMoves);
			_gameManager.isTweening = false;
		}

		//Tile Scripting
		public void OnHomeTile (TileManager currentTile, PieceManager pieceManager)
		{
			// childCount includes the arriving piece, since PerformMoves parents it to the tile
			// before calling this.
			int childCount = currentTile.tileContentParent.childCount;
			pieceManager.piecePartOne.depth = currentTile.depthOne;
			pieceManager.piecePartTwo.depth = currentTile.depthTwo;
			pieceManager.piecePartThree.depth = currentTile.depthThree;
			//1 Child : Free Roam
			pieceManager.piecePartOne.depth = currentTile.depthOne;
			pieceManager.piecePartTwo.depth = currentTile.depthTwo;
			pieceManager.piecePartThree.depth = currentTile.depthThree;
			List<int> path = new List<int> ();
			if (_gameManager.IsBlueTurn ()) {
				path = _gameManager._movesHandler.blueMoves;
			} else if (_gameManager.IsRedTurn ()) {
				path = _gameManager._movesHandler.redMoves;
			} else if (_gameManager.IsGreenTurn ()) {
				path = _gameManager._movesHandler.greenMoves;
			} else if (_gameManager.IsYellowTurn ()) {
				path = _gameManager._movesHandler.yellowMoves;
			}
			// A lone piece keeps full size with the wide 16.5 grid cell.
			if (childCount == 1) {
				currentTile.tileContentParent.GetChild (0).localScale = scaleOne;
				currentTile.tileContentGrid.cellWidth = 16.5f;
			}
			//2 Children
			else if (childCount == 2) {
				// Two pieces both stay full size; depths of base +6 and +9 order them.
				for (int i = 0; i < childCount; i++) {
					currentTile.tileContentParent.GetChild (i).localScale = scaleOne;
				}
				//Another piece enroute or put to sleep piece
				int tileId = path [pieceManager.GetIndex ()];
				// Which piece gets +9 depends on PlayerTeam (local multiplayer follows the
				// blue/yellow rule) and on the tile id at the arriving piece's new path index,
				// grouped in ranges of 24 ids.
				if (_gameManager.PlayerTeam == GameRules.Team.Blue ||
				    _gameManager.PlayerTeam == GameRules.Team.Yellow || _gameManager.IsLocalMultiplayer ()) {
					//either blue or yellow moves to green's home path
					if (tileId >= 24 && tileId <= 47) {
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
						originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
						//new piece is lower than original one
						pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
					} else {
						//new piece is higher than original one
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
						originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
						pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
					}
				} else if (_gameManager.PlayerTeam == GameRules.Team.Red) {
					//either red or green moves to blue's home path
					if (tileId >= 0 && tileId <= 23 || tileId >= 48 && tileId <= 71) {
						//new piece is higher than original one
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
						originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
						pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
					} else {
						//new piece is lower than original one
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
						originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
						pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
					}
				} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {
					// For a green player the first piece's index is looked up on the current
					// turn's path, instead of the arriving piece's.
					PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
					tileId = path [originalPiece.GetIndex ()];
					if (tileId >= 24 && tileId <= 47) {
						originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
						//new piece is lower than original one
						pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
					} else if (tileId >= 72 && tileId <= 95) {
						originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
						//new piece is higher than original one
						pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
					} else {
						originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
						//new piece is lower than original one
						pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
					}
				}
				// Grid on with the wide cell so the two pieces lay out side by side.
				currentTile.tileContentGrid.enabled = true;
				currentTile.tileContentGrid.cellWidth = 16.5f;
			}
			//3 Children
			else if (childCount == 3) {
				//Free Roam
				for (int i = 0; i < childCount; i++) {
					// Three pieces shrink to 0.7 and stack at +9, +6, +3 by child order; both team
					// branches give the same values.
					currentTile.tileContentParent.GetChild (i).localScale = new Vector3 (0.7f, 0.7f, 1f);
				}
				if (_gameManager.PlayerTeam == GameRules.Team.Blue ||
				    _gameManager.PlayerTeam == GameRules.Team.Yellow) {
					PieceManager pieces = currentTile.tileContentParent.GetChild (0)
                        .GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 9;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 9;
					pieces.piecePartThree.depth = currentTile.depthThree + 9;
					pieces = currentTile.tileContentParent.GetChild (1).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 6;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 6;
					pieces.piecePartThree.depth = currentTile.depthThree + 6;
					pieces = currentTile.tileContentParent.GetChild (2).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 3;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 3;
					pieces.piecePartThree.depth = currentTile.depthThree + 3;
				} else if (_gameManager.PlayerTeam == GameRules.Team.Green ||
				           _gameManager.PlayerTeam == GameRules.Team.Red) {
					PieceManager pieces = currentTile.tileContentParent.GetChild (0)
                        .GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 9;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 9;
					pieces.piecePartThree.depth = currentTile.depthThree + 9;
					pieces = currentTile.tileContentParent.GetChild (1).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 6;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 6;
					pieces.piecePartThree.depth = currentTile.depthThree + 6;
					pieces = currentTile.tileContentParent.GetChild (2).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 3;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 3;
					pieces.piecePartThree.depth = currentTile.depthThree + 3;
				}
				// Narrower cell so three or four smaller pieces fit.
				currentTile.tileContentGrid.cellWidth = 10;
			}
			//4 Children
			else if (childCount == 4) {
				//Free Roam
				for (int i = 0; i < childCount; i++) {
					// Four pieces shrink to 0.5; blue and yellow players get depths rising with
					// child order (0, 3, 6, 9), green and red falling (9, 6, 3, 0).
					currentTile.tileContentParent.GetChild (i).localScale = new Vector3 (0.5f, 0.5f, 1f);
				}
				if (_gameManager.PlayerTeam == GameRules.Team.Blue ||
				    _gameManager.PlayerTeam == GameRules.Team.Yellow) {
					PieceManager pieces = currentTile.tileContentParent.GetChild (0)
                        .GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne;
					pieces.piecePartTwo.depth = currentTile.depthTwo;
					pieces.piecePartThree.depth = currentTile.depthThree;
					pieces = currentTile.tileContentParent.GetChild (1).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 3;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 3;
					pieces.piecePartThree.depth = currentTile.depthThree + 3;
					pieces = currentTile.tileContentParent.GetChild (2).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 6;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 6;
					pieces.piecePartThree.depth = currentTile.depthThree + 6;
					pieces = currentTile.tileContentParent.GetChild (3).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 9;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 9;
					pieces.piecePartThree.depth = currentTile.depthThree + 9;
				} else if (_gameManager.PlayerTeam == GameRules.Team.Green ||
				           _gameManager.PlayerTeam == GameRules.Team.Red) {
					PieceManager pieces = currentTile.tileContentParent.GetChild (0)
                        .GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 9;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 9;
					pieces.piecePartThree.depth = currentTile.depthThree + 9;
					pieces = currentTile.tileContentParent.GetChild (1).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 6;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 6;
					pieces.piecePartThree.depth = currentTile.depthThree + 6;
					pieces = currentTile.tileContentParent.GetChild (2).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne + 3;
					pieces.piecePartTwo.depth = currentTile.depthTwo + 3;
					pieces.piecePartThree.depth = currentTile.depthThree + 3;
					pieces = currentTile.tileContentParent.GetChild (3).GetComponent<PieceManager> ();
					pieces.piecePartOne.depth = currentTile.depthOne;
					pieces.piecePartTwo.depth = currentTile.depthTwo;
					pieces.piecePartThree.depth = currentTile.depthThree;
				}
				currentTile.tileContentGrid.cellWidth = 10;
			}
			// Re-enabled for every count so the grid lays out the new arrangement.
			currentTile.tileContentGrid.enabled = true;
		}

		public void OnSafeTile (TileManager currentTile, PieceManager pieceManager)
		{	
			// childCount already includes the arriving piece. If child 0 is of another team and
			// the arriver sits on path index 0 (it has just woken onto its entry tile), the tile
			// is handled as occupied, which captures; otherwise no capture happens here.
			if (currentTile.tileContentParent.childCount > 0) {
				//get last piece in tile and check his team
				if (pieceManager.Team != currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ().Team &&
				    pieceManager.GetIndex () == 0) {
					OnOccupiedTile (currentTile, pieceManager);
					return;
				}
			}
			int childCount = currentTile.tileContentParent.childCount;
			//1 Child : Free Roam
			pieceManager.piecePartOne.depth = currentTile.depthOne;
			pieceManager.piecePartTwo.depth = currentTile.depthTwo;
			pieceManager.piecePartThree.depth = currentTile.depthThree;
			List<int> path = new List<int> ();
			if (_gameManager.IsBlueTurn ()) {
				path = _gameManager._movesHandler.blueMoves;
			} else if (_gameManager.IsRedTurn ()) {
				path = _gameManager._movesHandler.redMoves;
			} else if (_gameManager.IsGreenTurn ()) {
				path = _gameManager._movesHandler.greenMoves;
			} else if (_gameManager.IsYellowTurn ()) {
				path = _gameManager._movesHandler.yellowMoves;
			}

			//2 Children
			if (childCount == 2) {
				// Two pieces: stacking order follows the same rules as on home tiles, and the tile
				// turns grey.
				for (int i = 0; i < childCount; i++) {
					currentTile.tileContentParent.GetChild (i).localScale = scaleOne;
				}
				//Another piece enroute or put to sleep piece
				int tileId = path [pieceManager.GetIndex ()];
				if (_gameManager.PlayerTeam == GameRules.Team.Blue ||
				    _gameManager.PlayerTeam == GameRules.Team.Yellow || _gameManager.IsLocalMultiplayer ()) {
					//either blue or yellow moves to green's home path
					if (tileId >= 24 && tileId <= 47) {
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
						originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
						//new piece is lower than original one
						pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
					} else {
						//new piece is higher than original one
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
						originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
						pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
					}
				} else if (_gameManager.PlayerTeam == GameRules.Team.Red) {
					//either red or green moves to blue's home path
					if (tileId >= 0 && tileId <= 23 || tileId >= 48 && tileId <= 71) {
						//new piece is higher than original one
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
						originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
						pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
					} else {
						//new piece is lower than original one
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
						originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
						pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
					}
				} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {
					PieceManager originalPiece = currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ();
					tileId = path [originalPiece.GetIndex ()];
					if (tileId >= 24 && tileId <= 47) {
						originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
						//new piece is lower than original one
						pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
					} else if (tileId >= 72 && tileId <= 95) {
						originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
						//new piece is higher than original one
						pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
					} else {
						originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
						originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
						originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
						//new piece is lower than original one
						pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
						pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
						pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
					}
				}
				// Grey marks a blockade; OnLeaveTile restores originalColor when a piece leaves a
				// safe tile.
				currentTile.tileBackground.color = blockedTile;
				currentTile.tileBackground2.color = blockedTile;
				currentTile.tileBackground3.color = blockedTile;
			}

	

			// Re-enabled so the grid lays out the pieces for any count.
			currentTile.tileContentGrid.enabled = true;
		}

		/// <summary>
		/// Finishes a piece that reached its last index: clears housePiece, resets the six counter,
		/// turns the collider off so it can no longer be picked, marks it Housed and adds one to
		/// its color's house count.
		/// </summary>
		private void OnHousePiece (PieceManager pieceManager, Transform pieceTrans)
		{
			housePiece = false;
			_gameManager.sixCounter = 0;
			pieceManager.pieceCollider.enabled = false;
			pieceManager.PieceStatus = GameRules.PieceStatus.Housed;
			pieceManager.transform.localScale = scale_75;

			if (_gameManager.IsBlueTurn ()) {
				_gameManager.blueHouses++;
				pieceTrans.parent = _board.regionHomes [0];
				_board.regionHomeGrids [0].enabled = true;
				// Score label shows the color's housed count.
				_board.teamScores [0].text = string.Empty + _gameManager.blueHouses;
				// The fourth housed piece calls OnWin; the rest of this method still runs
				// afterwards.
				if (_gameManager.blueHouses == 4) {
					_gameManager.OnWin (GameRules.Team.Blue);
				}
			} else if (_gameManager.IsRedTurn ()) {
				_gameManager.redHouses++;
				pieceTrans.parent = _board.regionHomes [1];
				_board.regionHomeGrids [1].enabled = true;
				_board.teamScores [1].text = string.Empty + _gameManager.redHouses;
				if (_gameManager.redHouses == 4) {
					_gameManager.OnWin (GameRules.Team.Red);
				}
			} else if (_gameManager.IsGreenTurn ()) {
				_gameManager.greenHouses++;
				pieceTrans.parent = _board.regionHomes [2];
				_board.regionHomeGrids [2].enabled = true;
				_board.teamScores [2].text = string.Empty + _gameManager.greenHouses;
				if (_gameManager.greenHouses == 4) {
					_gameManager.OnWin (GameRules.Team.Green);
				}
			} else {
				_gameManager.yellowHouses++;
				pieceTrans.parent = _board.regionHomes [3];
				_board.regionHomeGrids [3].enabled = true;
				_board.teamScores [3].text = string.Empty + _gameManager.yellowHouses;
				if (_gameManager.yellowHouses == 4) {
					_gameManager.OnWin (GameRules.Team.Yellow);
				}
			}
			// childCount includes this piece, so it runs from 1 to 4.
			int childCount = pieceTrans.parent.childCount;
            
			// Depth depends on the viewing PlayerTeam (outside local multiplayer) and on the
			// piece's team; some pairs start from base 376 instead of 6.
			if (_gameManager.PlayerTeam == GameRules.Team.Red && !_gameManager.IsLocalMultiplayer ()) {
				if (pieceManager.Team != GameRules.Team.Yellow) {
					// For a red viewer depth falls by 3 per housed piece; childCount 1 gives 12,
					// 13, 14 and childCount 4 gives 3, 4, 5.
					pieceManager.piecePartOne.depth = (6 + 3 * (3 - childCount));
					pieceManager.piecePartTwo.depth = 7 + 3 * (3 - childCount);
					pieceManager.piecePartThree.depth = 8 + 3 * (3 - childCount);
				} else {
					pieceManager.piecePartOne.depth = 376 + 3 * (3 - childCount);
					pieceManager.piecePartTwo.depth = 377 + 3 * (3 - childCount);
					pieceManager.piecePartThree.depth = 378 + 3 * (3 - childCount);
				}
			} else if (_gameManager.PlayerTeam == GameRules.Team.Green && !_gameManager.IsLocalMultiplayer ()) {
				if (pieceManager.Team == GameRules.Team.Blue) {
					pieceManager.piecePartOne.depth = 376 + 3 * (3 - childCount);
					pieceManager.piecePartTwo.depth = 377 + 3 * (3 - childCount);
					pieceManager.piecePartThree.depth = 378 + 3 * (3 - childCount);
				} else {
					pieceManager.piecePartOne.depth = 6 + 3 * (3 - childCount);
					pieceManager.piecePartTwo.depth = 7 + 3 * (3 - childCount);
					pieceManager.piecePartThree.depth = 8 + 3 * (3 - childCount);
				}
			} else if (_gameManager.PlayerTeam == GameRules.Team.Yellow && !_gameManager.IsLocalMultiplayer ()) {
				if (pieceManager.Team != GameRules.Team.Red) {
					// For a yellow viewer depth rises by 3; childCount 1 gives 6, 7, 8 and 4 gives
					// 15, 16, 17.
					pieceManager.piecePartOne.depth = 6 + 3 * (childCount - 1);
					pieceManager.piecePartTwo.depth = 7 + 3 * (childCount - 1);
					pieceManager.piecePartThree.depth = 8 + 3 * (childCount - 1);
				} else {
					pieceManager.piecePartOne.depth = 376 + 3 * (childCount - 1);
					pieceManager.piecePartTwo.depth = 377 + 3 * (childCount - 1);
					pieceManager.piecePartThree.depth = 378 + 3 * (childCount - 1);
				}
			} else if (pieceManager.Team == GameRules.Team.Green && !_gameManager.IsLocalMultiplayer ()) {
				// Reached when no viewer branch matched, e.g. a blue PlayerTeam; a green piece
				// then stacks from base 376.
				pieceManager.piecePartOne.depth = 376 + 3 * (childCount - 1);
				pieceManager.piecePartTwo.depth = 377 + 3 * (childCount - 1);
				pieceManager.piecePartThree.depth = 378 + 3 * (childCount - 1);
			} else {
				// Default, which local multiplayer always reaches: base 6 rising by 3 per housed
				// piece.
				pieceManager.piecePartOne.depth = 6 + 3 * (childCount - 1);
				pieceManager.piecePartTwo.depth = 7 + 3 * (childCount - 1);
				pieceManager.piecePartThree.depth = 8 + 3 * (childCount - 1);
			}
			// Home animation plays after every housing, winning or not.
			_board.PlayReachedHomeAnimation ();
		}

		/// <summary>
		/// Runs for a piece landing on an Occupied tile, and for the capture case of OnSafeTile.
		/// </summary>
		public void OnOccupiedTile (TileManager currentTile, PieceManager pieceManager)
		{	
			List<int> path = new List<int> ();
			if (_gameManager.IsBlueTurn ()) {
				path = _gameManager._movesHandler.blueMoves;
			} else if (_gameManager.IsRedTurn ()) {
				path = _gameManager._movesHandler.redMoves;
			} else if (_gameManager.IsGreenTurn ()) {
				path = _gameManager._movesHandler.greenMoves;
			} else if (_gameManager.IsYellowTurn ()) {
				path = _gameManager._movesHandler.yellowMoves;
			}
			int tileIndex = currentTile.GetIndex ();
			//If enemies 				
			if (pieceManager.Team != currentTile.tileContentParent.GetChild (0).GetComponent<PieceManager> ().Team) {
				// Capture: the arriver is the last child because it was just parented here, so the
				// first childCount-1 children are the victims; with 2 children there is one
				// victim.
				int pieceInTileCount = currentTile.tileContentParent.childCount - 1;
                
				// Victims are gathered before any is sent home, since sending reparents them and
				// would shift the child indices during the loop.
				List<PieceManager> pieceManagerList = new List<PieceManager> ();
				for (int i = 0; i < pieceInTileCount; i++) {
					pieceManagerList.Add (currentTile.tileContentParent.GetChild (i).GetComponent<PieceManager> ());
				}
				pieceInTileCount = pieceManagerList.Count;
				// The arriver takes the tile's base depths; the tile stays Occupied.
				pieceManager.piecePartOne.depth = currentTile.depthOne;
				pieceManager.piecePartTwo.depth = currentTile.depthTwo;
				pieceManager.piecePartThree.depth = currentTile.depthThree;
				for (int i = 0; i < pieceInTileCount; i++) {
					PutPieceToSleep (pieceManagerList [i]);
				}
			} else {
				//2 Children
				int childCount = currentTile.tileContentParent.childCount;

				// Same team with two pieces forms a blockade: depths are ordered by the first
				// piece's tile id on the current path and the background turns grey.
				if (childCount == 2) {
					for (int i = 0; i < childCount; i++) {
						currentTile.tileContentParent.GetChild (i).localScale = scaleOne;
					}
					//Another piece enroute or put to sleep piece
					if (_gameManager.PlayerTeam == GameRules.Team.Blue
					    || _gameManager.PlayerTeam == GameRules.Team.Yellow || _gameManager.IsLocalMultiplayer ()) {
						//either blue or yellow moves to green's home path
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0)
                            .GetComponent<PieceManager> ();
						int tileId = path [originalPiece.GetIndex ()];
						if (tileId >= 24 && tileId <= 47) {							
							originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
							originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
							originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
							//new piece is lower than original one
							pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
							pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
							pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
						} 
						//moving piece is higher than original one 
						else {							
							originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
							originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
							originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
							pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
							pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
							pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
						}
					} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {						
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0)
                            .GetComponent<PieceManager> ();
						int tileId = path [originalPiece.GetIndex ()];
						if (tileId >= 24 && tileId <= 47) {
							originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
							originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
							originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
							//new piece is lower than original one
							pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
							pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
							pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
						} else if (tileId >= 72 && tileId <= 95) {
							originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
							originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
							originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
							//new piece is higher than original one
							pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
							pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
							pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
						} else {
							originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
							originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
							originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
							//new piece is lower than original one
							pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
							pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
							pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
						}
					} else if (_gameManager.PlayerTeam == GameRules.Team.Red) {						
						PieceManager originalPiece = currentTile.tileContentParent.GetChild (0)
                            .GetComponent<PieceManager> ();
						int tileId = path [originalPiece.GetIndex ()];
						if (tileId >= 24 && tileId <= 47) {	
							originalPiece.piecePartOne.depth = currentTile.depthOne + 6;
							originalPiece.piecePartTwo.depth = currentTile.depthTwo + 6;
							originalPiece.piecePartThree.depth = currentTile.depthThree + 6;
							//new piece is lower than original one
							pieceManager.piecePartOne.depth = currentTile.depthOne + 9;
							pieceManager.piecePartTwo.depth = currentTile.depthTwo + 9;
							pieceManager.piecePartThree.depth = currentTile.depthThree + 9;
						} else {							
							originalPiece.piecePartOne.depth = currentTile.depthOne + 9;
							originalPiece.piecePartTwo.depth = currentTile.depthTwo + 9;
							originalPiece.piecePartThree.depth = currentTile.depthThree + 9;
							//new piece is lower than original one
							pieceManager.piecePartOne.depth = currentTile.depthOne + 6;
							pieceManager.piecePartTwo.depth = currentTile.depthTwo + 6;
							pieceManager.piecePartThree.depth = currentTile.depthThree + 6;
						}
					}
					currentTile.tileBackground.color = blockedTile;
					currentTile.tileBackground2.color = blockedTile;
					currentTile.tileBackground3.color = blockedTile;

					// For the tile ids listed below, both pieces shrink to 0.75 and the grid cell
					// narrows to 10.
					PieceManager lastPiece = currentTile.tileContentParent.GetChild (0)
                        .GetComponent<PieceManager> ();					
					int lastPieceTileId = path [lastPiece.GetIndex ()];
					if (lastPieceTileId == 0 ||
					    lastPieceTileId == 2 ||
					    lastPieceTileId == 88 ||
					    lastPieceTileId == 72 ||
					    lastPieceTileId == 71 ||
					    lastPieceTileId == 69 ||
					    lastPieceTileId == 31 ||
					    lastPieceTileId == 47) {
						lastPiece.transform.localScale = scale_75;
						currentTile.tileContentParent.GetChild (1).transform.localScale = scale_75;
						currentTile.tileContentGrid.cellWidth = 10;
					}
				}

				// Re-enabled after any same-team arrival so the tile's pieces are laid out again.
				currentTile.tileContentGrid.enabled = true;
			}
		}

		/// <summary>
		/// Lays out the tile a piece is leaving and returns it, or null when the piece had no tile,
		/// as for an asleep piece. It runs after the piece has been parented away, so childCount
		/// counts only the pieces left behind.
		/// </summary>
		private TileManager OnLeaveTile (PieceManager pieceManager)
		{
			if (pieceManager.currentTileParent != null) {
				TileManager previous = pieceManager.currentTileParent;
				int childCount = previous.tileContentParent.childCount;
				//last token leaves the tile
				if (childCount == 0) {
					// Last piece gone: an Occupied tile returns to Empty; Safe and Home tiles keep
					// their status.
					if (previous.tileProperty == GameRules.TileStatus.Occupied) {
						previous.tileProperty = GameRules.TileStatus.Empty;
					}
				} else if (childCount == 1) {
					// One piece left: it returns to full size and base depths, and the blockade
					// grey is undone, white for plain tiles and originalColor for safe tiles; Home
					// backgrounds are left as they are.
					for (int i = 0; i < childCount; i++) {
						previous.tileContentParent.GetChild (i).localScale = scaleOne;
						PieceManager pieces = previous.tileContentParent.GetChild (i).GetComponent<PieceManager> ();
						pieces.piecePartOne.depth = previous.depthOne;
						pieces.piecePartTwo.depth = previous.depthTwo;
						pieces.piecePartThree.depth = previous.depthThree;
					}
					if (previous.tileProperty != GameRules.TileStatus.Safe && previous.tileProperty != GameRules.TileStatus.Home) {
						previous.tileBackground.color = Color.white;
						previous.tileBackground2.color = Color.white;
						previous.tileBackground3.color = Color.white;
					} else if (previous.tileProperty == GameRules.TileStatus.Safe) {
						previous.tileBackground.color = previous.originalColor;
						previous.tileBackground2.color = previous.originalColor;
						previous.tileBackground3.color = previous.originalColor;
					}
				} //2 Children
				else if (childCount == 2) {
					// Two pieces left: both full size.
					for (int i = 0; i < childCount; i++) {
						previous.tileContentParent.GetChild (i).localScale = scaleOne;
					}
					if (_gameManager.PlayerTeam == GameRules.Team.Blue
					    || _gameManager.PlayerTeam == GameRules.Team.Yellow) {
						// These lines set the leaving piece's depths, replacing the 460 to 462
						// that PerformMoves set just before this call.
						pieceManager.piecePartOne.depth = previous.depthOne + 3;
						pieceManager.piecePartTwo.depth = previous.depthTwo + 3;
						pieceManager.piecePartThree.depth = previous.depthThree + 3;
					} else if (_gameManager.PlayerTeam == GameRules.Team.Green
					           || _gameManager.PlayerTeam == GameRules.Team.Red) {
						PieceManager pieces = previous.tileContentParent.GetChild (0)
                            .GetComponent<PieceManager> ();
						pieces.piecePartOne.depth = previous.depthOne + 9;
						pieces.piecePartTwo.depth = previous.depthTwo + 9;
						pieces.piecePartThree.depth = previous.depthThree + 9;
						pieceManager.piecePartOne.depth = previous.depthOne + 6;
						pieceManager.piecePartTwo.depth = previous.depthTwo + 6;
						pieceManager.piecePartThree.depth = previous.depthThree + 6;
					}
				}
				// The caller re-enables this tile's grid.
				return pieceManager.currentTileParent;
			}
			return null;
		}

		/// <summary>
		/// Plays the smash sound, puts the piece to sleep and sends it home; isOther6 is raised
		/// when the capturing diceValue is not 6.
		/// </summary>
		private void PutPieceToSleep (PieceManager pieceManager)
		{			
			_gameManager._screenManager._sound.OnSmash ();
			pieceManager.PutToSleep ();
			if (GameRules.diceValue != 6) {
				_gameManager.isOther6 = true;
			}
			OnSendHome (pieceManager);
		}

		public void OnSendHome (PieceManager pieceManager)
		{
			// The first empty one of the victim's four sleeping slots is used; a free slot must
			// exist, otherwise newIndex stays -1.
			int newIndex = -1;
			switch (pieceManager.Team) {
			case GameRules.Team.Blue:
				for (int i = 0; i < 4; i++) {
					if (_board.pieceParentGrids [0].GetChild (i).childCount == 0) {
						newIndex = i;
						break;
					}
				}
				// Reparented before the walk-back, so the final local tween to zero lands in this
				// slot.
				pieceManager.transform.parent = _board.pieceParentGrids [0].GetChild (newIndex);
				break;

			case GameRules.Team.Red:
				for (int i = 0; i < 4; i++) {
					if (_board.pieceParentGrids [1].GetChild (i).childCount == 0) {
						newIndex = i;
						break;
					}
				}
				pieceManager.transform.parent = _board.pieceParentGrids [1].GetChild (newIndex);
				break;

			case GameRules.Team.Green:
				for (int i = 0; i < 4; i++) {
					if (_board.pieceParentGrids [2].GetChild (i).childCount == 0) {
						newIndex = i;
						break;
					}
				}
				pieceManager.transform.parent = _board.pieceParentGrids [2].GetChild (newIndex);
				break;

			case GameRules.Team.Yellow:
				for (int i = 0; i < 4; i++) {
					if (_board.pieceParentGrids [3].GetChild (i).childCount == 0) {
						newIndex = i;
						break;
					}
				}
				pieceManager.transform.parent = _board.pieceParentGrids [3].GetChild (newIndex);
				break;
			}
			// The index is read now, before TweenPieceHome resets it to -1.
			int currentIndex = pieceManager.GetIndex ();
			StartCoroutine (TweenPieceHome (currentIndex, pieceManager.Team, pieceManager.transform.gameObject, pieceManager));
		}

		/*Transition effect for send home*/
		private IEnumerator TweenPieceHome (int currentIndex, GameRules.Team team, GameObject piece, PieceManager pieceMan)
		{			
			List<int> path = new List<int> ();
			// Raised for the whole walk-back; PerformMoves waits on it before handing off the
			// turn.
			isSendingHome = true;
			if (team == GameRules.Team.Blue) {
				path = _movesHandler.blueMoves;
			} else if (team == GameRules.Team.Red) {
				path = _movesHandler.redMoves;
			} else if (team == GameRules.Team.Green) {			
				path = _movesHandler.greenMoves;
			} else {
				path = _movesHandler.yellowMoves;
			}
			// Walks back from currentIndex to index 1 at 0.04 s per tile in world space; e.g.
			// index 20 takes 20 steps, about 0.8 s, then one more step into the slot.
			for (int i = currentIndex; i > 0; i--) {
				piece.transform.positionTo (0.04f, _board.tileTransforms [path [i]].position, false);
				yield return new WaitForSeconds (0.04f);
			}
			piece.transform.localPositionTo (0.04f, vectZero, false);
			// The victim is asleep again with index -1 and default depths 6 to 8.
			pieceMan.SetIndex (-1);
			pieceMan.piecePartOne.depth = 6;
			pieceMan.piecePartTwo.depth = 7;
			pieceMan.piecePartThree.depth = 8;
			// The capturing player gets the special roll 20 and moveCount 1 or 2, as after a
			// housing; PerformMoves reads these once isSendingHome clears.
			_gameManager.movedForSpecialRoll = false;
			//special roll is 20 for send home
			GameRules.diceValue = 20;
			if (_gameManager.movedForRoll1 && _gameManager.movedForRoll2) {
				_gameManager.moveCount = 1;
				_gameManager.hasPlayedThisRound = false;
			} else {
				_gameManager.moveCount = 2;
				_gameManager.hasPlayedThisRound = false;
			}
			isSendingHome = false;
		}

		public bool AwakePieceHasValidMove (PieceManager pieceManager)
		{

			// True when index plus diceValue stays below 72: index 68 with 3 gives 71 and passes,
			// with 4 gives 72 and fails. An asleep piece at -1 passes with any roll below 73.
			if (pieceManager.GetIndex () + GameRules.diceValue < 72) {
				return true;
			}
			return false;
		}

		public bool IsNotHouseablePiece (PieceManager pieceManager)
		{
			int pieceIndex = pieceManager.GetIndex ();
			// The exact opposite of AwakePieceHasValidMove for the same roll.
			if (pieceIndex + GameRules.diceValue >= 72) {
				return true;
			}
			return false;
		}

		public void AutomatePlayersMove ()
		{
			// Runs only on the player's own turn and chooses one of three outcomes: the AI makes
			// the player's move, playable pieces are marked, or the turn is passed.
			if (_gameManager.IsPlayerTurn ()) {
				// Tallies of awake and asleep pieces among the player's four.
				int awakeCount = 0;
				int asleepCount = 0;
				for (int i = 0; i < 4; i++) {
					if (_gameManager.playerPieces [i].IsAwake ()) {
						awakeCount++;
					}
				}
				for (int i = 0; i < 4; i++) {
					if (_gameManager.playerPieces [i].IsAsleep ()) {
						asleepCount++;
					}
				}
				int unhousablePieces = 0;
				// Unhousable: awake, past index 50, and the roll would reach 72 or more.
				for (int i = 0; i < 4; i++) {
					if (_gameManager.playerPieces [i].IsAwake () && _gameManager.playerPieces [i].GetIndex () > 50 && IsNotHouseablePiece (_gameManager.playerPieces [i])) {
						unhousablePieces++;
					}
				}
				bool doubleUnhousablePieces = false;
				bool almostCantRollFive = false;
				int count = 0;
				// count sums awake pieces that can take diceValue and asleep pieces that can wake
				// on a rolled 5.
				for (int i = 0; i < 4; i++) {
					if (_gameManager.playerPieces [i].IsAwake ()) {
						if (AwakePieceHasValidMove (_gameManager.playerPieces [i])) {
							count++;
						}
					} else if (_gameManager.playerPieces [i].IsAsleep ()) {
						if (_gameManager.RolledA5 ()) {
							count++;
						}
					}
				}
				// Set when a 5 was rolled, a piece is asleep and every awake piece is unhousable.
				if (unhousablePieces != 0) {
					if (_gameManager.RolledA5 () && asleepCount != 0 
					    && unhousablePieces == awakeCount) {
						almostCantRollFive = true;
					}
				}


						
				// Only one piece can use the roll.
				bool oneValidSender = false;
				if (count == 1) {
					oneValidSender = true;
				}

				bool fromPlayersThird = false;
				// On doubles with a normal roll, an awake piece below index 63 that shares its
				// tile with one other piece triggers the automatic move.
				if (_gameManager.IsDoubles () && !IsASpecialMove ()) {
					for (int i = 0; i < 4; i++) {				
						if (_gameManager.playerPieces [i].IsAwake () && _gameManager.playerPieces [i].currentTileParent != null
						    && _gameManager.playerPieces [i].currentTileParent.GetComponent<TileManager> ().tileContentParent.childCount == 2) {
							if (_gameManager.playerPieces [i].GetIndex () < 63)
								fromPlayersThird = true;
						}
					}
				}


				//If player does not have any awake piece
				if (awakeCount == 0 && _gameManager.RolledA5 () || 
				    //If player has only one awake piece and player did not roll a five
				    (awakeCount == 1 && !_gameManager.RolledA5 ()) ||
					 //If player rolls a 5 but all awake pieces are unmovable
						(doubleUnhousablePieces || oneValidSender || almostCantRollFive && count != 0 || fromPlayersThird)
				    ) {
					// && binds tighter than || above, so count != 0 qualifies only
					// almostCantRollFive. Example: no awake piece and a 5 rolled sends the move to
					// the AI, as does a single awake piece without a 5.
					_AI.OnAIMove (_gameManager.PlayerTeam);

				} else {
					//show playable
					int movables = 0;
					// Only awake pieces are counted as movables; asleep pieces are not considered
					// here.
					for (int i = 0; i < 4; i++) {				
						if (_gameManager.playerPieces [i].IsAwake ()) {	
							if (!IsASpecialMove ()) {
								// On a normal roll a piece counts if either die fits; continue
								// keeps it from being counted twice.
								if (_gameManager.playerPieces [i].GetIndex () + GameRules.diceValuex1 < 72
								    || _gameManager.playerPieces [i].GetIndex () + GameRules.diceValuex2 < 72) {
									movables++;
									continue;
								}
							}
							// A special roll uses diceValue itself.
							if (IsASpecialMove () && _gameManager.playerPieces [i].GetIndex () + GameRules.diceValue < 72) {
								movables++;
							}				
						}
					}
					// If nothing moves, the dice dim and the turn passes; e.g. two awake pieces at
					// 70 and 71 rolling 3 and 4 give movables 0.
					if (movables != 0) {
						ShowPlayablePieces ();
					} else {
						_board.DimDice ();

						// Same hand-off RPCs as at the end of PerformMoves.
						if (_gameManager.IsOnlineMultiplayer () && isLocalPlayerMove) {
							isLocalPlayerMove = false;
							//notify other user the tweening has been completed, and next person can play
							//Transfer the turn data to the other person to play
							_gameManager._photon.photonView.RPC ("TweenComplete", PhotonTargets.Others);
							_gameManager._photon.photonView.RPC ("OnPostMove", PhotonTargets.Others, _gameManager.OnlineTag, _gameManager.CurrentTurn, GameRules.diceValue, false);
						}
						_gameManager.PostMove (null, false);

					}
				}
			}
		}

		/// <summary>
		/// Marks each of the player's four pieces playable or unplayable for the current roll and
		/// counts them. If a locally controlled turn has nothing movable, it then goes on to the
		/// next move or to the no-move flow.
		/// </summary>
		public void ShowPlayablePieces ()
		{
			List<int> path = new List<int> ();
			// Counters are reset on every call.
			playableCounter = 0;
			unplayableCounter = 0;
			if (_gameManager.IsBlueTurn ()) {
				path = _movesHandler.blueMoves;
			} else if (_gameManager.IsRedTurn ()) {
				path = _movesHandler.redMoves;
			} else if (_gameManager.IsGreenTurn ()) {
				path = _movesHandler.greenMoves;
			} else if (_gameManager.IsYellowTurn ()) {
				path = _movesHandler.yellowMoves;
			}
			bool isAnyMovablePiece = false;
			for (int i = 0; i < 4; i++) {
				/*IsAsleep() Way:(>)*/
				if (_gameManager.playerPieces [i].IsAsleep () && _gameManager.RolledA5 () && !IsASpecialMove ()) {

					// Waking is blocked when the color's entry tile already holds two pieces.
					bool moveIntoHell = false;
					if (_gameManager.IsBlueTurn ()) {
						if (_board.tiles [_movesHandler.blueMoves [0]].tileContentParent.childCount == 2) {
							moveIntoHell = true;
						}
					} else if (_gameManager.IsRedTurn ()) {
						if (_board.tiles [_movesHandler.redMoves [0]].tileContentParent.childCount == 2) {
							moveIntoHell = true;
						}
					} else if (_gameManager.IsGreenTurn ()) {
						if (_board.tiles [_movesHandler.greenMoves [0]].tileContentParent.childCount == 2) {
							moveIntoHell = true;
						}
					} else {
						if (_board.tiles [_movesHandler.yellowMoves [0]].tileContentParent.childCount == 2) {
							moveIntoHell = true;
						}
					}


					/*If move is valid*/
					if (!moveIntoHell) {		
						isAnyMovablePiece = true;
						playableCounter++;
						_gameManager.playerPieces [i].SetPlayablePiece ();
					}else{
						unplayableCounter++;
						_gameManager.playerPieces [i].SetUnplayablePiece ();
					}
						
				} else if (_gameManager.playerPieces [i].IsAwake () && !IsASpecialMove ()) {
					//Normal Moves
					if (_gameManager.playerPieces [i].GetIndex () + GameRules.diceValuex1 < 72 
					    || _gameManager.playerPieces [i].GetIndex () + GameRules.diceValuex2 < 72) {

						// An awake piece with no tile ends the whole method at once: later pieces
						// stay unmarked and the no-move hand-off is skipped.
						if (_gameManager.playerPieces [i].currentTileParent == null) {
							return;
						}
						// moveIntoHell is for die 1 and superMoveIntOHell for die 2; each is true
						// when its die is spent, overshoots index 71, or passes a tile holding two
						// pieces that is not a Home tile.
						bool moveIntoHell = false;	
						int firstMove = GameRules.diceValuex1;	
						int secondMove = GameRules.diceValuex2;
						int currentIndex = _gameManager.playerPieces [i].GetIndex ();
						if (!_gameManager.movedForRoll1) {
							if (currentIndex + firstMove < 72) {
								for (int j = 1; j <= firstMove; j++) {
									// Index 71, the last path index, is never checked for a block.
									if (currentIndex + j != 71) {
										if (_board.tiles [path [currentIndex + j]].tileContentParent.childCount == 2) {
											if (_board.tiles [path [currentIndex + j]].tileProperty != GameRules.TileStatus.Home) {
												moveIntoHell = true;
											}
										}
									}
								}
							} else {
								moveIntoHell = true;
							}
						} else {
							moveIntoHell = true;
						}
						bool superMoveIntOHell = false;
						if (!_gameManager.movedForRoll2) {
							if (currentIndex + secondMove < 72) {
								for (int j = 1; j <= secondMove; j++) {
									if (currentIndex + j != 71) {
										if (_board.tiles [path [currentIndex + j]].tileContentParent.childCount == 2) {
											if (_board.tiles [path [currentIndex + j]].tileProperty != GameRules.TileStatus.Home) {
												superMoveIntOHell = true;
											}
										}
									}
								}
							} else {
								superMoveIntOHell = true;
							}
						} else {
							superMoveIntOHell = true;
						}
						// A die is usable when unspent and its path is clear; HasOppnInSafeTile
						// must then be false for at least one unspent die.
						if (!moveIntoHell && !_gameManager.movedForRoll1 || 
						    !superMoveIntOHell && !_gameManager.movedForRoll2) {
							if (!_AI.HasOppnInSafeTile (_gameManager.playerPieces [i].Team, _gameManager.playerPieces [i].GetIndex (), firstMove, path)
							    && !_gameManager.movedForRoll1 || !_AI.HasOppnInSafeTile (_gameManager.playerPieces [i].Team, _gameManager.playerPieces [i].GetIndex (), secondMove, path) 
							    && !_gameManager.movedForRoll2) {
								// Both dice unspent: playable if either path is clear. Only die 2
								// left: decided by superMoveIntOHell. Only die 1 left: decided by
								// moveIntoHell, with a hint that names die 1's value.
								if (!_gameManager.movedForRoll1 && !_gameManager.movedForRoll2) {

									if (!moveIntoHell) {
										isAnyMovablePiece = true;
										playableCounter++;
										_gameManager.playerPieces [i].SetPlayablePiece ();
									} else if (!superMoveIntOHell) {
										isAnyMovablePiece = true;
										playableCounter++;
										_gameManager.playerPieces [i].SetPlayablePiece ();
									} else {
										unplayableCounter++;
										_gameManager.playerPieces [i].SetUnplayablePiece ();
									}

								} else if (_gameManager.movedForRoll1 && !_gameManager.movedForRoll2) {

									if (superMoveIntOHell) {
										unplayableCounter++;
										_gameManager.playerPieces [i].SetUnplayablePiece ();
									} else {
										isAnyMovablePiece = true;
										playableCounter++;
										_gameManager.playerPieces [i].SetPlayablePiece ();
									}

								} else if (_gameManager.movedForRoll2 && !_gameManager.movedForRoll1) {

									if (moveIntoHell) {
										unplayableCounter++;
										_gameManager.playerPieces [i].SetUnplayablePiece ();
									} else {		
										// Prompts the player with the value of the die still to be
										// played.
										_gameManager.TriggerReason ("Move " + GameRules.diceValuex1 + " spaces", false);
										isAnyMovablePiece = true;
										playableCounter++;
										_gameManager.playerPieces [i].SetPlayablePiece ();
									}

								} else if (!_gameManager.movedForRoll1 && !moveIntoHell) {

									isAnyMovablePiece = true;
									playableCounter++;
									_gameManager.playerPieces [i].SetPlayablePiece ();

								} else if (!_gameManager.movedForRoll2 && !superMoveIntOHell) {

									isAnyMovablePiece = true;
									playableCounter++;
									_gameManager.playerPieces [i].SetPlayablePiece ();

								} else {
									unplayableCounter++;
									_gameManager.playerPieces [i].SetUnplayablePiece ();
								}
							} else {
								unplayableCounter++;
								_gameManager.playerPieces [i].SetUnplayablePiece ();
							}

						} else {
							unplayableCounter++;
							_gameManager.playerPieces [i].SetUnplayablePiece ();
						}
					} else {
						unplayableCounter++;
						_gameManager.playerPieces [i].SetUnplayablePiece ();
					}
				} else if (_gameManager.playerPieces [i].IsAwake () && IsASpecialMove ()) {//Enough Spaces for special rolls				
					// A piece that can't fit the special roll gets no mark and no count here.
					if (AwakePieceHasValidMove (_gameManager.playerPieces [i])) {	
						if (_gameManager.playerPieces [i].currentTileParent == null) {
							return;
						}
						bool moveIntoHell = false;		
						int move = GameRules.diceValue;
						int currentIndex = _gameManager.playerPieces [i].GetIndex ();

						TileManager currentTile = _gameManager.playerPieces [i].currentTileParent;
						// Special roll: every tile passed must hold fewer than two pieces, Home
						// tiles included, except index 71; movedForSpecialRoll must still be false
						// and HasOppnInSafeTile must return false.
						if (currentIndex + move < 72) {
							for (int j = 1; j <= move; j++) {
								if (currentIndex + j != 71) {
									if (_board.tiles [path [currentIndex + j]].tileContentParent.childCount == 2) {
										moveIntoHell = true;
									}
								}
							}
						} else {
							moveIntoHell = true;
						}
						if (!moveIntoHell && !_gameManager.movedForSpecialRoll) {
							if (!_AI.HasOppnInSafeTile (_gameManager.playerPieces [i].Team, _gameManager.playerPieces [i].GetIndex (), move, path)) {
								isAnyMovablePiece = true;
								playableCounter++;								
								_gameManager.playerPieces [i].SetPlayablePiece ();
							} else {
								unplayableCounter++;
								_gameManager.playerPieces [i].SetUnplayablePiece ();
							}
						} else {
							unplayableCounter++;
							_gameManager.playerPieces [i].SetUnplayablePiece ();
						}
					}
				} else {
					// Every other piece, such as an asleep one with no 5 or during a special roll,
					// is unplayable.
					unplayableCounter++;
					_gameManager.playerPieces [i].SetUnplayablePiece ();
				}

				// A piece flagged wasInABlockade that was just shown as playable is demoted once,
				// its flag is cleared and isAnyMovablePiece is worked out again from the counter.
				if (_gameManager.playerPieces [i].wasInABlockade) {
					if (_gameManager.playerPieces [i].piecePlayableIndicator.activeInHierarchy) {
						unplayableCounter++;
						playableCounter--;
						isAnyMovablePiece = playableCounter > 0;
						_gameManager.playerPieces [i].wasInABlockade = false;
						_gameManager.playerPieces [i].SetUnplayablePiece ();
					}
				}
			}

			// Only the side that controls this turn acts when nothing is movable.
			if (!_gameManager.IsOnlineMultiplayer () || (_gameManager.IsOnlineMultiplayer () && isLocalPlayerMove)) {
				if (!isAnyMovablePiece) {
					// unplayableCounter of 4 means every piece was marked unplayable.
					if (playableCounter == 0 || unplayableCounter == 4) {
						// Same steps as the no-move branch of CalculateMoves: the AI flow with one
						// move left, otherwise drop a special roll, spend a move and offer the
						// next one.
						if (_gameManager.moveCount == 1) {
							_AI.CallNoPossibleMoves ();
						} else if (_gameManager.moveCount > 1) {
							if (IsASpecialMove ()) {
								GameRules.diceValue = 0;
							}
							_gameManager.moveCount--;
							_gameManager.ExtraMove ();
						}
					}
				}
			}
		}

		public void CallToPerform (GameObject pieceObject, Transform pieceTrans, int roll, PieceManager pieceManager, OnQueueJobComplete callback)
		{
			// Passes isLocal as false, so the no-move branch of CalculateMoves takes no action;
			// the callback is reached only through PerformMoves.
			CalculateMoves (pieceManager.GetIndex (), pieceObject, pieceTrans, pieceManager, false, callback);
		}
	}
}
