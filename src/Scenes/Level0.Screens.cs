// Level 0: the screens before a match (login, profile, menu, the match choices, private rooms) and the dialogs.
using UnityEngine;

namespace gartaren.eleven.ludo {
	public static partial class Level0 {
		static void MenuScreens () {
			// Login offers two buttons, each wired to a gm handler.
			Transform t = (sm.loginScreen = Screen ("LoginScreen")).transform;
			Button ("GuestButton", t, gm.OnGuestLogin);
			Button ("FacebookButton", t, gm.OnFacebookLogin);

			t = (sm.profileScreen = Screen ("ProfileScreen")).transform;
			// The profile photo starts on sprite 0, the same as box 0 of the game screen.
			gm.existingProfile = Sprite2D ("ProfilePhoto", t);
			gm.existingProfile.sprite2D = pSH.availableProfileSprites [0];
			Transform photos = Add<UIGrid> ("Photos", t).transform;
			// One photo is made per available sprite. Its index i ties the tap back to that
			// sprite, and an empty array leaves the grid empty.
			for (int i = 0; i < pSH.availableProfileSprites.Length; i++) {
				PlayerDPTemplateHandler photo = Add<PlayerDPTemplateHandler> ("Photo" + i, photos);
				photo.profileSettingsHandler = pSH;
				photo.index = i;
				photo.pictureSprite = photo.gameObject.AddComponent<UI2DSprite> ();
				photo.pictureSprite.sprite2D = pSH.availableProfileSprites [i];
				photo.templateObject = photo.gameObject;
				Button (photo.gameObject, photo.OnPhotoSelect);
			}
			pSH.nameInput = Input ("NameInput", t, "Guest");
			// gm.existingName is the name input's own label, not a copy, so typing into NameInput
			// changes what both fields show.
			gm.existingName = pSH.nameInput.label;
			Button ("ConfirmProfile", t, pSH.OnConfirm);

			t = (sm.mainScreen = Screen ("MenuScreen")).transform;
			// The title sits at y 300, and SideScrollAnimation is told to move the title object
			// itself.
			GameObject title = Obj ("Title", t, 0f, 300f);
			title.AddComponent<SideScrollAnimation> ().go = title;
			sm.profilePicture = Sprite2D ("Photo", t);
			sm.nameLabel = Label ("Name", t, string.Empty);
			sm.levelLabel = Label ("Level", t, string.Empty);
			sm.goldLabel = Label ("Gold", t, string.Empty);
			// CoinAnim starts hidden.
			sm.coinAnim = Sprite2D ("CoinAnim", t, false).gameObject;
			Button ("EditProfile", t, gm.OnProfileEdit);
			Button ("SinglePlayer", t, gm.StartSingleplayer);
			Button ("Online", t, gm.StartOnlineMultiplayer);
			Button ("PassAndPlay", t, gm.StartLocalMultiplayer);
			Button ("PlayWithFriends", t, gm.StartPrivateRoom);
			Button ("Settings", t, sm.OnSettingsClick);
			Button ("Share", t, fb.Share);
			// The VideoReward button holds the Coin, WatchVideo and WatchVideoIdle children, so
			// hiding the button hides them too.
			sm.showVideoRewardButton = Button ("VideoReward", t, sm.OnRewardVideo);
			sm.coinSprite = Sprite2D ("Coin", sm.showVideoRewardButton.transform);
			sm.watchVideo = Label ("WatchVideo", sm.showVideoRewardButton.transform, "WATCH VIDEO").gameObject;
			sm.watchVideoSprite = Sprite2D ("WatchVideoIdle", sm.showVideoRewardButton.transform).gameObject;
			// The ad group starts hidden. AdPhoto is a button whose sprite is kept.
			Transform ad = Obj ("Ad", t, false).transform;
			sm.ingameAppPhotoURL = Button ("AdPhoto", ad, gm.CrossAppAd).GetComponent<UI2DSprite> ();
			sm.adBlueBorder = Sprite2D ("AdBlueBorder", ad);
			sm.adGreenBorder = Sprite2D ("AdGreenBorder", ad);
			// A fillAmount of 0 makes the green border start with nothing drawn.
			sm.adGreenBorder.fillAmount = 0f;

			// Against the computer and online: 2, 3 or 4 players, then play (the label says PLAY or CREATE).
			t = (sm.versus_Screen = Screen ("VersusScreen")).transform;
			// These call the same lmsh handlers as the pass-and-play screen's Players2 to
			// Players4.
			Button ("Versus2", t, lmsh.On2PlayerMatch);
			Button ("Versus3", t, lmsh.On3PlayerMatch);
			Button ("Versus4", t, lmsh.On4PlayerMatch);
			// The label stored is the child of VersusPlay, not the button.
			sm.versusButtonString = Label ("Label", Button ("VersusPlay", t, gm.VersusSelected).transform, "PLAY");
			// Back passes 0 here, while the pass-and-play screen's back passes 1.
			Button ("VersusBack", t, () => sm.OnBackFromSelectVs (0));

			PassAndPlayScreen ();

			t = (sm.selectTeamScreen = Screen ("SelectTeamScreen")).transform;
			// Team i is tinted regionColors[i] and calls TeamSelected(i). The index order is Blue
			// 0, Red 1, Green 2, Yellow 3, the same order as the regions.
			Button ("TeamBlue", t, () => gm.TeamSelected (0)).GetComponent<UI2DSprite> ().color = regionColors [0];
			Button ("TeamRed", t, () => gm.TeamSelected (1)).GetComponent<UI2DSprite> ().color = regionColors [1];
			Button ("TeamGreen", t, () => gm.TeamSelected (2)).GetComponent<UI2DSprite> ().color = regionColors [2];
			Button ("TeamYellow", t, () => gm.TeamSelected (3)).GetComponent<UI2DSprite> ().color = regionColors [3];
			Button ("TeamBack", t, sm.OnBackFromSelectTeam);

			t = (sm.selectRoomScreen = Screen ("SelectRoomScreen")).transform;
			Button ("RoomButton", t, gm.RoomSelected);

			t = (sm.privateRoomScreen = Screen ("PrivateRoomScreen")).transform;
			Button ("CreateRoom", t, gm.OnCreatePrivateRoom);
			Button ("JoinRoom", t, gm.OnJoinPrivateRoom);

			t = (sm.privateJoinRoomScreen = Screen ("PrivateJoinRoomScreen")).transform;
			// Only the input's label is kept, and it starts as ROOM CODE.
			sm.joinRoomString = Input ("RoomCode", t, "ROOM CODE").label;
			Button ("JoinButton", t, gm.JoinPrivateRoom);

			t = (sm.privateCreateRoomScreen = Screen ("PrivateCreateRoomScreen")).transform;
			// The room code label starts empty.
			sm.privateRoomCode = Label ("RoomCodeLabel", t, string.Empty);
			Button ("ShareCode", t, gm.ShareCode);
			Button ("StartRoom", t, sm.CreateTheRoom);

			t = (sm.waitingForFriendScreen = Screen ("WaitingForFriendScreen")).transform;
			sm.waitingLabel = Label ("Waiting", t, "WAITING FOR FRIENDS TO JOIN");
			Button ("CancelWaiting", t, sm.OnNavigateToMenu);

			t = (sm.roomFailedScreen = Screen ("RoomFailedScreen")).transform;
			Label ("Message", t, "ROOM NOT FOUND");
			Button ("RoomFailedOk", t, sm.AcceptRoomFailed);

			// FetchingDataScreen starts hidden, unlike the screens above it.
			t = (sm.fetchingDataScreen = Screen ("FetchingDataScreen", false)).transform;
			Label ("Message", t, "FETCHING DATA");
		}

