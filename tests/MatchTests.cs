// A match against the computer, pass-and-play on one device and the cheat panel, played
// from the Player: the player's colour is driven by its own taps (its roll button when it answers, then a playable piece
// and Roll1/Roll2 when offered), the computer plays the others, with real dice, until the end screen.
using System;
using System.Collections.Generic;
using System.Linq;
using gartaren.eleven.ludo;
using Player;
using UnityEngine;
using Xunit;

namespace ParchisiLive.Tests
{
	public class MatchTests
	{
		/// <summary>
		/// The order must match BoardManager's rollButton and piece arrays, which are indexed by
		/// it.
		/// </summary>
		static readonly string[] Colours = { "Blue", "Red", "Green", "Yellow" };

		// ---------------------------------------------------------------- helpers

		internal static Device LoggedIn (string name)
		{
			// Unlike the backend tests, the taps follow each other with no waits in between.
			return new Device ().Do ("wait 1", "tap GuestButton", "tap Photo4", "type NameInput " + name, "tap ConfirmProfile", "wait 1");
		}

		// A button that answers a tap: on screen, enabled, its collider (if any) enabled.
		internal static bool Answers (Component c)
		{
			UIButton button = c.GetComponent<UIButton> ();
			BoxCollider box = c.GetComponent<BoxCollider> ();
			// A missing collider does not stop the button from answering. A disabled one does.
			return c.gameObject.activeInHierarchy && button != null && button.enabled && (box == null || box.enabled);
		}

		internal static bool Answers (string name)
		{
			GameObject go = Host.Find (name);
			return go != null && Answers (go.transform);
		}

		// The name the player taps for a piece: its base slot (BluePieces/Slot0/Piece) or its tile (17/Content/Piece).
		static string PieceName (PieceManager piece)
		{
			Transform t = piece.transform;
			// Depends on the two levels above the piece: Slot/Pieces in its base, or Content/tile
			// on the board.
			return t.parent.parent.name + "/" + t.parent.name + "/" + t.name;
		}

		// One of the scene's managers (a root object of its own name).
		internal static T Manager<T> (string name) where T : Component
		{
			// First throws when no root has that name.
			return Engine.Roots.First (root => root.name == name).GetComponent<T> ();
		}

		internal static bool Screen (string name)
		{
			GameObject go = Host.Find (name);
			// Counts only direct children of UI Root, so a same-named object deeper down is not a
			// screen.
			return go != null && go.transform.parent != null && go.transform.parent.name == "UI Root";
		}

		static bool Ended ()
		{
			ScreenManager sm = Manager<ScreenManager> ("ScreenManager");
			return sm.gameOverScreen.activeInHierarchy || sm.lostGameScreen.activeInHierarchy || sm.localMultiplayerEndScreen.activeInHierarchy;
		}

		// The roll buttons the player tapped, in order.
		internal static readonly List<string> Rolled = new List<string> ();

		// One step of the player's own hand for the colour to move: the pop-up's die, else its roll button, else a playable piece.
		// (What answers is looked up on the scene's objects; `show` lists it, and the tap goes by name, as the player's does.)
		internal static bool PlayerStep (Device device, IEnumerable<string> colours)
		{
			BoardManager board = Manager<BoardManager> ("BoardManager");
			// Null slots are dropped, so colours not in the match add nothing.
			PieceManager[] pieces = board.bluePieces.Concat (board.redPieces).Concat (board.greenPieces).Concat (board.yellowPieces).Where (p => p != null).ToArray ();
			foreach (PieceManager piece in pieces) {
				// Sets the priority: a pending Roll1/Roll2 choice, then a roll button, then a
				// piece. Exactly one tap is made per call.
				if (piece.pieceMovesObject.activeInHierarchy) {
					foreach (UI2DSprite roll in new[] { piece.pieceMoveRoll1, piece.pieceMoveRoll2 }) {
						if (Answers (roll)) {
							// The tap goes by name, so the test first checks that the screen lists
							// the die the way the player would see it.
							Assert.Contains ("<" + roll.name + "> " + roll.sprite2D.name, device.Show ());
							device.Do ("tap " + PieceName (piece) + "/Moves/" + roll.name);
							return true;
						}
					}
				}
			}
			foreach (string colour in colours) {
				if (Answers (board.rollButton [Array.IndexOf (Colours, colour)])) {
					device.Do ("tap Roll" + colour);
					Rolled.Add (colour);
					return true;
				}
			}
			foreach (PieceManager piece in pieces) {
				if (piece.piecePlayableIndicator.activeInHierarchy && Answers (piece)) {
					Assert.Contains ("<" + PieceName (piece) + "> " + piece.Team, device.Show ());
					device.Do ("tap " + PieceName (piece));
					return true;
				}
			}
			// Nothing answered. Callers then let 0.3 s of game time pass.
			return false;
		}

