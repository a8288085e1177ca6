// Level 0, the game's only scene, as code: no Unity scene file exists, so this creates every GameObject and component
// the scripts reference and wires them as the editor did (references, button actions, input labels, the tile, piece,
// log and emoticon prefabs, the child hierarchies the scripts walk). Art is blank: named placeholder Sprites.
// Built inside Engine.LoadLevel, which holds Awake back until the whole level is made, as a scene load does.
using UnityEngine;

namespace gartaren.eleven.ludo {
	public static partial class Level0 {
		static readonly string[] teams = { "Blue", "Red", "Green", "Yellow" };
		static readonly Color[] regionColors = {
			new Color (0.16f, 0.5f, 0.95f), new Color (0.9f, 0.2f, 0.2f), new Color (0.2f, 0.75f, 0.3f), new Color (1f, 0.82f, 0.1f)
		};
		static readonly Color[] teamColors = {
			new Color (0.1f, 0.35f, 0.8f), new Color (0.75f, 0.1f, 0.1f), new Color (0.1f, 0.6f, 0.2f), new Color (0.9f, 0.7f, 0f)
		};
		static readonly Color disabled = new Color (0.6f, 0.6f, 0.6f);

		static Transform ui, prefabs;
		static GameManager gm;
		static ScreenManager sm;
		static BoardManager board;
		static ProfileHandler profile;
		static ProfileSettingsHandler pSH;
		static LocalMultiplayerSettingsHandler lmsh;
		static ChatSystemHandler chat;
		static CheatManager cheats;
		static FacebookManager fb;

		public static void Build () {
			Managers ();
			ui = new GameObject ("UI Root").transform;
			ui.gameObject.AddComponent<UIPanel> ();
			prefabs = Obj ("Prefabs", null, false).transform;
			MenuScreens ();
			MatchScreens ();
			GameScreen ();
			DialogScreens ();
		}

		static void Managers () {
			gm = Manager<GameManager> ("GameManager");
			sm = Manager<ScreenManager> ("ScreenManager");
			board = Manager<BoardManager> ("BoardManager");
			MovesHandler movesHandler = Manager<MovesHandler> ("MovesHandler");
			MovesManager moves = Manager<MovesManager> ("MovesManager");
			AIManager ai = Manager<AIManager> ("AIManager");
			cheats = Manager<CheatManager> ("CheatManager");
			PhotonManager photon = Manager<PhotonManager> ("PhotonManager");
			photon.photonView = photon.gameObject.AddComponent<PhotonView> ();
			fb = Manager<FacebookManager> ("FacebookManager");
			lmsh = Manager<LocalMultiplayerSettingsHandler> ("LocalMultiplayerSettings");
			StatsManager stats = Manager<StatsManager> ("StatsManager");
			DatabaseManager database = Manager<DatabaseManager> ("DatabaseManager");
			database.myWC = database.gameObject.AddComponent<WebClient> ();
			profile = Manager<ProfileHandler> ("ProfileHandler");
			pSH = Manager<ProfileSettingsHandler> ("ProfileSettingsHandler");
			SoundManager sound = Manager<SoundManager> ("SoundManager");
			chat = Manager<ChatSystemHandler> ("ChatSystem");

			gm._screenManager = sm;
			gm._board = board;
			gm._movesHandler = movesHandler;
			gm._cheats = cheats;
			gm._moves = moves;
			gm._AI = ai;
			gm._photon = photon;
			gm._fb = fb;
			gm._localPvPSettings = lmsh;
			gm._stats = stats;
			gm._database = database;
			gm.roundTimer = 2f;
			sm._gameManager = gm;
			sm._board = board;
			sm._profile = profile;
			sm._sound = sound;
			sm.pSH = pSH;
			sm._csh = chat;
			board._gameManager = gm;
			board._profile = profile;
			moves._gameManager = gm;
			moves._movesHandler = movesHandler;
			moves._board = board;
			moves._AI = ai;
			ai._gameManager = gm;
			ai._moves = moves;
			ai._board = board;
			ai._cheats = cheats;
			cheats.GM = gm;
			photon._gameManager = gm;
			fb.GM = gm;
			lmsh._gameManager = gm;
			database.GM = gm;
			stats._gameManager = gm;
			profile._gameManager = gm;
			pSH._gameManager = gm;
			chat._screenManager = sm;
			stats.dailyGift = 500;	// the StatsManager's inspector values (prizes, fees and starting values keep their defaults)
			stats.videoReward = 250;
			Sounds (sound);

			board.diceFaces = Arts ("Dice", 6, 1);
			board.teamColors = teamColors;
			board.regionColors = regionColors;
			board.ShowTileLabels = false;
			pSH.availableProfileSprites = Arts ("Avatar", 18, 0);
			chat.chatStrings = new string[] { "Hello!", "Good luck!", "Well played!", "Nice move!", "Oops!", "Hurry up!", "Thanks!", "Good game!", "Bye!" };
			chat.chatEmoticons = Arts ("Emoticon", 8, 0);
			chat.selectedColor = Color.white;
			chat.unselectedColor = disabled;
		}