		// Pass-and-play: 2, 3 or 4 players, the two seatings for 2 and for 3, the names, play.
		static void PassAndPlayScreen () {
			Transform t = (sm.versus_localsingleplayerScreen = Screen ("PassAndPlayScreen")).transform;
			lmsh.versus2Players = Button ("Players2", t, lmsh.On2PlayerMatch).GetComponent<UI2DSprite> ();
			lmsh.versus3Players = Button ("Players3", t, lmsh.On3PlayerMatch).GetComponent<UI2DSprite> ();
			lmsh.versus4Players = Button ("Players4", t, lmsh.On4PlayerMatch).GetComponent<UI2DSprite> ();
			// Player-count buttons are white when chosen and the disabled colour otherwise. Seat
			// boxes are regionColors[2] when chosen and white otherwise.
			lmsh.selectedColor = Color.white;
			lmsh.unselectedColor = disabled;
			lmsh.selectedColorBox = regionColors [2];
			lmsh.unselectedColorBox = Color.white;
			lmsh.disabledColor = disabled;

			// 2 or 4 players: seat 1 is blue and green, seat 2 red and yellow; the name boxes in the order blue, green, red, yellow.
			Transform set = (lmsh.TwoOrFourSelect = Obj ("TwoOrFourSelect", t)).transform;
			UIButton seat1 = Button ("Seat1", set, lmsh.OnSet1Select), seat2 = Button ("Seat2", set, lmsh.OnSet2Select);
			// The colliders are kept in seat order, so index 0 is Seat1 and index 1 is Seat2.
			lmsh.selectSetColliders = new BoxCollider[] { seat1.GetComponent<BoxCollider> (), seat2.GetComponent<BoxCollider> () };
			lmsh.versus2_Set1Border = seat1.GetComponent<UI2DSprite> ();
			lmsh.versus2_Set2Border = seat2.GetComponent<UI2DSprite> ();
			// Both seats reuse the child names Tick, CheckBox, CheckBox1 and CheckBox2. Host's
			// Find matches the end of a path, so Seat2/Tick picks out one seat, while a bare Tick
			// keeps the first visible match.
			lmsh.versus2_Set1Tick = Sprite2D ("Tick", seat1.transform);
			lmsh.versus2_Set2Tick = Sprite2D ("Tick", seat2.transform);
			lmsh.versus24checkBox1 = Sprite2D ("CheckBox", seat1.transform);
			lmsh.versus24checkBox2 = Sprite2D ("CheckBox", seat2.transform);
			lmsh.versus2_Set1CheckBox1 = Sprite2D ("CheckBox1", seat1.transform);
			lmsh.versus2_Set1CheckBox2 = Sprite2D ("CheckBox2", seat1.transform);
			lmsh.versus2_Set2CheckBox1 = Sprite2D ("CheckBox1", seat2.transform);
			lmsh.versus2_Set2CheckBox2 = Sprite2D ("CheckBox2", seat2.transform);
			lmsh.versus2_Set1Color1 = Sprite2D ("Blue", seat1.transform);
			lmsh.versus2_Set1Color2 = Sprite2D ("Green", seat1.transform);
			lmsh.versus2_Set2Color1 = Sprite2D ("Red", seat2.transform);
			lmsh.versus2_Set2Color2 = Sprite2D ("Yellow", seat2.transform);
			// The default names are Player1 to Player4, in the order blue, green, red, yellow.
			lmsh.blueInput = Input ("BlueName", set, "Player1");
			lmsh.greenInput = Input ("GreenName", set, "Player2");
			lmsh.redInput = Input ("RedName", set, "Player3");
			lmsh.yellowInput = Input ("YellowName", set, "Player4");
			lmsh.blueTeamName = lmsh.blueInput.label;
			lmsh.greenTeamName = lmsh.greenInput.label;
			lmsh.redTeamName = lmsh.redInput.label;
			lmsh.yellowTeamName = lmsh.yellowInput.label;
			// The name sprites are kept in the same order as the inputs.
			lmsh.playerNameSprites = new UI2DSprite[] { lmsh.blueInput.GetComponent<UI2DSprite> (), lmsh.greenInput.GetComponent<UI2DSprite> (),
				lmsh.redInput.GetComponent<UI2DSprite> (), lmsh.yellowInput.GetComponent<UI2DSprite> () };

			// 3 players: seat 1 is blue, red and green, seat 2 red, green and yellow.
			set = (lmsh.ThreeSelect = Obj ("ThreeSelect", t, false)).transform;
			seat1 = Button ("Seat1_3", set, lmsh.OnSet1_3Select);
			seat2 = Button ("Seat2_3", set, lmsh.OnSet2_3Select);
			lmsh.versus3_Set1Border = seat1.GetComponent<UI2DSprite> ();
			lmsh.versus3_Set2Border = seat2.GetComponent<UI2DSprite> ();
			lmsh.versus3_Set1Tick = Sprite2D ("Tick", seat1.transform);
			lmsh.versus3_Set2Tick = Sprite2D ("Tick", seat2.transform);
			lmsh.versus3checkBox1 = Sprite2D ("CheckBox", seat1.transform);
			lmsh.versus3checkBox2 = Sprite2D ("CheckBox", seat2.transform);
			lmsh.versus3_Set1Color1 = Sprite2D ("Blue", seat1.transform);
			lmsh.versus3_Set1Color2 = Sprite2D ("Red", seat1.transform);
			lmsh.versus3_Set1Color3 = Sprite2D ("Green", seat1.transform);
			lmsh.versus3_Set2Color1 = Sprite2D ("Red", seat2.transform);
			lmsh.versus3_Set2Color2 = Sprite2D ("Green", seat2.transform);
			lmsh.versus3_Set2Color3 = Sprite2D ("Yellow", seat2.transform);
			// Indices 0 to 2 belong to seat 1 (blue, red, green), and 3 to 5 belong to seat 2
			// (red, green, yellow).
			string[] names = { "Seat1Blue", "Seat1Red", "Seat1Green", "Seat2Red", "Seat2Green", "Seat2Yellow" };
			lmsh.select3Inputs = new UIInput[6];
			lmsh.select3PlayerNames = new UILabel[6];
			lmsh.playerNameSpritesx3 = new UI2DSprite[6];
			for (int i = 0; i < 6; i++) {
				// The defaults come from i % 3 + 1, so i from 0 to 5 gives Player1, 2, 3, 1, 2, 3.
				lmsh.select3Inputs [i] = Input (names [i], set, "Player" + (i % 3 + 1));
				lmsh.select3PlayerNames [i] = lmsh.select3Inputs [i].label;
				lmsh.playerNameSpritesx3 [i] = lmsh.select3Inputs [i].GetComponent<UI2DSprite> ();
			}

			// PlayLocal serves both seating sets.
			Button ("PlayLocal", t, lmsh.OnPlay);
			Button ("PassAndPlayBack", t, () => sm.OnBackFromSelectVs (1));
		}