		// Plays until an end screen shows or the cap on game time passes; returns the game seconds it took.
		static float PlayToTheEnd (Device device, float cap, params string[] colours)
		{
			float start = Engine.Now;
			// The cap is in game seconds (Engine.Now), not real time.
			while (!Ended () && Engine.Now - start < cap) {
				if (!PlayerStep (device, colours))
					device.Do ("wait 0.3");
			}
			Assert.True (Ended (), "no end screen after " + cap + " s:\n" + device.Show ());
			// Gives the end screen two seconds before callers read its texts.
			device.Do ("wait 2");
			return Engine.Now - start;
		}

		// The pieces on the board of one colour (null: of every colour in the match).
		static PieceManager[] Pieces (string colour)
		{
			BoardManager board = Manager<BoardManager> ("BoardManager");
			PieceManager[][] all = { board.bluePieces, board.redPieces, board.greenPieces, board.yellowPieces };
			// Null selects all four colours.
			return (colour == null ? all.SelectMany (p => p) : all [Array.IndexOf (Colours, colour)]).Where (p => p != null).ToArray ();
		}

		static string Text (string name)
		{
			GameObject go = Host.Find (name);
			Assert.True (go != null, name + " is not on screen:\n" + Host.Show ());
			return go.GetComponent<UILabel> ().text;
		}

		// ---------------------------------------------------------------- against the computer