		// One AudioSource a sound, on the SoundManager's object.
		static void Sounds (SoundManager sound) {
			sound.buttonClickSound = Sound (sound.gameObject, "ButtonClick");
			sound.winSound = Sound (sound.gameObject, "Win");
			sound.diceRollSound = Sound (sound.gameObject, "DiceRoll");
			sound.pawnMoveSound = Sound (sound.gameObject, "PawnMove");
			sound.houseSound = Sound (sound.gameObject, "House");
			sound.smashSound = Sound (sound.gameObject, "Smash");
			sound.bgMusic = Sound (sound.gameObject, "BackgroundMusic");
			sound.bgMusic.loop = true;
		}

		static AudioSource Sound (GameObject go, string clip) {
			AudioSource source = go.AddComponent<AudioSource> ();
			source.clip = AudioClip.Create (clip, 44100, 1, 44100, false);
			return source;
		}

		// ---- helpers ----

		static T Manager<T> (string name) where T : Component {
			return new GameObject (name).AddComponent<T> ();
		}

		static GameObject Obj (string name, Transform parent, bool active = true) {
			GameObject go = new GameObject (name);
			go.transform.parent = parent;
			go.SetActive (active);
			return go;
		}

		static GameObject Obj (string name, Transform parent, float x, float y, bool active = true) {
			GameObject go = Obj (name, parent, active);
			go.transform.localPosition = new Vector3 (x, y, 0f);
			return go;
		}

		static T Add<T> (string name, Transform parent, bool active = true) where T : Component {
			return Obj (name, parent, active).AddComponent<T> ();
		}

		static UI2DSprite Sprite2D (string name, Transform parent, bool active = true) {
			return Add<UI2DSprite> (name, parent, active);
		}

		static UILabel Label (string name, Transform parent, string text, bool active = true) {
			UILabel label = Add<UILabel> (name, parent, active);
			label.text = text;
			return label;
		}

		// A sprite with a collider and a button that runs `action` when tapped.
		static UIButton Button (string name, Transform parent, EventDelegate.Callback action) {
			return Button (Sprite2D (name, parent).gameObject, action);
		}

		static UIButton Button (GameObject go, EventDelegate.Callback action) {
			go.AddComponent<BoxCollider> ();
			UIButton button = go.AddComponent<UIButton> ();
			button.onClick.Add (new EventDelegate (action));
			return button;
		}

		// A text field: a sprite with a collider, the input, and its label child showing `text` until something is typed.
		static UIInput Input (string name, Transform parent, string text) {
			UI2DSprite box = Sprite2D (name, parent);
			box.gameObject.AddComponent<BoxCollider> ();
			UIInput input = box.gameObject.AddComponent<UIInput> ();
			input.label = Label ("Label", box.transform, text);
			return input;
		}

		// A screen under the UI root: a full-size sprite (EnterScreenAnimation scales and fades it).
		static GameObject Screen (string name, bool active = true) {
			return Sprite2D (name, ui, active).gameObject;
		}

		static Sprite Art (string name) {
			Sprite sprite = Sprite.Create (new Texture2D (1, 1), new Rect (0, 0, 1, 1), Vector2.zero);
			sprite.name = name;
			return sprite;
		}

		static Sprite[] Arts (string prefix, int count, int first) {
			Sprite[] sprites = new Sprite[count];
			for (int i = 0; i < count; i++)
				sprites [i] = Art (prefix + (i + first));
			return sprites;
		}
	}
}
