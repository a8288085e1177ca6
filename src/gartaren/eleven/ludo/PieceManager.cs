/*
 * Represents one board piece: it holds the piece's team, controller and status, and turns a tap on
 * the piece into a move request to the game manager. SetPieceProperties sets the piece up, and
 * SetPlayablePiece or SetUnplayablePiece turn its input on or off each turn. OnPlayPiece reads the
 * dice values in GameRules and the per-round flags on GameManager (hasRolledThisRound,
 * movedForRoll1, movedForRoll2, movedForSpecialRoll) to decide which roll applies. It either
 * reports the move through GameManager.OnPiecePlayed at once or shows a two-button chooser so the
 * player can pick a die. OnRoll1Move and OnRoll2Move write the chosen die into GameRules.diceValue
 * before reporting, so OnPiecePlayed sees the value picked for this piece.
 */
using UnityEngine;
using System.Collections.Generic;

namespace gartaren.eleven.ludo
{
    public class PieceManager : MonoBehaviour
    {
        /// <summary>
        /// Compared with _gameManager.CurrentTurn in IsPieceTurn, and with the Team of a piece on a
        /// landing tile to spot an opponent.
        /// </summary>
        public GameRules.Team Team;
        /// <summary>
        /// An AI handler loses input in SetPieceProperties, and OnPlayPiece skips the dice chooser
        /// branch for it.
        /// </summary>
        public GameRules.TeamHandler Handler;
        /// <summary>
        /// Housed makes OnPlayPiece return at once; Sleep versus Awake decides whether a rolled 5
        /// wakes the piece.
        /// </summary>
        public GameRules.PieceStatus PieceStatus;
        public GameManager _gameManager;
        public UI2DSprite pieceSprite;
        public UI2DSprite pieceShadeSprite;
        public BoxCollider pieceCollider;
        public UIButton pieceButton;
        public GameObject piecePlayableIndicator;

        /// <summary>
        /// Passed to GameManager.OnPiecePlayed so the manager knows which piece was played.
        /// </summary>
        [HideInInspector]
        public int ID;
        /// <summary>
        /// Step position along the current team's move list; -1 is the initial value. Target
        /// positions are index plus a die value and must stay below 72 to be checked or chosen.
        /// </summary>
        int index = -1;
        /// <summary>
        /// Cleared by PutToSleep and copied into previousTile by SetPlayablePiece and SetScaleOne.
        /// </summary>
        public TileManager currentTileParent = null;


        public UI2DSprite piecePartOne;
        public UI2DSprite piecePartTwo;
        public UI2DSprite piecePartThree;



        Vector3 scale_75 = new Vector3(0.75f, 0.75f, 1);
        Vector3 scale_50 = new Vector3(0.5f, 0.5f, 1);
        Vector3 scale_1 = new Vector3(1, 1, 1);
        Vector3 scaleOne = new Vector3(1, 1, 1);



        bool playable;

        /// <summary>
        /// Cached Transform. It is fetched in Awake and fetched again if still null in
        /// SetPlayablePiece and PiecePlayed. SetScaleOne and PutToSleep use it without that check.
        /// </summary>
        Transform pieceTrans;

        /// <summary>
        /// Snapshot of scale and tile, taken by SetPlayablePiece and SetScaleOne before the scale
        /// is reset.
        /// </summary>
        Vector3 previousScale;
        TileManager previousTile;


        /// <summary>
        /// Chooser holding the two dice buttons. OnPlayPiece hides it on all four pieces of the
        /// current team before showing it on this one, so only one chooser is visible at a time.
        /// </summary>
        public GameObject pieceMovesObject;
        public UI2DSprite pieceMoveRoll1;
        public UI2DSprite pieceMoveRoll2;
        public UILabel pieceRollLabel;

        public bool wasInABlockade = false;