		static void DialogScreens () {
			Transform t = (sm.pauseLocalScreen = Screen ("PauseScreen")).transform;
			Button ("Resume", t, sm.OnHidePauseDialog);
			Button ("ResetBoard", t, sm.OnResetGame);
			Button ("QuitGame", t, sm.OnNavigateToMenu);

			t = (sm.pauseOnlineScreen = Screen ("PauseOnlineScreen")).transform;
			// Continue and Resume hide the same pause dialog, but only the local pause screen
			// offers a reset.
			Button ("Continue", t, sm.OnHidePauseDialog);
			Button ("Abandon", t, sm.AbandonGame);

			t = (sm.resettingBoardScreen = Screen ("ResettingBoardScreen")).transform;
			Label ("Message", t, "RESETTING BOARD");

			t = (sm.gameOverScreen = Screen ("GameOverScreen")).transform;
			// The crown object is made first, and CrownAnimation is added to it.
			sm.crownObject = Obj ("Crown", t);
			sm.crownAnim = sm.crownObject.AddComponent<CrownAnimation> ();
			sm.congrats = Label ("Congrats", t, "CONGRATULATIONS");
			sm.coinsWon = Label ("CoinsWon", t, string.Empty);
			sm.winsLabel = Label ("Wins", t, string.Empty);
			sm.lossesLabel = Label ("Losses", t, string.Empty);
			Button ("EndMenu", t, sm.OnNavigateToMenu);

			t = (sm.lostGameScreen = Screen ("LostGameScreen")).transform;
			Label ("Message", t, "YOU LOST");
			sm.winsx2Label = Label ("Wins", t, string.Empty);
			sm.lossesx2Label = Label ("Losses", t, string.Empty);
			Button ("LostMenu", t, sm.OnNavigateToMenu);

			t = (sm.localMultiplayerEndScreen = Screen ("PassAndPlayEndScreen")).transform;
			// First, Second and Third start empty.
			sm.localMultiplayerWinnerInfox1 = Label ("First", t, string.Empty);
			sm.localMultiplayerWinnerInfox2 = Label ("Second", t, string.Empty);
			sm.localMultiplayerWinnerInfox3 = Label ("Third", t, string.Empty);
			Button ("PassAndPlayEndMenu", t, sm.OnNavigateToMenu);

			t = (sm.disconnectScreen = Screen ("DisconnectScreen")).transform;
			sm.errorLabel = Label ("Error", t, string.Empty);
			Button ("DisconnectMenu", t, sm.OnNavigateToMenu);

			// The two backdrop screens have no children.
			sm.backdropOverlay = Screen ("Backdrop");
			sm.backdropOverlay2 = Screen ("Backdrop2");

			// RewardAnimation plays in its Awake, so these two start inactive: it plays when the screen first shows.
			sm.dailyBonusScreen = Reward ("DailyBonusScreen", true, "CollectGift", "GiftBack", sm.OnGiftClose);
			sm.rewardScreen = Reward ("RewardScreen", false, "CollectReward", "RewardBack", sm.OnRewardClose);

			// SettingsAnimation moves every child of the settings screen in from below: its children are the buttons.
			t = (sm.settingsScreen = Screen ("SettingsScreen")).transform;
			// The animation gets the settings screen as its parent object and a reference to gm.
			sm.settingsAnim = t.gameObject.AddComponent<SettingsAnimation> ();
			sm.settingsAnim._gameManager = gm;
			sm.settingsAnim.parentObject = t.gameObject;
			sm.settingsAnim.animTimer = 0.2f;
			sm.settingsAnim.timeGap = 0.05f;
			// The six buttons stand in a column from y 250 down to -250, 100 apart.
			Button ("Rules", t, sm.OpenRuleDialog).transform.localPosition = new Vector3 (0f, 250f, 0f);
			Button ("SupportMail", t, sm.SendSupportMail).transform.localPosition = new Vector3 (0f, 150f, 0f);
			Button ("PrivacyPolicy", t, sm.OpenPrivacyPolicy).transform.localPosition = new Vector3 (0f, 50f, 0f);
			Button ("LikePage", t, sm.OnFacebookLike).transform.localPosition = new Vector3 (0f, -50f, 0f);
			Button ("RateApp", t, sm.RateOurApp).transform.localPosition = new Vector3 (0f, -150f, 0f);
			Button ("MoreGames", t, sm.MoreGames).transform.localPosition = new Vector3 (0f, -250f, 0f);

			t = (sm.rulesScreen = Screen ("RulesScreen")).transform;
			// The rules are one fixed label.
			Label ("Rules", t, "Roll a 5 to leave the base. Doubles roll again, up to three times. A capture gives 20 extra moves, reaching home 10. Two pieces on one square block the way; no capture on a safe square.");

			t = (sm.exitScreen = Screen ("ExitScreen")).transform;
			Label ("Message", t, "EXIT GAME?");
			Button ("ExitYes", t, sm.OnExitGame);
			Button ("ExitNo", t, sm.OnHideExitGameDialog);

			t = (sm.noInternetScreen = Screen ("NoInternetScreen")).transform;
			Label ("Message", t, "NO INTERNET CONNECTION");

			t = (sm.updateAppScreen = Screen ("UpdateAppScreen")).transform;
			Label ("Message", t, "A NEW VERSION IS AVAILABLE");
			Button ("UpdateNow", t, sm.UpdateApp);
			Button ("UpdateLater", t, sm.CloseUpdateApp);
		}

		static GameObject Reward (string name, bool daily, string collect, string back, EventDelegate.Callback close) {
			// The screen starts hidden, and RewardAnimation sits on the screen object itself.
			GameObject screen = Screen (name, false);
			RewardAnimation anim = screen.AddComponent<RewardAnimation> ();
			anim._gameManager = gm;
			anim.isDailyReward = daily;
			// Every reward child hangs under the Dialog sprite's transform, so moving the dialog
			// moves them all.
			anim.dialogBox = Sprite2D ("Dialog", screen.transform).gameObject;
			anim.dialogBoxTrans = anim.dialogBox.transform;
			Transform t = anim.dialogBoxTrans;
			anim.glowGroup = Obj ("Glow", t);
			anim.glowGroup.AddComponent<RotationAnimation> ().myTrans = anim.glowGroup.transform;
			anim.goldIcon = Sprite2D ("GoldIcon", t).gameObject;
			anim.rewardLabel = Label ("Reward", t, "0");
			anim.coinsTextObject = Label ("Coins", t, "COINS").gameObject;
			// Both buttons call the same close callback.
			anim.getItButton = Button (collect, t, close).gameObject;
			anim.backButton = Button (back, t, close).gameObject;
			return screen;
		}
	}
}
