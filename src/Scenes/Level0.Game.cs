// Level 0: finding a match, the game screen (board, the four player boxes, cheat panel), the chat,
// and the prefabs under the inactive "Prefabs" root (tile, piece, log row, emoticon).
using UnityEngine;
using GAF.Core;

namespace gartaren.eleven.ludo {
	public static partial class Level0 {
		/// <summary>
		/// Builds the finding-match screen and the leave-matchmaking dialog. The transform t is
		/// reused for the second screen once the first one is finished.
		/// </summary>
		static void MatchScreens () {
			// The new screen is stored in sm.findingMatchingScreen and its transform is kept in t,
			// all in one expression, so every child below hangs off that stored screen.
			Transform t = (sm.findingMatchingScreen = Screen ("FindingMatchScreen")).transform;
			GameObject spinner = Sprite2D ("Spinner", t).gameObject;
			// RotationAnimation is handed the spinner's own transform, so it turns the spinner
			// itself.
			spinner.AddComponent<RotationAnimation> ().myTrans = spinner.transform;
			sm.matchmakingStatus = Label ("Status", t, "FINDING PLAYERS");
			sm.timerObject = Obj ("Timer", t);
			// Time is parented to the Timer object rather than to the screen, so switching
			// sm.timerObject off also hides the clock label.
			sm.findingMatchTimer = Label ("Time", sm.timerObject.transform, "00:00");
			// There is one seat group per match size, and each call fills its own three out
			// arrays. For example, Vs3 yields photos, names and searching marks, each of length 3.
			sm.versus2Object = Seats ("Vs2", t, 2, out sm.playerProfilePicVs2, out sm.playerNamesv2, out sm.searchingv2);
			sm.versus3Object = Seats ("Vs3", t, 3, out sm.playerProfilePicVs3, out sm.playerNamesv3, out sm.searchingv3);
			sm.versus4Object = Seats ("Vs4", t, 4, out sm.playerProfilePicVs4, out sm.playerNamesv4, out sm.searchingv4);

			t = (sm.leaveMMScreen = Screen ("LeaveMatchmakingScreen")).transform;
			Label ("Message", t, "STOP SEARCHING?");
			// StopSearching leaves for the menu through the same handler the waiting and
			// disconnect screens use, while KeepSearching only hides this dialog.
			Button ("StopSearching", t, sm.OnNavigateToMenu);
			Button ("KeepSearching", t, sm.OnHideLeaveMMDialog);
		}

		// The seats of the finding-match screen: the local player's photo shows, the others search.
		static GameObject Seats (string name, Transform parent, int count, out UI2DSprite[] photos, out UILabel[] names, out GameObject[] searching) {
			// The group object is made first, and each seat becomes its child. Seat names count
			// from 1 while the array index counts from 0.
			GameObject seats = Obj (name, parent);
			photos = new UI2DSprite[count];
			names = new UILabel[count];
			searching = new GameObject[count];
			// For count 3 the loop makes Seat1 to Seat3. Seat1 (i 0) gets a shown photo, an empty
			// name and a hidden SEARCHING label. Seat2 and Seat3 get a hidden photo, the name "?"
			// and a shown SEARCHING label.
			for (int i = 0; i < count; i++) {
				Transform seat = Obj ("Seat" + (i + 1), seats.transform).transform;
				photos [i] = Sprite2D ("Photo", seat, i == 0);
				names [i] = Label ("Name", seat, i == 0 ? string.Empty : "?");
				searching [i] = Label ("Searching", seat, "SEARCHING", i != 0).gameObject;
			}
			// The caller stores this group in sm.versus2Object, sm.versus3Object or
			// sm.versus4Object.
			return seats;
		}

