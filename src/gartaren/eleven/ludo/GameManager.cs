/*
 * Runs a four-colour race board game: it holds the mode (single player, local, public online or
 * private online), the seating and the current turn, and moves each turn through roll, move and
 * post-move steps. OnRollDice draws two dice into GameRules, DiceRolled hands them to the moves
 * component, and PostMove either gives the same team another roll on doubles or advances the Blue,
 * Red, Green, Yellow rotation, passing over teams flagged as finished. Online games share turns
 * through Photon RPCs, a 30-second turn countdown driven from Update, and a board string that
 * rebuilds a resumed client's board. OnWin and OnQuit fill the finishing order, and OnGameComplete
 * turns it into a rank and coins. The remaining methods handle logins, private rooms, bot seats
 * for empty or solo matchmaking, and match reset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static gartaren.eleven.ludo.GameRules;

namespace gartaren.eleven.ludo
{
	public class GameManager : MonoBehaviour
	{
		#region References
		/// <summary>
		/// Scene components wired in the Inspector. This class keeps turn and seating state itself,
		/// but board layout, piece movement, AI, networking, stats and screens are delegated to
		/// these references.
		/// </summary>
		public ScreenManager _screenManager;
		public BoardManager _board;
		public MovesHandler _movesHandler;
		public CheatManager _cheats;
		public MovesManager _moves;
		public AIManager _AI;
		public PhotonManager _photon;
		public FacebookManager _fb;
		public LocalMultiplayerSettingsHandler _localPvPSettings;
		public StatsManager _stats;
		public DatabaseManager _database;
		#endregion

		#region Variables
		/// <summary>
		/// Mode and Versus pick the branch taken in most methods below. Mode is switched from an
		/// online value to Singleplayer when a lone matchmaking player falls back to a bot match in
		/// LoadFakeProfiles.
		/// </summary>
		public Modes Mode;
		/// <summary>
		/// CurrentTurn is the team to move and PlayerTeam is the team on this device; IsPlayerTurn
		/// compares the two. In local multiplayer DiceRolled sets PlayerTeam to CurrentTurn, so
		/// each seat counts as the local player while it rolls.
		/// </summary>
		public Team CurrentTurn;
		public Team PlayerTeam;
		public Versus Versus;
		public OnlinePlayerTag OnlineTag;
		public PieceManager[] playerPieces;

		/// <summary>
		/// Per-team counters that this class only zeroes, in TriggerResetGame.
		/// </summary>
		[HideInInspector] public int blueHouses;
		[HideInInspector] public int redHouses;
		[HideInInspector] public int greenHouses;
		[HideInInspector] public int yellowHouses;

		/// <summary>
		/// A team flagged here is passed over by the Post*TeamTurn rotation. PreBoardInit and
		/// TriggerResetGame set the flag for colours not seated in the match so they get no turn,
		/// and OnWin sets it for each team that has won.
		/// </summary>
		[HideInInspector] public bool blueHasFinishedGame;
		[HideInInspector] public bool redHasFinishedGame;
		[HideInInspector] public bool greenHasFinishedGame;
		[HideInInspector] public bool yellowHasFinishedGame;

		/// <summary>
		/// Number of winners recorded so far; OnWin uses it to choose whether the winner goes into
		/// firstWinner, secondtWinner or thirdWinner.
		/// </summary>
		int winnerCount;

		/// <summary>
		/// Set when the match ends or a reset is pending; Update stops the turn clock and PostMove
		/// returns early while it is true.
		/// </summary>
		[HideInInspector] public bool GameOver;

		public int PhotoIDIndex; 
		public int selectedOnlineRoom;
		public bool isTransistioning;
		[HideInInspector] public bool roundStarted;
		public float roundTimer = 2f;
		public int RoundCount = 1;

		public string LoginMode = string.Empty;
		public string Name = string.Empty;
		public string FBID = string.Empty;
		public int Level = 1;

		/// <summary>
		/// Random source for dice and room codes; OnRollDice and OnCreatPrivateRoom replace it with
		/// a new instance on each call.
		/// </summary>
		System.Random r = new System.Random();
		/// <summary>
		/// Last two dice values, shifted along in OnRollDice.
		/// </summary>
		int previous2Roll = 1;
		int previous1Roll = 1;
		/// <summary>
		/// Working reference to the current team's board pieces; OnPiecePlayed and ExtraMove
		/// reassign it at the start of each use.
		/// </summary>
		PieceManager[] pieceManagers = new PieceManager[4];
		/// <summary>
		/// Finishing order written by OnWin; OnGameComplete looks for PlayerTeam among these three
		/// to compute the local rank, and a team found in none of them ranks last.
		/// </summary>
		[HideInInspector] public Team firstWinner = Team.None;
		Team secondtWinner = Team.None;
		Team thirdWinner = Team.None;

		//Online vars
		float onlineTimer;
		/// <summary>
		/// Set once this client is kicked for timing out, so RoundHandler stops auto-skipping. The
		/// onlineTimer field above holds the seconds left in the current turn and is set back to 30
		/// whenever a turn starts or resumes.
		/// </summary>
		bool gameLeft;
		public GameObject reasonObject;
		public UILabel reasonLabel;
		/// <summary>
		/// Set when the app is sent to the background and cleared at the end of UpdateBoardRoutine;
		/// on resume it decides whether to ask the master client for the board.
		/// </summary>
		public bool isGamePaused;
		DateTime mPauseTime;

		/// <summary>
		/// Tint used by the board resync for path tiles that hold two pieces.
		/// </summary>
		Color blockedTile = Color.grey;
		/// <summary>
		/// Counts turns on which this client's own timer ran out; RoundHandler auto-skips the first
		/// two and kicks on the third.
		/// </summary>
		int dcCount;
		public Transform[] profileBox;

		//Common vars		
		Team previous2Team;
		/// <summary>
		/// Teams of the two most recent rolls. When both match CurrentTurn, OnRollDice rerolls
		/// until the dice differ, so no team gets doubles on three consecutive rolls.
		/// </summary>
		Team previous1Team;
		/// <summary>
		/// Set to 2 by each roll (one move per die) and to 0 after the post-move; OnPiecePlayed
		/// marks the round played once it sees 0.
		/// </summary>
		public int moveCount;
		[HideInInspector] public bool isTweening;
		[HideInInspector] public bool isTweeningx2;
		[HideInInspector] public bool isRollingx2;
		[HideInInspector] public bool isWaitingForPostMove;
		[HideInInspector] public bool isTweenPlaying;
		[HideInInspector] public bool hasPlayedThisRound;

		/// <summary>
		/// Scratch state for the piece picked in OnPiecePlayed, passed to the moves component in
		/// one call.
		/// </summary>
		int currentIndex;
		GameObject pieceObject;
		Transform pieceTrans;
		PieceManager pieceManager;

		/// <summary>
		/// Which dice have already been spent this roll. ExtraMove picks the first unspent die and
		/// RolledA5 ignores spent dice; OnPostMove clears both.
		/// </summary>
		[HideInInspector] public bool movedForRoll1;
		[HideInInspector] public bool movedForRoll2;
		[HideInInspector] public bool movedForSpecialRoll;

		bool reasonWait;
		/// <summary>
		/// When set by TriggerReason, ExtraMove skips the "Move N spaces" prompt for the next die.
		/// </summary>
		[HideInInspector] public bool specialWait;
		/// <summary>
		/// Number of extra rolls granted for doubles in the current turn; OnPostMove grants one
		/// only while this is below 2. When isOther6 is set, OnPostMove zeroes the counter and does
		/// not increment it.
		/// </summary>
		[HideInInspector] public int sixCounter;
		[HideInInspector] public bool isOther6;

		/// <summary>
		/// Set by OnRollDice and cleared when the turn passes; DiceRolled and OnPiecePlayed ignore
		/// calls while it is false.
		/// </summary>
		[HideInInspector] public bool hasRolledThisRound;
		/// <summary>
		/// Number of teams that have won or quit; OnWin and OnQuit compare it with the per-mode
		/// limit to end the match.
		/// </summary>
		int gameFinished;
		/// <summary>
		/// Set when a player's quit decides the match.
		/// </summary>
		public bool causeofDC;
		public bool isGameComplete;

		/// <summary>
		/// Set at the start of TriggerResetGame; not read in this class.
		/// </summary>
		[HideInInspector] public bool isResetGame;
		[HideInInspector] public bool isEditMode;

		public UI2DSprite existingProfile;
		public UILabel existingName;

		/// <summary>
		/// Private-room state: OnJoinRoom and OnCreateRoom are raised before _photon.Connect, and
		/// roomData holds the four-digit code entered or generated.
		/// </summary>
		public bool OnJoinRoom;
		public int roomData;
		public bool OnCreateRoom;

		//Online fakes vars
		[HideInInspector] public bool greenIsFake;
		/// <summary>
		/// Set on every client when the master fills the green or yellow seat with a bot; the
		/// master then rolls and moves for that seat in OnGreenTeamTurn and OnYellowTeamTurn.
		/// </summary>
		[HideInInspector] public bool yellowIsFake;
		[HideInInspector] public int numberOfBots;

		/// <summary>
		/// Overlay shown while UpdateBoardRoutine rebuilds the board.
		/// </summary>
		public GameObject updatingScreen;
		#endregion
		#region Unity methods
		void Start ()
		{
		}

		void CallGC ()
		{
			GC.Collect ();
		}

		// Update is called once per frame
		void Update ()
		{
			// The turn countdown runs only while a round is live and only for online or
			// fake-multiplayer games; single-player and local games have no turn timer.
			if (roundStarted && !GameOver)
			{
				if (IsOnlineMultiplayer () || _screenManager.fakeMultiplayer) 
				{
					RoundHandler ();	
				}
			}
		}
		#endregion

		/// <summary>
		/// Unity calls this with true when the app goes to the background and false when it
		/// returns.
		/// </summary>
		void OnApplicationPause (bool isPaused)
		{
			Debug.Log ("OnApplicationPause");
			if (isPaused) 
			{
				Debug.Log ("OnApplicationPause isPaused Out");
				// Hands the master role to the next player so the room keeps an authority for bots
				// and turn skips while this device is suspended.
				if (PhotonNetwork.isMasterClient) 
				{
					Debug.Log ("OnApplicationPause isPaused IsMaster");
					PhotonNetwork.SetMasterClient (PhotonNetwork.player.GetNext ());
				}

				isGamePaused = true;
				// Pause time kept so the resume branch can measure how long the device was away.
				mPauseTime = DateTime.Now;
				Debug.Log ("mPauseTime Saved: " + mPauseTime);
				// Pushes queued Photon messages out immediately, before the app is suspended.
				PhotonNetwork.SendOutgoingCommands ();
			} 
			else 
			{
				Debug.Log ("mPauseTime Resumed: " + DateTime.Now);
				// Example: a device away for 45 seconds gets 45.0 here, which passes the 30-second
				// check below and ends the match as a lost connection; 12 seconds away instead
				// requests the latest board.
				TimeSpan s = DateTime.Now.Subtract (mPauseTime);
				double secondsDifference = s.TotalSeconds;
				Debug.Log ("Difference found : " + secondsDifference);

				// Reduces to online or fake multiplayer; the second half of the condition adds
				// nothing to the first.
				if (IsOnlineMultiplayer () || (!IsOnlineMultiplayer () && _screenManager.fakeMultiplayer)) 
				{
					if (_screenManager.CurrentScreen == ScreenManager.Screen.Game || _screenManager.CurrentScreen == ScreenManager.Screen.Pause) 
					{
						// Same length as the turn countdown, so an absence of a full turn or
						// longer is treated as a disconnect.
						if (secondsDifference >= 30) 
						{
							Debug.Log ("Got inside the loop");
							PlayerDisconnectedFromGame (string.Empty);
						}
						else if (isGamePaused && IsOnlineMultiplayer ())
						{
							// For a shorter absence in a real online game, asks the master client
							// for the current board; UpdateBoard is the method that rebuilds from
							// a board string and clears isGamePaused.
							_photon.photonView.RPC("GetLatestBoard", PhotonTargets.MasterClient, OnlineTag, PhotonNetwork.player);
						}
					}
				}
			}
		}
		#region Online Multiplayer logic
		/// <summary>
		/// Called every frame by Update while a round is live in online or fake-multiplayer play;
		/// drains the turn clock and redraws the timer ring for the team on turn.
		/// </summary>
		void RoundHandler ()
		{
			// Team index 0 Blue, 1 Red, 2 Green, 3 Yellow, the same order used by the board
			// arrays.
			int index = 0;
			if (IsBlueTurn ()) {
				index = 0;
			} else if (IsRedTurn ()) {
				index = 1;
			} else if (IsGreenTurn ()) {
				index = 2;
			} else {
				index = 3;
			}
			onlineTimer = onlineTimer - Time.deltaTime;
			// Ring fraction is seconds left over 30: with 12 s left the fill is 0.4, and it
			// reaches 0 as the clock runs out.
			_board.playerTurnSprite [index].fillAmount = onlineTimer / 30;

			// Only the client whose own team is on turn reacts to the expiry, so a single device
			// posts the skip for that turn.
			if (onlineTimer < 0 && IsPlayerTurn () && !gameLeft && !GameOver) 
			{				
				// dcCount is not reset in this method, so the third expiry across the match
				// triggers the kick.
				dcCount++;
				if (dcCount == 3) 
				{
					KickFromGame ();
					//Game over coz he doesn't respond
				} 
				else 
				{
					//Automate Player's move
					_moves.isLocalPlayerMove = false;
					// Auto-skip for an idle turn: the roll button and dice are disabled,
					// indicators hidden, the others told to post-move with causeOfDC true, and the
					// same is done locally so a doubles roll cannot grant another turn.
					_board.DisableRollButtonChanges ();
					_board.DimDice ();
					_screenManager.TurnOffIndicators ();
					_photon.photonView.RPC("OnPostMove", PhotonTargets.Others, OnlineTag, CurrentTurn, GameRules.diceValue, true);
					// OnPostMove sets onlineTimer back to 30, which restarts the countdown for the
					// next team.
					PostMove (null, true);
				}
			}
		}

		/// <summary>
		/// Ends the match locally after the third missed turn, shows the timeout screen, records a
		/// multiplayer loss and disconnects; gameLeft keeps RoundHandler from acting again.
		/// </summary>
		void KickFromGame ()
		{
			gameLeft = true;
			roundStarted = false;
			GameOver = true;
			_screenManager.OnDisconnected ("TIMED OUT");
			_stats.MultiplayerLose ();
			_photon.Disconnect();
		}
		#endregion

		#region Logic Methods
		/// <summary>
		/// Records the mode before showing the pre-game screens, which read it to decide the next
		/// steps.
		/// </summary>
		public void StartSingleplayer() {
			Mode = Modes.Singleplayer;
			_screenManager.PreGame();
		}

		/// <summary>
		/// Starts a local match against AI. PreBoardInit runs before the board starts so unseated
		/// colours are flagged and their panels hidden, pieces are fetched after the board has
		/// started, and the player's team takes the first turn. Also used by fake multiplayer and
		/// by TriggerResetGame.
		/// </summary>
		public void LaunchSingleplayerGame() {
			// Drops any Photon connection, because this path is also taken after a solo
			// matchmaking attempt falls back to bots.
			_photon.Disconnect();
			PreBoardInit();
			_board.StartGame();
			_screenManager.StartSingleplayerMatch();
			FetchPlayerPieces();

			CurrentTurn = PlayerTeam;
			_board.EnableRollButtonChanges();
			SetTurnIndicator();

			//if fake MP then setup turn indicator and slerts
			if (_screenManager.fakeMultiplayer)
			{
				// Fake multiplayer keeps the 30-second turn clock running as in a real online
				// match.
				onlineTimer = 30f;
				roundStarted = true;
			}
		}

		/// <summary>
		/// Lights the indicator for CurrentTurn (index 0 to 3) with its colour tween and switches
		/// the other three off.
		/// </summary>
		void SetTurnIndicator() {
			int turn = 0;
			if (IsBlueTurn()) {
				turn = 0;
			} else if (IsRedTurn()) {
				turn = 1;
			} else if (IsGreenTurn()) {
				turn = 2;
			} else {
				turn = 3;
			}

			for (int i=0;i<4;i++) {
				if (i == turn) {
					_board.playerTurnIndicators[i].SetActive(true);
					_board.playerTurnTweeners[i].StartColorTween();
				} else {
					_board.playerTurnIndicators[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Prepares seating for the chosen mode. In single player, colours not seated are flagged
		/// as finished so the turn rotation passes over them, and their profile panels are hidden;
		/// local multiplayer also sets the opening team and fills names.
		/// </summary>
		public void PreBoardInit() {
			if (IsSingleplayer()) {
				// Two-player matches seat opposite colours: Blue with Green, or Red with Yellow,
				// depending on which pair contains the player.
				if (IsVs2()) {
					if(PlayerTeam == Team.Blue || PlayerTeam == Team.Green) {
						blueHasFinishedGame = false;
						redHasFinishedGame = true;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = true;
						_screenManager._profile.playerProfileObjects[1].SetActive(false);
						_screenManager._profile.playerProfileObjects[3].SetActive(false);
					} else if(PlayerTeam == Team.Red || PlayerTeam == Team.Yellow) {
						blueHasFinishedGame = true;
						redHasFinishedGame = false;
						greenHasFinishedGame = true;
						yellowHasFinishedGame = false;
						_screenManager._profile.playerProfileObjects[0].SetActive(false);
						_screenManager._profile.playerProfileObjects[2].SetActive(false);
					}
				} else if (IsVs3()) {
					// Three-player matches leave out the colour just before the player in turn
					// order: Blue drops Yellow, Red drops Blue, Green drops Red, Yellow drops
					// Green.
					if(PlayerTeam == Team.Blue) {
						blueHasFinishedGame = false;
						redHasFinishedGame = false;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = true;
						_screenManager._profile.playerProfileObjects[3].SetActive(false);
					} else if(PlayerTeam == Team.Red) {
						blueHasFinishedGame = true;
						redHasFinishedGame = false;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = false;
						_screenManager._profile.playerProfileObjects[0].SetActive(false);
					} else if(PlayerTeam == Team.Green) {
						blueHasFinishedGame = false;
						redHasFinishedGame = true;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = false;
						_screenManager._profile.playerProfileObjects[1].SetActive(false);
					} else {
						blueHasFinishedGame = false;
						redHasFinishedGame = false;
						greenHasFinishedGame = true;
						yellowHasFinishedGame = false;
						_screenManager._profile.playerProfileObjects[2].SetActive(false);
					}
				} else {
					blueHasFinishedGame = false;
					redHasFinishedGame = false;
					greenHasFinishedGame = false;
					yellowHasFinishedGame = false;
				}
			}  else if (IsOnlineMultiplayer()) {
				// Online matches only hide the unused panels here; no finished flags are set in
				// this branch.
				if (IsVs2()) {
					_screenManager._profile.playerProfileObjects[1].SetActive(false);
					_screenManager._profile.playerProfileObjects[3].SetActive(false);
				} else if (IsVs3()) {
					_screenManager._profile.playerProfileObjects[3].SetActive(false);
				}
			} else if (IsLocalMultiplayer()) {
				// Local seats get the names typed in the settings and a photo index from
				// random.Next(0, 18), which yields 0 to 17.
				System.Random random = new System.Random();
				//Set CurrentTurn
				if (IsVs2()) {
					// Set1 seats Blue and Green with Blue moving first; the other set seats Red
					// and Yellow with Red moving first.
					if(_localPvPSettings.SelectedSet == LocalMultiplayerSettingsHandler.Set.Set1) {
						CurrentTurn = Team.Blue;
						_screenManager._profile.playerProfileObjects[1].SetActive(false);
						_screenManager.LoadProfilesIntoHolders(0, "Guest", string.Empty, _localPvPSettings.blueTeamName.text, random.Next(0, 18), 0);
						_screenManager._profile.playerProfileObjects[3].SetActive(false);
						_screenManager.LoadProfilesIntoHolders(2, "Guest", string.Empty, _localPvPSettings.greenTeamName.text, random.Next(0, 18), 0);
					} else {
						CurrentTurn = Team.Red;
						_screenManager._profile.playerProfileObjects[0].SetActive(false);
						_screenManager.LoadProfilesIntoHolders(1, "Guest", string.Empty, _localPvPSettings.redTeamName.text, random.Next(0, 18), 0);
						_screenManager._profile.playerProfileObjects[2].SetActive(false);
						_screenManager.LoadProfilesIntoHolders(3, "Guest", string.Empty, _localPvPSettings.yellowTeamName.text, random.Next(0, 18), 0);
					}
				} else if (IsVs3()) {
					// Set1 seats Blue, Red and Green with names 0 to 2; the other set seats Red,
					// Green and Yellow with names 3 to 5. The fourth colour's panel is hidden.
					if(_localPvPSettings.SelectSetx3 == LocalMultiplayerSettingsHandler.Set.Set1) {
						CurrentTurn = Team.Blue;
						_screenManager.LoadProfilesIntoHolders(0, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[0].text, random.Next(0, 18), 0);
						_screenManager.LoadProfilesIntoHolders(1, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[1].text, random.Next(0, 18), 0);
						_screenManager.LoadProfilesIntoHolders(2, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[2].text, random.Next(0, 18), 0);
						_screenManager._profile.playerProfileObjects[3].SetActive(false);
					} else {
						CurrentTurn = Team.Red;
						_screenManager.LoadProfilesIntoHolders(1, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[3].text, random.Next(0, 18), 0);
						_screenManager.LoadProfilesIntoHolders(2, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[4].text, random.Next(0, 18), 0);
						_screenManager.LoadProfilesIntoHolders(3, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[5].text, random.Next(0, 18), 0);
						_screenManager._profile.playerProfileObjects[0].SetActive(false);
					}
				} else {
					// Four local players fill slots 0 to 3 through LoadOpponentProfile with tags
					// Player1 to Player4.
					_screenManager.LoadOpponentProfile(0, "Guest", string.Empty, _localPvPSettings.blueTeamName.text, random.Next(0, 18), 0, OnlinePlayerTag.Player1);
					_screenManager.LoadOpponentProfile(1, "Guest", string.Empty, _localPvPSettings.redTeamName.text, random.Next(0, 18), 0, OnlinePlayerTag.Player2);
					_screenManager.LoadOpponentProfile(2, "Guest", string.Empty, _localPvPSettings.greenTeamName.text, random.Next(0, 18), 0, OnlinePlayerTag.Player3);
					_screenManager.LoadOpponentProfile(3, "Guest", string.Empty, _localPvPSettings.yellowTeamName.text, random.Next(0, 18), 0, OnlinePlayerTag.Player4);
				}

				//Hide gift buttons
				for(int i=0;i<4;i++) {
					// Gift buttons are hidden for every seat in local play.
					_screenManager._profile.giftButtons[i].SetActive(false);
				}
			}
		}
		#endregion

		#region Actual Button Callbacks
		/// <summary>
		/// Refuses to enter online mode when the device reports no network reachability and shows
		/// the no-internet screen instead.
		/// </summary>
		public void StartOnlineMultiplayer() {
			if(Application.internetReachability == NetworkReachability.NotReachable) {
				_screenManager.NoInternetFound();
			} else {
				Mode = Modes.OnlineMultiplayer;
				_screenManager.PreGame();
			}
		}

		/// <summary>
		/// Starts a local match. PreBoardInit sets CurrentTurn for two- and three-player seats, so
		/// the turn indicator is set after it.
		/// </summary>
		public void LaunchLocalMultiplayerGame() {
			PreBoardInit();
			_board.StartGame();
			_screenManager.StartLocalMultiplayerMatch();
			SetTurnIndicator();
		}

		public void StartLocalMultiplayer() {
			Mode = Modes.LocalMultiplayer;
			_screenManager.PreGame();
		}

		/// <summary>
		/// Same network check as public online play, but the mode marks a private room, which
		/// VersusSelected routes to room creation.
		/// </summary>
		public void StartPrivateRoom() {
			if(Application.internetReachability == NetworkReachability.NotReachable) {
				_screenManager.NoInternetFound();
			} else {
				Mode = Modes.PrivateOnlineMultiplayer;
				_screenManager.PreGame();
			}
		}

		/// <summary>
		/// Shows the matchmaking screen and starts the Photon connection; the match itself is set
		/// up later in MatchFound.
		/// </summary>
		public void FindMatch () {
			_screenManager.StartOnlineMultiplayerMatch();
			_photon.Connect();
		}

		//Called in PhotonManager's PhotonNetwork.OnConnectedToMaster
		public void MatchFound() {
			// Entry coins for the chosen room are charged only for public matches, not private
			// rooms.
			PreBoardInit();

			if(Mode == Modes.OnlineMultiplayer) {
				_stats.DeductCoins(selectedOnlineRoom);
			}
			_board.StartGame ();

			if (Mode == Modes.OnlineMultiplayer) {
				_screenManager.OnlineMultiplayerMatch();
			} else {
				_screenManager.PrivateMultiplayerMatch();
			}

			// The dice start dimmed for every local team other than Blue.
			if (PlayerTeam != Team.Blue) {
				_board.DimDice();
			}
			// Starts the 30-second turn clock and lets Update drive RoundHandler.
			onlineTimer = 30f;
			roundStarted = true;

			_screenManager.leaveMMScreen.SetActive (false);
			_screenManager.backdropOverlay.SetActive (false);
			_screenManager.backdropOverlay2.SetActive (false);
		}
		#endregion

		#region Core Logic
		/// <summary>
		/// Loads the local team's pieces once per match; FetchPiecesThisRound below reloads them
		/// each roll in local multiplayer, where the active team changes.
		/// </summary>
		public void FetchPlayerPieces() {
			playerPieces = _board.FetchPieces();
		}

		public void FetchPiecesThisRound() {
			playerPieces = _board.FetchRoundPieces();
		}

		/// <summary>
		/// Returns true as soon as the current team has an awake piece past path index 50 that
		/// IsNotHouseablePiece accepts; the counter check sits inside the loop, so the first match
		/// returns.
		/// </summary>
		bool IsNearHome() {
		
			if (IsBlueTurn ()) {
				int counter = 0;
				for (int i = 0; i < 4; i++) {
					if (_board.bluePieces [i].IsAwake () && _board.bluePieces [i].GetIndex () > 50 && _moves.IsNotHouseablePiece (_board.bluePieces [i])) {
						counter++;
					}

					if (counter > 0) {
						return true;
					}
				}
			} else if (IsRedTurn ()) {
				int counter = 0;
				for (int i = 0; i < 4; i++) {
					if (_board.redPieces [i].IsAwake () && _board.redPieces [i].GetIndex () > 50 && _moves.IsNotHouseablePiece (_board.redPieces [i])) {
						counter++;
					}

					if (counter > 0) {
						return true;
					}
				}
			} else if (IsGreenTurn ()) {
				int counter = 0;
				for (int i = 0; i < 4; i++) {
					if (_board.greenPieces [i].IsAwake () && _board.greenPieces [i].GetIndex () > 50 && _moves.IsNotHouseablePiece (_board.greenPieces [i])) {
						counter++;
					}

					if (counter > 0) {
						return true;
					}
				}
			} else if (IsYellowTurn ()) {
				int counter = 0;
				for (int i = 0; i < 4; i++) {
					if (_board.yellowPieces [i].IsAwake () && _board.yellowPieces [i].GetIndex () > 50 && _moves.IsNotHouseablePiece (_board.yellowPieces [i])) {
						counter++;
					}

					if (counter > 0) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Rolls two dice with house rules, stores them in GameRules, and starts the dice animation
		/// for the team on turn.
		/// </summary>
		public void OnRollDice ()
		{
			hasRolledThisRound = true;
			_board.DisableRollButtonChanges ();
			r = new System.Random ();
			GameRules.diceValuex1 = r.Next (1, 7);
			GameRules.diceValuex2 = r.Next (1, 7);
			// repeatRoll is 1 to 10, so values 1 to 5 (half of them) copy die 2 onto die 1 and
			// force doubles. Example: 3 and 5 drawn, repeatRoll 4, giving 5 and 5, which the
			// double-5 rule below then breaks.
			int repeatRoll = r.Next (1, 11);
			if (repeatRoll < 6) {
				GameRules.diceValuex1 = GameRules.diceValuex2;
			}

			//Don't allow same team to play three doubles in contiguos exec
			if (previous2Team == previous1Team 
				&& previous1Team == CurrentTurn) {
				// Third roll in a row for the same team: die 1 is redrawn from 1 to 4 until it
				// differs from die 2. Example: 6 and 6 may become 2 and 6.
				while (GameRules.diceValuex1 == GameRules.diceValuex2) {
					GameRules.diceValuex1 = r.Next (1, 5);
				}
			}

			//Don't allow double 5s
			if (GameRules.diceValuex1 == GameRules.diceValuex2 && GameRules.diceValuex1 == 5) {
				// Die 2 is redrawn from 1 to 4, which cannot be 5, so the pair is broken in one
				// step.
				GameRules.diceValuex2 = r.Next (1, 5);
			}

			// An active cheat for the team overrides everything above and sets both dice to the
			// same value, so a cheat roll counts as doubles.
			if (_cheats.Team [(int)CurrentTurn].IsCheatOn ()) {
				GameRules.diceValuex1 = GameRules.diceValuex2 = _cheats.Team [(int)CurrentTurn].CheatRoll ();
			}

			// Records this team as the latest roller, feeding the three-doubles limit on the next
			// call.
			previous2Team = previous1Team;
			previous1Team = CurrentTurn;

			previous2Roll = previous1Roll;
			previous1Roll = GameRules.diceValue;

			// diceValue is the smaller die: 4 and 2 give 2; equal dice give that value.
			if (GameRules.diceValuex1 < GameRules.diceValuex2) {
				GameRules.diceValue = GameRules.diceValuex1;
			} else {
				GameRules.diceValue = GameRules.diceValuex2;
			}
			moveCount = 2;
			
			//Set control to player...
			if (IsOnlineMultiplayer())
			{
				// In online play this client now controls the move for the roll.
				_moves.isLocalPlayerMove = true;
			}

			//If local multi then close indicator
			if (IsLocalMultiplayer()) {
				_board.TurnIndicatorChange(-1);
			}
			//if game is online then in master's fake,call rpc
			//Set rollValueLabel
			//Start the AnimationTween & Call DiceRolled at end
			int index = -1;
			if (IsBlueTurn ()) {
				index = 0;
			} else if (IsRedTurn ()) {
				index = 1;
			} else if (IsGreenTurn ()) {
				index = 2;

				// The master rolls for a green bot seat and sends the result at once, since
				// DiceRolled skips the send for bot seats.
				if(greenIsFake && PhotonNetwork.isMasterClient && IsOnlineMultiplayer()) {
					//Tell Player3 to roll this dice
					_photon.photonView.RPC("OnRollDice", PhotonTargets.Others, GameRules.diceValuex1, GameRules.diceValuex2, OnlineTag, CurrentTurn);
				}
			} else if (IsYellowTurn ()) {
				index = 3;

				if(yellowIsFake && PhotonNetwork.isMasterClient && IsOnlineMultiplayer()) {
					//Tell Player4 to roll this dice
					_photon.photonView.RPC("OnRollDice", PhotonTargets.Others, GameRules.diceValuex1, GameRules.diceValuex2, OnlineTag, CurrentTurn);
				}
			}

			// The roll label shows diceValue, the smaller die.
			_board.rollValueLabel [index].text = string.Empty + GameRules.diceValue;
			_board.AnimateDice (index, true, GameRules.diceValuex1, GameRules.diceValuex2, null);
		}

		/// <summary>
		/// Ignored unless a roll is pending. Online, the dice are sent to the others unless a bot
		/// seat is rolling, whose dice were already sent; in local play the rolling seat becomes
		/// PlayerTeam and its pieces are loaded before the move is automated.
		/// </summary>
		public void DiceRolled() {
			if (!hasRolledThisRound) {
				return;
			}
			if (IsOnlineMultiplayer()) {
				if(IsGreenTurn() && greenIsFake) {
					//Do Nothing, Already done in OnRollDice
				} else if(IsYellowTurn() && yellowIsFake) {
					//Do Nothing, Already done in OnRollDice
				} else {
					_photon.photonView.RPC("OnRollDice", PhotonTargets.Others, GameRules.diceValuex1, GameRules.diceValuex2, OnlineTag, CurrentTurn);
				}
			}
			if (IsLocalMultiplayer()) {
				PlayerTeam = CurrentTurn;
				FetchPiecesThisRound();
			}
			_moves.AutomatePlayersMove ();
		}

		/// <summary>
		/// Counts awake pieces in playerPieces; the loop reads four entries, so the array must hold
		/// four.
		/// </summary>
		int NumberOfAwakePieces () {
			int count = 0;
			for (int i = 0; i < 4; i++) {
				if (playerPieces [i].IsAwake ()) {
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Handles a tap on piece pieceID (0 to 3 in the team's arrays). Taps are ignored before a
		/// roll and after the round is marked played; the piece's current index and transform are
		/// passed to CalculateMoves.
		/// </summary>
		public void OnPiecePlayed (int pieceID)
		{
			if (!hasRolledThisRound) {
				return;
			}

			if (hasPlayedThisRound) {
				return;
			}
			_board.DimDice ();

			// Once moveCount has reached 0, this tap is the last one accepted for the roll.
			if (moveCount == 0) {
				hasPlayedThisRound = true;
			}
			if (IsBlueTurn ()) {
				pieceManager = _board.bluePieces [pieceID];
				currentIndex = pieceManager.GetIndex ();
				pieceObject = _board.bluePieceObjects [pieceID];
				pieceManagers = _board.bluePieces;
			} else if (IsRedTurn ()) {
				pieceManager = _board.redPieces [pieceID];
				currentIndex = pieceManager.GetIndex ();
				pieceObject = _board.redPieceObjects [pieceID];
				pieceManagers = _board.redPieces;
			} else if (IsGreenTurn ()) {
				pieceManager = _board.greenPieces [pieceID];
				currentIndex = pieceManager.GetIndex ();
				pieceObject = _board.greenPieceObjects [pieceID];
				pieceManagers = _board.greenPieces;
			} else {
				pieceManager = _board.yellowPieces [pieceID];
				currentIndex = pieceManager.GetIndex ();
				pieceObject = _board.yellowPieceObjects [pieceID];
				pieceManagers = _board.yellowPieces;
			}
			pieceTrans = pieceObject.transform;
			_screenManager.TurnOffIndicators();
			_moves.CalculateMoves (currentIndex, pieceObject, pieceTrans, pieceManager, true, null);
		}

		/// <summary>
		/// Sets the prompt text and hides the prompt every time, but shows it again only when it is
		/// the local player's turn.
		/// </summary>
		public void TriggerReason (string text, bool isSpecial = false) {
			reasonLabel.text = text;
			Debug.Log("Turned off because of trigger reason : " + text);
			reasonObject.SetActive (false);
			specialWait = isSpecial;
			if (IsPlayerTurn()) {
				StartCoroutine (TriggerReasonMessage ());
			}
		}

		/// <summary>
		/// reasonWait makes overlapping prompts wait, polling every 0.1 s. The prompt is turned to
		/// face the local team's side: Red 270°, Green 180°, Yellow 90°; Blue and local play leave
		/// the rotation as it is.
		/// </summary>
		IEnumerator TriggerReasonMessage () {
			while (reasonWait) {
				yield return new WaitForSeconds (0.1f);
			}

			reasonWait = true;
			if (PlayerTeam == Team.Blue || IsLocalMultiplayer()) {
			} else if (PlayerTeam == Team.Red) {
				reasonObject.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 270f));
			} else if (PlayerTeam == Team.Green) {
				reasonObject.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 180f));
			} else if (PlayerTeam == Team.Yellow) {
				reasonObject.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 90f));
			}
			reasonObject.SetActive (true);
			// Waiting zero seconds defers releasing reasonWait to the next frame.
			yield return new WaitForSeconds (0);
			reasonWait = false;
		}

		/// <summary>
		/// Continues a turn after one die has been used or a bonus awarded: chooses the next die
		/// value, shows the prompt, counts pieces that can still move, then automates a single
		/// move, hands the turn to the AI, or highlights choices.
		/// </summary>
		public void ExtraMove ()
		{
			int movablePieces = 0;
			PieceManager[] playerPieces = new PieceManager[4];
			if (IsBlueTurn ()) {
				playerPieces = _board.bluePieces;
			} else if (IsRedTurn ()) {
				playerPieces = _board.redPieces;
			} else if (IsGreenTurn ()) {
				playerPieces = _board.greenPieces;
			} else if (IsYellowTurn ()) {
				playerPieces = _board.yellowPieces;
			}

			// Restarts the 30-second turn clock for the continued turn.
			if(IsOnlineMultiplayer() || _screenManager.fakeMultiplayer) {
				onlineTimer = 30f;
				roundStarted = true;
			}
			if (!_moves.IsASpecialMove ()) {
				// The first unspent die becomes diceValue: die 1 unless already used, otherwise
				// die 2; with both spent diceValue keeps its value.
				if (!movedForRoll1) {
					GameRules.diceValue = GameRules.diceValuex1;
				} else if (!movedForRoll2) {
					GameRules.diceValue = GameRules.diceValuex2;
				}

				if (!specialWait) {
					if (GameRules.diceValue == 1) {
						TriggerReason("Move " + GameRules.diceValue + " space", false);
					} else {
						TriggerReason("Move " + GameRules.diceValue + " spaces", false);
					}
				}
			} else if (_moves.IsASpecialMove ()) {
				// Special moves award a bonus diceValue; only 20 and 10 produce a prompt here.
				if (GameRules.diceValue == 20) {
					TriggerReason("20 extra moves awarded for the succesful smash", false);
				} else if (GameRules.diceValue == 10) {
					TriggerReason("10 extra moves awarded for sending a pawn home", false);
				}
			}

			// moves maps a team's path index to a board tile index, and is passed to the blockade
			// checks.
			List<int> moves = new List<int>();
			if(IsBlueTurn()) {
				pieceManagers = _board.bluePieces;
				moves = _movesHandler.blueMoves;
			} else if(IsRedTurn()) {
				pieceManagers = _board.redPieces;
				moves = _movesHandler.redMoves;
			} else if(IsGreenTurn()) {
				pieceManagers = _board.greenPieces;
				moves = _movesHandler.greenMoves;
			} else {
				pieceManagers = _board.yellowPieces;
				moves = _movesHandler.yellowMoves;
			}


			for (int i = 0; i < 4; i++) {
				if (pieceManagers [i].IsAwake ()) {
					// A piece counts when at least one die keeps it under path index 72 and at
					// least one die lands with no blockade and no opponent on a safe tile.
					// Example: index 68 with dice 3 and 5 passes the first test because 68 + 3 =
					// 71.
					if ((pieceManagers [i].GetIndex () + GameRules.diceValuex1) < 72 || (pieceManagers [i].GetIndex () + GameRules.diceValuex2 < 72)) {
						if ((!_AI.HasBlockades (pieceManagers [i].Team, pieceManagers [i].GetIndex (), GameRules.diceValuex1, moves) && !_AI.HasOppnInSafeTile (pieceManagers [i].Team, pieceManagers [i].GetIndex (), GameRules.diceValuex1, moves))
							|| (!_AI.HasBlockades (pieceManagers [i].Team, pieceManagers [i].GetIndex (), GameRules.diceValuex2, moves) && !_AI.HasOppnInSafeTile (pieceManagers [i].Team, pieceManagers [i].GetIndex (), GameRules.diceValuex2, moves))) {
							movablePieces++;
						}
					}
				}
			}

			// Exactly one movable piece on the local turn is moved automatically. Other counts on
			// the local turn, including zero, fall through to ShowPlayablePieces, and any
			// non-local turn goes to the AI.
			if (movablePieces == 1 && IsPlayerTurn()) {
				//We want the game to not wait for the user to tap on the pieces as theres only 1 piece to move
				_moves.AutomatePlayersMove();
			}
			else if(!IsPlayerTurn()) {
				_AI.OnAIMove(CurrentTurn);
			} else if (IsPlayerTurn()) {
				_moves.ShowPlayablePieces();
			}
		}

		string PrintTeam() {
			return CurrentTurn.ToString();
		}

		/// <summary>
		/// Prepares a fresh local turn: clears the round flags, enables the roll button and updates
		/// the indicator.
		/// </summary>
		void OnPlayerMove() {
			hasRolledThisRound = false;
			hasPlayedThisRound = false;
			//Enable dice for the player
			_board.EnableRollButtonChanges();
			SetTurnIndicator();
		}

		/// <summary>
		/// Ends a move. It zeroes moveCount, restarts the online clock, clears the spent-dice
		/// flags, and then either grants the same team another roll for doubles or passes to the
		/// next team. causeOfDC, set for timeouts and quits, blocks the extra roll.
		/// </summary>
		void OnPostMove (OnQueueJobComplete callback, bool causeOfDC = false) {
			PrintLog ("Started executing PostMove Logic", Color.green);
			hasRolledThisRound = false;
			Debug.Log ("OnPostMove started : " + CurrentTurn);

			moveCount = 0;

			if(IsOnlineMultiplayer() || _screenManager.fakeMultiplayer) {
				onlineTimer = 30f;
				roundStarted = true;
			}
			// With isOther6 set, the doubles counter restarts from 0 before the checks below and
			// is not incremented.
			if (isOther6) {
				sixCounter = 0;
			}
			movedForRoll1 = false;
			movedForRoll2 = false;

			if (IsBlueTurn ()) {
				// Doubles grant another roll while sixCounter is below 2. Example: first doubles 0
				// to 1, second doubles 1 to 2, third doubles fails the check and the turn passes.
				if (IsDoubles () && !causeOfDC && sixCounter < 2) {
					if (!isOther6) {
						sixCounter++;
					}
					hasRolledThisRound = false;
					if (IsPlayerTurn ()) {
						// A local human re-roll enables the roll button; outside online play the
						// AI rolls again; an online remote team is left to its own client.
						OnPlayerMove ();
					} else if (!IsOnlineMultiplayer ()) {
						OnBlueTeamTurn ();
					}
				} else {
					sixCounter = 0;
					PostBlueTeamTurn ();
				}
			} else if (IsRedTurn()) {
				if (IsDoubles () && !causeOfDC && sixCounter < 2) {
					if (!isOther6) {
						sixCounter++;
					}
					hasRolledThisRound = false;
					if (IsPlayerTurn()) {
						OnPlayerMove ();
					} else if (!IsOnlineMultiplayer ()) {
						OnRedTeamTurn ();
					}
				} else {
					sixCounter = 0;
					PostRedTeamTurn ();
				}
			} else if (IsGreenTurn ()) {
				if (IsDoubles () && !causeOfDC && sixCounter < 2) {
					if (!isOther6) {
						sixCounter++;
					}
					hasRolledThisRound = false;
					if (IsPlayerTurn()) {
						OnPlayerMove ();
					} else if (!IsOnlineMultiplayer () || (IsOnlineMultiplayer() && greenIsFake && PhotonNetwork.isMasterClient)) {
						OnGreenTeamTurn ();
					}
				} else {
					sixCounter = 0;
					PostGreenTeamTurn ();
				}
			} else if (IsYellowTurn()) {
				if (IsDoubles () && !causeOfDC && sixCounter < 2) {
					if (!isOther6) {
						sixCounter++;
					}
					hasRolledThisRound = false;
					if (IsPlayerTurn()) {
						OnPlayerMove ();
					} else if (!IsOnlineMultiplayer () || (IsOnlineMultiplayer () && yellowIsFake && PhotonNetwork.isMasterClient)) {
						OnYellowTeamTurn ();
					}
				} else {
					sixCounter = 0;
					PostYellowTeamTurn ();
				}
			}

			// isOther6 applies to one post-move only.
			isOther6 = false;

			PrintLog ("Finished executing PostMove Logic", Color.yellow);
			// Callback runs after the turn has been handed on, letting the caller's queued job
			// continue.
			if (callback != null) {
				callback();
			}
		}

		IEnumerator WaitForPostMove () {
			yield return new WaitForSeconds (0.3f);
			isWaitingForPostMove = false;
		}

		/// <summary>
		/// Public entry for finishing a move; does nothing once GameOver is set, and hides the
		/// prompt before OnPostMove.
		/// </summary>
		public void PostMove (OnQueueJobComplete callback = null, bool causeOfDC = false) {
			if(GameOver) {
				return;
			}

			Debug.Log ("Post Move turns its off");
			reasonObject.SetActive (false);
			OnPostMove (callback, causeOfDC);
		}

		void EnablePlayerRoll() {
			_board.EnableRollButtonChanges();
		}

		/// <summary>
		/// Starts Blue's turn: in local play the roll button is enabled; in single player the AI
		/// rolls and moves at once when Blue is not the player's team; online, only the client
		/// owning Blue acts. Indicator 0 is then lit.
		/// </summary>
		void OnBlueTeamTurn () {
			hasRolledThisRound = false;
			hasPlayedThisRound = false;
			if (IsLocalMultiplayer()) {
				EnablePlayerRoll();
			} else if (IsSingleplayer ()) {
				if (!IsPlayerTurn ()) {
					OnRollDice ();
					_AI.OnAIMove (GameRules.Team.Blue);
				} else {
					EnablePlayerRoll ();
				}
			} else if (IsOnlineMultiplayer ()) {
				if (IsPlayerTurn()) 
				{
					OnPlayerMove ();
				}
			}

			for (int i=0;i<4;i++) {
				if (i == 0) {
					_board.playerTurnIndicators[i].SetActive(true);
					_board.playerTurnTweeners[i].StartColorTween();
				} else {
					_board.playerTurnIndicators[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Hands the turn to Red. If Red is flagged finished it chains straight to PostRedTeamTurn,
		/// so unseated or finished colours are passed over. Example: two players Blue and Green go
		/// Blue, then Red skipped, then Green.
		/// </summary>
		void PostBlueTeamTurn () {
			CurrentTurn = Team.Red;
			sixCounter = 0;
			SetTurnIndicator();
			// The turn strip takes the colour of the team now on turn (Red is 1).
			_board.turnIndicatorSprite.color = _board.regionColors [1];
			if (!redHasFinishedGame) {
				if (IsPlayerTurn ()) {
					OnPlayerMove ();
				} else if (!IsOnlineMultiplayer()) {
					OnRedTeamTurn ();
				}
			} else {
				PostRedTeamTurn ();
			}
		}

		/// <summary>
		/// Starts Red's turn with the same mode branches as OnBlueTeamTurn and lights indicator 1.
		/// </summary>
		void OnRedTeamTurn () {
			hasPlayedThisRound = false;
			if (IsLocalMultiplayer()) {
				EnablePlayerRoll();
			} else if (IsSingleplayer ()) {
				if (!IsPlayerTurn ()) {
					OnRollDice ();
					_AI.OnAIMove (GameRules.Team.Red);
				} else {
					EnablePlayerRoll ();
				}
			} else if (IsOnlineMultiplayer ()) {
				if (IsPlayerTurn ()) {
					OnPlayerMove ();
				}
			}

			for (int i=0;i<4;i++) {
				if (i == 1) {
					_board.playerTurnIndicators[i].SetActive(true);
					_board.playerTurnTweeners[i].StartColorTween();
				} else {
					_board.playerTurnIndicators[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Hands the turn to Green, passing straight through when Green is flagged finished.
		/// </summary>
		void PostRedTeamTurn () {
			CurrentTurn = Team.Green;
			sixCounter = 0;
			SetTurnIndicator();
			_board.turnIndicatorSprite.color = _board.regionColors [2];
			if (!greenHasFinishedGame) {
				if (IsPlayerTurn ()) {
					OnPlayerMove ();
				} else if (!IsOnlineMultiplayer() || (IsOnlineMultiplayer() && greenIsFake && PhotonNetwork.isMasterClient)) {
					OnGreenTeamTurn ();
				}
			} else {
				PostGreenTeamTurn ();
			}
		}

		/// <summary>
		/// Starts Green's turn; the AI branch also runs on the master client when green is a bot
		/// seat. Lights indicator 2.
		/// </summary>
		void OnGreenTeamTurn () {
			hasPlayedThisRound = false;
			if (IsLocalMultiplayer()) {
				EnablePlayerRoll();
			} else if (IsSingleplayer () || (IsOnlineMultiplayer() && greenIsFake && PhotonNetwork.isMasterClient)) {
				if (!IsPlayerTurn ()) {
					OnRollDice ();
					_AI.OnAIMove (GameRules.Team.Green);
				} else {
					EnablePlayerRoll ();
				}
			} else if (IsOnlineMultiplayer ()) {
				if (IsPlayerTurn()) {
					OnPlayerMove ();
				}
			}

			for (int i=0;i<4;i++) {
				if (i == 2) {
					_board.playerTurnIndicators[i].SetActive(true);
					_board.playerTurnTweeners[i].StartColorTween();
				} else {
					_board.playerTurnIndicators[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Hands the turn to Yellow, passing straight through when Yellow is flagged finished.
		/// </summary>
		void PostGreenTeamTurn () {
			CurrentTurn = Team.Yellow;
			sixCounter = 0;
			SetTurnIndicator();
			_board.turnIndicatorSprite.color = _board.regionColors [3];
			if (!yellowHasFinishedGame) {
				if (IsPlayerTurn ()) {
					OnPlayerMove ();
				} else if (!IsOnlineMultiplayer() || (IsOnlineMultiplayer() && PhotonNetwork.isMasterClient && yellowIsFake)) {
					OnYellowTeamTurn ();
				}
			} else {
				PostYellowTeamTurn ();
			}
		}

		/// <summary>
		/// Starts Yellow's turn; the AI branch also runs on the master client when yellow is a bot
		/// seat. Lights indicator 3.
		/// </summary>
		void OnYellowTeamTurn () {
			hasPlayedThisRound = false;
			if (IsLocalMultiplayer()) {
				EnablePlayerRoll();
			} else if (IsSingleplayer () || (IsOnlineMultiplayer() && yellowIsFake && PhotonNetwork.isMasterClient)) {
				if (!IsPlayerTurn ()) {
					OnRollDice ();
					_AI.OnAIMove (GameRules.Team.Yellow);
				} else {
					EnablePlayerRoll ();
				}
			} else if (IsOnlineMultiplayer ()) {
				if (IsPlayerTurn()) {
					OnPlayerMove ();
				}
			}
			
			for (int i=0;i<4;i++) {
				if (i == 3) {
					_board.playerTurnIndicators[i].SetActive(true);
					_board.playerTurnTweeners[i].StartColorTween();
				} else {
					_board.playerTurnIndicators[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Wraps the rotation back to Blue, passing on to Red through PostBlueTeamTurn when Blue is
		/// flagged finished.
		/// </summary>
		void PostYellowTeamTurn () {
			CurrentTurn = Team.Blue;
			sixCounter = 0;
			SetTurnIndicator();
			_board.turnIndicatorSprite.color = _board.regionColors [0];
			if (!blueHasFinishedGame) {
				if (IsPlayerTurn ()) {
					OnPlayerMove ();
				} else if (!IsOnlineMultiplayer()) {
					OnBlueTeamTurn ();
				}
			} else {
				PostBlueTeamTurn ();
			}
		}

		public bool IsPlayerTurn () {
			if (CurrentTurn == PlayerTeam) {
				return true;
			}

			return false;
		}

		public bool IsBlueTurn () {
			if (CurrentTurn == Team.Blue) {
				return true;
			}

			return false;
		}

		public bool IsRedTurn () {
			if (CurrentTurn == Team.Red) {
				return true;
			}

			return false;
		}

		public bool IsGreenTurn () {
			if (CurrentTurn == Team.Green) {
				return true;
			}

			return false;
		}

		public bool IsYellowTurn () {
			if (CurrentTurn == Team.Yellow) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes a team that left: marks its region with winner-indicator child 0, destroys its
		/// pieces, restores the tiles they stood on, updates the match count, and advances the turn
		/// if the leaver was on turn.
		/// </summary>
		public void OnQuit(Team playerQuitTeam) {
			PieceManager[] quitTeamPieces = null;
			if (playerQuitTeam == Team.Blue) 
			{
				_board.regionWinnerIndicator[0].SetActive(true);
				_board.regionWinnerIndicator[0].transform.GetChild(0).gameObject.SetActive(true);
				quitTeamPieces = _board.bluePieces;
			} 
			else if (playerQuitTeam == Team.Red) 
			{
				_board.regionWinnerIndicator[1].SetActive(true);
				_board.regionWinnerIndicator[1].transform.GetChild(0).gameObject.SetActive(true);
				quitTeamPieces = _board.redPieces;
			} 
			else if (playerQuitTeam == Team.Green) 
			{
				_board.regionWinnerIndicator[2].SetActive(true);
				_board.regionWinnerIndicator[2].transform.GetChild(0).gameObject.SetActive(true);
				quitTeamPieces = _board.greenPieces;
			} 
			else 
			{
				_board.regionWinnerIndicator[3].SetActive(true);
				_board.regionWinnerIndicator[3].transform.GetChild(0).gameObject.SetActive(true);
				quitTeamPieces = _board.yellowPieces;
			}

			for (int i = 0; i < 4; i++) {
				// The piece's tile is read before Destroy so the tile can be restored afterwards.
				TileManager currentTileParent = quitTeamPieces[i].currentTileParent;
				Destroy(quitTeamPieces[i].gameObject);
				if (currentTileParent != null) {
					int childCountTemp = currentTileParent.tileContentParent.childCount;
					Vector3 scale = new Vector3(1f, 1f, 1f);
					// Pieces still on the tile are set back to full size, since pieces sharing a
					// tile can be drawn scaled down.
					for (int j=0;j<childCountTemp;j++) {
						currentTileParent.tileContentParent.GetChild(j).localScale = scale;
					}

					// Safe and Home tiles keep their status and get their original colour back;
					// other tiles are marked Empty and painted white.
					if (currentTileParent.tileProperty == TileStatus.Safe || currentTileParent.tileProperty == TileStatus.Home) {
						currentTileParent.tileBackground.color = currentTileParent.originalColor;
						currentTileParent.tileBackground2.color = currentTileParent.originalColor;
						currentTileParent.tileBackground3.color = currentTileParent.originalColor;
					} else {
						currentTileParent.tileProperty = TileStatus.Empty;
						currentTileParent.tileBackground.color = Color.white;
						currentTileParent.tileBackground2.color = Color.white;
						currentTileParent.tileBackground3.color = Color.white;
					}
					currentTileParent.tileContentGrid.enabled = true;
				}
			}
			//Give winnings to winning team
			if (IsVs4()) {
				gameFinished++;
				if(gameFinished == 3) {
					causeofDC = true;
					OnWin(PlayerTeam);
				}
			} else if (IsVs3()) {
				gameFinished++;
				if(gameFinished == 2) {
					causeofDC = true;
					OnWin(PlayerTeam);
				}
			} else {
				causeofDC = true;
				if (playerQuitTeam == Team.Blue) {
					OnWin (Team.Green);
				} else {
					OnWin(Team.Blue);
				}
			}

			Debug.Log ("PlayerQuitTeam : " + playerQuitTeam + "; CurrentTurn : " + CurrentTurn);
			if (CurrentTurn == playerQuitTeam) {
				Debug.Log ("In here current turn = playerquitteam");
				// Only the master client advances a leaver's turn, sending dice value 5 with
				// causeOfDC true so no extra roll is granted.
				if (PhotonNetwork.isMasterClient) {
					Debug.Log ("PhotonNetwork is New Master");
					_photon.photonView.RPC("OnPostMove", PhotonTargets.Others, OnlineTag, playerQuitTeam, 5, true);
					PostMove (null, true);
				}
			} else if (playerQuitTeam == Team.Blue) {
				//PARTNER DC
				if (greenIsFake || yellowIsFake) {
					// With bot seats in play, the master client advances the turn when Blue
					// leaves, and advances again if the rotation lands back on Blue.
					if (PhotonNetwork.isMasterClient) {
						Debug.Log ("PhotonNetwork.isMasterClient");
						_photon.photonView.RPC("OnPostMove", PhotonTargets.Others, OnlineTag, CurrentTurn, 5, true);
						PostMove (null, false);
						if (IsBlueTurn ()) {
							_photon.photonView.RPC("OnPostMove", PhotonTargets.Others, OnlineTag, Team.Blue, 5);
							PostMove (null, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Records a team finishing. limit is the number of finishes that ends the match: 1 for two
		/// players, 2 for three, 3 for four.
		/// </summary>
		public void OnWin (Team winningTeam)
		{
			int limit = -1;
			if (IsVs2()) {
				limit = 1;
			} else if (IsVs3()) {
				limit = 2;
			} else {
				limit = 3;
			}
			moveCount = 0;
			// Finishes past the limit are ignored. Example with three players: the first win makes
			// gameFinished 1; the second makes it 2, which reaches the limit and completes the
			// game.
			if (gameFinished <= limit) {
				if (winnerCount == 0) {
					firstWinner = winningTeam;
				} else if (winnerCount == 1) {
					secondtWinner = winningTeam;
				} else {
					thirdWinner = winningTeam;
				}
				
				winnerCount++;
				gameFinished++;
				switch (winningTeam) {
				case Team.Blue:
					blueHasFinishedGame = true;
					_board.regionWinnerIndicator [0].SetActive (true);
					_board.regionWinnerIndicator [0].transform.GetChild (1).gameObject.SetActive (true);
					break;
				case Team.Red:
					redHasFinishedGame = true;
					_board.regionWinnerIndicator [1].SetActive (true);
					_board.regionWinnerIndicator [1].transform.GetChild (1).gameObject.SetActive (true);
					break;
				case Team.Green:
					greenHasFinishedGame = true;
					_board.regionWinnerIndicator [2].SetActive (true);
					_board.regionWinnerIndicator [2].transform.GetChild (1).gameObject.SetActive (true);
					break;
				case Team.Yellow:
					yellowHasFinishedGame = true;
					_board.regionWinnerIndicator [3].SetActive (true);
					_board.regionWinnerIndicator [3].transform.GetChild (1).gameObject.SetActive (true);
					break;
				}
				// Breaks doubles after a win so the following post-move grants no extra roll: 4
				// and 4 become 1 and 4; 1 and 1 become 2 and 1.
				if (IsDoubles ()) {
					if (GameRules.diceValuex1 == 1) {
						GameRules.diceValuex1 = 2;
					} else {
						GameRules.diceValuex1 = 1;
					}
				}
				//Set game complete
				if (IsOnlineMultiplayer () && winningTeam == PlayerTeam && _screenManager.CurrentScreen != ScreenManager.Screen.End) {
					OnGameComplete ();
				}
				else if (gameFinished >= limit || (IsSingleplayer () && (firstWinner == PlayerTeam || secondtWinner == PlayerTeam || thirdWinner == PlayerTeam) && _screenManager.CurrentScreen != ScreenManager.Screen.End)) {
					OnGameComplete ();
				}
			}
		}
		#endregion

		#region Game Complete methods
		/// <summary>
		/// Ends the match and shows the result. Rank is 0-based; coins come from the stats
		/// component for the finishing place, or its lose call when the player did not place. Fake
		/// multiplayer runs as Singleplayer but skips the first branch, so it is paid through the
		/// multiplayer branch.
		/// </summary>
		public void OnGameComplete ()
		{
			GameOver = true;
			int rank = -1;
			int coinsObtained = 0;
			isGameComplete = true;
			if (IsSingleplayer () && !_screenManager.fakeMultiplayer) {
				if (IsVs4 ()) {
					//Calculate rank and set first, second, third, fourth messages
					if (firstWinner == PlayerTeam) {
						rank = 0;
						coinsObtained = _stats.SingleplayerWin (1);
					} else if (secondtWinner == PlayerTeam) {
						rank = 1;
						coinsObtained = _stats.SingleplayerWin (2);
					} else if (thirdWinner == PlayerTeam) {
						rank = 2;
						coinsObtained = _stats.SingleplayerWin (3);
					} else {
						rank = 3;
						coinsObtained = _stats.SingleplayerLose ();
					}
				} else if (IsVs3 ()) {
					if (firstWinner == PlayerTeam) {
						rank = 0;
						coinsObtained = _stats.SingleplayerWin (1);
					} else if (secondtWinner == PlayerTeam) {
						rank = 1;
						coinsObtained = _stats.SingleplayerWin (2);
					} else {
						rank = 2;
						coinsObtained = _stats.SingleplayerLose ();
					}
				} else {
					if (firstWinner == PlayerTeam) {
						rank = 0;
						coinsObtained = _stats.SingleplayerWin (1);
					} else {
						rank = 1;
						coinsObtained = _stats.SingleplayerLose ();
					}
				}
				_screenManager.GameComplete (rank, coinsObtained);
			} else if (IsOnlineMultiplayer () || _screenManager.fakeMultiplayer) {
				// Places for multiplayer payouts use the same order as single player, plus the
				// selected room.
				if (IsVs4 ()) {
					//Calculate rank and set first, second, third, fourth messages
					if (firstWinner == PlayerTeam) {
						rank = 0;
						coinsObtained = _stats.MultiplayerWin (1, selectedOnlineRoom);
					} else if (secondtWinner == PlayerTeam) {
						rank = 1;
						coinsObtained = _stats.MultiplayerWin (2, selectedOnlineRoom);
					} else if (thirdWinner == PlayerTeam) {
						rank = 2;
						coinsObtained = _stats.MultiplayerWin (3, selectedOnlineRoom);
					} else {
						rank = 3;
						coinsObtained = _stats.MultiplayerLose ();
					}
				} else if (IsVs3 ()) {
					if (firstWinner == PlayerTeam) {
						rank = 0;
						coinsObtained = _stats.MultiplayerWin (1, selectedOnlineRoom);
					} else if (secondtWinner == PlayerTeam) {
						rank = 1;
						coinsObtained = _stats.MultiplayerWin (2, selectedOnlineRoom);
					} else {
						rank = 2;
						coinsObtained = _stats.MultiplayerLose ();
					}
				} else {
					if (firstWinner == PlayerTeam) {
						rank = 0;
						coinsObtained = _stats.MultiplayerWin (1, selectedOnlineRoom);
					} else {
						rank = 1;
						coinsObtained = _stats.MultiplayerLose ();
					}
				}
				_screenManager.GameComplete (rank, coinsObtained);
			} else if (IsLocalMultiplayer ()) {
				// Local matches pass the full finishing order to the end screen without computing
				// a rank.
				_screenManager.LocalMultiplayerEnded (firstWinner, secondtWinner, thirdWinner);
			}
		}
		#endregion

		#region End Page Button Callbacks
		/// <summary>
		/// Disconnects and reloads scene 0, which rebuilds all game state from scratch.
		/// </summary>
		public void OnReplayGame ()
		{
			PhotonNetwork.Disconnect ();
			Application.LoadLevel (0);
		}

		/// <summary>
		/// Leaving a match counts as a multiplayer loss before the reload.
		/// </summary>
		public void OnAbandonGame ()
		{
			_stats.MultiplayerLose ();
			OnReplayGame ();
		}
		#endregion

		#region Game Reset Code
		/// <summary>
		/// Waits, polling every 0.1 s, until no move tween or dice roll is running, then pauses 3 s
		/// before resetting.
		/// </summary>
		IEnumerator ResetGameRoutine() {
			while (isTweening || _board.isRolling) {
				yield return new WaitForSeconds (0.1f);
			}
			yield return new WaitForSeconds (3f);
			TriggerResetGame ();
		}

		/// <summary>
		/// Clears counters and the doubles state, sets the finished flags for seats not in play
		/// (mirroring PreBoardInit, and using the chosen seat set in local play), then relaunches
		/// the match and resets dice and overlays.
		/// </summary>
		void TriggerResetGame ()
		{
			isResetGame = true;
			_screenManager.CurrentScreen = ScreenManager.Screen.Game;
			_moves.StopPerformMoves ();
			_board.ResetGame ();
			winnerCount = 0;
			blueHouses = 0;
			redHouses = 0;
			greenHouses = 0;
			yellowHouses = 0;
			sixCounter = 0;
			isOther6 = false;

			if (IsSingleplayer ()) {
				if (IsVs2 ()) {
					if (PlayerTeam == Team.Blue || PlayerTeam == Team.Green) {
						blueHasFinishedGame = false;
						redHasFinishedGame = true;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = true;
					} else {
						blueHasFinishedGame = true;
						redHasFinishedGame = false;
						greenHasFinishedGame = true;
						yellowHasFinishedGame = false;
					}
				} else if (IsVs3 ()) {
					if (PlayerTeam == Team.Blue) {
						blueHasFinishedGame = false;
						redHasFinishedGame = false;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = true;
					} else if (PlayerTeam == Team.Red) {
						blueHasFinishedGame = true;
						redHasFinishedGame = false;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = false;
					} else if (PlayerTeam == Team.Green) {
						blueHasFinishedGame = false;
						redHasFinishedGame = true;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = false;
					} else {
						blueHasFinishedGame = false;
						redHasFinishedGame = false;
						greenHasFinishedGame = true;
						yellowHasFinishedGame = false;
					}
				} else {
					blueHasFinishedGame = false;
					redHasFinishedGame = false;
					greenHasFinishedGame = false;
					yellowHasFinishedGame = false;
				}
			} else if (IsLocalMultiplayer ()) {
				if (Versus == Versus.Vs2) {
					if (_localPvPSettings.SelectedSet == LocalMultiplayerSettingsHandler.Set.Set1) {
						blueHasFinishedGame = false;
						redHasFinishedGame = true;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = true;
					} else {
						blueHasFinishedGame = true;
						redHasFinishedGame = false;
						greenHasFinishedGame = true;
						yellowHasFinishedGame = false;
					}
				} else if (Versus == Versus.Vs3) {
					if (_localPvPSettings.SelectSetx3 == LocalMultiplayerSettingsHandler.Set.Set1) {
						blueHasFinishedGame = false;
						redHasFinishedGame = false;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = true;
					} else {
						blueHasFinishedGame = true;
						redHasFinishedGame = false;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = false;
					}
				} else {
					blueHasFinishedGame = false;
					redHasFinishedGame = false;
					greenHasFinishedGame = false;
					yellowHasFinishedGame = false;
				}
			}
			hasRolledThisRound = false;
			hasPlayedThisRound = false;

			// Any reset that is not single player goes through the local multiplayer launch.
			if (IsSingleplayer ()) {
				LaunchSingleplayerGame();
			} else {
				LaunchLocalMultiplayerGame (); 
			}

			if (IsSingleplayer ())
				CurrentTurn = PlayerTeam;
			SetTurnIndicator(); //PlayerTurn indicator

			//dice reseting
			for (int i = 0; i < 4; i++) {
				// Both dice faces for every seat are set back to the first face sprite.
				_board.rollSprite [i].sprite2D = _board.diceFaces [0];
				_board.rollSpritex2 [i].sprite2D = _board.diceFaces [0];
			}

			_board.EnableRollButtonChanges ();

			reasonObject.SetActive (false);
			_screenManager.resettingBoardScreen.SetActive (false);
			_screenManager.backdropOverlay.SetActive (false);
			_screenManager.backdropOverlay2.SetActive (false);
			// GameOver is cleared last, so Update resumes only after the board has been rebuilt.
			GameOver = false;
		}

		public void ResetGame ()
		{
			// GameOver is raised first so Update and PostMove stand still during the reset delay.
			GameOver = true;
			StartCoroutine(ResetGameRoutine());
		}
		#endregion

		#region Setters
		public bool IsSingleplayer () {
			if (Mode == Modes.Singleplayer) {
				return true;
			}
			return false;
		}

		public bool IsOnlineMultiplayer () {
			// Private rooms count as online play in every online check.
			if (Mode == Modes.OnlineMultiplayer || Mode == Modes.PrivateOnlineMultiplayer) {
				return true;
			}
			return false;
		}

		public bool IsLocalMultiplayer () {
			if (Mode == Modes.LocalMultiplayer) {
				return true;
			}
			return false;
		}

		public bool IsVs4 () {
			if (Versus == Versus.Vs4) {
				return true;
			}

			return false;
		}

		public bool IsVs3 () {
			if (Versus == Versus.Vs3) {
				return true;
			}
			return false;
		}

		public bool IsVs2 () {
			if (Versus == Versus.Vs2) {
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Replays a move received from another client: CurrentTurn is set to the moving team
		/// before the moves component moves piece pieceIndex by roll and runs the callback.
		/// </summary>
		public void PerformTheRecievedMove(int pieceIndex, Team pieceTeam, int roll, OnQueueJobComplete callback) {
			PieceManager piece = null;
			CurrentTurn = pieceTeam;

			switch (pieceTeam) {
			case Team.Blue:
				piece = _board.bluePieces [pieceIndex];
				break;
			case Team.Red:
				piece = _board.redPieces [pieceIndex];
				break;
			case Team.Green:
				piece = _board.greenPieces [pieceIndex];
				break;
			case Team.Yellow:
				piece = _board.yellowPieces [pieceIndex];
				break;
			}
			_moves.CallToPerform (piece.gameObject, piece.transform, roll, piece, callback);
		}

		/// <summary>
		/// Shows dice received from another client on the seat of CurrentTurn and stores them in
		/// GameRules, so IsDoubles and ExtraMove see the same values; the label shows the first die
		/// as received.
		/// </summary>
		public void DisplayRoll(int roll, int roll2, OnQueueJobComplete callback) {
			int indexToDisplayRoll = -1;

			if (IsBlueTurn ()) {
				indexToDisplayRoll = 0;
			} else if (IsRedTurn ()) {
				indexToDisplayRoll = 1;
			} else if (IsGreenTurn ()) {
				indexToDisplayRoll = 2;
			} else if (IsYellowTurn ()) {
				indexToDisplayRoll = 3;
			}

			GameRules.diceValuex1 = roll;
			GameRules.diceValuex2 = roll2;
			moveCount = 2;
			_board.AnimateDice (indexToDisplayRoll, false, roll, roll2, callback);
			_board.rollValueLabel [indexToDisplayRoll].text = string.Empty + roll;
		}
		#region Utility Methods
		/// <summary>
		/// Compares the two stored dice; OnPostMove uses it to grant an extra roll and OnWin to
		/// break the pair after a win.
		/// </summary>
		public bool IsDoubles() {

			if (GameRules.diceValuex1 == GameRules.diceValuex2) {
				return true;
			}
			return false;
		}
		#endregion
		#region Screen Display Methods
		/// <summary>
		/// Facebook login needs network reachability; without it the no-internet screen is shown.
		/// </summary>
		public void OnFacebookLogin() {
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				_screenManager.NoInternetFound();
			} else {
				_fb.OnFBLogin();
			}
		}

		public void OnGuestLogin() {
			_screenManager.OnGuestLogin();
		}

		/// <summary>
		/// Opens the guest profile editor with the current picture, name and photo index.
		/// isEditMode makes OnFirstTimeLogin keep the existing level and stats when saved.
		/// </summary>
		public void OnProfileEdit() {
			isEditMode = true;
			_screenManager.ToggleTitleAnimation(false);
			_screenManager.OnGuestLogin();
			existingProfile.sprite2D = _screenManager.profilePicture.sprite2D;
			existingName.text = Name;
			_screenManager.pSH.selectedIndex = PhotoIDIndex;
		}

		/// <summary>
		/// Posts the current profile and stats to the database component.
		/// </summary>
		public void OnSuccessfulLogin() {
			//Register Player by posting to database
			_database.RegisterPlayer(FBID, Name, LoginMode, PhotoIDIndex, _stats.wins, _stats.loses, _stats.gold, _stats.experience);
		}

		/// <summary>
		/// Facebook logins are stored with photo index 0.
		/// </summary>
		public void FacebookSuccessfulCallback(string FBID, string FBName)
		{
			_screenManager.PostFacebookLogin(FBID, FBName);
			OnFirstTimeLogin("Facebook", FBID, FBName, 0);
		}

		/// <summary>
		/// Saves login mode, id, name and photo index to PlayerPrefs and mirrors them in fields. A
		/// first login (not edit mode) also resets level to 1 and the stats. Gold uses grouping, so
		/// 12500 shows as 12,500 in a culture with comma separators.
		/// </summary>
		public void OnFirstTimeLogin(string Mode, string ID, string name, int PhotoID) {
			PlayerPrefs.SetString("Login", Mode);
			PlayerPrefs.SetString("PlayerID", ID);
			PlayerPrefs.SetString("PlayerName", name);
			PlayerPrefs.SetInt("PhotoID", PhotoID);
			if (!isEditMode) {
				PlayerPrefs.SetInt("Level", 1);
				_stats.SetInitialStats();
				Level = 1;
			}
			LoginMode = Mode;
			FBID = ID;
			Name = name;
			PhotoIDIndex = PhotoID;

			//Screen Manager displays
			_screenManager.nameLabel.text = Name;
			_screenManager.levelLabel.text = "LEVEL " + Level;
			_screenManager.goldLabel.text = string.Empty + string.Format("{0:n0}", _stats.gold);
		}

		/// <summary>
		/// Guest ids are the Guid's string form; the guest is registered right after the local
		/// save.
		/// </summary>
		public void GuestSuccessfulCallback(string Name, int index, Guid id) {
			_screenManager.PostGuestLogin(index);
			OnFirstTimeLogin("Guest", string.Empty + id, Name, index);
			OnSuccessfulLogin();
		}

		/// <summary>
		/// Next step after choosing player count: single player picks a colour, public online picks
		/// a room, private online creates a room code.
		/// </summary>
		public void VersusSelected() {
			if (IsSingleplayer()) {
				_screenManager.OnSelectTeamColor();
			} else if (Mode == Modes.OnlineMultiplayer) {
				_screenManager.SelectRoom();
			} else if (Mode == Modes.PrivateOnlineMultiplayer) {
				OnCreatPrivateRoom();
			}
		}

		public void RoomSelected() {
			FindMatch();
		}

		/// <summary>
		/// The int is cast straight to Team, so it must match the Team enum order.
		/// </summary>
		public void TeamSelected(int team) {
			PlayerTeam = (Team)team;
			LaunchSingleplayerGame();
		}

		/// <summary>
		/// Maps an opponent's tag to a profile slot. Slot 0 is the local player; other tags take
		/// slots 1 to 3 in ascending order, skipping the local tag. Example: local Player2 in a
		/// four-player match puts Player1 in slot 1, Player3 in 2, Player4 in 3; in two-player
		/// matches any other tag goes to slot 1.
		/// </summary>
		public void FoundPlayer (string mode, string fbid, string name, int photoID, int level, OnlinePlayerTag player) 
		{
			int indexToAccess = 0;
			if(IsVs2()) {
				if(OnlineTag != player) {
					indexToAccess = 1;
				}
			} else if(IsVs3()) {
				if(OnlineTag == OnlinePlayerTag.Player1) {
					if(player == OnlinePlayerTag.Player2) {
						indexToAccess = 1;
					} else if(player == OnlinePlayerTag.Player3) {
						indexToAccess = 2;
					}
				} else if(OnlineTag == OnlinePlayerTag.Player2) {
					if(player == OnlinePlayerTag.Player1) {
						indexToAccess = 1;
					} else if(player == OnlinePlayerTag.Player3) {
						indexToAccess = 2;
					}
				} else if(OnlineTag == OnlinePlayerTag.Player3) {
					if(player == OnlinePlayerTag.Player1) {
						indexToAccess = 1;
					} else if(player == OnlinePlayerTag.Player2) {
						indexToAccess = 2;
					}
				}
			} else {
				if(OnlineTag == OnlinePlayerTag.Player1) {
					if(player == OnlinePlayerTag.Player2) {
						indexToAccess = 1;
					} else if(player == OnlinePlayerTag.Player3) {
						indexToAccess = 2;
					} else if(player == OnlinePlayerTag.Player4) {
						indexToAccess = 3;
					}
				} else if(OnlineTag == OnlinePlayerTag.Player2) {
					if(player == OnlinePlayerTag.Player1) {
						indexToAccess = 1;
					} else if(player == OnlinePlayerTag.Player3) {
						indexToAccess = 2;
					} else if(player == OnlinePlayerTag.Player4) {
						indexToAccess = 3;
					}
				} else if(OnlineTag == OnlinePlayerTag.Player3) {
					if(player == OnlinePlayerTag.Player1) {
						indexToAccess = 1;
					} else if(player == OnlinePlayerTag.Player2) {
						indexToAccess = 2;
					} else if(player == OnlinePlayerTag.Player4) {
						indexToAccess = 3;
					}
				} else {
					if(player == OnlinePlayerTag.Player1) {
						indexToAccess = 1;
					} else if(player == OnlinePlayerTag.Player2) {
						indexToAccess = 2;
					} else if(player == OnlinePlayerTag.Player3) {
						indexToAccess = 3;
					}
				}
			}
			_screenManager.LoadOpponentProfile(indexToAccess, mode, fbid, name, photoID, level, player);
		}
		#endregion

		#region Exit
		/// <summary>
		/// Hides the exit screen and native ad, then sends the Android activity to the background
		/// through moveTaskToBack instead of terminating the app.
		/// </summary>
		public void ExitGame() {
			_screenManager.backdropOverlay.SetActive (false);
			AdHelper.instance.HideNativeAd();
			_screenManager.exitScreen.SetActive (false);
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
				activity.Call<bool>("moveTaskToBack", true);
			}
		}
		#endregion

		#region Connection Methods
		/// <summary>
		/// The cause argument is ignored; the lost-connection screen is shown, a multiplayer loss
		/// recorded, and Photon disconnected.
		/// </summary>
		public void PlayerDisconnectedFromGame(string cause) {
			Debug.Log ("Lost connection called");
			_screenManager.OnDisconnected("LOST CONNECTION");
			_stats.MultiplayerLose();
			_photon.Disconnect();
		}

		public void OnCreatePrivateRoom ()
		{
			_screenManager.CreatePrivateRoom ();
		}

		public void OnJoinPrivateRoom ()
		{
			_screenManager.JoinPrivateRoom ();
		}

		/// <summary>
		/// An untouched field with the placeholder text "ROOM CODE" gives room 0; otherwise the
		/// typed code is parsed as an integer. OnJoinRoom is raised before connecting.
		/// </summary>
		public void JoinPrivateRoom ()
		{
			OnJoinRoom = true;
			_screenManager.OnJoiningPrivateRoom (false);
			string roomCode = _screenManager.joinRoomString.text;
			if (roomCode == "ROOM CODE") {
				roomData = 0;
			} else {
				roomData = int.Parse (roomCode);
			}
			_photon.Connect ();
		}

		/// <summary>
		/// Builds a four-digit code from digits 1 to 9, so it never contains a zero. Example: draws
		/// 3, 7, 1, 9 give 3 + 70 + 100 + 9000 = 9173.
		/// </summary>
		void OnCreatPrivateRoom () {
			int final = 0;
			int multiplier = 1;
			r = new System.Random();
			for (int i=0;i<4;i++) {
				final = final + (r.Next(1,10) * multiplier);
				multiplier *= 10;
			}
			roomData = final;
			StartCoroutine (WaitTillRoomCreation (string.Empty + final));
		}

		/// <summary>
		/// Connects with OnCreateRoom raised, polls every 0.1 s until Photon reports being in a
		/// room, then hides the waiting screen and shows the code.
		/// </summary>
		IEnumerator WaitTillRoomCreation (string roomDigits) {
			_screenManager.CurrentScreen = ScreenManager.Screen.CreatingRoom;
			_screenManager.versus_Screen.SetActive (false);
			_screenManager.waitingForFriendScreen.SetActive (true);
			_screenManager.waitingLabel.text = "CREATING ROOM";
			OnCreateRoom = true;
			_photon.Connect ();
			while (!PhotonNetwork.inRoom) {
				yield return new WaitForSeconds (0.1f);
			}
			_screenManager.waitingForFriendScreen.SetActive (false);
			yield return new WaitForSeconds (0);
			//Turn on room number display
			_screenManager.PrivateRoomCreated (roomDigits);
		}

		public void JoinPrivateRoomFailed () {
			_screenManager.OnRoomJoinFailed ();
		}

		/// <summary>
		/// Opens the system share sheet with an invitation that includes the current roomData code.
		/// </summary>
		public void ShareCode () {
			AndroidNativeFunctions.ShareText("I want to play Parchisi Live with you!\n\nPlease install\n\nAndroid App: https://play.google.com/store/apps/details?id=com.example.boardgame&hl=en \n\n After installing the game, tap on \"Play With Friends\" and select \"Join Room\" and enter this Room Code " + roomData + ".\n\n Thanks!", "Invitation to play Parchisi Live", "Share Text");
		}
		#endregion

		#region Logging method
		/// <summary>
		/// Static, so it looks up the BoardManager on every call; adds one coloured log entry and
		/// re-enables the grid so the entries are laid out again.
		/// </summary>
		public static void PrintLog(string message, Color color) {
			BoardManager board = FindObjectOfType<BoardManager> ();
			NGUITools.AddChild (board.logParent, board.logPrefab).GetComponent<LogHandler> ().SetLogValues (color, message);
			board.logParentGrid.enabled = true;
		}
		#endregion
		#region Fake Multiplayer Setup
		/// <summary>
		/// A player alone in the room after matchmaking is disconnected and given a bot match with
		/// a random seat; otherwise the master fills any empty seats with bots.
		/// </summary>
		public void TriggerFakeMultiplayer() {
			if(PhotonNetwork.inRoom && PhotonNetwork.room.playerCount == 1) {
				_photon.Disconnect();
				System.Random r = new System.Random();
				// random is 0 to 3. Four players: Blue, Red, Green or Yellow. Three players: Blue,
				// Red, Green or Green. Two players: Blue, Green, Blue or Green.
				int random = r.Next(0, 4);
				if(random == 0) {
					PlayerTeam = Team.Blue;
				} else if(random == 1) {
					if(IsVs4() || IsVs3()) {
						PlayerTeam = Team.Red;
					} else {
						PlayerTeam = Team.Green;
					}
				} else if(random == 2) {
					if(IsVs4() || IsVs3()) {
						PlayerTeam = Team.Green;
					} else {
						PlayerTeam = Team.Blue;
					}
				} else {
					if(IsVs4()) {
						PlayerTeam = Team.Yellow;
					} else if(IsVs3()) {
						PlayerTeam = Team.Green;
					} else {
						PlayerTeam = Team.Green;
					}
				}
				StartCoroutine(LoadFakeProfiles(random));
				_screenManager.leaveMMScreen.SetActive (false);
				_screenManager.backdropOverlay.SetActive (false);
				_screenManager.backdropOverlay2.SetActive (false);
			} else {
				_screenManager.fakeMultiplayer = false;
				FillEmptySlotsWithBots();
			}
		}

		/// <summary>
		/// Master client only. Bots fill the seats between the player count and the match size; one
		/// bot in a three-player match takes green, one in a four-player match takes yellow, two
		/// take green and yellow. Example: four-player match with two humans gives two bots.
		/// </summary>
		void FillEmptySlotsWithBots() {
			if(PhotonNetwork.isMasterClient) {
				int playerCount = PhotonNetwork.room.playerCount;
				if(IsVs3()) {
					numberOfBots = 3 - playerCount;
				} else if(IsVs4()) {
					numberOfBots = 4 - playerCount;
				}
				if(numberOfBots == 1 && IsVs3()) {
					greenIsFake = true;
					// If the database has no entry for a bot profile, the exception path shows a
					// Guest with a random photo 1 to 6 and level 1 to 3, and sends the same values
					// to the others.
					try {
						_screenManager.LoadOpponentProfile(2, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], OnlinePlayerTag.Player3);
						_photon.photonView.RPC ("LoadFakeMultiplayer", PhotonTargets.Others, 
					                        2, 
					                        _database.fakePlayerModes [0], 
					                        _database.fakePlayerID [0], 
					                        _database.fakePlayerNames [0], 
					                        _database.fakePlayerPhotoID [0], 
					                        _database.fakePlayerLevels [0],
					                        OnlinePlayerTag.Player3);
					} catch (Exception) {
						int getRandomPhotoID = r.Next(1, 7);
						int getRandomLevel = r.Next(1, 4);
						_screenManager.LoadOpponentProfile(2, "Guest", string.Empty, "Guest", getRandomPhotoID, getRandomLevel, OnlinePlayerTag.Player3);
						_photon.photonView.RPC ("LoadFakeMultiplayer", PhotonTargets.Others, 
						                        2, 
						                        "Guest", 
						                        string.Empty, 
						                        "Guest", 
						                        getRandomPhotoID, 
						                        getRandomLevel,
						                        OnlinePlayerTag.Player3);
					}
					// Tells the other clients that green is a bot seat, so they leave its turns to
					// the master.
					_photon.photonView.RPC("GreenIsFake", PhotonTargets.Others);
				} else if(IsVs4() && numberOfBots == 1) {
					yellowIsFake = true;
					try {
						_screenManager.LoadOpponentProfile(3, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], OnlinePlayerTag.Player4);
						_photon.photonView.RPC ("LoadFakeMultiplayer", PhotonTargets.Others, 
					                        3, 
					                        _database.fakePlayerModes [0], 
					                        _database.fakePlayerID [0], 
					                        _database.fakePlayerNames [0], 
					                        _database.fakePlayerPhotoID [0], 
					                        _database.fakePlayerLevels [0],
					                        OnlinePlayerTag.Player4);
					} catch (Exception) {
						int getRandomPhotoID = r.Next(1, 7);
						int getRandomLevel = r.Next(1, 4);
						_screenManager.LoadOpponentProfile(3, "Guest", string.Empty, "Guest", getRandomPhotoID, getRandomLevel, OnlinePlayerTag.Player4);
						_photon.photonView.RPC ("LoadFakeMultiplayer", PhotonTargets.Others, 
						                        3, 
						                        "Guest", 
						                        string.Empty, 
						                        "Guest", 
						                        getRandomPhotoID, 
						                        getRandomLevel,
						                        OnlinePlayerTag.Player4);
					}
					_photon.photonView.RPC("YellowIsFake", PhotonTargets.Others);
				} else if(IsVs4() && numberOfBots == 2) {
					greenIsFake = true;
					yellowIsFake = true;
					try {
						_screenManager.LoadOpponentProfile(2, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], OnlinePlayerTag.Player3);
						_screenManager.LoadOpponentProfile(3, _database.fakePlayerModes[1], _database.fakePlayerID[1], _database.fakePlayerNames[1], _database.fakePlayerPhotoID[1], _database.fakePlayerLevels[1], OnlinePlayerTag.Player4);
						_photon.photonView.RPC ("LoadFakeMultiplayer", PhotonTargets.Others, 
					                        2, 
					                        _database.fakePlayerModes [0], 
					                        _database.fakePlayerID [0], 
					                        _database.fakePlayerNames [0], 
					                        _database.fakePlayerPhotoID [0], 
					                        _database.fakePlayerLevels [0],
					                        OnlinePlayerTag.Player3);
						_photon.photonView.RPC ("LoadFakeMultiplayer", PhotonTargets.Others, 
						                        3, 
						                        _database.fakePlayerModes [1], 
						                        _database.fakePlayerID [1], 
						                        _database.fakePlayerNames [1], 
						                        _database.fakePlayerPhotoID [1], 
						                       	_database.fakePlayerLevels [1],
						                        OnlinePlayerTag.Player4);
					} catch (Exception) {
						int getRandomPhotoID = r.Next(1, 7);
						int getRandomLevel = r.Next(1, 4);
						_screenManager.LoadOpponentProfile(2, "Guest", string.Empty, "Guest", getRandomPhotoID, getRandomLevel, OnlinePlayerTag.Player3);
						_photon.photonView.RPC ("LoadFakeMultiplayer", PhotonTargets.Others, 
						                        2, 
						                        "Guest", 
						                        string.Empty, 
						                        "Guest", 
						                        getRandomPhotoID, 
						                        getRandomLevel,
						                        OnlinePlayerTag.Player3);
						getRandomPhotoID = r.Next(1, 7);
						getRandomLevel = r.Next(1, 4);
						_screenManager.LoadOpponentProfile(3, "Guest", string.Empty, "Guest", getRandomPhotoID, getRandomLevel, OnlinePlayerTag.Player4);
						_photon.photonView.RPC ("LoadFakeMultiplayer", PhotonTargets.Others, 
						                        3, 
						                        "Guest", 
						                        string.Empty, 
						                        "Guest", 
						                        getRandomPhotoID, 
						                        getRandomLevel,
						                        OnlinePlayerTag.Player4);
					}
					_photon.photonView.RPC ("GreenIsFake", PhotonTargets.Others);
					_photon.photonView.RPC("YellowIsFake", PhotonTargets.Others);
				}
				// Match start is sent to everyone after the bot setup, whether or not bots were
				// added.
				StartCoroutine(StartMatchAfterDelay());
			}
		}

		/// <summary>
		/// Announces that all players are found, waits 3 s, then starts the match on every client.
		/// </summary>
		IEnumerator StartMatchAfterDelay() {
			_photon.photonView.RPC("AllPlayersFound", PhotonTargets.All);
			yield return new WaitForSeconds(3f);
			_photon.photonView.RPC("StartMatch", PhotonTargets.All);
		}

		/// <summary>
		/// Sets this player's tag from the chosen team, shows bot profiles (falling back to random
		/// Guests), and after 3 s switches Mode to Singleplayer so the AI plays the other seats.
		/// Update and OnGameComplete still check fakeMultiplayer, keeping the turn clock and
		/// multiplayer payout.
		/// </summary>
		IEnumerator LoadFakeProfiles(int random) {
			if(IsVs2()) {
				// Two players: Blue is tagged Player1 and the bot Player2; any other team is
				// Player2 against a Player1 bot in slot 1.
				int index = 1;
				OnlinePlayerTag player;
				if(PlayerTeam == Team.Blue) {
					OnlineTag = OnlinePlayerTag.Player1;
					player = OnlinePlayerTag.Player2;
				} else {
					OnlineTag = OnlinePlayerTag.Player2;
					player = OnlinePlayerTag.Player1;
				}
				_screenManager.LoadLocalProfile();
				try {
					_screenManager.LoadOpponentProfile(index, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], player);
				} catch (Exception) {
					_screenManager.LoadOpponentProfile(index, "Guest", string.Empty, "Guest", r.Next(1, 7), r.Next(1, 4), player);
				}
				yield return new WaitForSeconds(3f);
				Mode = Modes.Singleplayer;
				_screenManager.findingMatchingScreen.SetActive(false);
				LaunchSingleplayerGame();
			} else if(IsVs3()) {
				OnlinePlayerTag fakePlayer1Tag = OnlinePlayerTag.Player1; 
				OnlinePlayerTag fakePlayer2Tag = OnlinePlayerTag.Player1; 
				if(PlayerTeam == Team.Blue) {
					OnlineTag = OnlinePlayerTag.Player1;
				} else if(PlayerTeam == Team.Red) {
					OnlineTag = OnlinePlayerTag.Player2;
				} else if(PlayerTeam == Team.Green) {
					OnlineTag = OnlinePlayerTag.Player3;
				} else {
					OnlineTag = OnlinePlayerTag.Player4;
				}
				// Three players: the bots are tagged Player2 and Player3 whatever the local tag.
				fakePlayer1Tag = OnlinePlayerTag.Player2;
				fakePlayer2Tag = OnlinePlayerTag.Player3;
				_screenManager.LoadLocalProfile();
				try {
					_screenManager.LoadOpponentProfile(1, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], fakePlayer1Tag);
					_screenManager.LoadOpponentProfile(2, _database.fakePlayerModes[1], _database.fakePlayerID[1], _database.fakePlayerNames[1], _database.fakePlayerPhotoID[1], _database.fakePlayerLevels[1], fakePlayer2Tag);
				} catch (Exception) {
					System.Random r = new System.Random();
					_screenManager.LoadOpponentProfile(1, "Guest", string.Empty, "Guest", r.Next(1, 7), r.Next(1, 4), fakePlayer1Tag);
					_screenManager.LoadOpponentProfile(2, "Guest", string.Empty, "Guest", r.Next(1, 7), r.Next(1, 4), fakePlayer2Tag);
				}
				yield return new WaitForSeconds(3f);
				Mode = Modes.Singleplayer;
				_screenManager.findingMatchingScreen.SetActive(false);
				LaunchSingleplayerGame();
			} else { //Vs4
				OnlinePlayerTag fakePlayer1Tag = OnlinePlayerTag.Player1; 
				OnlinePlayerTag fakePlayer2Tag = OnlinePlayerTag.Player1;
				OnlinePlayerTag fakePlayer3Tag = OnlinePlayerTag.Player1;
				if(PlayerTeam == Team.Blue) {
					OnlineTag = OnlinePlayerTag.Player1;
				} else if(PlayerTeam == Team.Red) {
					OnlineTag = OnlinePlayerTag.Player2;
				} else if(PlayerTeam == Team.Green) {
					OnlineTag = OnlinePlayerTag.Player3;
				} else {
					OnlineTag = OnlinePlayerTag.Player4;
				}
				// Four players: the bots take the three tags other than the local one, in
				// ascending order.
				if(OnlineTag == OnlinePlayerTag.Player1) {
					fakePlayer1Tag = OnlinePlayerTag.Player2;
					fakePlayer2Tag = OnlinePlayerTag.Player3;
					fakePlayer3Tag = OnlinePlayerTag.Player4;
				} else if(OnlineTag == OnlinePlayerTag.Player2) {
					fakePlayer1Tag = OnlinePlayerTag.Player1;
					fakePlayer2Tag = OnlinePlayerTag.Player3;
					fakePlayer3Tag = OnlinePlayerTag.Player4;
				} else if(OnlineTag == OnlinePlayerTag.Player3) {
					fakePlayer1Tag = OnlinePlayerTag.Player1;
					fakePlayer2Tag = OnlinePlayerTag.Player2;
					fakePlayer3Tag = OnlinePlayerTag.Player4;
				} else {
					fakePlayer1Tag = OnlinePlayerTag.Player1;
					fakePlayer2Tag = OnlinePlayerTag.Player2;
					fakePlayer3Tag = OnlinePlayerTag.Player3;
				}
				_screenManager.LoadLocalProfile();
				try {
					_screenManager.LoadOpponentProfile(1, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], fakePlayer1Tag);
					_screenManager.LoadOpponentProfile(2, _database.fakePlayerModes[1], _database.fakePlayerID[1], _database.fakePlayerNames[1], _database.fakePlayerPhotoID[1], _database.fakePlayerLevels[1], fakePlayer2Tag);
					_screenManager.LoadOpponentProfile(3, _database.fakePlayerModes[2], _database.fakePlayerID[2], _database.fakePlayerNames[2], _database.fakePlayerPhotoID[2], _database.fakePlayerLevels[2], fakePlayer3Tag);
				} catch (Exception) {
					System.Random r = new System.Random();
					_screenManager.LoadOpponentProfile(1, "Guest", string.Empty, "Guest", r.Next(1, 7), r.Next(1, 4), fakePlayer1Tag);
					_screenManager.LoadOpponentProfile(2, "Guest", string.Empty, "Guest", r.Next(1, 7), r.Next(1, 4), fakePlayer2Tag);
					_screenManager.LoadOpponentProfile(3, "Guest", string.Empty, "Guest", r.Next(1, 7), r.Next(1, 4), fakePlayer3Tag);
				}

				yield return new WaitForSeconds(3f);
				Mode = Modes.Singleplayer;
				_screenManager.findingMatchingScreen.SetActive(false);
				LaunchSingleplayerGame();
			}
			yield return new WaitForSeconds(0.1f);
		}
		#endregion
		#region Update Methods
		/// <summary>
		/// Stores the running app version, then shows the update notice when it differs from
		/// versionCode.
		/// </summary>
		public void UpdateApp(string versionCode) {
			PlayerPrefs.SetString("Version", Application.version);
			if(PlayerPrefs.GetString("Version") != versionCode) {
				_screenManager.NotifyAppUpdate();
			}
		}

		public void CrossAppAd() {
			Application.OpenURL(_database.adAppURL);
		}
		#endregion
		/// <summary>
		/// True when an unspent die shows 5, or both dice are unspent and add up to 5. Example: 2
		/// and 3 unspent give true; a 5 on a spent die does not count.
		/// </summary>
		public bool RolledA5() {
			if((!movedForRoll1 && GameRules.diceValuex1 == 5) || (!movedForRoll2 && GameRules.diceValuex2 == 5) || (!movedForRoll1 && !movedForRoll2 && GameRules.diceValuex1 + GameRules.diceValuex2 == 5)) {
				return true;
			}
			return false;
		}

		//Updated board logic
		public void UpdateBoard(string boardSyntax) {
			// Rebuilds the board from a board string in a coroutine.
			Debug.Log("Update Board : " + boardSyntax);
			StartCoroutine(UpdateBoardRoutine(boardSyntax));
		}

		/// <summary>
		/// Shows the updating overlay, reads whose turn it is from the last token, places every
		/// piece from the tokens before it, then marks shared tiles and clears isGamePaused.
		/// </summary>
		IEnumerator UpdateBoardRoutine (string boardSyntax) {
			updatingScreen.SetActive(true);
			_screenManager.backdropOverlay2.SetActive(true);
			yield return new WaitForSeconds(0.1f);
			
			//boardSyntax initial format : "B0 B0 B-1 B-1 R-2 R-2 R-2 R-2 G-1 G72 G84 G48 Y24 Y24 Y24 Y24 C0";
			string[] parts = boardSyntax.Split(' ');
			int partCount = parts.Length;
			// The last token is C followed by the turn index: C2 selects Green. Any other number
			// leaves CurrentTurn unchanged.
			int turn = int.Parse (parts [partCount - 1].TrimStart ('C'));
			if (turn == 0) {
				CurrentTurn = Team.Blue;
			} else if (turn == 1) {
				CurrentTurn = Team.Red;
			} else if (turn == 2) {
				CurrentTurn = Team.Green;
			} else if (turn == 3) {
				CurrentTurn = Team.Yellow;
			}


			// The turn token is dropped. Each remaining token's letter selects the team and i % 4
			// the piece index, so in the sample format the tenth token, G72 at i = 10, is green
			// piece 2 at path position 72.
			partCount--;
			//set syntaxes only
			for(int i=0;i<partCount;i++) {
				SetUpdatedPiece(parts[i], i % 4);
			}

			//SetPlayerTurn
			if(PlayerTeam == CurrentTurn) {
				OnPlayerMove();
			}
			SetTurnIndicator();

			yield return new WaitForSeconds(0.1f);
			//Let everything settle down

			//Set maintainance code 
			int tilesCount = _board.tiles.Length;
			// After a short settle, every non-Home tile holding exactly two pieces is painted with
			// the blocked tint.
			for(int i=0;i<tilesCount;i++) {
				_board.tiles[i].tileContentGrid.enabled = true;
				if(_board.tiles[i].tileContentParent.childCount == 2 && _board.tiles[i].tileProperty != TileStatus.Home) {
					_board.tiles[i].tileBackground.color = blockedTile;
					_board.tiles[i].tileBackground2.color = blockedTile;
					_board.tiles[i].tileBackground3.color = blockedTile;
				}
			}

			isGamePaused = false;
			updatingScreen.SetActive(false);
			_screenManager.backdropOverlay2.SetActive(false);
		}

		/// <summary>
		/// Places one piece from its token: a position of 0 or more puts it on the tile
		/// moves[position] of its team's path, -2 moves it under its region's home, and -1 puts it
		/// in the first empty base slot.
		/// </summary>
		void SetUpdatedPiece(string part, int pieceIndex) {
			char[] c = part.ToCharArray();
			int position = 0;
			int region = 0;
			int tileId = 0;
			PieceManager pm = null;
			List<int> moves = new List<int>();
			if(c[0] == 'B') {
				position = int.Parse(part.TrimStart('B'));
				pm = _board.bluePieces[pieceIndex];
				moves = _movesHandler.blueMoves;
				region = 0;
			} else if (c[0] == 'R') {
				position = int.Parse(part.TrimStart('R'));
				pm = _board.redPieces[pieceIndex];
				moves = _movesHandler.redMoves;
				region = 1;
			} else if (c[0] == 'G') {
				position = int.Parse(part.TrimStart('G'));
				pm = _board.greenPieces[pieceIndex];
				moves = _movesHandler.greenMoves;
				region = 2;
			} else if (c[0] == 'Y') {
				position = int.Parse(part.TrimStart('Y'));
				pm = _board.yellowPieces[pieceIndex];
				moves = _movesHandler.yellowMoves;
				region = 3;
			}

			if (position >= 0) {
				pm.SetIndex (position);
				pm.PieceStatus = PieceStatus.Awake;
				// The team's path list turns the path position into a board tile index.
				TileManager tm = _board.tiles [moves [position]];
				pm.currentTileParent = tm;
				pm.transform.parent = tm.tileContentParent;
				pm.transform.localPosition = Vector3.zero;
				// A piece alone on an empty tile takes the tile's base depths, and the tile
				// becomes Occupied.
				if (tm.tileProperty == TileStatus.Empty) {
					pm.piecePartOne.depth = tm.depthOne;
					pm.piecePartTwo.depth = tm.depthTwo;
					pm.piecePartThree.depth = tm.depthThree;
					tm.tileProperty = TileStatus.Occupied;
				} else if (tm.tileProperty == TileStatus.Occupied || tm.tileProperty == TileStatus.Safe) {
					int tileContentChildCount = tm.tileContentParent.childCount;
					// When the tile now holds two pieces, both are shown at full size and given
					// depth offsets 6 and 9 so one draws over the other; which one gets 9 depends
					// on the tile id range and the local team. The tile then gets the blocked
					// tint.
					if (tileContentChildCount == 2) {
						for (int i=0;i<tileContentChildCount;i++) {
							tm.tileContentParent.GetChild(i).localScale = new Vector3(1f, 1f, 1f);
						}
						if(PlayerTeam == Team.Blue || PlayerTeam == Team.Yellow || IsLocalMultiplayer()) {
							PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
							tileId = moves[pm2.GetIndex()];
							// For Blue, Yellow and local play, tiles 24 to 47 put the first child
							// on 9 and the placed piece on 6; other tiles reverse them.
							if(tileId >= 24 && tileId <= 47) {
								pm2.piecePartOne.depth = tm.depthOne + 9;
								pm2.piecePartTwo.depth = tm.depthTwo + 9;
								pm2.piecePartThree.depth = tm.depthThree + 9;
								pm.piecePartOne.depth = tm.depthOne + 6;
								pm.piecePartTwo.depth = tm.depthTwo + 6;
								pm.piecePartThree.depth = tm.depthThree + 6;
							} else {
								pm2.piecePartOne.depth = tm.depthOne + 6;
								pm2.piecePartTwo.depth = tm.depthTwo + 6;
								pm2.piecePartThree.depth = tm.depthThree + 6;
								pm.piecePartOne.depth = tm.depthOne + 9;
								pm.piecePartTwo.depth = tm.depthTwo + 9;
								pm.piecePartThree.depth = tm.depthThree + 9;
							}
						} else if(PlayerTeam == Team.Green) {
							PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
							tileId = moves[pm2.GetIndex()];
							if(tileId >= 24 && tileId <= 47) {
								pm2.piecePartOne.depth = tm.depthOne + 6;
								pm2.piecePartTwo.depth = tm.depthTwo + 6;
								pm2.piecePartThree.depth = tm.depthThree + 6;
								pm.piecePartOne.depth = tm.depthOne + 9;
								pm.piecePartTwo.depth = tm.depthTwo + 9;
								pm.piecePartThree.depth = tm.depthThree + 9;
							} else if(tileId >= 72 && tileId <= 95) {
								pm2.piecePartOne.depth = tm.depthOne + 9;
								pm2.piecePartTwo.depth = tm.depthTwo + 9;
								pm2.piecePartThree.depth = tm.depthThree + 9;
								pm.piecePartOne.depth = tm.depthOne + 6;
								pm.piecePartTwo.depth = tm.depthTwo + 6;
								pm.piecePartThree.depth = tm.depthThree + 6;
							} else {
								pm2.piecePartOne.depth = tm.depthOne + 9;
								pm2.piecePartTwo.depth = tm.depthTwo + 9;
								pm2.piecePartThree.depth = tm.depthThree + 9;
								pm.piecePartOne.depth = tm.depthOne + 6;
								pm.piecePartTwo.depth = tm.depthTwo + 6;
								pm.piecePartThree.depth = tm.depthThree + 6;
							}
						} else if(PlayerTeam == Team.Red) {
							PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
							tileId = moves[pm2.GetIndex()];
							if(tileId >= 24 && tileId <= 47) {
								pm2.piecePartOne.depth = tm.depthOne + 6;
								pm2.piecePartTwo.depth = tm.depthTwo + 6;
								pm2.piecePartThree.depth = tm.depthThree + 6;
								pm.piecePartOne.depth = tm.depthOne + 9;
								pm.piecePartTwo.depth = tm.depthTwo + 9;
								pm.piecePartThree.depth = tm.depthThree + 9;
							} else {
								pm2.piecePartOne.depth = tm.depthOne + 9;
								pm2.piecePartTwo.depth = tm.depthTwo + 9;
								pm2.piecePartThree.depth = tm.depthThree + 9;
								pm.piecePartOne.depth = tm.depthOne + 6;
								pm.piecePartTwo.depth = tm.depthTwo + 6;
								pm.piecePartThree.depth = tm.depthThree + 6;
							}
						}
						tm.tileBackground.color = blockedTile;
						tm.tileBackground2.color = blockedTile;
						tm.tileBackground3.color = blockedTile;
					}
					
					tm.tileContentGrid.enabled = true;
				} else if (tm.tileProperty == TileStatus.Home) {
					int tileContentChildCount = tm.tileContentParent.childCount;
					// Home tiles shrink their pieces as they fill: one or two pieces at full size
					// with cell width 16.5, three at 0.7 scale and four at 0.5 scale with width
					// 10, with depths stepped by 3 so each piece stays visible.
					if (tileContentChildCount == 1) {
						tm.tileContentParent.GetChild (0).localScale = new Vector3 (1f, 1f, 1f);
						tm.tileContentGrid.cellWidth = 16.5f;
					} else if (tileContentChildCount == 2) {
						for (int i=0;i<tileContentChildCount;i++) {
							tm.tileContentParent.GetChild(i).localScale = new Vector3 (1f, 1f, 1f);
						}
						tileId = moves[pm.GetIndex()];
						if(PlayerTeam == Team.Blue || PlayerTeam == Team.Yellow || IsLocalMultiplayer()) {
							if(tileId >= 24 && tileId <= 47) {
								PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
								pm2.piecePartOne.depth = tm.depthOne + 9;
								pm2.piecePartTwo.depth = tm.depthTwo + 9;
								pm2.piecePartThree.depth = tm.depthThree + 9;
								pm.piecePartOne.depth = tm.depthOne + 6;
								pm.piecePartTwo.depth = tm.depthTwo + 6;
								pm.piecePartThree.depth = tm.depthThree + 6;
							} else {
								PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
								pm2.piecePartOne.depth = tm.depthOne + 6;
								pm2.piecePartTwo.depth = tm.depthTwo + 6;
								pm2.piecePartThree.depth = tm.depthThree + 6;
								pm.piecePartOne.depth = tm.depthOne + 9;
								pm.piecePartTwo.depth = tm.depthTwo + 9;
								pm.piecePartThree.depth = tm.depthThree + 9;
							}
						} else if(PlayerTeam == Team.Red) {
							if((tileId >= 0 && tileId <= 23) || (tileId >= 48 && tileId <= 71)) {
								PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
								pm2.piecePartOne.depth = tm.depthOne + 9;
								pm2.piecePartTwo.depth = tm.depthTwo + 9;
								pm2.piecePartThree.depth = tm.depthThree + 9;
								pm.piecePartOne.depth = tm.depthOne + 6;
								pm.piecePartTwo.depth = tm.depthTwo + 6;
								pm.piecePartThree.depth = tm.depthThree + 6;
							} else {
								PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
								pm2.piecePartOne.depth = tm.depthOne + 6;
								pm2.piecePartTwo.depth = tm.depthTwo + 6;
								pm2.piecePartThree.depth = tm.depthThree + 6;
								pm.piecePartOne.depth = tm.depthOne + 9;
								pm.piecePartTwo.depth = tm.depthTwo + 9;
								pm.piecePartThree.depth = tm.depthThree + 9;
							}
						} else if(PlayerTeam == Team.Green) {
							PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
							tileId = moves[pm2.GetIndex()];
							if(tileId >= 24 && tileId <= 47) {
								pm2.piecePartOne.depth = tm.depthOne + 6;
								pm2.piecePartTwo.depth = tm.depthTwo + 6;
								pm2.piecePartThree.depth = tm.depthThree + 6;
								pm.piecePartOne.depth = tm.depthOne + 9;
								pm.piecePartTwo.depth = tm.depthTwo + 9;
								pm.piecePartThree.depth = tm.depthThree + 9;
							} else if(tileId >= 72 && tileId <= 95) {
								pm2.piecePartOne.depth = tm.depthOne + 9;
								pm2.piecePartTwo.depth = tm.depthTwo + 9;
								pm2.piecePartThree.depth = tm.depthThree + 9;
								pm.piecePartOne.depth = tm.depthOne + 6;
								pm.piecePartTwo.depth = tm.depthTwo + 6;
								pm.piecePartThree.depth = tm.depthThree + 6;
							} else {
								pm2.piecePartOne.depth = tm.depthOne + 9;
								pm2.piecePartTwo.depth = tm.depthTwo + 9;
								pm2.piecePartThree.depth = tm.depthThree + 9;
								pm.piecePartOne.depth = tm.depthOne + 6;
								pm.piecePartTwo.depth = tm.depthTwo + 6;
								pm.piecePartThree.depth = tm.depthThree + 6;
							}
						}
						tm.tileContentGrid.enabled = true;
						tm.tileContentGrid.cellWidth = 16.5f;
					} else if (tileContentChildCount == 3) {
						for (int i=0;i<tileContentChildCount;i++) {
							tm.tileContentParent.GetChild(i).localScale = new Vector3 (0.7f, 0.7f, 1f);
						}
						//Set depths
						if(PlayerTeam == Team.Blue || PlayerTeam == Team.Yellow) {
							PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 9;
							pm2.piecePartTwo.depth = tm.depthTwo + 9;
							pm2.piecePartThree.depth = tm.depthThree + 9;
							pm2 = tm.tileContentParent.GetChild(1).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 6;
							pm2.piecePartTwo.depth = tm.depthTwo + 6;
							pm2.piecePartThree.depth = tm.depthThree + 6;
							pm2 = tm.tileContentParent.GetChild(2).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 3;
							pm2.piecePartTwo.depth = tm.depthTwo + 3;
							pm2.piecePartThree.depth = tm.depthThree + 3;
						} else if(PlayerTeam == Team.Green || PlayerTeam == Team.Red) {
							PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 9;
							pm2.piecePartTwo.depth = tm.depthTwo + 9;
							pm2.piecePartThree.depth = tm.depthThree + 9;
							pm2 = tm.tileContentParent.GetChild(1).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 6;
							pm2.piecePartTwo.depth = tm.depthTwo + 6;
							pm2.piecePartThree.depth = tm.depthThree + 6;
							pm2 = tm.tileContentParent.GetChild(2).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 3;
							pm2.piecePartTwo.depth = tm.depthTwo + 3;
							pm2.piecePartThree.depth = tm.depthThree + 3;
						}
						tm.tileContentGrid.cellWidth = 10f;
					} else if (tileContentChildCount == 4) {
						for (int i=0;i<tileContentChildCount;i++) {
							tm.tileContentParent.GetChild(i).localScale = new Vector3 (0.5f, 0.5f, 1f);
						}
						if(PlayerTeam == Team.Blue || PlayerTeam == Team.Yellow) {
							PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne;
							pm2.piecePartTwo.depth = tm.depthTwo;
							pm2.piecePartThree.depth = tm.depthThree;
							pm2 = tm.tileContentParent.GetChild(1).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 3;
							pm2.piecePartTwo.depth = tm.depthTwo + 3;
							pm2.piecePartThree.depth = tm.depthThree + 3;
							pm2 = tm.tileContentParent.GetChild(2).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 6;
							pm2.piecePartTwo.depth = tm.depthTwo + 6;
							pm2.piecePartThree.depth = tm.depthThree + 6;
							pm2 = tm.tileContentParent.GetChild(3).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 9;
							pm2.piecePartTwo.depth = tm.depthTwo + 9;
							pm2.piecePartThree.depth = tm.depthThree + 9;
						} else if(PlayerTeam == Team.Green || PlayerTeam == Team.Red) {
							PieceManager pm2 = tm.tileContentParent.GetChild(0).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 9;
							pm2.piecePartTwo.depth = tm.depthTwo + 9;
							pm2.piecePartThree.depth = tm.depthThree + 9;
							pm2 = tm.tileContentParent.GetChild(1).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 6;
							pm2.piecePartTwo.depth = tm.depthTwo + 6;
							pm2.piecePartThree.depth = tm.depthThree + 6;
							pm2 = tm.tileContentParent.GetChild(2).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne + 3;
							pm2.piecePartTwo.depth = tm.depthTwo + 3;
							pm2.piecePartThree.depth = tm.depthThree + 3;
							pm2 = tm.tileContentParent.GetChild(3).GetComponent<PieceManager>();
							pm2.piecePartOne.depth = tm.depthOne;
							pm2.piecePartTwo.depth = tm.depthTwo;
							pm2.piecePartThree.depth = tm.depthThree;
						}
						tm.tileContentGrid.cellWidth = 10f;
					}
					tm.tileContentGrid.enabled = true;
				}
				// The tile grid is re-enabled so the new children are laid out.
				tm.tileContentGrid.enabled = true;
			} else if (position == -2) {
				pm.currentTileParent = null;
				pm.transform.parent = _board.regionHomes[region];
				_board.regionHomeGrids[region].enabled = true;
			} else if (position == -1) {
				pm.currentTileParent = null;
				// Searches the region's four base slots for one with no child; if all are taken,
				// the piece keeps its current parent.
				int freeSlot = -1;
				for (int i=0;i<4;i++) {
					if (_board.pieceParentGrids[region].GetChild(i).childCount == 0) {
						freeSlot = i;
						break;
					}
				}
				if (freeSlot != -1) {
					pm.transform.parent = _board.pieceParentGrids[region].GetChild(freeSlot);
					pm.transform.localPosition = Vector3.zero;
				}
			}
		}
	}
}
