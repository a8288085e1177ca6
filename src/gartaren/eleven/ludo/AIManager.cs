/*
 * Chooses and plays a move for a computer-controlled team after the dice have been rolled.
 * OnAIMove either runs the decision at once or, in fake multiplayer on a non-player turn, waits
 * until the board's roll is complete. AICalc then picks the team's pieces and path list and tries
 * the team's cheat piece first. If that piece isn't played, it branches on a rolled 5, a double or
 * a normal roll. CalculateSmartMove ranks the candidate pieces, using HasBlockades,
 * HasOppnInSafeTile and PassesOppn to inspect tiles along the path. When nothing can move, the
 * turn either spends one remaining move through ExtraMove or ends through NoPossibleMoves; along
 * the way AICalc may overwrite the shared static GameRules.diceValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace gartaren.eleven.ludo
{
    public class AIManager : MonoBehaviour
    {
        public GameManager _gameManager;
        public MovesManager _moves;
        public BoardManager _board;
        public CheatManager _cheats;

        int turn = 0;
        /// <summary>
        /// One shared generator for the random fallback picks among candidate pieces.
        /// </summary>
        System.Random r = new System.Random();

        /// <summary>
        /// Entry point for an AI turn, and a no-op once the game is over. In fake multiplayer on a
        /// turn that isn't the player's, the decision goes to a coroutine so it runs only after the
        /// roll flag clears; otherwise AICalc runs within this call.
        /// </summary>
        public void OnAIMove(GameRules.Team currentTeam){
            
            if(_gameManager.GameOver)
                return;
            
            if(_gameManager._screenManager.fakeMultiplayer && !_gameManager.IsPlayerTurn()){
                StartCoroutine(DelayAICalc(currentTeam));
                return;
            }
            
            AICalc(currentTeam);
        }

        IEnumerator DelayAICalc(GameRules.Team currentTeam){

            // Polls every 0.1 seconds rather than every frame; while waitForRollToComplete stays
            // true, AICalc is not reached.
            while(_gameManager._board.waitForRollToComplete){
                yield return new WaitForSeconds(0.1f);
            }
            AICalc(currentTeam);
        }

        /// <summary>
        /// Picks and plays one piece for currentTeam, or gives up the move. A path list maps a
        /// piece's progress index (GetIndex) to a tile number in _board.tiles, so moves[0] is the
        /// team's entry tile. Each branch ends in one of three ways: OnPlayPiece on a piece,
        /// decrementing moveCount and calling ExtraMove, or starting NoPossibleMoves when moveCount
        /// is 1.
        /// </summary>
        void AICalc(GameRules.Team currentTeam){
            
            GameObject[] targetPiece = new GameObject[4];
            PieceManager[] pieceManagers = new PieceManager[4];
            List<int> moves = new List<int>();
            // Each team has its own piece arrays and its own path list on the moves handler.
            switch(currentTeam){
                case GameRules.Team.Blue:
                    targetPiece = _board.bluePieceObjects;
                    pieceManagers = _board.bluePieces;
                    moves = _gameManager._movesHandler.blueMoves;
                    break;
                case GameRules.Team.Red:
                    targetPiece = _board.redPieceObjects;
                    pieceManagers = _board.redPieces;
                    moves = _gameManager._movesHandler.redMoves;
                    break;
                case GameRules.Team.Green:
                    targetPiece = _board.greenPieceObjects;
                    pieceManagers = _board.greenPieces;
                    moves = _gameManager._movesHandler.greenMoves;
                    break;
                case GameRules.Team.Yellow:
                    targetPiece = _board.yellowPieceObjects;
                    pieceManagers = _board.yellowPieces;
                    moves = _gameManager._movesHandler.yellowMoves;
                    break;
            }
            // The team enum is cast to an int to index _cheats.Team, so its numeric values double
            // as positions in that array.
            CheatHandler cheat = _cheats.Team[(int)currentTeam];
            PieceManager cheatPiece = pieceManagers[cheat.CheatPieceIndex()];
            // The cheat piece is played ahead of every other rule in either of two cases. It may
            // be asleep with a 5 rolled, no special move, and an entry tile moves[0] that doesn't
            // hold exactly two pieces. Or it may be awake with a valid move, no blockade on its
            // path, and no opponent on a safe landing tile.
            if(cheat.IsCheatOn() && ((cheatPiece.IsAsleep() && _gameManager.RolledA5() && !_moves.IsASpecialMove() && _board.tiles[moves[0]].tileContentParent.childCount != 2)
                || (cheatPiece.IsAwake() && _moves.AwakePieceHasValidMove(cheatPiece) && !HasBlockades(cheatPiece.Team, cheatPiece.GetIndex(), GameRules.diceValue, moves) && !HasOppnInSafeTile(cheatPiece.Team, cheatPiece.GetIndex(), GameRules.diceValue, moves)))){
                cheatPiece.OnPlayPiece();
                return;
            }
            // Holds piece numbers 0 to 3 of the pieces eligible to move; the 5 branch and the
            // doubles branch fill it in their own ways.
            List<int> awakePieces = new List<int>();
            // A 5 lets a sleeping piece enter the board; dice totals of 20 and 10 skip this branch
            // and go on to the doubles and normal checks.
            if(_gameManager.RolledA5() && GameRules.diceValue != 20 && GameRules.diceValue != 10){
                int n = -1;
                // Takes the first sleeping piece in array order whose entry is possible, so piece
                // 0 is preferred over piece 3.
                for(int i = 0; i < 4; i++){
                    if(pieceManagers[i].IsAsleep()){
                        bool safeExit = false;
                        // The entry tile comes from whichever team IsBlueTurn, IsRedTurn or
                        // IsGreenTurn reports, with yellow as the fallback, rather than from
                        // currentTeam. A content parent holding exactly two children sets
                        // safeExit, and the sleeping piece is then skipped.
                        if(_gameManager.IsBlueTurn()){
                            if(_board.tiles[_gameManager._movesHandler.blueMoves[0]].tileContentParent.childCount == 2){
                                safeExit = true;
                            }
                        }
                        else if(_gameManager.IsRedTurn()){
                            if(_board.tiles[_gameManager._movesHandler.redMoves[0]].tileContentParent.childCount == 2){
                                safeExit = true;
                            }
                        }
                        else if(_gameManager.IsGreenTurn()){
                            if(_board.tiles[_gameManager._movesHandler.greenMoves[0]].tileContentParent.childCount == 2){
                                safeExit = true;
                            }
                        }
                        else{
                            if(_board.tiles[_gameManager._movesHandler.yellowMoves[0]].tileContentParent.childCount == 2){
                                safeExit = true;
                            }
                        }
                        if(!safeExit){
                            n = i;
                            break;
                        }
                    }
                }
                // No sleeping piece can enter, so the 5 is spent on an awake piece that has a
                // valid move.
                if(n == -1){
                    for(int j = 0; j < 4; j++){
                        if(pieceManagers[j].IsAwake() && _moves.AwakePieceHasValidMove(pieceManagers[j])){
                            awakePieces.Add(j);
                        }
                    }
                    if(awakePieces.Count != 0){
                        n = awakePieces[r.Next(0,awakePieces.Count)];
                        // CalculateSmartMove returns a position inside awakePieces, not a piece
                        // number, or -1 when no tier accepts any candidate.
                        int smartMove = CalculateSmartMove(awakePieces, pieceManagers);
                        // If no candidate fits the value now in GameRules.diceValue, the other of
                        // diceValuex1 and diceValuex2 is tried, provided that die hasn't been
                        // moved for yet. For example, with diceValuex1 3 and diceValuex2 5, a
                        // diceValue of 3 and movedForRoll2 false, diceValue becomes 5 and ranking
                        // runs again. The swapped value stays in GameRules.diceValue even if the
                        // retry finds nothing.
                        if(smartMove == -1){
                            if(GameRules.diceValue == GameRules.diceValuex1){
                                if(!_gameManager.movedForRoll2){
                                    GameRules.diceValue = GameRules.diceValuex2;
                                    smartMove = CalculateSmartMove(awakePieces, pieceManagers);
                                }
                            }
                            else if(GameRules.diceValue == GameRules.diceValuex2){
                                if(!_gameManager.movedForRoll1){
                                    GameRules.diceValue = GameRules.diceValuex1;
                                    smartMove = CalculateSmartMove(awakePieces, pieceManagers);
                                }
                            }
                        }
                        // n ends as the ranked piece or -1, and -1 sends control to the give-up
                        // path below.
                        if(smartMove != -1){
                            n = awakePieces[smartMove];
                        }
                        else{
                            n = -1;
                        }
                        // Here the piece is played only if no tile after its position, up to its
                        // landing, holds a blockade.
                        if (n != -1 && !HasBlockades(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves))
                        {
                            pieceManagers[n].OnPlayPiece();
                        }
                        else
                        {
                            // With one move left, the turn ends through NoPossibleMoves. With
                            // more, one move is consumed and ExtraMove is called for the rest.
                            if(_gameManager.moveCount == 1)
                                StartCoroutine(NoPossibleMoves());
                            else{
                                _gameManager.moveCount--;
                                _gameManager.ExtraMove();
                            }
                        }
                    }
                    else{
                        if(_gameManager.moveCount == 1)
                            StartCoroutine(NoPossibleMoves());
                        else{
                            _gameManager.moveCount--;
                            _gameManager.ExtraMove();
                        }
                    }
                    
                }
                else if (!HasBlockades(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves) && !HasOppnInSafeTile(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves))
                {
                    // The chosen sleeping piece is played only if its path, measured from its
                    // current index with the full dice value, has no blockade and it doesn't land
                    // on an opponent's safe tile.
                    pieceManagers[n].OnPlayPiece();
                }
                else
                {
                    if(_gameManager.moveCount == 1)
                        StartCoroutine(NoPossibleMoves());
                    else{
                        _gameManager.moveCount--;
                        _gameManager.ExtraMove();
                    }
                }
            }
            //handle doubles
            else if(_gameManager.IsDoubles() && !_gameManager._moves.IsASpecialMove()){


                // On a double, the search first looks for a piece sharing a non-Home tile with one
                // other piece, meaning the tile's content parent has two children. That pair is
                // broken before any other move is considered.
                int n = -1;
                for(int i = 0; i < 4; i++){
                    if(pieceManagers[i].currentTileParent != null && pieceManagers[i].IsAwake() && pieceManagers[i].currentTileParent.GetComponent<TileManager>().tileContentParent.childCount == 2 && pieceManagers[i].currentTileParent.GetComponent<TileManager>().tileProperty != GameRules.TileStatus.Home
                        && !HasBlockades(pieceManagers[i].Team, pieceManagers[i].GetIndex(), GameRules.diceValue, moves) && !HasOppnInSafeTile(pieceManagers[i].Team, pieceManagers[i].GetIndex(), GameRules.diceValue, moves)){
                        n = i;
                        break;
                    }
                }
                if(n == -1){
                    for(int j = 0; j < 4; j++){
                            // A piece qualifies if either die value keeps its index below 72, the
                            // path limit the checks use; the blockade and safe-tile checks still
                            // use the current GameRules.diceValue.
                            if(pieceManagers[j].IsAwake() && (pieceManagers[j].GetIndex() + GameRules.diceValuex1 < 72 || pieceManagers[j].GetIndex() + GameRules.diceValuex2 < 72)){
                            if(!HasBlockades(pieceManagers[j].Team, pieceManagers[j].GetIndex(), GameRules.diceValue, moves) && !HasOppnInSafeTile(pieceManagers[j].Team, pieceManagers[j].GetIndex(), GameRules.diceValue, moves)){
                                awakePieces.Add(j);
                            }
                        }
                    }
                    if(awakePieces.Count != 0){
                        n = awakePieces[r.Next(0,awakePieces.Count)];
                        int smartMove = CalculateSmartMove(awakePieces, pieceManagers);
                        // A single candidate is played even when ranking returned -1. With several
                        // candidates, a -1 ranking gives up the move.
                        if(smartMove != -1 || awakePieces.Count == 1){
                            if (awakePieces.Count == 1)
                            {
                                n = awakePieces[0];
                            }
                            else
                            {
                                n = awakePieces[smartMove];
                            }
                            pieceManagers[n].OnPlayPiece();
                        }
                        else{
                            if(_gameManager.moveCount == 1)
                                StartCoroutine(NoPossibleMoves());
                            else{
                                _gameManager.moveCount--;
                                _gameManager.ExtraMove();
                            }
                        }
                    }
                    else{
                        if(_gameManager.moveCount == 1)
                            StartCoroutine(NoPossibleMoves());
                        else{
                            _gameManager.moveCount--;
                            _gameManager.ExtraMove();
                        }
                    }
                    
                }
                else{
                    // The partner is whichever of the tile's first two children is not the moving
                    // piece. It is flagged wasInABlockade before the move, and the reason is
                    // reported through TriggerReason.
                    PieceManager blockadePartner = pieceManagers[n].currentTileParent.GetComponent<TileManager>().tileContentParent.GetChild(0).GetComponent<PieceManager>();
                    if(blockadePartner == pieceManagers[n]){
                        blockadePartner = pieceManagers[n].currentTileParent.GetComponent<TileManager>().tileContentParent.GetChild(1).GetComponent<PieceManager>();
                    }
                    blockadePartner.wasInABlockade = true;
                    Debug.Log("Logged Reason");
                    _gameManager.TriggerReason("Forced to break a blockade on a double roll", true);
                    // These two checks, with the same arguments, already passed in the search loop
                    // above.
                    if (!HasBlockades(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves) && !HasOppnInSafeTile(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves)){
                        pieceManagers[n].OnPlayPiece();
                    }
                    else{
                        int smartMove = CalculateSmartMove(awakePieces, pieceManagers);
                        if(smartMove != -1){
                            n = awakePieces[smartMove];
                        }
                        if (n != -1 && !HasBlockades(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves) && !HasOppnInSafeTile(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves))
                        {
                            pieceManagers[n].OnPlayPiece();
                        }
                        else{
                            if(_gameManager.moveCount == 1)
                                StartCoroutine(NoPossibleMoves());
                            else{
                                // For a special move, GameRules.diceValue is cleared to 0 before
                                // the remaining move is taken.
                                if(_moves.IsASpecialMove())
                                    GameRules.diceValue = 0;
                                _gameManager.moveCount--;
                                _gameManager.ExtraMove();
                            }
                        }
                    }
                }
            }
            else{
                // On a normal roll, any awake piece with a valid move is a candidate; if ranking
                // finds nothing, a random candidate drawn from r is kept as the fallback.
                int n = -1;
                for(int j = 0; j < 4; j++){
                    if(pieceManagers[j].IsAwake() && _moves.AwakePieceHasValidMove(pieceManagers[j])){
                        awakePieces.Add(j);
                    }
                }
                if(awakePieces.Count != 0){
                    n = awakePieces[r.Next(0,awakePieces.Count)];
                    if(n != -1){
                        int smartMove = CalculateSmartMove(awakePieces, pieceManagers);
                        // The other die value is tried only when the roll isn't a special move;
                        // otherwise the rules match the 5 branch.
                        if(smartMove == -1 && !_moves.IsASpecialMove()){
                            if(GameRules.diceValue == GameRules.diceValuex1){
                                if(!_gameManager.movedForRoll2){
                                    GameRules.diceValue = GameRules.diceValuex2;
                                    smartMove = CalculateSmartMove(awakePieces, pieceManagers);
                                }
                            }
                            else if(GameRules.diceValue == GameRules.diceValuex2){
                                if(!_gameManager.movedForRoll1){
                                    GameRules.diceValue = GameRules.diceValuex1;
                                    smartMove = CalculateSmartMove(awakePieces, pieceManagers);
                                }
                            }
                        }
                        if(smartMove != -1){
                            n = awakePieces[smartMove];
                        }
                        // Both the blockade check and the opponent-on-safe-tile check must pass,
                        // for the random fallback as well as the ranked pick, or the move is given
                        // up.
                        if (n != -1 && !HasBlockades(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves) && !HasOppnInSafeTile(pieceManagers[n].Team, pieceManagers[n].GetIndex(), GameRules.diceValue, moves))
                        {
                            pieceManagers[n].OnPlayPiece();
                        }
                        else{
                            if(_gameManager.moveCount == 1)
                                StartCoroutine(NoPossibleMoves());
                            else{
                                if(_moves.IsASpecialMove())
                                    GameRules.diceValue = 0;
                                _gameManager.moveCount--;
                                _gameManager.ExtraMove();
                            }
                        }
                    }
                    else{
                        if(_gameManager.moveCount == 1)
                            StartCoroutine(NoPossibleMoves());
                        else{
                            if(_moves.IsASpecialMove())
                                GameRules.diceValue = 0;
                            _gameManager.moveCount--;
                            _gameManager.ExtraMove();
                        }
                    }

                }
                else{
                    if(_gameManager.moveCount == 1)
                        StartCoroutine(NoPossibleMoves());
                    else{
                        if(_moves.IsASpecialMove())
                            GameRules.diceValue = 0;
                        _gameManager.moveCount--;
                        _gameManager.ExtraMove();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the tile reached by moving roll steps along the path is Safe and its
        /// first occupant belongs to another team; callers treat that as a landing to avoid. For
        /// example, index 10 and roll 6 inspects tile moves[16]. A landing index of 72 or more, or
        /// any exception while reading the tile, gives false.
        /// </summary>
        public bool HasOppnInSafeTile(GameRules.Team team, int currentIndex, int roll, List<int> moves){
            bool result = false;
            try{
                int finalIndex = currentIndex + roll;
                if(finalIndex < 72){
                    if(_board.tiles[moves[finalIndex]].tileContentParent.childCount > 0 && _board.tiles[moves[finalIndex]].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != team && _board.tiles[moves[finalIndex]].tileProperty == GameRules.TileStatus.Safe)
                    {
                        result = true;
                    }
                }
            }
            catch(Exception){
            }
            return result;
        }
        
        /// <summary>
        /// Returns true when any non-Home tile after currentIndex, up to and including the landing
        /// index, holds more than one child, whatever their team. For example, index 10 and roll 3
        /// scans moves[11], moves[12] and moves[13]. A landing past 71 returns false, and an
        /// exception ends the scan with the result found so far.
        /// </summary>
        public bool HasBlockades(GameRules.Team team, int currentIndex, int roll, List<int> moves){

            bool result = false;
            try{
                for(int i = 0; i < 4; i++){
                    int finalIndex = currentIndex + roll;
                    if(finalIndex < 72){
                        for(int index = currentIndex+1; index <= finalIndex; index++){
                            if(_board.tiles[moves[index]].tileContentParent.childCount > 1 && _board.tiles[moves[index]].tileProperty != GameRules.TileStatus.Home){
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch(Exception){
            }
            return result;
        }

        /// <summary>
        /// Ranks candidates in fixed tiers and returns the awakePieces position of the first
        /// winner, or -1. The path list comes from the current turn. Each tier requires a valid
        /// move, no blockade on the path and no opponent on a safe landing tile, all judged with
        /// the current GameRules.diceValue. An exception inside a tier abandons that tier and moves
        /// on to the next.
        /// </summary>
        private int CalculateSmartMove(List<int> awakePieces, PieceManager[] pieceManagers){
            int bestPick = -1;
            int awakeCount = awakePieces.Count;
            List<int> finalMoves = new List<int>();
            if(_gameManager.IsBlueTurn()){
                finalMoves = _gameManager._movesHandler.blueMoves;
            }
            else if(_gameManager.IsRedTurn()){
                finalMoves = _gameManager._movesHandler.redMoves;
            }
            else if(_gameManager.IsGreenTurn()){
                finalMoves = _gameManager._movesHandler.greenMoves;
            }
            else{
                finalMoves = _gameManager._movesHandler.yellowMoves;
            }
            bool killCertain = false;
            //priority 1 - Select a piece that can kill an opponent, or is in a position to kill    
            try{  
                for(int i = 0; i < awakeCount; i++){
                    if(killCertain)
                        break;
                    // Landings past index 64 are not considered for a capture.
                    if(pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue > 64)
                        continue;
                    // A capture needs an occupied landing tile whose first piece is another team's
                    // and that is not Safe. For example, index 20 with diceValue 4 looks at tile
                    // finalMoves[24]. The first match wins because killCertain stops the loop.
                    if(_board.tiles[finalMoves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileContentParent.childCount > 0 
                        && _board.tiles[finalMoves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != pieceManagers[i].Team
                        && _board.tiles[finalMoves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileProperty != GameRules.TileStatus.Safe
                        &&!HasBlockades(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                        && !HasOppnInSafeTile(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                        && _moves.AwakePieceHasValidMove(pieceManagers[awakePieces[i]])){
                        killCertain = true;
                        bestPick = i;
                        
                    }
                }
            }
            catch(Exception){
            }
            if(bestPick != -1){
                return bestPick;
            }
            //priority 1.5 - Select a piece that can land on a target tile
            bool finishCertain = false;
            try{  
                for(int i = 0; i < awakeCount; i++){
                    if(finishCertain)
                        break;
                    // Index 71 is the last position on the path, and a roll that lands exactly on
                    // it is preferred next.
                    if(pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue == 71
                        && !HasBlockades(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                        && !HasOppnInSafeTile(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                        && _moves.AwakePieceHasValidMove(pieceManagers[awakePieces[i]])){
                        finishCertain = true;
                        bestPick = i;
                        
                    }
                }
            }
            catch(Exception){
            }
            if(bestPick != -1){
                return bestPick;
            }
            //priority 2 - Select a piece that can safe itself to continue playing
            bool safeCertain = false;
            try{  
                for(int i = 0; i < awakeCount; i++){
                    if(safeCertain)
                        break;
                    // This tier uses the same 64 limit and picks the first candidate whose landing
                    // tile is Safe.
                    if(pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue > 64)
                        continue;
                    if(_board.tiles[finalMoves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue]].tileProperty == GameRules.TileStatus.Safe 
                        && !HasBlockades(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                        && !HasOppnInSafeTile(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                        && _moves.AwakePieceHasValidMove(pieceManagers[awakePieces[i]])){
                        safeCertain = true;
                        bestPick = i;
                        
                    }
                }
            }
            catch(Exception){
            }
            if(bestPick != -1){
                return bestPick;
            }
            
            //priority 2.5 - Select a piece that can warn the opponent piece
            try{  
                bool warnCertain = false;
                for(int i = 0; i < awakeCount; i++){
                    // Looks one to three tiles past the landing and stops before index 71; for
                    // example, a landing at 30 checks 31, 32 and 33.
                    for(int k = 1; k < 4; k++){
                            if(warnCertain || pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue + k >= 71){
                            break;
                        }
                        // A candidate is chosen when one of those tiles holds another team's piece
                        // and PassesOppn finds no other team's piece from the current tile through
                        // the landing.
                        if(_board.tiles[finalMoves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue + k]].tileContentParent.childCount > 0 
                            && _board.tiles[finalMoves[pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue + k]].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != pieceManagers[i].Team
                            && !PassesOppn(pieceManagers[awakePieces[i]],finalMoves)
                            &&!HasBlockades(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                            && !HasOppnInSafeTile(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                            && _moves.AwakePieceHasValidMove(pieceManagers[awakePieces[i]])){
                            warnCertain = true;
                            bestPick = i;
                            
                        }
                    }
                }
            }
            catch(Exception){
            }
            if(bestPick != -1){
                return bestPick;
            }
            
            //priority 4 - Select which piece will get to the end faster
            
            int distance = 0;
            try{  
                for(int i = 0; i < awakeCount; i++){
                    int dist = pieceManagers[awakePieces[i]].GetIndex();
                    // Keeps the candidate with the highest current index, and since the comparison
                    // is >=, ties go to the later entry. For example, indices 12, 40 and 40 pick
                    // the third entry. Landings must stay below 72.
                    if(dist >= distance && pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue < 72 && !HasBlockades(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                        && !HasOppnInSafeTile(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                        && _moves.AwakePieceHasValidMove(pieceManagers[awakePieces[i]])){
                        distance = dist;
                        bestPick = i;
                    }
                }
            }
            catch(Exception){
            }
            if(bestPick != -1){
                return bestPick;
            }
            //priority 5 - Select which piece is furthest behind, to catchup
                try{  
                    int distance2 = 0;
                    for(int i = 0; i < awakeCount; i++){
                        int dist = pieceManagers[awakePieces[i]].GetIndex();
                        // Mirrors the tier above, keeping the candidate whose index is at or below
                        // the running minimum, which starts at 0.
                        if(dist <= distance2 && pieceManagers[awakePieces[i]].GetIndex() + GameRules.diceValue < 72 && !HasBlockades(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                            && !HasOppnInSafeTile(pieceManagers[awakePieces[i]].Team, pieceManagers[awakePieces[i]].GetIndex(), GameRules.diceValue, finalMoves)
                            && _moves.AwakePieceHasValidMove(pieceManagers[awakePieces[i]])){
                            distance2 = dist;
                            bestPick = i;
                        }
                    }
                }
                catch(Exception){
                }
            
            if(bestPick != -1){
                return bestPick;
            }
            
            
            return -1;
        }

        /// <summary>
        /// Returns true if any tile from the piece's own position through its landing, both ends
        /// included, has a first child from another team. For example, index 5 and diceValue 3
        /// checks moves[5] to moves[8]. Unlike the other helpers, it has no exception handling.
        /// </summary>
        bool PassesOppn(PieceManager piece, List<int> moves){
            int start = piece.GetIndex();
            GameRules.Team team = piece.Team;
            int end = start + GameRules.diceValue;
            bool result = false;
            for(int i = start; i <= end; i ++){
                if(!result && _board.tiles[moves[i]].tileContentParent.childCount > 0 
                    && _board.tiles[moves[i]].tileContentParent.GetChild(0).GetComponent<PieceManager>().Team != team){
                        result = true;
                        
                }
            }
            return result;
        }
        
        /// <summary>
        /// Ends a turn that has no playable move. It dims the dice, waits for the roll to finish,
        /// reports the reason and, in offline play, waits roundTimer seconds. Online, if this
        /// client made the move, the flag is cleared and the other clients get TweenComplete and
        /// OnPostMove RPCs before PostMove runs locally with no piece.
        /// </summary>
        IEnumerator NoPossibleMoves(){
            _gameManager._board.DimDice();
            while(_board.isRolling){
                
                        yield return new WaitForSeconds(0.1f);
                    }
            _gameManager.TriggerReason("No possible moves", false);
            // Offline play pauses for roundTimer seconds here, while online play continues at
            // once.
            if(!_gameManager.IsOnlineMultiplayer())
                yield return new WaitForSeconds(_gameManager.roundTimer);

            // The flag is cleared before the RPCs go out, so they are sent once for this move.
            if(_gameManager.IsOnlineMultiplayer() && _moves.isLocalPlayerMove){
                  _moves.isLocalPlayerMove = false;
                  _gameManager._photon.photonView.RPC("TweenComplete", PhotonTargets.Others);
                  // Sends the online tag, current turn, dice value and false, the same false that
                  // the local PostMove call passes.
                  _gameManager._photon.photonView.RPC("OnPostMove",PhotonTargets.Others, _gameManager.OnlineTag, _gameManager.CurrentTurn, GameRules.diceValue, false);
             }
            _gameManager.PostMove(null, false);
        }
        /// <summary>
        /// Public way to end a turn with no move: roundStarted is cleared first, then the coroutine
        /// starts.
        /// </summary>
        public void CallNoPossibleMoves(){
            _gameManager.roundStarted = false;
            StartCoroutine(NoPossibleMoves());
        }
    }
}
