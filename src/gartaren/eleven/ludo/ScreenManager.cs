/*
 * Drives the game's whole UI flow as one Unity component: it records the visible panel in
 * CurrentScreen, switches panels on and off, and animates them with Go tweens. Start must run
 * first, because ResetScreens loads the saved login mode and player data and picks the opening
 * panel. After that, buttons and other managers call the public methods, and Escape is routed
 * through BackButtonHandler by the value of CurrentScreen. The isScaling flag queues panel
 * animations one at a time, and isChatAnimating does the same for chat bubbles. findingMatch,
 * timer, callOnce and fakeMultiplayer carry matchmaking from the search panel into the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

namespace gartaren.eleven.ludo {

/// <summary>
/// Every transition writes CurrentScreen as well as toggling panels, because Escape handling reads
/// only that value; setting a screen without showing its panel makes the back key act on the wrong
/// dialog.
/// </summary>
public class ScreenManager : MonoBehaviour {

	/// <summary>
	/// BackButtonHandler has a case for most of these values; Login, RateApp and ResetScreen have
	/// none, so Escape does nothing while they are current.
	/// </summary>
	public enum Screen {
		Login,
		Profile,
		Menu,
		SelectTeam,
		SelectVersus,
		Select_LocalMultiplayerVersus,
		DailyBonus,
		RateApp,
		PrivateRoom,
		PrivateJoinRoom,
		PrivateCreateRoom,
		WaitingForFriend,
		PrivateRoomFailed,
		SelectRoom,
		FindingMatch,
		Game,
		Pause,
		End,
		Exit,
		Disconnect,
		LeaveMM,
		Settings,
		Reward,
		CreatingRoom,
		NoInternet,
		Rules,
		ResetScreen,
		ChatScreen,
		UpdateApp
	}

	string gameVersion = "1.1";
	public GameManager _gameManager;
	public BoardManager _board;
	public ProfileHandler _profile;
	public SoundManager _sound;
	/// <summary>
	/// Public so other managers can read or set the current UI state.
	/// </summary>
	public Screen CurrentScreen;
	/// <summary>
	/// Written only when the exit or update dialog opens, and read back when that dialog closes, so
	/// those two dialogs return to whatever screen was under them.
	/// </summary>
	Screen PreviousScreen;
	public ProfileSettingsHandler pSH;


	/// <summary>
	/// Panels animated through EnterScreenAnimation or ExitScreenAnimation must carry a UI2DSprite
	/// or a UIPanel, because those coroutines set alpha on one or the other.
	/// </summary>
	public GameObject loginScreen,
	                   profileScreen,
	                   mainScreen,
	                   selectTeamScreen,
	                   versus_Screen,
	                   versus_localsingleplayerScreen,
	                   gameOverScreen,
	                   pauseLocalScreen,
	                   pauseOnlineScreen,
	                   gameScreen,
	                   dailyBonusScreen,
					   fetchingDataScreen,
	                   findingMatchingScreen,
	                   exitScreen,
	                   disconnectScreen,
	                   leaveMMScreen,
	                   resettingBoardScreen,
	                   localMultiplayerEndScreen,
	                   selectRoomScreen,
	                   privateRoomScreen,
	                   privateCreateRoomScreen,
	                   privateJoinRoomScreen,
	                   waitingForFriendScreen,
	                   roomFailedScreen,
	                   settingsScreen,
	                   rewardScreen,
	                   noInternetScreen,
	                   rulesScreen,
	                   lostGameScreen,
	                   updateAppScreen;


	/// <summary>
	/// privateRoomCode shows the generated code, and versusButtonString is switched between PLAY
	/// and CREATE by PreGame.
	/// </summary>
	public UILabel waitingLabel,
				   privateRoomCode,
				   joinRoomString,
				   versusButtonString;

	/// <summary>
	/// backdropOverlay dims the menu behind dialogs; backdropOverlay2 is the layer used over the
	/// running game by pause, reset, end and disconnect panels.
	/// </summary>
	public GameObject backdropOverlay,
					  backdropOverlay2;

	public UI2DSprite profilePicture;
	public UILabel   nameLabel,
					 levelLabel,
					 goldLabel;


	/// <summary>
	/// Only one of the three layouts is active during matchmaking, chosen by player count in
	/// StartOnlineMultiplayerMatch.
	/// </summary>
	public GameObject versus2Object;
	public GameObject versus3Object;
	public GameObject versus4Object;

	public UILabel findingMatchTimer;
	public GameObject timerObject;
	public UILabel matchmakingStatus;


	/// <summary>
	/// The picture, name and searching arrays of one layout are parallel: a single slot index
	/// addresses all three, and slot 0 holds the local player.
	/// </summary>
	public UI2DSprite[] playerProfilePicVs2;
	public UI2DSprite[] playerProfilePicVs3;
	public UI2DSprite[] playerProfilePicVs4;

	public UILabel[] playerNamesv2;
	public UILabel[] playerNamesv3;
	public UILabel[] playerNamesv4;

	/// <summary>
	/// A slot's searching object is the placeholder shown while the slot has no player; it is
	/// hidden when a picture is filled in and shown again when the slot is cleared.
	/// </summary>
	public GameObject[] searchingv2;
	public GameObject[] searchingv3;
	public GameObject[] searchingv4;

	public GameObject crownObject;
	public UILabel congrats,
				   coinsWon,
				   winsLabel,
				   lossesLabel,
				   winsx2Label,
				   lossesx2Label,
				   localMultiplayerWinnerInfox1,
				   localMultiplayerWinnerInfox2,
				   localMultiplayerWinnerInfox3;

	public GameObject watchVideo,
					  watchVideoSprite;

	public SettingsAnimation settingsAnim;


	public GameObject chatUI;
	public GameObject[] chatIcons;
	public ChatSystemHandler _csh;
	public Transform[] chatBoxDisplays;
	public UILabel[] chatBoxValues;
	public UI2DSprite[] chatEmoticonsValues;

	public UI2DSprite ingameAppPhotoURL;



	/// <summary>
	/// Set by StartOnlineMultiplayerMatch and cleared by AllPlayerFounds; while true, Update
	/// advances the search timer every frame.
	/// </summary>
	[HideInInspector]
	public bool findingMatch = false;
	/// <summary>
	/// Seconds spent searching; it drives the clock label and the 15 s and 20 s thresholds in
	/// FindingMatchTimer.
	/// </summary>
	float timer = 0f;
	public UIButton showVideoRewardButton;
	public UI2DSprite coinSprite;

	public GameObject coinAnim;
	/// <summary>
	/// Makes the random-player fetch run once per search; StartOnlineMultiplayerMatch clears it.
	/// </summary>
	bool callOnce = false;
	/// <summary>
	/// Once set after 20 s of searching, it sends Escape in the game to the online pause panel, and
	/// StartSingleplayerMatch deducts room coins instead of applying profile changes.
	/// </summary>
	public bool fakeMultiplayer = false;

	/// <summary>
	/// Lock shared by both panel animations; while it is set, new animations wait and
	/// BackButtonHandler ignores Escape.
	/// </summary>
	bool isScaling = false;
	/// <summary>
	/// Scales for the panel tweens: entry goes from zero to 1.1, then settles to 1; exit shrinks to
	/// 0.5 while fading.
	/// </summary>
	Vector3 initVect = Vector3.zero;
	Vector3 finalVect = new Vector3(1f,1f,1f);
	Vector3 midVect = new Vector3(1.1f,1.1f,1.1f);
	Vector3 halfVect = new Vector3(.5f,.5f,.5f);
	/// <summary>
	/// Base tween time in seconds; entry takes 0.13 + 0.065 = 0.195 s, and exit takes twice it,
	/// 0.26 s.
	/// </summary>
	float animTimer = 0.13f;
	Vector3 vectZero = Vector3.zero;


	public CrownAnimation crownAnim;

	/// <summary>
	/// Set in the win branches of GameComplete; AnimateEndGame reads it to choose between the win
	/// panel and the loss panel and to play the crown.
	/// </summary>
	public bool isAWin = false;

	public UILabel errorLabel;

	// Use this for initialization
	void Start () {

		// ResetScreens must come first: it loads the saved login and stats and sets the opening
		// screen, and VideoCheck then sets the reward button from the current ad state.
		ResetScreens();
		VideoCheck();
	
		ScheduleCustom ();
	}

	void VideoCheck() {
		// A loaded reward video makes the coin icon white and the button clickable; otherwise the
		// icon is greyed to 0.6 and the button is disabled.
		if (AdHelper.instance.rewardBasedVideo.IsLoaded()) {
			coinSprite.color = Color.white;
			showVideoRewardButton.enabled = true;
		} else if (!AdHelper.instance.rewardBasedVideo.IsLoaded()) {
			coinSprite.color = new Color(.6f,.6f,.6f);
			showVideoRewardButton.enabled = false;
		}
	}

	/// <summary>
	/// Hides every dialog and then takes one of three paths from the saved login mode: none stored
	/// shows the login panel, the Facebook mode shows the data-fetching panel and starts the
	/// picture download, and any other value is treated as a guest with a saved picture index.
	/// </summary>
	void ResetScreens() {
		string loginModePlayer = PlayerPrefs.GetString("Login");
		_gameManager.LoginMode = loginModePlayer;
		_gameManager.Name = PlayerPrefs.GetString("PlayerName");
		// Stats are fetched before experience and gold are read below, so the labels show the
		// stored values.
		_gameManager._stats.FetchData();

		profileScreen.SetActive(false);
		selectTeamScreen.SetActive(false);

		versus_Screen.SetActive(false);
		versus_localsingleplayerScreen.SetActive(false);

		gameOverScreen.SetActive(false);
		pauseLocalScreen.SetActive(false);
		pauseOnlineScreen.SetActive(false);

		gameScreen.SetActive(false);
		dailyBonusScreen.SetActive(false);
		findingMatchingScreen.SetActive(false);

		exitScreen.SetActive(false);

		backdropOverlay.SetActive(false);
		backdropOverlay2.SetActive(false);

		disconnectScreen.SetActive(false);

		leaveMMScreen.SetActive(false);

		resettingBoardScreen.SetActive(false);

		localMultiplayerEndScreen.SetActive(false);

		selectRoomScreen.SetActive(false);

		privateRoomScreen.SetActive(false);
		privateCreateRoomScreen.SetActive(false);
		privateJoinRoomScreen.SetActive(false);

		waitingForFriendScreen.SetActive(false);

		roomFailedScreen.SetActive(false);

		settingsScreen.SetActive(false);

		rewardScreen.SetActive(false);

		watchVideoSprite.SetActive(false);
		watchVideo.SetActive(false);

		noInternetScreen.SetActive(false);

		rulesScreen.SetActive(false);

		lostGameScreen.SetActive(false);

		updateAppScreen.SetActive(false);

		ToggleTitleAnimation(false);

		// PlayerPrefs.GetString returns an empty string when no login mode has been saved yet, so
		// a first launch lands on the login panel.
		if (loginModePlayer == string.Empty) {
			CurrentScreen = Screen.Login;
			loginScreen.SetActive(true);
			mainScreen.SetActive(false);
		} else if (loginModePlayer == "Facebook") {
			CurrentScreen = Screen.Menu;
			loginScreen.SetActive(false);
			// The main menu stays hidden here; StartFetchingData shows the fetching panel, and
			// StopFetchingData later shows the menu.
			mainScreen.SetActive(false);

			_gameManager.FBID = PlayerPrefs.GetString("PlayerID");

			// Integer division gives one level per 1000 experience, e.g. 2500 gives level 2 and
			// 999 gives level 0.
			int level = _gameManager._stats.experience / 1000;
			_gameManager.Level = level;
			levelLabel.text = "Level " + _gameManager.Level;
			// The n0 format adds group separators and no decimals, e.g. 12345 shows as 12,345
			// under an English culture.
			goldLabel.text = string.Empty + string.Format("{0:n0}", _gameManager._stats.gold);
			nameLabel.text = _gameManager.Name;

			ToggleTitleAnimation(true);

			StartFetchingData();
			PostFacebookLogin(_gameManager.FBID, _gameManager.Name);

			// The daily check runs after the menu is set up so that the gift dialog opens over it.
			DailyRewardCheck();
		} else {
			CurrentScreen = Screen.Menu;
			loginScreen.SetActive(false);

			_gameManager.FBID = PlayerPrefs.GetString("PlayerID");

			// This index selects the entry in pSH.availableProfileSprites in PostGuestLogin; an
			// index outside that collection throws there.
			_gameManager.PhotoIDIndex = PlayerPrefs.GetInt("PhotoID");

			int level = _gameManager._stats.experience / 1000;
			_gameManager.Level = level;
			levelLabel.text = "Level " + _gameManager.Level;
			nameLabel.text = _gameManager.Name;
			goldLabel.text = string.Empty + string.Format("{0:n0}", _gameManager._stats.gold);

			PostGuestLogin(_gameManager.PhotoIDIndex);

			ToggleTitleAnimation(true);

			DailyRewardCheck();
		}
	}

	public void ToggleTitleAnimation(bool Toggle) {
		// The video banner shows only when it is asked for and a reward video is loaded; in every
		// other case the static sprite is shown. The following VideoCheck keeps the coin button in
		// step.
		if (Toggle && AdHelper.instance.rewardBasedVideo.IsLoaded()) {
			watchVideo.SetActive(Toggle);
			watchVideoSprite.SetActive(!Toggle);
		}else {
			watchVideo.SetActive(false);
			watchVideoSprite.SetActive(true);
		}

		VideoCheck();
	}

	void DailyRewardCheck() {
		// On the very first run the current time is stored, so no gift is given until a day after
		// first play.
		string lastDate = PlayerPrefs.GetString("PlayDate");
		if (lastDate == string.Empty) {
			lastDate = System.DateTime.Now.ToString("o");
			PlayerPrefs.SetString("PlayDate",lastDate);
		}

		System.DateTime lastDateval;
		//the date as kept now, else as an earlier version kept it (in the device's own format)
		if (!System.DateTime.TryParseExact(lastDate, "o", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out lastDateval))
			lastDateval = System.Convert.ToDateTime(lastDate);
		System.DateTime rightNow = System.DateTime.Now;

		// TimeSpan.Days counts only whole days, so 23 h 59 m gives 0 and no gift, and 25 h gives
		// 1. The new time is stored before GiveGift, so the gift is granted once per elapsed day.
		if (rightNow.Subtract(lastDateval).Days >= 1) {
			string newDate = rightNow.ToString("o");
			PlayerPrefs.SetString("PlayDate",newDate);
			GiveGift();
		}
	}

	public void NoInternetFound() {
		// Only the overlay and this panel are shown; going back always returns to Menu, and the
		// exit animation turns the title animation back on.
		CurrentScreen = Screen.NoInternet;
		ToggleTitleAnimation(false);

		backdropOverlay.SetActive(true);
		StartCoroutine(EnterScreenAnimation(noInternetScreen));
	}

	void BackFromNoInternetFound() {
		CurrentScreen = Screen.Menu;
		backdropOverlay.SetActive(false);
		StartCoroutine(ExitScreenAnimation(noInternetScreen));
	}

	void GiveGift() {
		// This dialog appears at once with SetActive, without the scale tween, and the stats
		// object is told to grant the gift while the dialog opens.
		CurrentScreen = Screen.DailyBonus;
		ToggleTitleAnimation(false);
		backdropOverlay.SetActive(true);
		dailyBonusScreen.SetActive(true);
		_gameManager._stats.RecieveGift();
	}

	public void OnGiftClose() {
		CurrentScreen = Screen.Menu;
		_sound.ButtonClick();
		ToggleTitleAnimation(true);
		backdropOverlay.SetActive(false);
		dailyBonusScreen.SetActive(false);
	}
	/////////////////////////////////////////////////////////

	void Update () {
		// On Android, Unity reports the system back button as KeyCode.Escape, so this covers both
		// the hardware key and a keyboard.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			BackButtonHandler();
		}
		
		if (findingMatch) {
			FindingMatchTimer();
		}
	}

	/// <summary>
	/// Builds an mm:ss clock from the elapsed time, e.g. 75.4 s gives minutes 1 and seconds 15,
	/// shown as 01:15; 5.2 s shows 00:05 and 700 s shows 11:40.
	/// </summary>
	void FindingMatchTimer() {
		timer += Time.deltaTime;

		int minutes = (int)(timer / 60f);
		int seconds = (int)(timer % 60f);

		string dispTime = string.Empty;

		if (minutes == 0) {
			dispTime = "00:";
		} else if (minutes < 10) {
			dispTime = "0" + minutes + ":";
		} else {
			dispTime = minutes + ":";
		}

		if (seconds < 10) {
			dispTime = dispTime + "0" + seconds;
		} else {
			dispTime += seconds;
		}

		findingMatchTimer.text = dispTime;


		// After 15 s, if this client is alone (not in a room, or master of a still-visible room),
		// it asks the database for random players once. It then closes and hides the room so no
		// one else joins, and returns so the fake-match step below cannot run in the same frame.
		if (timer > 15f && !callOnce) {
			// if to be exact there is a probablity that player is just master client
			//if play is only master client
			if ((!PhotonNetwork.inRoom) || (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient && PhotonNetwork.room.IsVisible)) {
				callOnce = true;
				_gameManager._database.GetRandomPlayers(_gameManager.FBID);

				if (PhotonNetwork.room != null) {
					PhotonNetwork.room.IsVisible = false;
					PhotonNetwork.room.IsOpen = false;
				}
				return;
			}
		}




		// After 20 s, the same sole-player condition switches to a fake multiplayer game; setting
		// the flag first keeps it from firing again on later frames.
		if (timer > 20f && !fakeMultiplayer) {
			if (!PhotonNetwork.inRoom || (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)) {
				fakeMultiplayer = true;
				TriggerFakeMultiplayer();
			}
		}
	}

	///////////////////////////////////////////////
	void TriggerFakeMultiplayer () {
		_gameManager.TriggerFakeMultiplayer();
	}
	//////////////////////////////////////////////
	
	public void BackButtonHandler () {

		// Input is dropped while a scene transition or panel tween runs, so a second tween cannot
		// start on a half-scaled panel.
		if (_gameManager.isTransistioning || isScaling) {
			return;
		}

		switch (CurrentScreen) {
		case Screen.Menu:
			OnExitGameDialog();
			break;
		case Screen.Exit:
			OnHideExitGameDialog();
			break;
		case Screen.SelectVersus:
			OnBackFromSelectVs(0);
			break;
		case Screen.Select_LocalMultiplayerVersus:
			OnBackFromSelectVs(1);
			break;
		case Screen.SelectTeam:
			OnBackFromSelectTeam();
			break;
		case Screen.Game:
			OnBackFromGame();
			break;
		case Screen.Pause:
			OnHidePauseDialog();
			break;
		// Once AllPlayerFounds clears findingMatch the board is being set up, so Escape no longer
		// offers the leave dialog.
		case Screen.FindingMatch:
			if (findingMatch) {
				OnLeaveMMDialog();
			}
			break;
		////////////////////////////////
		case Screen.Disconnect:
			OnNavigateToMenu();
			break;
		//////////////////////////
		case Screen.End:
			OnNavigateToMenu();
			break;
		//////////////////////////
		case Screen.SelectRoom:
			OnBackToSelectVersus();
			break;
		case Screen.DailyBonus:
			OnGiftClose();
			break;
		case Screen.PrivateRoom:
			OnBackFromPrivateRoom();
			break;
		case Screen.PrivateCreateRoom:
			OnNavigateToMenu();
			break;
		case Screen.PrivateJoinRoom:
			OnBackFromPrivateRoom();
			break;
		case Screen.WaitingForFriend:
			OnNavigateToMenu();
			break;
		case Screen.PrivateRoomFailed:
			AcceptRoomFailed();
			break;
		case Screen.Settings:
			BackFromSettings();
			break;
		case Screen.LeaveMM:
			OnHideLeaveMMDialog();
			break;
		case Screen.Reward:
			OnRewardClose();
			break;
		case Screen.NoInternet:
			BackFromNoInternetFound();
			break;
		case Screen.CreatingRoom:
			OnNavigateToMenu();
			break;

		case Screen.Rules:
			BackFromRules();
			break;
	
		case Screen.Profile:
			// The profile panel can be backed out of only when it was opened for editing; during
			// first-time guest setup Escape is ignored.
			if(_gameManager.isEditMode)
				OnNavigateToMenu();
			break;

		case Screen.ChatScreen:
			PullDownChatWindow();
			break;

		case Screen.UpdateApp:
			CloseUpdateApp();
			break;
		
		}
		
	}

	void BackFromRules () {
		// Rules and settings are swapped with plain SetActive, so the back step from rules lands
		// on settings, not the menu.
		CurrentScreen = Screen.Settings;

		rulesScreen.SetActive(false);
		settingsScreen.SetActive(true);
	}

	public void OpenRuleDialog() {
		CurrentScreen = Screen.Rules;
		_sound.ButtonClick();
		settingsScreen.SetActive(false);
		rulesScreen.SetActive(true);
	}

	/// <summary>
	/// Serves two screens: from the private room menu it returns to the main menu, and from the
	/// create or join subpanel it goes back to the private room menu, closing whichever subpanel is
	/// active.
	/// </summary>
	void OnBackFromPrivateRoom () {
		if (CurrentScreen == Screen.PrivateRoom) {
			CurrentScreen = Screen.Menu;
			backdropOverlay.SetActive(false);
			StartCoroutine(ExitScreenAnimation(privateRoomScreen));
		} else {
			CurrentScreen = Screen.PrivateRoom;
			if (privateCreateRoomScreen.activeInHierarchy) {
				StartCoroutine(ExitScreenAnimation(privateCreateRoomScreen));
			} else {
				StartCoroutine(ExitScreenAnimation(privateJoinRoomScreen));
			}
			// The exit coroutine takes isScaling before its first yield, so this entry waits until
			// the exit finishes; the SetActive after it shows the panel at once, before that tween
			// resets its scale to zero.
			StartCoroutine(EnterScreenAnimation(privateRoomScreen));
			privateRoomScreen.SetActive(true);
		}
	}

	void OnBackToSelectVersus () {
		CurrentScreen = Screen.SelectVersus;
		StartCoroutine(ExitScreenAnimation(selectRoomScreen));
		StartCoroutine(EnterScreenAnimation(versus_Screen));
	}

	////////////
	void OnExitGameDialog () {
		// This is reached only from the Menu case, so PreviousScreen holds Menu when the dialog
		// closes.
		PreviousScreen = CurrentScreen;
		CurrentScreen = Screen.Exit;
		ToggleTitleAnimation(false);

		StartCoroutine(EnterScreenAnimation(exitScreen));
		backdropOverlay.SetActive(true);
	}

	public void OnExitGame () {
		_gameManager.ExitGame();
	}

	public void OnHideExitGameDialog () {
		// The title animation is not restored here; ExitScreenAnimation does it when the exit
		// panel finishes closing.
		CurrentScreen = PreviousScreen;
		
		StartCoroutine(ExitScreenAnimation(exitScreen));
		backdropOverlay.SetActive(false);
	}

	/// <summary>
	/// type 0 closes the shared versus panel and type 1 closes the local multiplayer one. In
	/// private online mode the versus panel was reached from the private room menu, so it goes back
	/// there instead of to the menu.
	/// </summary>
	public void OnBackFromSelectVs (int type) {
		if (_gameManager.Mode != GameRules.Modes.PrivateOnlineMultiplayer) {
			CurrentScreen = Screen.Menu;
			if (type == 0) {
				StartCoroutine(ExitScreenAnimation(versus_Screen));	
			} else {
				StartCoroutine(ExitScreenAnimation(versus_localsingleplayerScreen));
			}
			ToggleTitleAnimation(true);
			backdropOverlay.SetActive(false);
		} else {
			CurrentScreen = Screen.PrivateRoom;
			StartCoroutine(ExitScreenAnimation(versus_Screen));
			StartCoroutine(EnterScreenAnimation(privateRoomScreen));
		}
	}

	public void OnBackFromSelectTeam() {
		CurrentScreen = Screen.SelectVersus;
		StartCoroutine(ExitScreenAnimation(selectTeamScreen));
		StartCoroutine(EnterScreenAnimation(versus_Screen));
	}

	public void OnBackFromGame () {
		CurrentScreen = Screen.Pause;
		backdropOverlay2.SetActive(true);
		// A fake multiplayer game uses the online pause panel so that it looks like a real online
		// match.
		if (_gameManager.IsOnlineMultiplayer() || fakeMultiplayer) {
			StartCoroutine(EnterScreenAnimation(pauseOnlineScreen));
		} else {
			StartCoroutine(EnterScreenAnimation(pauseLocalScreen));
		}
	}

	public void OnHidePauseDialog () {
		CurrentScreen = Screen.Game;
		_sound.ButtonClick();
		backdropOverlay2.SetActive(false);
		// Whichever pause panel is active is the one that was opened, so that one is animated out.
		if (pauseLocalScreen.activeInHierarchy) {
			StartCoroutine(ExitScreenAnimation(pauseLocalScreen));
		} else {
			StartCoroutine(ExitScreenAnimation(pauseOnlineScreen));
		}
	}

	public void AbandonGame () {
		_sound.ButtonClick();
		_gameManager.OnAbandonGame();
	}

	public void OnResetGame () {
		CurrentScreen = Screen.ResetScreen;
		_sound.ButtonClick();
		// Only the local pause panel is hidden, since reset is offered from it; both overlays stay
		// on while the board resets.
		pauseLocalScreen.SetActive(false);
		backdropOverlay.SetActive(true);
		backdropOverlay2.SetActive(true);
		resettingBoardScreen.SetActive(true);
		_gameManager.ResetGame();
	}

	void OnLeaveMMDialog () {
		CurrentScreen = Screen.LeaveMM;
		backdropOverlay.SetActive(true);
		StartCoroutine(EnterScreenAnimation(leaveMMScreen));
	}

	public void OnHideLeaveMMDialog () {
		CurrentScreen = Screen.FindingMatch;
		backdropOverlay.SetActive(false);
		StartCoroutine(ExitScreenAnimation(leaveMMScreen));
	}

	public void OnNavigateToMenu () {
		_sound.ButtonClick();
		// A completed game always shows an interstitial; leaving early goes through the counter in
		// InterstialHandler.
		if (_gameManager.isGameComplete) {
			AdHelper.instance.ShowInterstitial();
		}else {
			InterstialHandler();
		}
		_gameManager.OnReplayGame();
	}
	void InterstialHandler(){
		// The counter is kept in PlayerPrefs across sessions and starts at 0 when missing. Each
		// call adds one and an ad shows on the call that passes 3: stored 0 gives 1, 2, 3 with no
		// ad, the fourth call gives 4, shows the ad and stores 0.
		int intCount = PlayerPrefs.GetInt ("IntCount");
		intCount++;
		if (intCount > 3) {
			intCount = 0;
			AdHelper.instance.ShowInterstitial();
		}
		PlayerPrefs.SetInt ("IntCount", intCount);
	}

	public void PreGame() {
		_sound.ButtonClick();
		ToggleTitleAnimation(false);
		backdropOverlay.SetActive(true);

		// Single player and public online play share the versus panel with a PLAY label. Private
		// online play opens the private room menu and sets the label to CREATE, which is what that
		// panel shows when CreatePrivateRoom later opens it.
		if (_gameManager.IsSingleplayer()) {
			CurrentScreen = Screen.SelectVersus;
			versusButtonString.text = "PLAY";
			StartCoroutine(EnterScreenAnimation(versus_Screen));
		} else if (_gameManager.Mode == GameRules.Modes.OnlineMultiplayer) {
			CurrentScreen = Screen.SelectVersus;
			versusButtonString.text = "PLAY";
			StartCoroutine(EnterScreenAnimation(versus_Screen));
		} else if (_gameManager.IsLocalMultiplayer()) {
			CurrentScreen = Screen.Select_LocalMultiplayerVersus;
			StartCoroutine(EnterScreenAnimation(versus_localsingleplayerScreen));
		} else if (_gameManager.Mode == GameRules.Modes.PrivateOnlineMultiplayer) {
			CurrentScreen = Screen.PrivateRoom;
			versusButtonString.text = "CREATE";
			StartCoroutine(EnterScreenAnimation(privateRoomScreen));
		}
	}

	/////Screen Transition stuffs
	IEnumerator EnterScreenAnimation (GameObject obj) {
		// Waits for any scene transition and then for the scale lock, polling every 0.1 s; no
		// yield falls between the last check and taking the lock, so two queued panels cannot both
		// claim it.
		while (_gameManager.isTransistioning) {
			yield return new WaitForSeconds(0.1f);
		}

		while (isScaling) {
			yield return new WaitForSeconds(0.1f);	
		}

		Debug.Log("Got called inside enterscreenanimation");
		isScaling = true;
		// Scale starts at zero and alpha is forced back to 1, because an earlier exit faded the
		// same panel to zero alpha.
		obj.transform.localScale = initVect;

		if (obj.GetComponent<UI2DSprite>() != null) {
			obj.GetComponent<UI2DSprite>().alpha = 1f;
		} else {
			obj.GetComponent<UIPanel>().alpha = 1f;
		}
 		obj.SetActive(true);

		// The first tween overshoots to 1.1 over 0.13 s and the second settles to 1 over 0.065 s;
		// the lock is released only after both waits.
		ScaleTweenProperty scaleProperty = new ScaleTweenProperty(midVect,false);
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty(scaleProperty);
		GoTween tween = new GoTween(obj.transform,animTimer,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(animTimer);

		scaleProperty = new ScaleTweenProperty(finalVect,false);
		config = new GoTweenConfig();
		config.addTweenProperty(scaleProperty);
		tween = new GoTween(obj.transform,animTimer/2f,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(animTimer/2f);
		isScaling = false;

		// Follow-ups run only after the tween: the win panel starts its crown, and the exit dialog
		// shows a native ad.
		if(obj == gameOverScreen) {
			crownAnim.PlayCrownAnimation();
		}else if (obj == exitScreen) {
			AdHelper.instance.ShowNativeAd();
		}
	}

	IEnumerator ExitScreenAnimation (GameObject obj) {
		// The native ad is hidden at once, before waiting for the lock, so it leaves as soon as
		// the exit dialog starts to close.
		if (obj == exitScreen) {
			AdHelper.instance.HideNativeAd();
		}
		while (isScaling) {
			yield return new WaitForSeconds(0.1f);	
		}

		isScaling = true;
		if (obj.GetComponent<UI2DSprite>() != null) {
			// The fade runs as its own coroutine beside the shrink; with 0.2 per step it reaches
			// zero well inside the 0.26 s shrink.
			StartCoroutine(TweenOutAlpha(obj.GetComponent<UI2DSprite>()));
		} else {
			StartCoroutine(TweenOutAlpha(obj.GetComponent<UIPanel>()));
		}
		ScaleTweenProperty scaleProperty = new ScaleTweenProperty(halfVect,false);
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty(scaleProperty);
		GoTween tween = new GoTween(obj.transform,animTimer*2f,config);
		Go.addTween(tween);
		yield return new WaitForSeconds(animTimer*2f);

		// The panel is deactivated only after the tween time has passed, and then the lock is
		// freed for any queued animation.
		obj.SetActive(false);
		isScaling = false;
		// Closing the exit or no-internet dialog brings the title animation back, since both were
		// opened from the menu with it turned off.
		if (obj == exitScreen || obj == noInternetScreen) {
			ToggleTitleAnimation(true);
		}
	}

	IEnumerator TweenOutAlpha (UIPanel panel) {
		// Lowers alpha by 0.2 per wait, so a panel at 1 reaches zero in about five steps; each
		// WaitForSeconds lasts at least one frame.
		while (panel.alpha > 0f) {
			panel.alpha -= 0.2f;
			yield return new WaitForSeconds(0.01f);
		}
	}

	IEnumerator TweenOutAlpha (UI2DSprite sprite) {
		while (sprite.alpha > 0f) {
			sprite.alpha -= 0.2f;
			yield return new WaitForSeconds(0.01f);
		}
	}
	///

	public void CreatePrivateRoom () {
		// The versus panel opened here shows the CREATE label that PreGame set for private mode.
		CurrentScreen = Screen.SelectVersus;
		_sound.ButtonClick();
		StartCoroutine(ExitScreenAnimation(privateRoomScreen));
		StartCoroutine(EnterScreenAnimation(versus_Screen));
	}

	public void JoinPrivateRoom () {
		CurrentScreen = Screen.PrivateJoinRoom;
		_sound.ButtonClick();
		StartCoroutine(ExitScreenAnimation(privateRoomScreen));
		StartCoroutine(EnterScreenAnimation(privateJoinRoomScreen));
	}

	public void CreateTheRoom () {
		OnJoiningPrivateRoom(true);
	}

	/// <summary>
	/// Whichever of the create or join panel is showing is hidden at once without a tween, and the
	/// waiting panel takes its place.
	/// </summary>
	public void OnJoiningPrivateRoom (bool isCreate) {
		CurrentScreen = Screen.WaitingForFriend;
		_sound.ButtonClick();
		if (privateCreateRoomScreen.activeInHierarchy) {
			privateCreateRoomScreen.SetActive(false);
		} else {
			privateJoinRoomScreen.SetActive(false);
		}
		waitingForFriendScreen.SetActive(true);
		if (isCreate) {
		}
		waitingLabel.text = "WAITING FOR FRIENDS TO JOIN";
	}

	/// <summary>
	/// Displays the code returned for a newly created room so the creator can share it.
	/// </summary>
	public void PrivateRoomCreated (string roomCode) {
		CurrentScreen = Screen.PrivateCreateRoom;
		_sound.ButtonClick();
		privateRoomCode.text = "ROOM CODE: " + roomCode;
		StartCoroutine(EnterScreenAnimation(privateCreateRoomScreen));
	}

	/// <summary>
	/// place counts from 0. A loss is last place only: place 3 with four players, place 2 with
	/// three, anything but 0 with two. For example, finishing second of four (place 1) shows the
	/// win panel.
	/// </summary>
	public void GameComplete (int place, int coinsEarned) {
		CurrentScreen = Screen.End;
		if (_gameManager.IsVs4()) {
			if (place != 3) {
				isAWin = true;
				winsLabel.text = "WINS: " + _gameManager._stats.wins;
				lossesLabel.text = "LOSES: " + _gameManager._stats.loses;
				// When the win came from an opponent leaving, the coin line says so.
				if (_gameManager.causeofDC) {
					coinsWon.text = "OPPONENT DISCONNECTED.\nYOU WON " + coinsEarned + " COINS";	
				} else {
					coinsWon.text = "YOU WON " + coinsEarned + " COINS";
				}
				
			} else {
				// The loss path hides the crown and also fills the x2 labels, which the win path
				// leaves as they were.
				crownObject.SetActive(false);
				congrats.text = "YOU LOST";
				winsLabel.text = "WINS: " + _gameManager._stats.wins;
				lossesLabel.text = "LOSES: " + _gameManager._stats.loses;
				coinsWon.text = "YOU HAVE RECIEVED " + coinsEarned + " COINS";
				winsx2Label.text = "WINS: " + _gameManager._stats.wins;
				lossesx2Label.text = "LOSES: " + _gameManager._stats.loses;
			}
		} else if (_gameManager.IsVs3()) {
			if (place != 2) {
				isAWin = true;
				winsLabel.text = "WINS: " + _gameManager._stats.wins;
				lossesLabel.text = "LOSES: " + _gameManager._stats.loses;
				if (_gameManager.causeofDC) {
					coinsWon.text = "OPPONENT DISCONNECTED.\nYOU WON " + coinsEarned + " COINS";	
				} else {
					coinsWon.text = "YOU WON " + coinsEarned + " COINS";
				}
			} else {
				crownObject.SetActive(false);
				congrats.text = "YOU LOST";
				winsLabel.text = "WINS: " + _gameManager._stats.wins;
				lossesLabel.text = "LOSES: " + _gameManager._stats.loses;
				coinsWon.text = "YOU HAVE RECIEVED " + coinsEarned + " COINS";
				winsx2Label.text = "WINS: " + _gameManager._stats.wins;
				lossesx2Label.text = "LOSES: " + _gameManager._stats.loses;
			}
		} else {
			if (place == 0) {
				isAWin = true;
				winsLabel.text = "WINS: " + _gameManager._stats.wins;
				lossesLabel.text = "LOSES: " + _gameManager._stats.loses;
				if (_gameManager.causeofDC) {
					coinsWon.text = "OPPONENT DISCONNECTED.\nYOU WON " + coinsEarned + " COINS";	
				} else {
					coinsWon.text = "YOU WON " + coinsEarned + " COINS";
				}
			} else {
				crownObject.SetActive(false);
				congrats.text = "YOU LOST";
				winsLabel.text = "WINS: " + _gameManager._stats.wins;
				lossesLabel.text = "LOSES: " + _gameManager._stats.loses;
				coinsWon.text = "YOU HAVE RECIEVED " + coinsEarned + " COINS";
				winsx2Label.text = "WINS: " + _gameManager._stats.wins;
				lossesx2Label.text = "LOSES: " + _gameManager._stats.loses;
			}
		}
		// Pause and disconnect panels are closed so that none of them stays over the end panel.
		backdropOverlay2.SetActive(true);
		pauseLocalScreen.SetActive(false);
		pauseOnlineScreen.SetActive(false);
		disconnectScreen.SetActive(false);

		StartCoroutine(AnimateEndGame());
	}

	IEnumerator AnimateEndGame () {
		if(isAWin) {
			_sound.OnWin();
		}
		GameObject endGame = null;
		if (isAWin) {
			endGame = gameOverScreen;
		} else {
			endGame = lostGameScreen;
		}
		// The result panel starts 1500 units below the centre and slides to the origin over 0.5 s;
		// the crown starts 0.13 s into the slide.
		endGame.transform.localPosition = new Vector3(0,-1500f,0);
		endGame.SetActive(true);
		endGame.transform.localPositionTo(0.5f,vectZero);

		yield return new WaitForSeconds(animTimer);

		if(isAWin) {
			crownAnim.PlayCrownAnimation();
		}

		// After the result has been shown for 5 s, the Photon room is left through the game's
		// network helper.
		yield return new WaitForSeconds(5f);
		if (PhotonNetwork.inRoom) {
			_gameManager._photon.Disconnect();
		}
	}

	public void StartSingleplayerMatch () {
		CurrentScreen = Screen.Game;
		_sound.ButtonClick();
		backdropOverlay.SetActive(false);
		selectTeamScreen.SetActive(false);
		mainScreen.SetActive(false);
		gameScreen.SetActive(true);
		
		// A fake multiplayer game deducts the selected room's entry coins, as a real online match
		// would; otherwise the profile changes for the local game are applied.
		if (!fakeMultiplayer) {
			_profile.DoProfileChanges();
		}else {
			_gameManager._stats.DeductCoins(_gameManager.selectedOnlineRoom);
		}
	}

	public void StartLocalMultiplayerMatch () {
		CurrentScreen = Screen.Game;
		_sound.ButtonClick();
		backdropOverlay.SetActive(false);
		versus_localsingleplayerScreen.SetActive(false);
		mainScreen.SetActive(false);
		gameScreen.SetActive(true);
	}

	/// <summary>
	/// Opens the search panel and starts the timer loop in Update; callOnce is cleared so the
	/// random-player fetch can fire again for this search.
	/// </summary>
	public void StartOnlineMultiplayerMatch () {
		CurrentScreen = Screen.FindingMatch;
		_sound.ButtonClick();
		versus_Screen.SetActive(false);
		selectRoomScreen.SetActive(false);
		backdropOverlay.SetActive(false);
		mainScreen.SetActive(false);
		findingMatchingScreen.SetActive(true);

		findingMatch = true ;
		callOnce = false;

		// Only the layout for the current player count is shown, and its slot 0 gets the local
		// picture and name.
		if(_gameManager.IsVs2()) {
			versus4Object.SetActive(false);
			versus3Object.SetActive(false);
				versus2Object.SetActive(true);

				playerProfilePicVs2[0].sprite2D = profilePicture.sprite2D;

				playerNamesv2[0].text = _gameManager.Name;
		} else if (_gameManager.IsVs3()) {
			versus3Object.SetActive(true);
				versus4Object.SetActive(false);
				versus2Object.SetActive(false);

				playerProfilePicVs3[0].sprite2D = profilePicture.sprite2D;

				playerNamesv3[0].text = _gameManager.Name;
		} else {
				versus2Object.SetActive(false);
				versus4Object.SetActive(true);
				versus3Object.SetActive(false);

				playerProfilePicVs4[0].sprite2D = profilePicture.sprite2D;

				playerNamesv4[0].text = _gameManager.Name;
		}
	}

	/// <summary>
	/// Leaves matchmaking for the board; the leave dialog is closed too, in case it was open when
	/// the match started.
	/// </summary>
	public void OnlineMultiplayerMatch () {
		CurrentScreen = Screen.Game;
		leaveMMScreen.SetActive(false);
		findingMatchingScreen.SetActive(false);
		Debug.Log("Online MultiplayerMatch worked :" + leaveMMScreen.activeInHierarchy);
		gameScreen.SetActive(true);
	}

	public void PrivateMultiplayerMatch () {
		CurrentScreen = Screen.Game;
		_sound.PlayBGMusic();
		mainScreen.SetActive(false);
		privateCreateRoomScreen.SetActive(false);
		backdropOverlay.SetActive(false);
		waitingForFriendScreen.SetActive(false);
		gameScreen.SetActive(true);
	}

	public void AllPlayerFounds () {
		// Stops the timer updates, so the 15 s and 20 s fallbacks can no longer fire, and swaps
		// the clock for a setup message.
		findingMatch = false;
		timerObject.SetActive(false);
		matchmakingStatus.text = "SETTING UP BOARD";
	}

	public void TurnOffIndicators() {
		PieceManager[] _pieces = new PieceManager[4];
		// Takes the piece set of the colour whose turn it is; any turn that is not blue, red or
		// green is treated as yellow. The loop below expects at least four pieces in that set.
		if (_gameManager.IsBlueTurn()) {
			_pieces = _board.bluePieces;
		} else if (_gameManager.IsRedTurn()) {
			_pieces = _board.redPieces;
		} else if (_gameManager.IsGreenTurn()) {
			_pieces = _board.greenPieces;
		} else {
			_pieces = _board.yellowPieces;
		}

		for (int i = 0 ; i < 4 ; i++) {
			_pieces[i].PiecePlayed();
		}

		// specialWait keeps the reason message on screen for one call: the first call only clears
		// the flag, and the next one hides the message.
		if (_gameManager.specialWait) {
			_gameManager.specialWait = false;
		} else {
			_gameManager.reasonObject.SetActive(false);
		}
	}

	public void PostFacebookLogin(string FBID, string FBName) {

		// Downloads the player's own Facebook picture into the menu profile image.
		_gameManager._fb.TriggerDownloadPicture(profilePicture);
	}

	public void PostGuestLogin (int index) {
		CurrentScreen = Screen.Menu;
		profileScreen.SetActive(false);

		// The saved photo index selects the built-in avatar, after which the menu is shown and the
		// game manager is told the login succeeded.
		profilePicture.sprite2D = pSH.availableProfileSprites[index];
		mainScreen.SetActive(true);

		_gameManager.OnSuccessfulLogin();
	}

	/// <summary>
	/// Hides login and profile and shows the loading panel; StopFetchingData is its counterpart and
	/// opens the menu once data has arrived.
	/// </summary>
	public void StartFetchingData() {
		loginScreen.SetActive(false);
		profileScreen.SetActive(false);
		fetchingDataScreen.SetActive(true);
	}

	public void StopFetchingData () {
		CurrentScreen = Screen.Menu;
		fetchingDataScreen.SetActive(false);
		mainScreen.SetActive(true);

		_gameManager.OnSuccessfulLogin();
	}

	public void OnGuestLogin() {
		// Opens the profile panel to set up a guest; on this path Escape does nothing until edit
		// mode is set.
		CurrentScreen = Screen.Profile;
		_sound.ButtonClick();
		mainScreen.SetActive(false);
		loginScreen.SetActive(false);
		profileScreen.SetActive(true);
	}

	public void OnSelectTeamColor() {
    	CurrentScreen = Screen.SelectTeam;
    	_sound.ButtonClick();
    	StartCoroutine(ExitScreenAnimation(versus_Screen));
    	StartCoroutine(EnterScreenAnimation(selectTeamScreen));
    }

    /// <summary>
    /// Moves an opponent from slot oldindex to slot newindex in the active layout: the name and
    /// picture are copied, the target's placeholder is hidden, and the old slot is reset to "?"
    /// with its placeholder shown. For example, (2, 1) with three players moves the third slot's
    /// player into the second.
    /// </summary>
    public void MoveUpPlayer (int oldindex, int newindex) {
		UI2DSprite sourceSprite = null;
		UILabel sourceLabel = null;
		GameObject searchObj = null;
		UI2DSprite dstSprite = null;
    	UILabel dstLabel = null;
    	GameObject dstSearchObj = null;
    	try {
			if (_gameManager.IsVs2()) {
		    	sourceSprite = playerProfilePicVs2[oldindex];
		    	sourceLabel = playerNamesv2[oldindex];
		    	searchObj = searchingv2[oldindex];
	
		    	dstSprite = playerProfilePicVs2[newindex];
		    	dstLabel = playerNamesv2[newindex];
		    	dstSearchObj = searchingv2[newindex];
			} else if (_gameManager.IsVs3()) {
				sourceSprite = playerProfilePicVs3[oldindex];
		    	sourceLabel = playerNamesv3[oldindex];
		    	searchObj = searchingv3[oldindex];
	
		    	dstSprite = playerProfilePicVs3[newindex];
		    	dstLabel = playerNamesv3[newindex];
		    	dstSearchObj = searchingv3[newindex];
			} else {
				sourceSprite = playerProfilePicVs4[oldindex];
		    	sourceLabel = playerNamesv4[oldindex];
		    	searchObj = searchingv4[oldindex];
	
		    	dstSprite = playerProfilePicVs4[newindex];
		    	dstLabel = playerNamesv4[newindex];
		    	dstSearchObj = searchingv4[newindex];
			}
    	} 
    	catch (System.Exception){}



    	if (sourceSprite == null) {
    		return;
    	}

    	// A hidden source picture means that slot holds no player, so there is nothing to move.
    	if (!sourceSprite.gameObject.activeInHierarchy) {
    		return;
    	}

    	Debug.Log("Opponent Photo :" + sourceSprite.sprite2D + " oldindex :" + oldindex + "; newindex :" + newindex);
    	
    	dstLabel.text = sourceLabel.text;

    	Debug.Log("Name of the object : " + (dstSprite.transform.parent.gameObject.name) + " and is active : " + (dstSprite.gameObject.activeInHierarchy));
    	dstSprite.sprite2D = sourceSprite.sprite2D;
    	dstSprite.gameObject.SetActive(true);
    	Debug.Log("2 Name of the object : " + (dstSprite.transform.parent.gameObject.name) + " and is active : " + (dstSprite.gameObject.activeInHierarchy));

    	dstSearchObj.SetActive(false);

    	sourceLabel.text = "?";
    	sourceSprite.gameObject.SetActive(false);
    	
    	searchObj.SetActive(true);
    }

    /// <summary>
    /// Clears one slot of the active layout back to a "?" name with the searching placeholder, as
    /// when a found player leaves.
    /// </summary>
    public void RemoveFromFindingMatch (int index) {
    	UI2DSprite sprite = null;
    	UILabel label = null;
    	GameObject searchObj = null;

    	if (_gameManager.IsVs2()) {
	    	sprite = playerProfilePicVs2[index];
	    	label = playerNamesv2[index];
	    	searchObj = searchingv2[index];
    	} else if (_gameManager.IsVs3()) {
    		sprite = playerProfilePicVs3[index];
	    	label = playerNamesv3[index];
	    	searchObj = searchingv3[index];
    	} else {
    		sprite = playerProfilePicVs4[index];
	    	label = playerNamesv4[index];
	    	searchObj = searchingv4[index];
    	}
		Debug.Log("its being turned off : " + sprite.transform.parent.gameObject.name);
    	label.text = "?";
    	sprite.gameObject.SetActive(false);
    	
    	searchObj.SetActive(true);
    }

    /// <summary>
    /// index is the matchmaking slot, while playerIndex is the board profile holder worked out from
    /// the player tag. The picture comes either from the built-in avatars for guests or from a
    /// download for other modes.
    /// </summary>
    public void LoadOpponentProfile (int index, string mode, string fbid, string name, int photoID, int level ,GameRules.OnlinePlayerTag player) {
    	UI2DSprite sprite = null;
    	UILabel label = null;
    	GameObject searchObj = null;

    	if (_gameManager.IsVs2()) {
	    	sprite = playerProfilePicVs2[index];
	    	label = playerNamesv2[index];
	    	searchObj = searchingv2[index];
    	} else if (_gameManager.IsVs3()) {
    		sprite = playerProfilePicVs3[index];
	    	label = playerNamesv3[index];
	    	searchObj = searchingv3[index];
    	} else {
    		sprite = playerProfilePicVs4[index];
	    	label = playerNamesv4[index];
	    	searchObj = searchingv4[index];
    	}

    	int playerIndex = 0;

    	// Player1 maps to holder 0, Player3 to 2 and any later tag to 3. With two players, Player2
    	// takes holder 2, the opposite side of the board; otherwise it takes 1.
    	if (player == GameRules.OnlinePlayerTag.Player1) {
    		playerIndex = 0;
    	} else if (player == GameRules.OnlinePlayerTag.Player2) {
    		if (_gameManager.IsVs2()) {
				playerIndex = 2;
    		} else {
    			playerIndex = 1;
    		}
    	} else if (player == GameRules.OnlinePlayerTag.Player3) {
    		playerIndex = 2;
    	} else {
    		playerIndex = 3;
    	}

    		//changing the playerIndex and the sprite, so it displays correctly for the team always
    	if (_gameManager.IsVs3()) {
    		if (_gameManager.PlayerTeam == GameRules.Team.Blue) {
	    		if (player == GameRules.OnlinePlayerTag.Player1) {
	    			playerIndex = 0;
	    		} else if (player == GameRules.OnlinePlayerTag.Player2) {
	    			playerIndex = 1;
	    		} else if (player == GameRules.OnlinePlayerTag.Player3) {
	    			playerIndex = 2;
	    		} 
	    	} else if (_gameManager.PlayerTeam == GameRules.Team.Red) {
	    		if (player == GameRules.OnlinePlayerTag.Player1) {
	    			playerIndex = 1;
	    		} else if (player == GameRules.OnlinePlayerTag.Player2) {
	    			playerIndex = 2;
	    		} else if (player == GameRules.OnlinePlayerTag.Player3) {
	    			playerIndex = 3;
	    		}
	    	} else if (_gameManager.PlayerTeam == GameRules.Team.Green) {
	    		if (player == GameRules.OnlinePlayerTag.Player1) {
	    			playerIndex = 2;
	    		} else if (player == GameRules.OnlinePlayerTag.Player2) {
	    			playerIndex = 3;
	    		} else if (player == GameRules.OnlinePlayerTag.Player3) {
	    			playerIndex = 0;
	    		}
	    	} else if (_gameManager.PlayerTeam == GameRules.Team.Yellow) {
	    		if (player == GameRules.OnlinePlayerTag.Player1) {
	    			playerIndex = 3;
	    		} else if (player == GameRules.OnlinePlayerTag.Player2) {
	    			playerIndex = 0;
	    		} else if (player == GameRules.OnlinePlayerTag.Player3) {
	    			playerIndex = 1;
	    		}
	    	}
    	}

    	if (mode == "Guest") {
    		sprite.sprite2D = pSH.availableProfileSprites[photoID];
	    	sprite.gameObject.SetActive(true);
	    	_profile.playerDPs[playerIndex].sprite2D = sprite.sprite2D;
	    	searchObj.SetActive(false);
    	} else {
    		// For non-guest modes the picture arrives later; until the download succeeds the slot
    		// keeps its searching placeholder.
    		StartCoroutine(DownloadPicture(fbid,sprite,searchObj,playerIndex));
    	}
    	
    	_profile.playerNames[playerIndex].text = name;
    	// Level 0 hides the holder's level label; its text is still written below.
    	if (level == 0) {
    		_profile.playerLevels[playerIndex].gameObject.SetActive(false);
    	}
    	_profile.playerLevels[playerIndex].text = "LEVEL " + level;
    	label.text = name;
    }

    /// <summary>
    /// Names come from the board holders through ReturnPlayerName. Four players list three places;
    /// three players list two and hide the third line; two players put the winner on the middle
    /// line and hide the other two.
    /// </summary>
    public void LocalMultiplayerEnded (GameRules.Team first, GameRules.Team second, GameRules.Team third) {
    	CurrentScreen = Screen.End;

    	string dispString = string.Empty;

    	if (_gameManager.IsVs4()) {
			dispString = "1ST PLACE: " + ReturnPlayerName(first).ToUpper();
			localMultiplayerWinnerInfox1.text = dispString;

			dispString = "2ND PLACE: " + ReturnPlayerName(second).ToUpper();
			localMultiplayerWinnerInfox2.text = dispString;

			dispString = "3RD PLACE: " + ReturnPlayerName(third).ToUpper();
			localMultiplayerWinnerInfox3.text = dispString;
		} else if (_gameManager.IsVs3()) {
			dispString = "1ST PLACE: " + ReturnPlayerName(first).ToUpper();
			localMultiplayerWinnerInfox1.text = dispString;

			dispString = "2ND PLACE: " + ReturnPlayerName(second).ToUpper();
			localMultiplayerWinnerInfox2.text = dispString;

			localMultiplayerWinnerInfox3.gameObject.SetActive(false);
		} else {
			dispString = "WINNER: " + ReturnPlayerName(first).ToUpper();
			localMultiplayerWinnerInfox2.text = dispString;

			localMultiplayerWinnerInfox1.gameObject.SetActive(false);
			localMultiplayerWinnerInfox3.gameObject.SetActive(false);
		}
    	backdropOverlay2.SetActive(true);
    	localMultiplayerEndScreen.SetActive(true);
    }

    string ReturnPlayerName (GameRules.Team team) {
		// Maps a team to its holder index: Blue 0, Red 1, Green 2, and any other team 3.
		int index = 0;

		if (team == GameRules.Team.Blue) {
			index = 0;
		} else if (team == GameRules.Team.Red) {
			index = 1;
		} else if (team == GameRules.Team.Green) {
			index = 2;
		} else {
			index = 3;
		}

		return _profile.playerNames[index].text;
	}

    public void SelectRoom () {
    	CurrentScreen = Screen.SelectRoom;
    	_sound.ButtonClick();
    	StartCoroutine(ExitScreenAnimation(versus_Screen));
    	StartCoroutine(EnterScreenAnimation(selectRoomScreen));
    }

    /// <summary>
    /// Unlike LoadOpponentProfile, index is used directly as the holder index, and the picture
    /// always comes from the built-in avatars, never from a download.
    /// </summary>
    public void LoadProfilesIntoHolders (int index, string mode, string fbid, string name, int photoID, int level) {
    	_profile.playerNames[index].text = name;
    	if (level == 0) {
    		_profile.playerLevels[index].gameObject.SetActive(false);
    	}
    	_profile.playerLevels[index].text = "LEVEL " + level;
    	_profile.playerDPs[index].sprite2D = pSH.availableProfileSprites[photoID];
    }

    IEnumerator DownloadPicture (string fbid, UI2DSprite profilePhotoLocation , GameObject searchObj, int index) {
    	// Requests a 300x300 profile picture for the given id from the Facebook Graph API.
    	string url = "https://graph.facebook.com/" + fbid + "/picture?width=300&height=300";
    	WWW www = new WWW(url);
    	yield return www;
    	if (www.error == null) {
    		Texture2D texture;
	        texture = www.texture;
	        // The sprite covers the whole texture with its pivot at the bottom-left corner, and it
	        // is copied into the board holder as well.
	        profilePhotoLocation.sprite2D = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0,0));

	        profilePhotoLocation.gameObject.SetActive(true);

	        _profile.playerDPs[index].sprite2D = profilePhotoLocation.sprite2D;

	        searchObj.SetActive(false);
    	} else {
    		// On failure the error is only logged; the slot keeps its placeholder, and the holder
    		// picture is left unchanged.
    		Debug.Log("www : " + www.error);
    		Debug.Log("Failed loading image");
    	}
    }

    public void LoadLocalProfile () {
		int playerIndex = 0;

		// Uses the same tag-to-holder mapping as the first step of LoadOpponentProfile, without
		// the three-player team rotation.
		if (_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player1) {
    		playerIndex = 0;
    	} else if (_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player2) {
    		if (_gameManager.IsVs2()) {
				playerIndex = 2;
    		} else {
    			playerIndex = 1;
    		}
    	} else if (_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player3) {
    		playerIndex = 2;	
    	} else {
    		playerIndex = 3;
    	}

    	_profile.playerDPs[playerIndex].sprite2D = profilePicture.sprite2D;
    	_profile.playerNames[playerIndex].text = _gameManager.Name;
    	_profile.playerLevels[playerIndex].text = "LEVEL " + _gameManager.Level;
    }

    public void OnDisconnected (string cause) {
		// Repeated disconnect reports are ignored while the panel is already showing, so it is not
		// animated in twice.
		if(disconnectScreen.activeInHierarchy) {
			return;
		}
    	CurrentScreen = Screen.Disconnect;
    	errorLabel.text = cause.ToUpper();
    	backdropOverlay2.SetActive(true);
    	StartCoroutine(EnterScreenAnimation(disconnectScreen));
    }

    public void OnRoomJoinFailed() {
    	// The join or waiting panel is hidden at once and the failure panel is animated in;
    	// accepting it returns to the private room menu.
    	CurrentScreen = Screen.PrivateRoomFailed;
    	privateJoinRoomScreen.SetActive(false);
    	waitingForFriendScreen.SetActive(false);
    	StartCoroutine(EnterScreenAnimation(roomFailedScreen));
    }

    public void AcceptRoomFailed () {
    	CurrentScreen = Screen.PrivateRoom;
    	_sound.ButtonClick();
    	StartCoroutine(ExitScreenAnimation(roomFailedScreen));
    	StartCoroutine(EnterScreenAnimation(privateRoomScreen));
    }

    public void OnSettingsClick() {
    	// Settings open and close through SettingsAnimation instead of the shared scale tween, so
    	// isScaling is never taken here.
    	CurrentScreen = Screen.Settings;
    	ToggleTitleAnimation(false);
    	_sound.ButtonClick();
    	backdropOverlay.SetActive(true);
    	settingsScreen.SetActive(true);
    	settingsAnim.CallSettingsAnimation();
    }

    void BackFromSettings () {
    	CurrentScreen = Screen.Menu;
    	settingsAnim.CloseSettingsAnimation();
    	backdropOverlay.SetActive(false);
    }

    /// <summary>
    /// Builds a mailto URI whose address, subject and body are each escaped, with the player's name
    /// in the body.
    /// </summary>
    public void SendSupportMail () {
    	_sound.ButtonClick();
		string email = MyEscapeURL("support@studio.example");
	    string subject = MyEscapeURL("Ludo Stars Support");
	    string body = MyEscapeURL("Hi,\n Player name: " + _gameManager.Name);
	    string url = "mailto:" + email + "?subject=" + subject + "&body=" + body;
	    Application.OpenURL(url);
    }

	private string MyEscapeURL (string url) {
	    return WWW.EscapeURL(url).Replace("+","%20");
	}

    public void OpenPrivacyPolicy () {
		_sound.ButtonClick();
		string url = 
			"http://studio.example/privacy-policy/";
		Application.OpenURL(url);
	}

    public void OnRewardVideo () {
    	// Asks the ad helper to play the video, then waits for it to start before granting
    	// anything.
    	AdHelper.instance.ShowRewardVideo();
    	StartCoroutine(LookForRewardAdSuccess());
    }

    IEnumerator LookForRewardAdSuccess () {
    	// Polls every 0.1 s until the ad helper reports that the ad is showing.
    	while (!AdHelper.instance.isShowing) {
    		yield return new WaitForSeconds(0.1f);
    	}

    	// The reward is granted only when showing did not end in failure; isShowing is then
    	// cleared, so the next video must set it again before this wait ends.
    	if (AdHelper.instance.isShowing && !AdHelper.instance.adFailed) {
    		CurrentScreen = Screen.Reward;
    		ToggleTitleAnimation(false);
    		_gameManager._stats.VideoReward();
    		backdropOverlay.SetActive(true);
    		AdHelper.instance.isShowing = false;
    		rewardScreen.SetActive(true);
    	}
    	
    }

    public void OnRewardClose() {
    	CurrentScreen = Screen.Menu;
    	backdropOverlay.SetActive(false);
    	rewardScreen.SetActive(false);
    	ToggleTitleAnimation(true);
    }

    public void OnFacebookLike () {
    	// With no connection, settings is hidden at once and the no-internet dialog opens; backing
    	// out of it lands on the menu, not on settings.
    	if (Application.internetReachability != NetworkReachability.NotReachable) {
			Application.OpenURL("https://www.facebook.com/ExampleGamesPage/");
		} else {
			settingsScreen.SetActive(false);
			NoInternetFound();
		}
    }

    public void RateOurApp () {
    	if (Application.internetReachability != NetworkReachability.NotReachable) {
    		Application.OpenURL("https://play.google.com/store/apps/details?id=parcheesi.live.star&hl=en");
		} else {
			settingsScreen.SetActive(false);

			NoInternetFound();
		}
    }

    public void MoreGames () {
    	if (Application.internetReachability != NetworkReachability.NotReachable) {
    		Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID&hl=en");
		} else {
			settingsScreen.SetActive(false);
			NoInternetFound();
		}
    }

    //chat
    public void PullUpChatWindow () {
    	CurrentScreen = Screen.ChatScreen;
    	// The chat handler is told the local team before opening; the window starts 500 units
    	// below and tweens to the origin over 0.13 s.
    	_csh.SetPlayerTeam(_gameManager.PlayerTeam);
    	chatUI.transform.localPosition = new Vector3(0f,-500f,0f);
		chatUI.SetActive(true);

		PositionTweenProperty positionProperty = new PositionTweenProperty(vectZero, false, false);
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty(positionProperty);
		GoTween tween = new GoTween(chatUI.transform,animTimer,config);
		Go.addTween(tween);
    }

    public void PullDownChatWindow () {
    	CurrentScreen = Screen.Game;
    	StartCoroutine(PullDown());
    }

    /// <summary>
    /// The window is deactivated only after the 0.13 s slide down has run.
    /// </summary>
    IEnumerator PullDown () {
		PositionTweenProperty positionProperty = new PositionTweenProperty(new Vector3(0f,-500f,0f), false, false);
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty(positionProperty);
		GoTween tween = new GoTween(chatUI.transform,animTimer,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(animTimer);

		chatUI.SetActive(false);
    }

    public void DisplayChat (string value, int teamIndex) {
    	StartCoroutine(DisplayChatAnimation(value, teamIndex));
    	// The bubble is always shown locally, and it is sent to the other players only when
    	// teamIndex (0 Blue, 1 Red, 2 Green, 3 Yellow) is the local team.
    	if (teamIndex == 0 && _gameManager.PlayerTeam == GameRules.Team.Blue || 
			teamIndex == 1 && _gameManager.PlayerTeam == GameRules.Team.Red || 
			teamIndex == 2 && _gameManager.PlayerTeam == GameRules.Team.Green || 
			teamIndex == 3 && _gameManager.PlayerTeam == GameRules.Team.Yellow) {
    		_gameManager._photon.photonView.RPC("SendChatMessage",PhotonTargets.Others,value,teamIndex);
    	}
    }

    public void DisplayEmoticon (int index, int teamIndex) {
    	StartCoroutine(DisplayEmoticonAnimation(index,teamIndex));
    	if (teamIndex == 0 && _gameManager.PlayerTeam == GameRules.Team.Blue || 
			teamIndex == 1 && _gameManager.PlayerTeam == GameRules.Team.Red || 
			teamIndex == 2 && _gameManager.PlayerTeam == GameRules.Team.Green || 
			teamIndex == 3 && _gameManager.PlayerTeam == GameRules.Team.Yellow) {
    		_gameManager._photon.photonView.RPC("SendEmoticonMessage",PhotonTargets.Others,index, teamIndex);
    	}
    }

    /// <summary>
    /// The Oppn variants only display and never send, so a message received from another player is
    /// not sent back out.
    /// </summary>
    public void DisplayChatOppn (string value, int teamIndex) {
    	StartCoroutine(DisplayChatAnimation(value, teamIndex));
    }

    public void DisplayEmoticonOppn (int index, int teamIndex) {
    	StartCoroutine(DisplayEmoticonAnimation(index,teamIndex));
    }

	/// <summary>
	/// One bubble or emoticon animates at a time. Waiting coroutines poll every 0.1 s, so which one
	/// runs next after the lock is released is not guaranteed to follow call order.
	/// </summary>
	bool isChatAnimating = false;
    /// <summary>
    /// The emoticon grows to 1.2 over 0.13 s and settles to 1, stays for 2 s from the start of that
    /// settle, then shrinks to zero over 0.13 s, about 2.26 s in all.
    /// </summary>
    IEnumerator DisplayEmoticonAnimation (int index, int teamIndex) {
    	while (isChatAnimating) {
    		yield return new WaitForSeconds(0.1f);
    	}
    	isChatAnimating = true;
    	chatEmoticonsValues[teamIndex].sprite2D = _csh.chatEmoticons[index];
    	Transform emoticonTrans = chatEmoticonsValues[teamIndex].transform.parent;
    	emoticonTrans.gameObject.SetActive(true);
    	ScaleTweenProperty scaleProperty = new ScaleTweenProperty(new Vector3(1.2f,1.2f,1f), false);
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty(scaleProperty);
		GoTween tween = new GoTween(emoticonTrans,animTimer,config);
		Go.addTween(tween);

    	yield return new WaitForSeconds(animTimer);

    	scaleProperty = new ScaleTweenProperty(new Vector3(1f,1f,1f), false);
		config = new GoTweenConfig();
		config.addTweenProperty(scaleProperty);
		tween = new GoTween(emoticonTrans,animTimer,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(2f);

		scaleProperty = new ScaleTweenProperty(vectZero, false);
		config = new GoTweenConfig();
		config.addTweenProperty(scaleProperty);
		tween = new GoTween(emoticonTrans,animTimer,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(animTimer);

		emoticonTrans.gameObject.SetActive(false);
		isChatAnimating = false;
    }

    /// <summary>
    /// The bubble is placed at y -40 and scaled up over 0.13 s, bounces through y 5 and 0 (0.13 s
    /// and 0.065 s), drifts to y 40 over 1 s, then shrinks over 0.13 s, about 1.46 s in all. Each
    /// run ends at scale zero, so the next one grows from zero.
    /// </summary>
    IEnumerator DisplayChatAnimation (string value, int teamIndex) {
    	while (isChatAnimating) {
    		yield return new WaitForSeconds(0.1f);
    	}
    	isChatAnimating = true;
    	chatBoxValues[teamIndex].text = value;
    	chatBoxDisplays[teamIndex].localPosition = new Vector3(0f, -40f,0f);
    	chatBoxDisplays[teamIndex].gameObject.SetActive(true);
    	ScaleTweenProperty scaleProperty = new ScaleTweenProperty(new Vector3(1f,1f,1f), false);
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty(scaleProperty);
		GoTween tween = new GoTween(chatBoxDisplays[teamIndex],animTimer,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(animTimer);

		PositionTweenProperty positionProperty = new PositionTweenProperty(new Vector3(0f,5f,0f), false, true);
		config = new GoTweenConfig();
		config.addTweenProperty(positionProperty);
		tween = new GoTween(chatBoxDisplays[teamIndex],animTimer,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(animTimer);

		positionProperty = new PositionTweenProperty(vectZero, false, true);
		config = new GoTweenConfig();
		config.addTweenProperty(positionProperty);
		tween = new GoTween(chatBoxDisplays[teamIndex],animTimer/2,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(animTimer/2);

		positionProperty = new PositionTweenProperty(new Vector3(0f,40f,0f), false, true);
		config = new GoTweenConfig();
		config.addTweenProperty(positionProperty);
		tween = new GoTween(chatBoxDisplays[teamIndex],1f,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(1f);

		scaleProperty = new ScaleTweenProperty(vectZero, false);
		config = new GoTweenConfig();
		config.addTweenProperty(scaleProperty);
		tween = new GoTween(chatBoxDisplays[teamIndex],animTimer,config);
		Go.addTween(tween);

		yield return new WaitForSeconds(animTimer);

		chatBoxDisplays[teamIndex].gameObject.SetActive(false);
		isChatAnimating = false;
    }

    public void NotifyAppUpdate() {
			// The screen below is saved so that CloseUpdateApp can restore it.
			PreviousScreen = CurrentScreen;
			CurrentScreen = Screen.UpdateApp;
			ToggleTitleAnimation(false);
			StartCoroutine(EnterScreenAnimation(updateAppScreen));
			backdropOverlay.SetActive(true);
	}

	public void UpdateApp() {
		Application.OpenURL ("https://play.google.com/store/apps/details?id=ludo.star.king&hl=en");
	}

	public void CloseUpdateApp() {
		CurrentScreen = PreviousScreen;
		backdropOverlay.SetActive(false);
		StartCoroutine(ExitScreenAnimation(updateAppScreen));
	}

	//Notifications
	public void ScheduleCustom () {
		// All pending notifications are cancelled first, so each launch leaves one reminder set
		// for 24 hours later, under a random id below int.MaxValue.
		NotificationManager.CancelAll();

		var notificationParams = new NotificationParams
		{
			Id = Random.Range(0, int.MaxValue),
			Delay = System.TimeSpan.FromHours(24),
			Title = "Parchisi Live",
			Message = "Hey! Your friends are waiting for you on Parchisi Live",
			Ticker = "Ticker",
			Sound = true,
			Vibrate = true,
			Light = true,
			SmallIcon = NotificationIcon.Heart,
			SmallIconColor = new Color(0, .5f, 0),
			LargeIcon = "app_icon"
		};
		NotificationManager.SendCustom(notificationParams);
	}

	public void LoadIngameAd (string downloadPhotoURL) {
		StartCoroutine (LoadAd (downloadPhotoURL));
	}

	/// <summary>
	/// Downloads an image from the given address; on success it becomes the in-game ad picture, its
	/// parent is shown and the border animation starts.
	/// </summary>
	IEnumerator LoadAd (string adPhotoURL) {
		WWW www = new WWW(adPhotoURL);
		yield return www;
		if (www.error == null) {
			Texture2D tex = www.texture;
			ingameAppPhotoURL.sprite2D = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height), new Vector2(0,0));
			ingameAppPhotoURL.transform.parent.gameObject.SetActive(true);
			StartCoroutine (BorderAnimation());
		}else {
			Debug.Log("www : " + www.error);
			Debug.Log("Failed loading image");
		}
	}

	public UI2DSprite adBlueBorder;
	public UI2DSprite adGreenBorder;
	IEnumerator BorderAnimation () {
		// Runs for as long as the component runs: each step drains the blue border and fills the
		// green one by 0.01, about 100 steps per cycle, and each border wraps back when it reaches
		// its end value.
		while (true) {
			adBlueBorder.fillAmount -= .01f;
			adGreenBorder.fillAmount += .01f;
			if (adBlueBorder.fillAmount == 0f) {
				adBlueBorder.fillAmount = 1f;
			}
			if (adGreenBorder.fillAmount == 1f) {
				adGreenBorder.fillAmount = 0f;
			}
			yield return new WaitForSeconds(.01f);
		}
	}
}

}