        /// <summary>
        /// Called once per piece to copy in team, colour, ID, manager and handler. The manager
        /// reference must be set here, because every later method reads through _gameManager.
        /// </summary>
        public void SetPieceProperties(GameRules.Team pieceTeam, Color pieceColor, int pieceID, GameManager refGM, GameRules.TeamHandler pieceHandler)
        {
            this.Team = pieceTeam;
            this.pieceSprite.color = pieceColor;
            this.ID = pieceID;
            this._gameManager = refGM;
            this.Handler = pieceHandler;

      // Input is disabled for AI pieces. It is also disabled when the photon wrapper says the
      // manager's OnlineTag is not the local player, so only the local human can tap their own
      // pieces.
      if (pieceHandler == GameRules.TeamHandler.AI )
          {
                pieceCollider.enabled = false;
                pieceButton.enabled = false;
            }
            else if ( !_gameManager._photon.IsLocalPlayer(_gameManager.OnlineTag))
            {
                pieceCollider.enabled = false;
                pieceButton.enabled = false;
            }
        }



        /// <summary>
        /// Caches the Transform once, so later scale changes do not repeat the lookup.
        /// </summary>
        void Awake()
        {
            if (pieceTrans == null)
            {
                pieceTrans = GetComponent<Transform>();
            }

        }

        public void SetIndex(int newIndex)
        {
            this.index = newIndex;
        }

        public int GetIndex()
        {
            return this.index;
        }