		static void GameScreen () {
			Transform t = (sm.gameScreen = Screen ("GameScreen")).transform;
			Board (t);
			Transform players = Obj ("Players", t).transform;
			// Every per-player array is sized 4 here, before the loop, because PlayerBox writes
			// index i of each one. Building a box before its arrays exist would fail on a null
			// array.
			profile.playerProfileObjects = new GameObject[4];
			profile.giftButtons = new GameObject[4];
			profile.playerDPs = new UI2DSprite[4];
			profile.playerNames = new UILabel[4];
			profile.playerLevels = new UILabel[4];
			profile.rollButtons = new UIButton[4];
			profile.diceObjects = new GameObject[4];
			profile.diceObjects2 = new GameObject[4];
			profile.diceAnims = new Animation[4];
			profile.diceAnims2 = new Animation[4];
			gm.profileBox = new Transform[4];
			board.rollButton = new UIButton[4];
			board.rollSprite = new UI2DSprite[4];
			board.rollSpritex2 = new UI2DSprite[4];
			board.rollValueLabel = new UILabel[4];
			board.teamScores = new UILabel[4];
			board.localTurnIndicators = new GameObject[4];
			sm.chatIcons = new GameObject[4];
			sm.chatBoxDisplays = new Transform[4];
			sm.chatBoxValues = new UILabel[4];
			sm.chatEmoticonsValues = new UI2DSprite[4];
			// These are the local positions of boxes 0 to 3. With y pointing up, box 0 sits lower
			// left, 1 upper left, 2 upper right and 3 lower right, 220 apart across and 544 apart
			// up and down.
			Vector2[] places = { new Vector2 (-110f, -272f), new Vector2 (-110f, 272f), new Vector2 (110f, 272f), new Vector2 (110f, -272f) };
			for (int i = 0; i < 4; i++)
				PlayerBox (i, Obj (teams [i] + "Box", players, places [i].x, places [i].y).transform);

			// YOUR TURN starts hidden, and the turn colour starts as region 0's colour.
			board.turnIndicator = Label ("TurnIndicator", t, "YOUR TURN", false).gameObject;
			board.turnIndicatorSprite = Sprite2D ("TurnColour", t);
			board.turnIndicatorSprite.color = regionColors [0];
			board.teamIndicatorSprite = Sprite2D ("TeamColour", t);
			// Log is a UIGrid whose rows are copies of board.logPrefab. The grid and its
			// GameObject are kept in two fields.
			board.logParentGrid = Add<UIGrid> ("Log", t);
			board.logParent = board.logParentGrid.gameObject;
			// The reason sprite starts hidden, with an empty Text label under it.
			gm.reasonObject = Sprite2D ("Reason", t, false).gameObject;
			gm.reasonLabel = Label ("Text", gm.reasonObject.transform, string.Empty);
			Button ("Pause", t, sm.OnBackFromGame);
			Cheats (t);

			// The chat screen, the updating screen and the prefabs are built after the game
			// screen. UpdatingScreen starts hidden.
			ChatScreen ();
			gm.updatingScreen = Screen ("UpdatingScreen", false);
			Label ("Message", gm.updatingScreen.transform, "UPDATING BOARD");
			Prefabs ();
		}

		// Regions 0-3 get their 24 tiles from the tile prefab (only tiles go there: ResetGame destroys their children);
		// each colour's base holds its four start slots, its turn timer and its quit/winner marks; the centre holds the four homes.
		static void Board (Transform parent) {
			// The board sprite's transform is kept both in board.board and in b. Every region,
			// base and the centre tile hang off it.
			Transform b = board.board = Sprite2D ("Board", parent).transform;
			board.centerSprite = Sprite2D ("CenterSprite", b).transform;
			board.centerTile = Obj ("CenterTile", b).transform;
			board.regions = new GameObject[4];
			board.regionGrids = new UIGrid[4];
			board.regionBases = new UI2DSprite[4];
			board.regionHomes = new Transform[4];
			board.regionHomeGrids = new UIGrid[4];
			board.regionWinnerIndicator = new GameObject[4];
			board.pieceParentGrids = new Transform[4];
			board.playerTurnIndicators = new GameObject[4];
			board.playerTurnSprite = new UI2DSprite[4];
			board.playerTurnTweeners = new ColorTweener[4];
			for (int i = 0; i < 4; i++) {
				// Each region's UIGrid and its GameObject go into two parallel arrays with the
				// same index.
				board.regionGrids [i] = Add<UIGrid> ("Region" + i, b);
				board.regions [i] = board.regionGrids [i].gameObject;
				board.regionBases [i] = Sprite2D (teams [i] + "Base", b);
				// The pieces parent sits under the colour's base, so the four slots move with the
				// base.
				board.pieceParentGrids [i] = Obj (teams [i] + "Pieces", board.regionBases [i].transform).transform;
				for (int slot = 0; slot < 4; slot++)
					Obj ("Slot" + slot, board.pieceParentGrids [i], 20f * (slot % 2), 20f * (slot / 2));
				// The hidden TurnTimer sprite is reached through three arrays: the sprite, its
				// GameObject and a ColorTweener whose toColor is that region's colour.
				UI2DSprite timer = board.playerTurnSprite [i] = Sprite2D ("TurnTimer", board.regionBases [i].transform, false);
				board.playerTurnIndicators [i] = timer.gameObject;
				board.playerTurnTweeners [i] = timer.gameObject.AddComponent<ColorTweener> ();
				board.playerTurnTweeners [i].toColor = regionColors [i];
				// Result starts hidden, and so do both of its labels, QUIT and WINNER.
				GameObject result = board.regionWinnerIndicator [i] = Obj (teams [i] + "Result", board.regionBases [i].transform, false);
				Label ("Quit", result.transform, "QUIT", false);
				Label ("Winner", result.transform, "WINNER", false);
				// The homes are grids under CenterTile, one per colour, in the same index order as
				// the regions.
				board.regionHomeGrids [i] = Add<UIGrid> (teams [i] + "Home", board.centerTile);
				board.regionHomes [i] = board.regionHomeGrids [i].transform;
			}
			board.freeRoam = Obj ("FreeRoam", b).transform;
			board.homeAnimation = Add<GAFMovieClip> ("HomeAnimation", b);
		}