		[Theory]
		[InlineData ("Versus2", "Green")]
		[InlineData ("Versus3", "Yellow")]
		[InlineData ("Versus4", "Red")]
		public void AMatchAgainstTheComputerReachesTheEndScreenWithRankCoinsWinsAndLosses (string versus, string colour)
		{
			Device device = LoggedIn ("Ana");
			device.Do ("tap SinglePlayer", "wait 1", "tap " + versus, "tap VersusPlay", "wait 1", "tap Team" + colour, "wait 1");
			string show = device.Show ();
			Assert.Contains ("[GameScreen]", show);
			Assert.Contains ("<Roll" + colour + ">", show);
			foreach (string other in Colours.Where (c => c != colour))
				Assert.False (Answers ("Roll" + other), "Roll" + other + " answers on " + colour + "'s turn");

			// Pause (back), resume, and reset the board from the pause dialog once a piece of the player's is out.
			PieceManager[] mine = Pieces (colour);
			float cap = Engine.Now + 600f;
			// Runs until one of the player's pieces has left the base (index -1) and its roll
			// button answers again.
			while (mine.All (p => p.GetIndex () == -1) || !Answers ("Roll" + colour)) {
				Assert.True (Engine.Now < cap, "no piece out:\n" + device.Show ());
				if (!PlayerStep (device, new[] { colour }))
					device.Do ("wait 0.3");
			}
			// Each move's PostMove logs its start (green) and its end (yellow) in the GameScreen's log.
			Transform log = Host.Find ("GameScreen/Log").transform;
			foreach (var (row, text, color) in new[] { (0, "Started", Color.green), (1, "Finished", Color.yellow) }) {
				LogHandler handler = log.GetChild (row).GetComponent<LogHandler> ();
				Assert.Equal ((text + " executing PostMove Logic", color), (handler.playerRoll.text, handler.playerTeamColor.color));
			}
			Assert.Contains ("Finished executing PostMove Logic", device.Show ());
			device.Do ("back", "wait 1");
			Assert.True (Screen ("PauseScreen"), device.Show ());
			device.Do ("tap Resume", "wait 1");
			Assert.False (Screen ("PauseScreen"), device.Show ());
			Assert.True (Answers ("Roll" + colour));
			device.Do ("tap Pause", "wait 1", "tap ResetBoard", "wait 1");
			Assert.True (Screen ("ResettingBoardScreen"), device.Show ());
			device.Do ("wait 4");
			Assert.False (Screen ("ResettingBoardScreen"), device.Show ());
			// A reset sends every piece back to index -1 and puts the player's four pieces back
			// into their slots.
			Assert.All (Pieces (null), p => Assert.Equal (-1, p.GetIndex ()));
			for (int slot = 0; slot < 4; slot++)
				Assert.True (Host.Find (colour + "Pieces/Slot" + slot + "/Piece") != null, device.Show ());
			Assert.True (Answers ("Roll" + colour), device.Show ());

			PlayToTheEnd (device, 3000f, colour);

			int wins = PlayerPrefs.GetInt ("Wins"), loses = PlayerPrefs.GetInt ("Loses"), gold = PlayerPrefs.GetInt ("Gold");
			// A finished match counts exactly one win or one loss.
			Assert.Equal (1, wins + loses);
			Assert.Contains ("WINS: " + wins, device.Show ());
			Assert.Contains ("LOSES: " + loses, device.Show ());
			if (wins == 1) {
				Assert.True (Screen ("GameOverScreen"), device.Show ());
				Assert.Contains ("YOU WON " + (gold - 1000) + " COINS", device.Show ());
				// The prize sits on top of the starting 1000. For example, gold 1100 shows "YOU
				// WON 100 COINS".
				Assert.Contains (gold - 1000, new[] { 100, 50, 25 });
			} else {
				Assert.True (Screen ("LostGameScreen"), device.Show ());
				// A loss here leaves the gold unchanged.
				Assert.Equal (1000, gold);
			}
			device.Do ("tap " + (wins == 1 ? "EndMenu" : "LostMenu"), "wait 2");
			Assert.True (Screen ("MenuScreen"), device.Show ());
			// The menu formats gold with n0; for example, 1100 shows as "1,100".
			Assert.Equal (string.Format ("{0:n0}", gold), Text ("MenuScreen/Gold"));
		}

		// ---------------------------------------------------------------- pass-and-play

		[Fact]
		public void PassAndPlayForThreeInTheSecondSeatingListsThePlacesByTheTypedNames ()
		{
			Device device = LoggedIn ("Ana");
			device.Do ("tap PassAndPlay", "wait 1", "tap Players3", "tap Seat2_3",
				"type Seat2Red Rita", "type Seat2Green Gus", "type Seat2Yellow Yoli", "tap PlayLocal", "wait 1");
			Assert.Contains ("[GameScreen]", device.Show ());
			Assert.Equal (new[] { "Rita", "Gus", "Yoli" }, new[] { "RedBox/Holder/Name", "GreenBox/Holder/Name", "YellowBox/Holder/Name" }.Select (Text));
			Assert.True (Answers ("RollRed"));
			// In this seating red moves first.
			Assert.False (Answers ("RollBlue") || Answers ("RollGreen") || Answers ("RollYellow"));

			Rolled.Clear ();
			// All four colours are passed so the helper taps whichever button answers. Blue's is
			// expected never to.
			PlayToTheEnd (device, 3000f, "Blue", "Red", "Green", "Yellow");

			// Each colour of the seating rolled in turn; blue never did.
			Assert.Equal (new[] { "Red", "Green", "Yellow" }, Rolled.Distinct ());
			Assert.True (Screen ("PassAndPlayEndScreen"), device.Show ());
			string first = Text ("PassAndPlayEndScreen/First"), second = Text ("PassAndPlayEndScreen/Second");
			Assert.Matches ("^1ST PLACE: (RITA|GUS|YOLI)$", first);
			Assert.Matches ("^2ND PLACE: (RITA|GUS|YOLI)$", second);
			Assert.NotEqual (first.Substring (11), second.Substring (12));
			device.Do ("tap PassAndPlayEndMenu", "wait 2");
			Assert.True (Screen ("MenuScreen"), device.Show ());
		}