        /// <summary>
        /// Handles a tap on the piece. The early returns run in this order: a housed piece, no roll
        /// yet this round, and a sleeping piece whose index is not -1. Any of these makes the tap
        /// do nothing.
        /// </summary>
        public void OnPlayPiece()
        {
            if (this.PieceStatus == GameRules.PieceStatus.Housed)


            {
                return;
            }

            if (!_gameManager.hasRolledThisRound)
                return;

            // A sleeping piece goes on only while its index is still -1; a sleeping piece with any
            // other index is ignored.
            if (IsAsleep() && this.index != -1)
            {
                return;
            }



#region TILE FOR ROLL 1 -- ROLL 2 -- ROLL BOTH
            // Selects the move list for the team whose turn it is. Each entry maps a step position
            // to a board tile id, and entries of -1 are skipped by the tile checks below. If no
            // team turn matches, the list stays empty.
            List<int> teamMoves = new List<int>();
            if (_gameManager.IsBlueTurn())
            {
                teamMoves = _gameManager._movesHandler.blueMoves;
            }
            else if (_gameManager.IsRedTurn())
            {
                teamMoves = _gameManager._movesHandler.redMoves;
            }
            else if (_gameManager.IsGreenTurn())
            {
                teamMoves = _gameManager._movesHandler.greenMoves;
            }
            else if (_gameManager.IsYellowTurn())
            {
                teamMoves = _gameManager._movesHandler.yellowMoves;
            }
#endregion
            // Taps made on another team's turn fall through and do nothing.
            if (IsPieceTurn())
            {

                //if piece asleep and rolled a 5
                if ((IsAsleep()) && (_gameManager.RolledA5()))
                {
                    pieceCollider.enabled = false;
                    pieceButton.enabled = false;

                    this.PieceStatus = GameRules.PieceStatus.Awake;
                    _gameManager.OnPiecePlayed(this.ID);
                }

                //if not asleep or did not roll a 5
                else if ((this.Handler != GameRules.TeamHandler.AI) && ( _gameManager.IsPlayerTurn()))
                {

                    //if the roll is a special move
                    if ( (_gameManager._moves.IsASpecialMove()) && (!_gameManager.movedForSpecialRoll))
                    {
                        _gameManager.OnPiecePlayed(this.ID);
                    }
                    //if rolled both but one move was used
                    else if ((_gameManager.movedForRoll1) || (_gameManager.movedForRoll2))
                    {
                        if (_gameManager.movedForRoll1)
                        {
                            OnRoll2Move();
                        }
                        else if (_gameManager.movedForRoll2)
                        {
                            OnRoll1Move();
                        }
                    }


                    //if rolled two, and both numbers are different, and both nummmbers are <7, and this isnt a special move 
                    else if ((GameRules.diceValuex1 < 7) && (GameRules.diceValuex2 < 7) && (GameRules.diceValuex1 != GameRules.diceValuex2) && (!_gameManager._moves.IsASpecialMove()))
                    {
                        #region SET BUTTON PARAMETERS
                        // A die button is enabled only when index plus the die stays below 72. For
                        // example, index 68 with a roll of 5 gives 73, so that button is drawn at
                        // half alpha with its collider off. The face sprite is diceFaces[value -
                        // 1], so values 1 to 6 map to entries 0 to 5.
                        int offsetRoll1 = GameRules.diceValuex1;
                        int offsetRoll2 = GameRules.diceValuex2;

                        if ((offsetRoll1 < 7) && (((this.index + offsetRoll1) < 72)))
                        {
                            pieceMoveRoll1.sprite2D = _gameManager._board.diceFaces[GameRules.diceValuex1 - 1];
                            pieceMoveRoll1.alpha = 1f;
                            pieceMoveRoll1.GetComponent<BoxCollider>().enabled = true;
                        }
                        else
                        {
                            pieceMoveRoll1.sprite2D = _gameManager._board.diceFaces[GameRules.diceValuex1 - 1];
                            pieceMoveRoll1.alpha = 0.5f;
                            pieceMoveRoll1.GetComponent<BoxCollider>().enabled = false;
                        }

                        if ((offsetRoll2 < 7) && (((this.index + offsetRoll2) < 72)))
                        {
                            pieceMoveRoll2.sprite2D = _gameManager._board.diceFaces[GameRules.diceValuex2 - 1];
                            pieceMoveRoll2.alpha = 1f;
                            pieceMoveRoll2.GetComponent<BoxCollider>().enabled = true;
                        }
                        else
                        {
                            pieceMoveRoll2.sprite2D = _gameManager._board.diceFaces[GameRules.diceValuex2 - 1];
                            pieceMoveRoll2.alpha = 0.5f;
                            pieceMoveRoll2.GetComponent<BoxCollider>().enabled = false;
                        }
                        #endregion

                        #region TILE PIECE BLOCKADING PATH OF ROLL
                        // Scans every step from index+1 through the target. Any tile holding
                        // exactly two children that is not a Home tile counts as a blockade. For
                        // example, index 10 with a roll of 3 checks steps 11, 12 and 13. These
                        // checks only ever disable a button, so the conditions combine and a later
                        // check cannot re-enable one.
                        bool blockadeWithinRoll = false;
                        int offsetGridPositionx = offsetRoll1 + this.index;
                        if (offsetGridPositionx < 72)
                        {
                            for(int i=this.index+1; i<=offsetGridPositionx; i++)
                            {
                                if ((teamMoves[i] != -1) && (_gameManager._board.tiles[teamMoves[i]].tileContentParent.childCount == 2) && _gameManager._board.tiles[teamMoves[i]].tileProperty != GameRules.TileStatus.Home)
                                {
                                    blockadeWithinRoll = true;
                                }
                            }
                        }
                        if (blockadeWithinRoll)
                        {
                            pieceMoveRoll1.alpha = 0.5f;
                            pieceMoveRoll1.GetComponent<BoxCollider>().enabled = false;
                        }


                        bool blockadeWithinRoll2 = false;
                        offsetGridPositionx = offsetRoll2 + this.index;
                        if (offsetGridPositionx < 72)
                        {
                            for (int i = this.index + 1; i <= offsetGridPositionx; i++)
                            {
                                if ((teamMoves[i] != -1) && (_gameManager._board.tiles[teamMoves[i]].tileContentParent.childCount == 2) && _gameManager._board.tiles[teamMoves[i]].tileProperty != GameRules.TileStatus.Home)
                                {
                                    blockadeWithinRoll2 = true;
                                }
                            }
                        }
                        if (blockadeWithinRoll2)
                        {
                            pieceMoveRoll2.alpha = 0.5f;
                            pieceMoveRoll2.GetComponent<BoxCollider>().enabled = false;
                        }
#endregion

                        #region TILE PIECE PRESENT AND IS OWNED BY OPPOSING TEAM AND TILE IS SAFE                   
                        // A die is also disabled when its landing tile holds a single piece of
                        // another team on a Safe tile.
                        offsetGridPositionx = offsetRoll1 + this.index;
                        if (offsetGridPositionx < 72)
                        {
                            int moveIndex = teamMoves[offsetGridPositionx];
                            if ((moveIndex != -1) && (_gameManager._board.tiles[moveIndex].tileContentParent.childCount == 1)
                                && (_gameManager._board.tiles[moveIndex].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != this.Team)
                                && (_gameManager._board.tiles[moveIndex].tileProperty == GameRules.TileStatus.Safe))
                            {
                                pieceMoveRoll1.alpha = 0.5f;
                                pieceMoveRoll1.GetComponent<BoxCollider>().enabled = false;
                            }
                        }

                        offsetGridPositionx = offsetRoll2 + this.index;
                        if (offsetGridPositionx < 72)
                        {
                            int moveIndex = teamMoves[offsetGridPositionx];
                            if ((moveIndex != -1) && (_gameManager._board.tiles[moveIndex].tileContentParent.childCount == 1) 
                                && (_gameManager._board.tiles[moveIndex].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != this.Team)
                                && (_gameManager._board.tiles[moveIndex].tileProperty == GameRules.TileStatus.Safe))
                            {
                                pieceMoveRoll2.alpha = 0.5f;
                                pieceMoveRoll2.GetComponent<BoxCollider>().enabled = false;
                            }
                        }
                      #endregion


                        #region SET ROLL FIELD
                        // Chooses the current team's four pieces to hide their choosers. The final
                        // else catches any turn that is not blue, red or green.
                        PieceManager[] teamPieces = new PieceManager[4];
                        if (_gameManager.IsBlueTurn())
                        {
                            teamPieces = _gameManager._board.bluePieces;
                        }
                        else if (_gameManager.IsRedTurn())
                        {
                            teamPieces = _gameManager._board.redPieces;
                        }
                        else if (_gameManager.IsGreenTurn())
                        {
                            teamPieces = _gameManager._board.greenPieces;
                        }
                        else
                        {
                            teamPieces = _gameManager._board.yellowPieces;
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            teamPieces[i].pieceMovesObject.SetActive(false);
                        }



                        // The chooser is placed from the piece's current tile id. For the listed
                        // ids in each player team's set, it is mirrored (x scale -1) and moved to
                        // x -20; otherwise it uses normal scale at x 14. Local multiplayer uses
                        // the blue set whatever the player team.
                        int tileId = teamMoves[index];
                        if ((_gameManager.PlayerTeam == GameRules.Team.Blue)||(_gameManager.IsLocalMultiplayer ()== true  ))
                        {
                            if (tileId == 79 || tileId == 87 || tileId ==  95 || tileId == 78 || tileId ==  86 || tileId ==  94)
                            {
                                pieceMovesObject.transform.localScale = new Vector3(-1, 1, 1);
                                pieceMovesObject.transform.localPosition = new Vector3(-20f, 48.8f, 0);
                            }
                            else
                            {
                                pieceMovesObject.transform.localScale = scaleOne;
                                pieceMovesObject.transform.localPosition = new Vector3(14, 48.8f, 0);
                            }
                        }
                        else if (_gameManager.PlayerTeam == GameRules.Team.Red)
                        {
                          
                            if (tileId == 18 || tileId == 19 || tileId == 20 ||  tileId  == 21 || tileId  == 22 || tileId  ==  23)
                            {
                                pieceMovesObject.transform.localScale = new Vector3(-1, 1, 1);
                                pieceMovesObject.transform.localPosition = new Vector3(-20f, 48.8f, 0);
                            }
                            else
                            {
                                pieceMovesObject.transform.localScale = scaleOne;
                                pieceMovesObject.transform.localPosition = new Vector3(14, 48.8f, 0);
                            }
                        }
                        else if (_gameManager.PlayerTeam == GameRules.Team.Green)
                        {
                            if (tileId == 41 || tileId == 33 || tileId == 25 ||  tileId  == 40 || tileId  == 32 || tileId  ==  24)
                            {
                                pieceMovesObject.transform.localScale = new Vector3(-1, 1, 1);
                                pieceMovesObject.transform.localPosition = new Vector3(-20f, 48.8f, 0);
                            }
                            else
                            {
                                pieceMovesObject.transform.localScale = scaleOne;
                                pieceMovesObject.transform.localPosition = new Vector3(14, 48.8f, 0);
                            }
                        }
                        else if (_gameManager.PlayerTeam == GameRules.Team.Yellow)
                        {
                            
                            if (tileId ==  51  ||  tileId  == 52 || tileId  == 53 || tileId  ==  48 || tileId  == 49 ||  tileId  == 50)
                            {
                                pieceMovesObject.transform.localScale = new Vector3(-1, 1, 1);
                                pieceMovesObject.transform.localPosition = new Vector3(-20f, 48.8f, 0);
                            }
                            else
                            {
                                pieceMovesObject.transform.localScale = scaleOne;
                                pieceMovesObject.transform.localPosition = new Vector3(14, 48.8f, 0);
                            }
                        }
                        // Showing the chooser ends the tap; the move itself happens only when a
                        // die button calls OnRoll1Move or OnRoll2Move.
                        pieceMovesObject.SetActive(true);
                        #endregion

                    }
                    //if rolled both and both numbers are the same and not a special move
                    else if ((GameRules.diceValuex1 == GameRules.diceValuex2) && (!_gameManager.movedForRoll1) && (!_gameManager.movedForRoll2) && (!_gameManager._moves.IsASpecialMove()))
                    {
                        OnRoll1Move();
                    }
                }

                



                //if rolled only one dice
                else if ((!_gameManager.movedForRoll1) && (!_gameManager._moves.IsASpecialMove()) && (GameRules.diceValue == GameRules.diceValuex1))
                {
                    OnRoll1Move();
                }
                else if ((!_gameManager.movedForRoll2) && (!_gameManager._moves.IsASpecialMove()) && (GameRules.diceValue == GameRules.diceValuex2))
                {
                    OnRoll2Move();
                }

                //if rolled special move
                else if ((!_gameManager.movedForSpecialRoll) && (_gameManager._moves.IsASpecialMove()))
                {
                    pieceCollider.enabled = false;
                    pieceButton.enabled = false;
                    _gameManager.OnPiecePlayed(this.ID);
                }
            }
        }