		// Box i (ProfileHandler.playerProfileObjects[i], GameManager.profileBox[i]): BoardManager walks
		// playerDPs[i].parent.parent (Holder, moved), its parent's GetChild(0) (Pointer, flipped) and rollButtons[i].parent (DiceHolder, moved).
		static void PlayerBox (int i, Transform box) {
			// The box object goes into two arrays under the same index i.
			profile.playerProfileObjects [i] = box.gameObject;
			gm.profileBox [i] = box;
			// Pointer is created before anything else, so it is the box's child 0, which
			// BoardManager reads through GetChild(0). Adding a child ahead of it would change what
			// gets flipped.
			Sprite2D ("Pointer", box).transform.localScale = new Vector3 (0.4f, 0.4f, 1f);
			// Holder sits left of centre at x -47.7, and DiceHolder sits right of it at x 52.
			Transform holder = Obj ("Holder", box, -47.7f, 3.3f).transform;
			UI2DSprite frame = Sprite2D ("Frame", holder);
			frame.color = regionColors [i];
			// Photo lies under Frame under Holder, which is the playerDPs[i].parent.parent path.
			// Frame is tinted with colour i.
			profile.playerDPs [i] = Sprite2D ("Photo", frame.transform);
			// Box i starts with profile sprite i, so pSH.availableProfileSprites needs at least
			// four entries.
			profile.playerDPs [i].sprite2D = pSH.availableProfileSprites [i];
			profile.playerNames [i] = Label ("Name", holder, "COMPUTER");
			profile.playerLevels [i] = Label ("Level", holder, "LEVEL 1");

			Transform dice = Obj ("DiceHolder", box, 52f, 0.8f).transform;
			// One UIButton is stored in both profile.rollButtons and board.rollButton. Its parent
			// is DiceHolder, which is the rollButtons[i].parent path.
			UIButton roll = profile.rollButtons [i] = board.rollButton [i] = Button ("Roll" + teams [i], dice, gm.OnRollDice);
			board.rollSprite [i] = roll.GetComponent<UI2DSprite> ();
			board.rollSprite [i].sprite2D = board.diceFaces [0];
			// Dice2 is a child of the roll button, so it moves and hides with it. Both dice start
			// on face 0.
			board.rollSpritex2 [i] = Sprite2D ("Dice2", roll.transform);
			board.rollSpritex2 [i].sprite2D = board.diceFaces [0];
			board.rollValueLabel [i] = Label ("RollValue", dice, string.Empty);
			// Both rolling-dice sprites start hidden, and each gets a new Animation component.
			profile.diceObjects [i] = Sprite2D ("RollingDice", dice, false).gameObject;
			profile.diceAnims [i] = profile.diceObjects [i].AddComponent<Animation> ();
			profile.diceObjects2 [i] = Sprite2D ("RollingDice2", dice, false).gameObject;
			profile.diceAnims2 [i] = profile.diceObjects2 [i].AddComponent<Animation> ();

			profile.giftButtons [i] = Sprite2D ("Gift", box).gameObject;
			board.teamScores [i] = Label ("Score", box, "0");
			board.localTurnIndicators [i] = Label ("LocalTurn", box, "ROLL", false).gameObject;
			sm.chatIcons [i] = Button ("Chat" + teams [i], box, sm.PullUpChatWindow).gameObject;
			// The chat button is switched off right after it is made, so it starts hidden like the
			// two bubbles below.
			sm.chatIcons [i].SetActive (false);
			UI2DSprite bubble = Sprite2D ("ChatBubble", box, false);
			sm.chatBoxDisplays [i] = bubble.transform;
			sm.chatBoxValues [i] = Label ("Text", bubble.transform, string.Empty);
			UI2DSprite emoticon = Sprite2D ("EmoticonBubble", box, false);
			sm.chatEmoticonsValues [i] = Sprite2D ("EmoticonShown", emoticon.transform);
		}

