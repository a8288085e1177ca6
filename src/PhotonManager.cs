/*
 * Drives the online match flow for a four-colour board game over Photon PUN, relaying between the
 * network and the GameManager. Matchmaking runs Connect, OnJoinedLobby, then a random or private
 * room, with OnPhotonRandomJoinFailed creating a room when none matches. OnJoinedRoom numbers
 * players by arrival, and every client swaps profiles through SendData and ShareData. The client
 * that fills the room triggers StartMatch on all clients, which assigns teams. During play, dice,
 * move and post-move RPCs become space-separated strings in multiplayerQueue and run one at a
 * time, each job's completion callback starting the next. It also answers board snapshot requests
 * and renumbers or retires players who disconnect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using gartaren.eleven.ludo;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// PUN invokes the OnPhoton… and OnJoined… methods here by name, and the [PunRPC] methods run
/// through the PhotonView cached in Start.
/// </summary>
public class PhotonManager : Photon.MonoBehaviour {
	/// <summary>
	/// Every callback and RPC dereferences this, so it must be assigned before connecting.
	/// </summary>
	public GameManager _gameManager;
	/// <summary>
	/// PUN only matches clients that connect with the same version string, so changing it separates
	/// players into different pools.
	/// </summary>
	private string GameVersion = "P1.0";  
	private TypedLobby v2 = new TypedLobby("v2", LobbyType.SqlLobby);
	private TypedLobby v4 = new TypedLobby("v4", LobbyType.SqlLobby);
	private int numberOfPlayers = 0;
	public PhotonView photonView;
	/// <summary>
	/// Pending network events as "Method Team param1 param2" strings; element 0 is the job being
	/// executed and stays in the list until its completion callback removes it.
	/// </summary>
	public List<string> multiplayerQueue;
	/// <summary>
	/// History of finished queue entries, appended in OnDequeueList and never cleared in this
	/// class.
	/// </summary>
	public List<string> executedQueue;

	public int rpcCount = 0;

	PhotonPlayer senderReference;
	/// <summary>
	/// Counts OnMoveCompleteCallback arrivals until the expected number of teams has reported.
	/// </summary>
	private int counter = 0;

	private void Start() {
	    // RPC calls throughout the class go through this cached view.
	    photonView = GetComponent<PhotonView>();
	}

	public void Connect(){
		// Once the lobby is joined, OnJoinedLobby picks random or private matchmaking.
		PhotonNetwork.ConnectUsingSettings (GameVersion);
	}

	/// <summary>
	/// Picks the room size from the local versus mode and joins a random room whose lobby-visible
	/// "playercount" equals it; if none exists, PUN calls OnPhotonRandomJoinFailed, which creates
	/// one.
	/// </summary>
	public void JoinGame(){
		RoomOptions room = new RoomOptions ();

		if (_gameManager.IsVs4 ()) {
			numberOfPlayers = 4;
			room.MaxPlayers = 4;
			byte MaxPlayersPerRoom4 = 4;
			Hashtable props = new Hashtable ();
			// The value is compared as a string, so it must match exactly what
			// OnPhotonRandomJoinFailed writes into new rooms.
			props.Add("playercount","4");	

			string RoomName = "Room " + PhotonNetwork.GetRoomList().Length;
			PhotonNetwork.JoinRandomRoom (props, MaxPlayersPerRoom4);
		} else if (_gameManager.IsVs3 ()) {
			numberOfPlayers = 3;
			room.MaxPlayers = 3;
			byte MaxPlayersPerRoom3 = 3;
			Hashtable props = new Hashtable ();
			props.Add("playercount","3");	
			string RoomName = "Room " + PhotonNetwork.GetRoomList().Length;
			PhotonNetwork.JoinRandomRoom (props, MaxPlayersPerRoom3);
		} else {
			numberOfPlayers = 2;
			room.MaxPlayers = 2;
			byte MaxPlayersPerRoom2 = 2;
			Hashtable props = new Hashtable ();
			props.Add("playercount","2");	
			string RoomName = "Room " + PhotonNetwork.GetRoomList().Length ;
			PhotonNetwork.JoinRandomRoom (props, MaxPlayersPerRoom2);
		}
	}

	/// <summary>
	/// Only the two online modes act here; in any other mode, joining the lobby does nothing
	/// further.
	/// </summary>
	void OnJoinedLobby(){
		Debug.Log ("On Joined lobby success");

		if (_gameManager.Mode == GameRules.Modes.PrivateOnlineMultiplayer) {
			if (_gameManager.OnCreateRoom) {
				// Concatenating with an empty string turns roomData into its string form for use
				// as the room name.
				CreatePrivateRoom (string.Empty + _gameManager.roomData);
			} else if (_gameManager.OnJoinRoom) {
				JoinPrivateRoom (string.Empty + _gameManager.roomData);
			}
		}else if (_gameManager.Mode == GameRules.Modes.OnlineMultiplayer){
			JoinGame ();
		}
	}

	/// <summary>
	/// The slot comes from the room's player count at join time: the creator sees 1 and becomes
	/// Player1, the next joiner sees 2, and so on. A count outside 1–4 leaves the tag and NickName
	/// unchanged.
	/// </summary>
	private void OnJoinedRoom(){
		switch (PhotonNetwork.room.PlayerCount) {
		case 1:
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player1;
			// The NickName is the tag other clients read in ShareData and
			// OnPhotonPlayerDisconnected, and StartMatch reads it back through AdjustTags.
			PhotonNetwork.player.NickName = "Player1";
			Hashtable props1 =new Hashtable();
			props1.Add("playername", "Player1");
			PhotonNetwork.player.SetCustomProperties(props1);
			break;
		case 2:
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player2;
			PhotonNetwork.player.NickName = "Player2";
			Hashtable props2 =new Hashtable();
			props2.Add("playername", "Player2");
			PhotonNetwork.player.SetCustomProperties(props2);
			break;
		case 3:
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player3;
			PhotonNetwork.player.NickName = "Player3";
			Hashtable props3 =new Hashtable();
			props3.Add("playername", "Player3");
			PhotonNetwork.player.SetCustomProperties(props3);
			break;
		case 4:
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player4;
			PhotonNetwork.player.NickName = "Player4";
			Hashtable props4 =new Hashtable();
			props4.Add("playername", "Player4");
			PhotonNetwork.player.SetCustomProperties(props4);
			break;
		default:
			break;
		}

		// The size comes from the room, not the local choice, so a joiner takes on the room's
		// mode; any maximum other than 2 or 3 is treated as Vs4.
		if (PhotonNetwork.room.MaxPlayers == 2) {
			_gameManager.Versus = GameRules.Versus.Vs2;
		} else if (PhotonNetwork.room.MaxPlayers == 3) {
			_gameManager.Versus = GameRules.Versus.Vs3;
		} else {
			_gameManager.Versus = GameRules.Versus.Vs4;
		}

		Debug.Log ("Joined Room :" + PhotonNetwork.room.PlayerCount);
		_gameManager._screenManager.LoadLocalProfile();
		// Every client, including this one, rebroadcasts its own profile, so a newcomer learns
		// about earlier joiners too. When a third player joins, three clients each send ShareData
		// to three clients, giving nine calls.
		photonView.RPC ("SendData", PhotonTargets.All);

		// Only the client whose join fills the room starts the match: in a two-player room, the
		// second joiner sees PlayerCount 2 equal to MaxPlayers 2.
		if (PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers) {
			photonView.RPC ("AllPlayersFound", PhotonTargets.All);
			StartCoroutine (StartMatchDelay ());
		}
	}

	private void OnPhotonPlayerConnected(PhotonPlayer player){
	}

	/// <summary>
	/// Runs on every client to update the matchmaking screen.
	/// </summary>
	[PunRPC]
	private void AllPlayersFound(){
		_gameManager._screenManager.AllPlayerFounds();
	}


	/// <summary>
	/// Runs only on the client that filled the room; it stops the finding-match state locally at
	/// once, waits three seconds, then starts the match everywhere.
	/// </summary>
	IEnumerator StartMatchDelay(){
		_gameManager._screenManager.findingMatch = false;
		yield return new WaitForSeconds (3f);

		photonView.RPC ("StartMatch", PhotonTargets.All);
	}

	/// <summary>
	/// Each receiving client answers with its own profile and NickName, so every client collects
	/// every player's data.
	/// </summary>
	[PunRPC]
	public void SendData(){
		photonView.RPC("ShareData", PhotonTargets.All,_gameManager.LoginMode,_gameManager.FBID,_gameManager.Name, 
			_gameManager.PhotoIDIndex, _gameManager.Level, PhotonNetwork.player.NickName);
	}

	/// <summary>
	/// An onlineTag outside Player1–Player4 falls back to Player1 before the profile reaches
	/// FoundPlayer.
	/// </summary>
	[PunRPC]
	public void ShareData(string mode, string fbid, string name, int photoID, int level, string onlineTag){
		GameRules.OnlinePlayerTag tag = GameRules.OnlinePlayerTag.Player1;  
		Debug.Log("My Local Data : " + _gameManager.OnlineTag);

		Debug.Log ("Sharing data :- Name : " + name + "; onlineTag :" + onlineTag);
		if (onlineTag == "Player1") {
			Debug.Log ("Set as Player 1");
			tag = GameRules.OnlinePlayerTag.Player1;   
		} else if (onlineTag == "Player2") {
			Debug.Log ("Set as Player 2");
			tag = GameRules.OnlinePlayerTag.Player2;  
		} else if (onlineTag == "Player3") {
			Debug.Log ("Set as Player 3");
			tag = GameRules.OnlinePlayerTag.Player3;  
		} else if (onlineTag == "Player4") {
			Debug.Log ("Set as Player 4");
			tag = GameRules.OnlinePlayerTag.Player4;   
		}

		_gameManager.FoundPlayer(mode, fbid, name, photoID, level, tag);
	}

	public void Disconnect(){
		PhotonNetwork.Disconnect ();
	}

	/// <summary>
	/// The null name lets the server generate a unique room name, and listing "playercount" for the
	/// lobby lets other clients' filtered random joins find this room. The creator then gets
	/// OnJoinedRoom with count 1.
	/// </summary>
	public void OnPhotonRandomJoinFailed(){
		RoomOptions room = new RoomOptions ();
		if (_gameManager.IsVs4 ()) {
			numberOfPlayers = 4;
			room.MaxPlayers = 4;
			room.customRoomProperties = new Hashtable (){{"playercount","4"}};
			room.customRoomPropertiesForLobby = new string[]{"playercount"};
			PhotonNetwork.CreateRoom(null,room,null);
		} else if (_gameManager.IsVs3 ())  {
			numberOfPlayers = 3;
			room.MaxPlayers = 3;
			room.customRoomProperties = new Hashtable (){{"playercount","3"}};
			room.customRoomPropertiesForLobby = new string[]{"playercount"};
			PhotonNetwork.CreateRoom(null,room,null);
		} else {
			numberOfPlayers = 2;
			room.MaxPlayers = 2;
			string RoomName = "Room " + PhotonNetwork.GetRoomList().Length + "v2";
			room.customRoomProperties = new Hashtable (){{"playercount","2"}};
			room.customRoomPropertiesForLobby = new string[]{"playercount"};
			PhotonNetwork.CreateRoom(null,room,null);
		}
	}

	/// <summary>
	/// Realigns OnlineTag with NickName, which matchmaking disconnects may have renumbered; an
	/// unknown name leaves the tag as it is.
	/// </summary>
	private void AdjustTags(string onlineTag){
		if (onlineTag.Equals ("Player1")) {
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player1;
		} else if (onlineTag.Equals ("Player2")) {
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player2;
		} else if (onlineTag.Equals ("Player3")) {
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player3;
		} else if (onlineTag.Equals ("Player4")) {
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player4 ;
		}
	}

	/// <summary>
	/// Runs on every client. Only the master hides the room, which stops further random joins.
	/// </summary>
	[PunRPC]
	public void StartMatch(){
		_gameManager._screenManager.findingMatch = false;
		_gameManager._screenManager.leaveMMScreen.SetActive(false);
		// PUN keeps the connection alive for this many seconds while the app is in the background.
		PhotonNetwork.BackgroundTimeout = 30f;
		if (PhotonNetwork.isMasterClient) {
			PhotonNetwork.room.visible = false;
		}

		AdjustTags (PhotonNetwork.player.NickName);

		// Player1 is always Blue, and only this client gets EnableRollButtonChanges; every other
		// player gets DisableRollButtonChanges.
		if (IsPlayer1 ()) {
			_gameManager.PlayerTeam = GameRules.Team.Blue;
			_gameManager._board.EnableRollButtonChanges ();
			_gameManager._board.SetPlayerTeam(GameRules.Team.Blue);
		}

		if (_gameManager.IsVs4 ()) {
			_gameManager.blueHasFinishedGame = false;
			_gameManager.redHasFinishedGame = false;
			_gameManager.greenHasFinishedGame = false;
			_gameManager.yellowHasFinishedGame = false;

			if (IsPlayer2 ()) {
				_gameManager.PlayerTeam = GameRules.Team.Red;
				_gameManager._board.DisableRollButtonChanges ();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Red);
			}
			if (IsPlayer3 ()) {
				_gameManager.PlayerTeam = GameRules.Team.Green;
				_gameManager._board.DisableRollButtonChanges ();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Green);
			}
			if (IsPlayer4 ()) {
				_gameManager.PlayerTeam = GameRules.Team.Yellow;
				_gameManager._board.DisableRollButtonChanges ();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Yellow);
			}
		} else if (_gameManager.IsVs3 ()) {
			// With three players no one takes Yellow, so it starts out marked finished.
			_gameManager.blueHasFinishedGame = false;
			_gameManager.redHasFinishedGame = false;
			_gameManager.greenHasFinishedGame = false;
			_gameManager.yellowHasFinishedGame = true;

			if (IsPlayer2 ()) {
				_gameManager.PlayerTeam = GameRules.Team.Red;
				_gameManager._board.DisableRollButtonChanges ();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Red);
			}
			if (IsPlayer3 ()) {
				_gameManager.PlayerTeam = GameRules.Team.Green;
				_gameManager._board.DisableRollButtonChanges ();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Green);
			} 
		} else {
			// In a two-player match Red and Yellow are marked finished and Player2 takes Green,
			// leaving Blue and Green as the only live teams.
			_gameManager.blueHasFinishedGame = false;
			_gameManager.redHasFinishedGame = true;
			_gameManager.greenHasFinishedGame = false;
			_gameManager.yellowHasFinishedGame = true;

			if (IsPlayer2 ()) {
				_gameManager.PlayerTeam = GameRules.Team.Green;
				_gameManager._board.DisableRollButtonChanges ();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Green);
			}
		}

		// A fresh queue is created before any move RPC of this match is handled, so entries from
		// before cannot run.
		multiplayerQueue = new List<string>();
		_gameManager.MatchFound ();
		_gameManager.FetchPlayerPieces ();
	}

	/// <summary>
	/// True only when the sole entry is the one currently executing, with nothing waiting behind
	/// it.
	/// </summary>
	public bool IsTheLatestMove(){
		if (multiplayerQueue.Count == 1) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Becomes an entry such as "OnRollDice Blue 3 5"; the team's enum name is what
	/// OnExecutequeueList switches on.
	/// </summary>
	[PunRPC]
	public void OnRollDice(int roll1, int roll2, GameRules.OnlinePlayerTag player,GameRules.Team turn){
		Debug.Log ("-------------------------------------------------------------------------");
		Debug.Log ("[PunRPC] Recieved Turn OnRollDice: " + turn + " with rolls : " + roll1 + " and " + roll2);
		Debug.Log ("-------------------------------------------------------------------------");
		OnEnqueueList ("OnRollDice", turn.ToString(), roll1.ToString(), roll2.ToString());
	}

	/// <summary>
	/// Roll comes before pieceIndex in the entry, as in "OnMove Red 6 2", because the executor
	/// reads field 2 as the roll and field 3 as the piece.
	/// </summary>
	[PunRPC]
	public void OnMove(int pieceIndex, GameRules.Team turn, int roll, GameRules.OnlinePlayerTag player){
		Debug.Log ("-------------------------------------------------------------------------");
		Debug.Log ("[PunRPC] Recieved Turn OnMove: " + roll + " and pieceTeam is : " + turn);
		Debug.Log ("-------------------------------------------------------------------------");
		OnEnqueueList ("OnMove", turn.ToString(), roll.ToString(), pieceIndex.ToString());
	}

	/// <summary>
	/// bool.ToString writes "True" or "False", which the executor compares against "True".
	/// </summary>
	[PunRPC]
	public void OnPostMove(GameRules.OnlinePlayerTag player, GameRules.Team turn, int roll, bool causeOfDC = false){
		Debug.Log ("-------------------------------------------------------------------------");
		Debug.Log ("[PunRPC] Recieved Turn OnPostMove: " + turn + " moveCount : " + _gameManager.moveCount + "causeOfDC : " + causeOfDC);
		Debug.Log ("-------------------------------------------------------------------------");
		OnEnqueueList ("OnPostMove", turn.ToString(), roll.ToString(), causeOfDC.ToString());
	}

	/// <summary>
	/// Entries are split on spaces later, so no part may contain one; team names and integers
	/// don't. A count of 1 after adding means nothing was running, so execution starts now;
	/// otherwise the running job's completion will reach this entry.
	/// </summary>
	public void OnEnqueueList(string methodName, string turn, string param1, string param2){
		multiplayerQueue.Add (methodName + " " + turn + " " + param1 + " " + param2);
		Debug.Log ("Enqueuing : " + methodName + " " + turn + " " + param1 + " " + param2 + " with a queue count of " + multiplayerQueue.Count);
		if (multiplayerQueue.Count == 1) {
			OnExecutequeueList ();
		}
	}

	/// <summary>
	/// Always runs element 0 without removing it. First sets CurrentTurn from field 1, leaving it
	/// unchanged for an unknown team name, then dispatches on field 0.
	/// </summary>
	public void OnExecutequeueList(){
		string[] myStringArray = multiplayerQueue [0].Split(' ');
		Debug.Log ("Executing Queue : " + multiplayerQueue [0]);
		switch (myStringArray[1]) {
		case "Blue":
			_gameManager.CurrentTurn = GameRules.Team.Blue;
			break;
		case "Red":
			_gameManager.CurrentTurn = GameRules.Team.Red;
			break;
		case "Green":
			_gameManager.CurrentTurn = GameRules.Team.Green;
			break;
		case "Yellow":
			_gameManager.CurrentTurn = GameRules.Team.Yellow;
			break;
		}

		switch (myStringArray [0]) {
		case "OnRollDice":
			// For "OnRollDice Blue 3 5", DisplayRoll gets 3 and 5, and diceValue keeps only the
			// first roll, 3.
			int lroll1 = int.Parse(myStringArray [2]);
			int lroll2 = int.Parse(myStringArray [3]);
			// The queue advances only when the game manager invokes this callback; if it never
			// does, later entries stay queued.
			_gameManager.DisplayRoll (lroll1, lroll2, OnQueueJobCompleteEvent);
			GameRules.diceValue = lroll1;
			break;
		case "OnMove":
			GameRules.diceValue = int.Parse(myStringArray [2]);
			_gameManager.PerformTheRecievedMove (int.Parse(myStringArray [3]),_gameManager.CurrentTurn, GameRules.diceValue, OnQueueJobCompleteEvent);
			break;
		case "OnPostMove":
			GameRules.diceValue = int.Parse(myStringArray [2]);
			bool causeOfDC = false;
			// Any value other than exactly "True" leaves causeOfDC false.
			if (myStringArray [3].Equals ("True")) {
				causeOfDC = true;
			}
			_gameManager.PostMove (OnQueueJobCompleteEvent, causeOfDC);
			break;
		}
	}

	private void OnQueueJobCompleteEvent(){
		Debug.Log ("OnQueueJobComplete Event recieved");
		OnDequeueList ();
	}

	/// <summary>
	/// Moves the finished head into executedQueue, then starts the next entry if there is one; the
	/// count guard avoids removing from an empty list.
	/// </summary>
	public void OnDequeueList(){
		Debug.Log ("OnDequeueList is being called right now");
		if (multiplayerQueue.Count > 0) {
			executedQueue.Add (multiplayerQueue [0]);
			multiplayerQueue.RemoveAt (0);
		}
			
		Debug.Log ("OnDequeue called with multiplayerQueue count : " + multiplayerQueue.Count);
		if (multiplayerQueue.Count > 0) {
			OnExecutequeueList ();
		} else if (multiplayerQueue.Count == 0) {
			// With an empty queue, this branch only logs on the master when a fake team is
			// present.
			if (_gameManager.greenIsFake || _gameManager.yellowIsFake) {
				if (PhotonNetwork.isMasterClient) {
					Debug.Log ("Printing Inside master client with count 0");
				}
			}
		}
	}

	/// <summary>
	/// Polls every 0.2 seconds until the board stops rolling and both tween flags clear, then
	/// clears isTweenPlaying.
	/// </summary>
	[PunRPC]
	public void TweenComplete(){
		Debug.Log ("[PunRPC] Tween Complete Recieved");
		StartCoroutine (WaitTillTweenCompletes ());
	}

	IEnumerator WaitTillTweenCompletes(){
		while ((_gameManager._board.isRolling) || _gameManager.isTweening || _gameManager.isTweeningx2) {
			yield return new WaitForSeconds(0.2f);
		}

		_gameManager.isTweenPlaying = false;
	}

	/// <summary>
	/// Another client asks for a snapshot; the reply goes only to that sender once local animations
	/// settle.
	/// </summary>
	[PunRPC]
	public void GetLatestBoard(GameRules.OnlinePlayerTag player, PhotonPlayer sender){
		senderReference = sender;
		StartCoroutine (WaitTillTweenEnds (sender));
	}

	/// <summary>
	/// Builds tokens of colour letter plus piece index, four per colour in play, then "C" plus the
	/// turn index 0–3. A two-player board could give "B-1 B5 B-2 B12 G0 G-1 G-1 G-1 C2", with Green
	/// to move.
	/// </summary>
	IEnumerator WaitTillTweenEnds(PhotonPlayer sender){
		string currentBoardString = string.Empty;

		// Waits in 0.1-second steps so the snapshot is never taken mid-tween or while a post-move
		// is pending.
		while (_gameManager.isTweening || _gameManager.isTweeningx2 || _gameManager.isWaitingForPostMove) {
			yield return new WaitForSeconds(0.1f);
		}

		// fetch the latest board.
		int index = -1;
		// A null first piece marks a colour as not in play, and its tokens are skipped; otherwise
		// all four entries are read.
		if (_gameManager._board.bluePieces [0] != null) {
			for (int i = 0; i < 4; i++) {
				index = _gameManager._board.bluePieces [i].GetIndex ();
				// An index of -1 on a housed piece is sent as -2, so the receiver can tell it from
				// other pieces that report -1.
				if (index == -1 && _gameManager._board.bluePieces [i].PieceStatus == GameRules.PieceStatus.Housed) {
					index = -2;
				}
				currentBoardString += "B" + index + " ";
			}
		}

		if (_gameManager._board.redPieces [0] != null) {
			for (int i = 0; i < 4; i++) {
				index = _gameManager._board.redPieces [i].GetIndex ();
				if (index == -1 && _gameManager._board.redPieces [i].PieceStatus == GameRules.PieceStatus.Housed) {
					index = -2;
				}
				currentBoardString += "R" + index + " ";
			}
		}

		if (_gameManager._board.greenPieces [0] != null) {
			for (int i = 0; i < 4; i++) {
				index = _gameManager._board.greenPieces [i].GetIndex ();
				if (index == -1 && _gameManager._board.greenPieces [i].PieceStatus == GameRules.PieceStatus.Housed) {
					index = -2;
				}
				currentBoardString += "G" + index + " ";
			}
		}

		if (_gameManager._board.yellowPieces [0] != null) {
			for (int i = 0; i < 4; i++) {
				index = _gameManager._board.yellowPieces [i].GetIndex ();
				if (index == -1 && _gameManager._board.yellowPieces [i].PieceStatus == GameRules.PieceStatus.Housed) {
					index = -2;
				}
				currentBoardString += "Y" + index + " ";
			}
		}

		// let us also send the current player
		if (_gameManager.IsBlueTurn ()) {
			// Any turn other than Blue, Red or Green is encoded as 3.
			index = 0;
		} else if (_gameManager.IsRedTurn ()) {
			index = 1;
		} else if (_gameManager.IsGreenTurn ()) {
			index = 2;
		} else {
			index = 3;
		}

		currentBoardString += "C" + index;

		photonView.RPC ("ReturnLatestBoard", sender, currentBoardString);
	}

	/// <summary>
	/// The requester applies the snapshot string built in WaitTillTweenEnds.
	/// </summary>
	[PunRPC]
	public void ReturnLatestBoard(string currentBoardString){
		_gameManager.UpdateBoard (currentBoardString);
	}

	public bool IsMasterClient(){
		if (PhotonNetwork.isMasterClient) {
			return true;
		}
		return false;
	}

	public bool IsPlayer1(){
		if (_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player1) {
			return true;
		}
		return false;
	}

	public bool IsPlayer2(){
		if (_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player2) {
			return true;
		}
		return false;
	}

	public bool IsPlayer3(){
		if (_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player3) {
			return true;
		}
		return false;
	}

	public bool IsPlayer4(){
		if (_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player4) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the given tag is this client's own slot.
	/// </summary>
	public bool IsLocalPlayer(GameRules.OnlinePlayerTag player){
		if(player == _gameManager.OnlineTag){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Renames the player at index one slot down when a lower slot named by value leaves. With
	/// value "Player1", "Player3" becomes "Player2"; names not above value stay unchanged.
	/// </summary>
	private void RearrangePlayerList(string value, string name, int index){
		if (value == "Player1") {
			if (name == "Player2") {
				PhotonNetwork.playerList [index].NickName = "Player1";
			} else if (name == "Player3") {
				PhotonNetwork.playerList [index].NickName = "Player2";
			} else if (name == "Player4") {
				PhotonNetwork.playerList [index].NickName = "Player3";
			}
		} else if (value == "Player2") {
			if (name == "Player3") {
				PhotonNetwork.playerList [index].NickName = "Player2";
			} else if (name == "Player4") {
				PhotonNetwork.playerList [index].NickName = "Player3";
			} 
		} else if (value == "Player3") {
			if (name == "Player4") {
				PhotonNetwork.playerList [index].NickName = "Player3";
			}
		}
	}

	/// <summary>
	/// Handles two phases. During the game or pause, the leaver's team quits unless it has already
	/// housed all four pieces, and the method returns. During matchmaking, clients numbered above
	/// the leaver renumber themselves to close the gap.
	/// </summary>
	public void OnPhotonPlayerDisconnected(PhotonPlayer pp){		
		if (PhotonNetwork.inRoom) {
			if ((_gameManager._screenManager.CurrentScreen == ScreenManager.Screen.Game) || (_gameManager._screenManager.CurrentScreen == ScreenManager.Screen.Pause)) {
				Debug.Log ("PPName : " + pp.NickName);
				switch (pp.NickName) {
				case "Player1":
					Debug.Log ("Case 1");
					if (_gameManager.blueHouses != 4) {
						_gameManager.OnQuit (GameRules.Team.Blue);
						_gameManager.blueHasFinishedGame = true;
					}
					break;

				// Player2 maps to Green in a two-player match and to Red otherwise, mirroring the
				// team choice in StartMatch.
				case "Player2":
					Debug.Log ("Case 2");
					if (_gameManager.IsVs2 ()) {
						if (_gameManager.greenHouses != 4) {
							_gameManager.OnQuit (GameRules.Team.Green);
							_gameManager.greenHasFinishedGame = true;
						}
					} else {
						if (_gameManager.redHouses != 4) {
							_gameManager.OnQuit (GameRules.Team.Red);
							_gameManager.redHasFinishedGame = true;
						}
					}
					break;

				case "Player3":
					Debug.Log ("Case 3");
					if (_gameManager.greenHouses != 4) {
						_gameManager.OnQuit (GameRules.Team.Green);
						_gameManager.greenHasFinishedGame = true;
					}
					break;

				case "Player4":
					Debug.Log ("Case 4");
					if (_gameManager.yellowHouses != 4) {
						_gameManager.OnQuit (GameRules.Team.Yellow);
						_gameManager.yellowHasFinishedGame = true;
					}
					break;
				}
				return;
			}
		}

		if (PhotonNetwork.inRoom) {
			// Each client renames only itself, so all remaining clients shift together. If Player1
			// leaves a four-player room, Player2–4 become Player1–3, and the next joiner sees a
			// count of 4 and takes Player4.
			if (_gameManager._screenManager.CurrentScreen == ScreenManager.Screen.FindingMatch || _gameManager._screenManager.CurrentScreen == ScreenManager.Screen.LeaveMM) {
				// this situation is for players leaving in the middle of findingmatch process.
				string oName = _gameManager.OnlineTag.ToString();
				switch (pp.NickName) {
				case "Player1":
					if (oName.Equals("Player2")) {
						PhotonNetwork.player.NickName = "Player1";
						_gameManager._screenManager.RemoveFromFindingMatch (1);
						_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player1;
						_gameManager._screenManager.MoveUpPlayer (2, 1);
						_gameManager._screenManager.MoveUpPlayer (3, 2);
					} else if (oName.Equals("Player3")) {
						PhotonNetwork.player.NickName = "Player2";
						_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player2;
						_gameManager._screenManager.RemoveFromFindingMatch (1);
						_gameManager._screenManager.MoveUpPlayer (2, 1);
						_gameManager._screenManager.MoveUpPlayer (3, 2);
					} else if (oName.Equals ("Player4")) {
						PhotonNetwork.player.NickName = "Player3";
						_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player3;
						_gameManager._screenManager.RemoveFromFindingMatch (1);
						_gameManager._screenManager.MoveUpPlayer (2, 1);
						_gameManager._screenManager.MoveUpPlayer (3, 2);
					}
					break;
				case "Player2":
					if (oName.Equals("Player1")) {
						Debug.Log ("Player 1 side - Player 2 disconnected");
						_gameManager._screenManager.RemoveFromFindingMatch (1);
						Debug.Log ("Move Up Player 2 1");
						_gameManager._screenManager.MoveUpPlayer (2, 1);
						Debug.Log ("Move Up Player 3 2");
						_gameManager._screenManager.MoveUpPlayer (3, 2);
					} else if (oName.Equals ("Player3")) {
						PhotonNetwork.player.NickName = "Player2";
						_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player2;
						_gameManager._screenManager.RemoveFromFindingMatch (2);
						_gameManager._screenManager.MoveUpPlayer (3, 2);
					} else if (oName.Equals ("Player4")) {
						PhotonNetwork.player.NickName = "Player3";
						_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player3;
						_gameManager._screenManager.RemoveFromFindingMatch (2);
						_gameManager._screenManager.MoveUpPlayer (3, 2);
					}
					break;

				case "Player3":
					if (oName.Equals("Player1")) {
						_gameManager._screenManager.RemoveFromFindingMatch (2);
						_gameManager._screenManager.MoveUpPlayer (3, 2);
					} else if (oName.Equals ("Player2")) {
						_gameManager._screenManager.RemoveFromFindingMatch (2);
						_gameManager._screenManager.MoveUpPlayer (3, 2);
					} else if (oName.Equals ("Player4")) {
						PhotonNetwork.player.NickName = "Player3";
						_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player3;
						_gameManager._screenManager.RemoveFromFindingMatch (3);
					}
					break;

				// When the highest slot leaves, no one renumbers; only the screen slot is removed.
				case "Player4":
					if (oName.Equals("Player1")) {
						_gameManager._screenManager.RemoveFromFindingMatch (3);
					} else if (oName.Equals ("Player2")) {
						_gameManager._screenManager.RemoveFromFindingMatch (3);
					} else if (oName.Equals ("Player3")) {
						_gameManager._screenManager.RemoveFromFindingMatch (3);
					}
					break;
				}
			}
		}
	}

	private void OnMasterClientSwitched(PhotonPlayer newMasterClient){
		Debug.Log ("New Master Client : " + newMasterClient.NickName);
	}

	/// <summary>
	/// Only a failure on the game screen is reported; losing the connection elsewhere is ignored
	/// here.
	/// </summary>
	private void OnConnectionFail(DisconnectCause cause){
		if (_gameManager._screenManager.CurrentScreen == ScreenManager.Screen.Game) {
			_gameManager.PlayerDisconnectedFromGame (cause.ToString());
		}
	}

	private void OnFailedToConnectToPhoton(DisconnectCause cause){
		Debug.Log ("Failed to connect to photon : " + cause.ToString ());
	}

	/// <summary>
	/// The room is created under the exact shared name and gets no "playercount" property, so the
	/// filtered random join in JoinGame does not pick it.
	/// </summary>
	public void CreatePrivateRoom(string roomName){
		RoomOptions roomOptions = new RoomOptions ();
		if (_gameManager.IsVs4 ()) {
			roomOptions.maxPlayers = 4;
		} else if (_gameManager.IsVs3 ()) {
			roomOptions.maxPlayers = 3;
		} else {
			roomOptions.maxPlayers = 2;
		}
		PhotonNetwork.CreateRoom (roomName, roomOptions, null);
	}

	/// <summary>
	/// Joins by exact name; a failure arrives in OnPhotonJoinRoomFailed.
	/// </summary>
	public void JoinPrivateRoom(string roomName){
		Debug.Log ("Room Name : " + roomName);
		PhotonNetwork.JoinRoom (roomName);
	}

	/// <summary>
	/// Disconnects first, then lets the game manager show the private-join failure.
	/// </summary>
	private void OnPhotonJoinRoomFailed(){
		Debug.Log ("On Photon Join Room Failed");
		Disconnect ();
		_gameManager.JoinPrivateRoomFailed ();
	}

	/// <summary>
	/// Fills an opponent profile slot on the receiving client with the given data and tag.
	/// </summary>
	[PunRPC]
	public void LoadFakeMultiplayer(int index, string mode, string ID, string name, int photoID, int level, GameRules.OnlinePlayerTag tag){
		_gameManager._screenManager.LoadOpponentProfile (index, mode, ID, name, photoID, level,tag);
	}

	[PunRPC]
	public void GreenIsFake(){
		// OnDequeueList reads this flag and its yellow counterpart.
		_gameManager.greenIsFake = true;
	}

	[PunRPC]
	public void YellowIsFake(){
		_gameManager.yellowIsFake = true;
	}

	/// <summary>
	/// In Vs4 the wait ends after 3 − numberOfBots calls (two calls with one bot), then the counter
	/// resets; in Vs3 every call ends the wait; in Vs2 nothing happens.
	/// </summary>
	[PunRPC]
	public void OnMoveCompleteCallback(){
		if (_gameManager.IsVs4 ()) {
			int totalTeamsInMultiplayer = 3 - _gameManager.numberOfBots;
			++counter;

			if (counter == totalTeamsInMultiplayer) {
				counter = 0;
				_gameManager._moves.WaitForCallback = false;
			}
		} else if (_gameManager.IsVs3 ()) {
			int totalTeamsInMultiplayer = 1;
			++counter;

			if (counter == totalTeamsInMultiplayer) {
				counter = 0;
				_gameManager._moves.WaitForCallback = false;
			}
		}
	}

	[PunRPC]
	public void SendChatMessage(string chat, int teamIndex){
		_gameManager._screenManager.DisplayChatOppn(chat, teamIndex);
	}

	[PunRPC] 
	public void SendEmoticonMessage(int index, int teamIndex){
		_gameManager._screenManager.DisplayEmoticonOppn (index, teamIndex);
	}
}