        /// <summary>
        /// Writes the first die into GameRules.diceValue, hides the chooser and disables input
        /// before reporting, so OnPiecePlayed reads this die's value. OnRoll2Move does the same
        /// with the second die.
        /// </summary>
        public void OnRoll1Move()
        {
            GameRules.diceValue = GameRules.diceValuex1;
            pieceMovesObject.SetActive(false);
            pieceCollider.enabled = false;
            pieceButton.enabled = false;
            _gameManager.OnPiecePlayed(this.ID);
        }

        public void OnRoll2Move()
        {
            GameRules.diceValue = GameRules.diceValuex2;
            pieceMovesObject.SetActive(false);
            pieceCollider.enabled = false;
            pieceButton.enabled = false;
            _gameManager.OnPiecePlayed(this.ID);
        }



        /// <summary>
        /// True only for Sleep status; Housed and Awake both return false.
        /// </summary>
        public bool IsAsleep()
        {
            if (this.PieceStatus == GameRules.PieceStatus.Sleep)
            {
                return true;
            }
            return false;
        }

        public bool IsAwake()
        {
            if (this.PieceStatus == GameRules.PieceStatus.Awake)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Compares this piece's team with the manager's current turn; OnPlayPiece ignores the tap
        /// when this is false.
        /// </summary>
        public bool IsPieceTurn()
        {
            if (this.Team == _gameManager.CurrentTurn)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the piece to Sleep, resets its scale and drops its tile reference. The step
        /// index is left unchanged.
        /// </summary>
        public void PutToSleep()
        {
            this.PieceStatus = GameRules.PieceStatus.Sleep;
            this.pieceTrans.localScale = scaleOne;
            this.currentTileParent = null;
        }

        /// <summary>
        /// Enables input and shows the playable indicator. It then snapshots tile and scale and
        /// prepares the chooser buttons for the current roll.
        /// </summary>
        public void SetPlayablePiece()
        {
            piecePlayableIndicator.SetActive(true);
            pieceCollider.enabled = true;
            pieceButton.enabled = true;
            playable = true;

            if (pieceTrans == null)
            {
                pieceTrans = GetComponent<Transform>();
            }

            previousTile = currentTileParent;
            previousScale = pieceTrans.localScale;



            // The label shows both dice; for example, dice 3 and 5 give "3,5".
            pieceRollLabel.text = GameRules.diceValuex1 + "," + GameRules.diceValuex2;

            // A die already used gets a dimmed button with its collider disabled; an unused die's
            // collider is enabled.
            if (_gameManager.movedForRoll1)
            {
                pieceMoveRoll1.alpha = 0.5f;
                pieceMoveRoll1.sprite2D = _gameManager._board.diceFaces[GameRules.diceValuex1 - 1];
                pieceMoveRoll1.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                pieceMoveRoll1.sprite2D = _gameManager._board.diceFaces[GameRules.diceValuex1 - 1];
                pieceMoveRoll1.GetComponent<BoxCollider>().enabled = true;
            }

            if (_gameManager.movedForRoll2)
            {
                pieceMoveRoll2.alpha = 0.5f;
                pieceMoveRoll2.sprite2D = _gameManager._board.diceFaces[GameRules.diceValuex2 - 1];
                pieceMoveRoll2.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                pieceMoveRoll2.sprite2D = _gameManager._board.diceFaces[GameRules.diceValuex2 - 1];
                pieceMoveRoll2.GetComponent<BoxCollider>().enabled = true;
            }

            // For a sleeping piece, the first button is highlighted when the first die is a 5 and
            // the second is dimmed; in every other case the first button is dimmed and the second
            // highlighted. For an awake piece both buttons are set to full alpha. Only alpha
            // changes here, so the collider states set above stay as they were.
            if (IsAsleep())
            {
                if (GameRules.diceValuex1 == 5)
                {
                    pieceMoveRoll2.alpha = 0.5f;
                    pieceMoveRoll1.alpha = 1f;
                }
                else
                {
                    pieceMoveRoll1.alpha = 0.5f;
                    pieceMoveRoll2.alpha = 1f;
                }
            }
            else
            {
                pieceMoveRoll1.alpha = 1f;
                pieceMoveRoll2.alpha = 1f;
            }

        }

        /// <summary>
        /// Hides the indicator and disables input so taps on this piece are not received.
        /// </summary>
        public void SetUnplayablePiece()
        {
            piecePlayableIndicator.SetActive(false);
            pieceCollider.enabled = false;
            pieceButton.enabled = false;
            playable = false;
        }

        /// <summary>
        /// Clears the indicator and chooser and disables input after the piece has been played.
        /// </summary>
        public void PiecePlayed()
        {
            piecePlayableIndicator.SetActive(false);
            pieceMovesObject.SetActive(false);
            pieceButton.enabled = false;
            pieceCollider.enabled = false;

            if (pieceTrans == null)
            {
                pieceTrans = GetComponent<Transform>();
            }
        }

        /// <summary>
        /// Snapshots tile and scale, then resets the scale to one. pieceTrans must already be set
        /// here, either by Awake or by an earlier lookup.
        /// </summary>
        public void SetScaleOne()
        {
            previousTile = currentTileParent;
            previousScale = pieceTrans.localScale;
            pieceTrans.localScale = scaleOne;
        }



    }
}