		// One panel a colour: toggle (its label shows ON or OFF, as NGUI's toggle shows its state), roll slider (value * 6) and the piece to play.
		static void Cheats (Transform parent) {
			Transform panel = Obj ("Cheats", parent).transform;
			// There is one CheatHandler per colour, and index i is cast to GameRules.Team.
			cheats.Team = new CheatHandler[4];
			for (int i = 0; i < 4; i++) {
				string name = "Cheat" + teams [i];
				CheatHandler cheat = cheats.Team [i] = Add<CheatHandler> (name, panel);
				cheat._cheatManager = cheats;
				cheat.Team = (GameRules.Team)i;
				UIButton toggle = Button (name + "Toggle", cheat.transform, cheat.OnToggle);
				UILabel state = Label (name + "State", toggle.transform, "OFF");
				// This delegate joins the toggle's onClick list after the button's callback, so it
				// reads IsCheatOn once OnToggle has run. Host's show then lists ON or OFF.
				toggle.onClick.Add (new EventDelegate (() => state.text = cheat.IsCheatOn () ? "ON" : "OFF"));
				cheat.rollSlider = Add<UISlider> (name + "Roll", cheat.transform);
				// The slider is made with Add rather than Button, so its BoxCollider is added
				// here.
				cheat.rollSlider.gameObject.AddComponent<BoxCollider> ();
				// Value 1 matches the "6" shown below, since 1 × 6 is 6. Host's `type` on this
				// slider sets a value that onChange hands to OnRollValueChange, and by the value ×
				// 6 rule 0.5 becomes 3.
				cheat.rollSlider.value = 1f;
				cheat.rollSlider.onChange.Add (new EventDelegate (cheat.OnRollValueChange));
				cheat.rollValueDisplay = Label (name + "RollValue", cheat.transform, "6");
				Button (name + "Piece0", cheat.transform, cheat.PlayPiece0);
				Button (name + "Piece1", cheat.transform, cheat.PlayPiece1);
				Button (name + "Piece2", cheat.transform, cheat.PlayerPiece2);
				Button (name + "Piece3", cheat.transform, cheat.PlayerPiece3);
				// The chosen piece starts at 0.
				cheat.showSelectPiece = Label (name + "PieceValue", cheat.transform, "0");
			}
		}

		// Pulled up over the game: the phrases (one ChatboxManager a phrase) or the emoticons (copies of the emoticon prefab).
		static void ChatScreen () {
			Transform t = (sm.chatUI = Screen ("ChatScreen", false)).transform;
			// The category buttons' sprites are kept in order: text tab at index 0, emoticon tab
			// at index 1.
			chat.categoryButtons = new UI2DSprite[] {
				Button ("TextTab", t, chat.SelectTextMessage).GetComponent<UI2DSprite> (),
				Button ("EmoticonTab", t, chat.SelectEmoticonMessage).GetComponent<UI2DSprite> ()
			};
			chat.textMessageObject = Obj ("TextMessages", t);
			chat.chatBoxParent = Add<UIGrid> ("PhraseList", chat.textMessageObject.transform).transform;
			// There is one phrase per chat.chatStrings entry, named Phrase0, Phrase1 and so on.
			// Each phrase object is its own button, and an empty array leaves the list empty.
			for (int i = 0; i < chat.chatStrings.Length; i++) {
				ChatboxManager phrase = Add<ChatboxManager> ("Phrase" + i, chat.chatBoxParent);
				phrase.chatValue = Label ("Text", phrase.transform, chat.chatStrings [i]);
				Button (phrase.gameObject, phrase.OnChatClick);
			}
			// The emoticon page starts hidden, and its grid stays empty here.
			chat.emoticonMessageObject = Obj ("EmoticonMessages", t, false);
			chat.chatEmoticonParent = Add<UIGrid> ("EmoticonGrid", chat.emoticonMessageObject.transform).gameObject;
			Button ("CloseChat", t, sm.PullDownChatWindow);
		}