		// ---------------------------------------------------------------- the cheat panel

		[Fact]
		public void TheCheatPanelShowsItsValuesAndTheColourRollsAndPlaysThem ()
		{
			Device device = LoggedIn ("Ana");
			device.Do ("tap SinglePlayer", "wait 1", "tap VersusPlay", "wait 1", "tap TeamBlue", "wait 1");

			// The panel shows what was set: the player's blue rolls 1s, the computer's green 5s and plays its piece 2.
			Assert.Equal ("OFF", Text ("CheatGreenState"));
			// The test expects the typed fractions to show as rolls 5 (green) and 1 (blue).
			device.Do ("tap CheatGreenToggle", "type CheatGreenRoll 0.84", "tap CheatGreenPiece2");
			device.Do ("tap CheatBlueToggle", "type CheatBlueRoll 0.17");
			Assert.Equal (new[] { "ON", "5", "2", "ON", "1" },
				new[] { "CheatGreenState", "CheatGreenRollValue", "CheatGreenPieceValue", "CheatBlueState", "CheatBlueRollValue" }.Select (Text));
			device.Do ("tap CheatBluePiece3");
			Assert.Equal ("3", Text ("CheatBluePieceValue"));
			Assert.Contains ("<CheatBlueToggle> | ON | 1 |", device.Show ());
			Assert.Contains ("<CheatGreenToggle> | ON | 5 |", device.Show ());

			device.Do ("tap RollBlue", "wait 2");
			Assert.Equal ((1, 1), (GameRules.diceValuex1, GameRules.diceValuex2));
			// Index 0 is blue's pair of dice.
			Assert.Equal ("Dice1 Dice1", Manager<BoardManager> ("BoardManager").rollSprite [0].sprite2D.name + " " + Manager<BoardManager> ("BoardManager").rollSpritex2 [0].sprite2D.name);

			// Blue's 1s move nothing; after its doubles green rolls 5s three times, all for its piece 2.
			Rolled.Clear ();
			float cap = Engine.Now + 120f;
			// Rolled counts only blue's taps made here, so the loop ends once blue has rolled
			// twice more and its turn is back with the button live.
			while (Manager<GameManager> ("GameManager").CurrentTurn != GameRules.Team.Blue || Rolled.Count < 2 || !Answers ("RollBlue")) {
				Assert.True (Engine.Now < cap, device.Show ());
				if (!PlayerStep (device, new[] { "Blue" }))
					device.Do ("wait 0.3");
			}
			BoardManager board = Manager<BoardManager> ("BoardManager");
			// Index 2 is green's pair of dice.
			Assert.Equal ("Dice5 Dice5", board.rollSprite [2].sprite2D.name + " " + board.rollSpritex2 [2].sprite2D.name);
			Assert.Equal (new[] { -1, -1, 25, -1 }, Pieces ("Green").Select (p => p.GetIndex ()));
			// Piece 2 sits in the Content of the tile that greenMoves names for index 25.
			Assert.Equal (Manager<MovesHandler> ("MovesHandler").greenMoves [25] + "/Content", board.greenPieces [2].transform.parent.parent.name + "/" + board.greenPieces [2].transform.parent.name);
			Assert.All (Pieces ("Blue"), p => Assert.Equal (-1, p.GetIndex ()));
		}
	}
}