		static void Prefabs () {
			// Everything here goes under the `prefabs` root, which is inactive. Host's Find and
			// Show skip anything that is not active in the hierarchy.
			TileManager tile = Add<TileManager> ("Tile", prefabs);
			Transform t = tile.transform;
			tile.tileBackground = Sprite2D ("Background", t);
			tile.tileBackground2 = Sprite2D ("Background2", t);
			tile.tileBackground3 = Sprite2D ("Background3", t);
			// Label, Number, Unreachable and Safe start hidden.
			tile.tileLabel = Label ("Label", t, string.Empty, false);
			tile.tileNumber = Label ("Number", t, string.Empty, false);
			tile.tileUnreachableIndex = Sprite2D ("Unreachable", t, false).gameObject;
			tile.safeTileIndicator = Sprite2D ("Safe", t, false).gameObject;
			tile.tileContentGrid = Add<UIGrid> ("Content", t);
			tile.tileContentParent = tile.tileContentGrid.transform;
			board.tilePrefab = tile.gameObject;

			// The piece answers a tap (OnPlayPiece); with two different dice its Moves pop-up offers Roll1 and Roll2.
			PieceManager piece = Add<PieceManager> ("Piece", prefabs);
			t = piece.transform;
			// The piece itself is the button. Its BoxCollider is fetched afterwards, so it depends
			// on Button having given the object one.
			piece.pieceButton = Button (piece.gameObject, piece.OnPlayPiece);
			piece.pieceCollider = piece.GetComponent<BoxCollider> ();
			piece.pieceShadeSprite = Sprite2D ("Shade", t);
			piece.piecePartOne = Sprite2D ("Base", t);
			// Body is stored both as piecePartTwo and as pieceSprite.
			piece.piecePartTwo = piece.pieceSprite = Sprite2D ("Body", t);
			piece.piecePartThree = Sprite2D ("Top", t);
			piece.piecePlayableIndicator = Sprite2D ("Playable", t, false).gameObject;
			// Moves sits at (14, 48.8) and starts hidden. Roll1 and Roll2 are grandchildren of the
			// piece, which is how Host's Collect tells them apart as dice.
			piece.pieceMovesObject = Obj ("Moves", t, 14f, 48.8f, false);
			piece.pieceMoveRoll1 = Button ("Roll1", piece.pieceMovesObject.transform, piece.OnRoll1Move).GetComponent<UI2DSprite> ();
			piece.pieceMoveRoll2 = Button ("Roll2", piece.pieceMovesObject.transform, piece.OnRoll2Move).GetComponent<UI2DSprite> ();
			piece.pieceRollLabel = Label ("RollLabel", piece.pieceMovesObject.transform, string.Empty);
			board.piecePrefab = piece.gameObject;

			// A log row is a team-colour sprite plus an empty roll label.
			LogHandler log = Add<LogHandler> ("LogRow", prefabs);
			log.playerTeamColor = Sprite2D ("TeamColor", log.transform);
			log.playerRoll = Label ("Roll", log.transform, string.Empty);
			board.logPrefab = log.gameObject;

			ChatboxManager emoticon = Add<ChatboxManager> ("Emoticon", prefabs);
			// The emoticon prefab carries its own UI2DSprite and is its own button.
			emoticon.chatEmoticon = emoticon.gameObject.AddComponent<UI2DSprite> ();
			Button (emoticon.gameObject, emoticon.OnChatClick);
			chat.emoticonPrefab = emoticon.gameObject;
		}
	}
}
