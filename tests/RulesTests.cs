// The rules of a match, played by the game's own MovesManager and AIManager on a board loaded with
// GameManager.UpdateBoard in a real match started from the scene; dice forced with the cheat panel.
using System;
using System.Linq;
using gartaren.eleven.ludo;
using UnityEngine;
using Xunit;

namespace ParchisiLive.Tests
{
	public class RulesTests
	{
		/// <summary>
		/// The order is team index 0 to 3, the same order Pieces, IndexOn and the cheat panel's
		/// Team array use.
		/// </summary>
		static readonly string[] Colours = { "Blue", "Red", "Green", "Yellow" };

		// A match against the computer for 4 players, the player blue, its first turn waiting.
		static Device Match ()
		{
			Device device = MatchTests.LoggedIn ("Ana");
			device.Do ("tap SinglePlayer", "wait 1", "tap Versus4", "tap VersusPlay", "wait 1", "tap TeamBlue", "wait 1");
			Assert.True (MatchTests.Answers ("RollBlue"), device.Show ());
			return device;
		}

		static GameManager Game { get { return MatchTests.Manager<GameManager> ("GameManager"); } }
		static BoardManager Board { get { return MatchTests.Manager<BoardManager> ("BoardManager"); } }
		static MovesHandler Paths { get { return MatchTests.Manager<MovesHandler> ("MovesHandler"); } }

		static PieceManager[] Pieces (int colour)
		{
			return new[] { Board.bluePieces, Board.redPieces, Board.greenPieces, Board.yellowPieces } [colour];
		}

		static int[] Indices (int colour)
		{
			return Pieces (colour).Select (p => p.GetIndex ()).ToArray ();
		}

		// The board as GameManager.UpdateBoard takes it, then a moment to settle.
		static void Load (Device device, string board)
		{
			Game.UpdateBoard (board);
			device.Do ("wait 0.5");
		}

		// The colour's cheat on with this roll for both dice (slider value roll/6, a little over).
		static void Cheat (Device device, string colour, int roll, int piece = 0)
		{
			CheatHandler cheat = MatchTests.Manager<CheatManager> ("CheatManager").Team [Array.IndexOf (Colours, colour)];
			// Tap only when the cheat is off, since a second tap on the toggle would switch it off
			// again.
			if (!cheat.IsCheatOn ())
				device.Do ("tap Cheat" + colour + "Toggle");
			// A roll of 4 gives 4.05 / 6 = 0.675. InvariantCulture keeps the decimal point a dot
			// whatever the machine's locale.
			device.Do ("type Cheat" + colour + "Roll " + ((roll + 0.05f) / 6f).ToString (System.Globalization.CultureInfo.InvariantCulture),
				"tap Cheat" + colour + "Piece" + piece);
			// Checks that the slider value landed on the requested roll.
			Assert.Equal (roll, cheat.CheatRoll ());
		}

		// The tile a piece stands on (its name is the tile's index), or null.
		static string Tile (PieceManager piece)
		{
			Transform content = piece.transform.parent;
			// A piece on the track is a child of its tile's "Content" object. In a base or home it
			// has another parent, so this gives null.
			return content != null && content.name == "Content" ? content.parent.name : null;
		}

		static string Reason ()
		{
			return Game.reasonLabel.text;
		}

		// Waits until the player's roll button answers again (or the cap passes).
		static void UntilPlayerRolls (Device device, float cap = 60f)
		{
			float end = Engine.Now + cap;
			device.Do ("wait 0.5");
			while (!MatchTests.Answers ("RollBlue") && Engine.Now < end)
				device.Do ("wait 0.2");
			Assert.True (MatchTests.Answers ("RollBlue"), device.Show ());
		}

		static int IndexOn (int colour, int tile)
		{
			// List.IndexOf gives -1 when the tile is not on that colour's path.
			return new[] { Paths.blueMoves, Paths.redMoves, Paths.greenMoves, Paths.yellowMoves } [colour].IndexOf (tile);
		}

		// Plays the player's roll with its own taps until another colour moves or blue rolls again.
		static void PlayTurn (Device device)
		{
			float end = Engine.Now + 60f;
			// PlayerStep returns false when it finds nothing to tap, so the loop waits instead.
			// The loop stops once the turn has passed or a double lets blue roll again.
			while (Game.CurrentTurn == GameRules.Team.Blue && !MatchTests.Answers ("RollBlue") && Engine.Now < end) {
				if (!MatchTests.PlayerStep (device, new string[0]))
					device.Do ("wait 0.1");
			}
			Assert.True (Game.CurrentTurn != GameRules.Team.Blue || MatchTests.Answers ("RollBlue"), device.Show ());
		}

		static string Board16 (string blue, string red)
		{
			// Index -1 is the base, so green and yellow keep all their pieces there.
			return blue + " " + red + " G-1 G-1 G-1 G-1 Y-1 Y-1 Y-1 Y-1 C0";
		}

		[Fact]
		public void OnlyAFiveLeavesTheBaseDoublesRollAgainAndTheThirdDoublePassesTheTurn ()
		{
			Device device = Match ();
			Cheat (device, "Blue", 4);
			device.Do ("tap RollBlue");
			PlayTurn (device);
			// Two 4s take no piece out of the base.
			Assert.Equal (new[] { -1, -1, -1, -1 }, Indices (0));
			Assert.Equal ((4, 4), (GameRules.diceValuex1, GameRules.diceValuex2));
			Assert.True (MatchTests.Answers ("RollBlue"), "a double rolls again");

			Cheat (device, "Blue", 5);
			device.Do ("tap RollBlue", "wait 1");
			Assert.Equal (new[] { 0, -1, -1, -1 }, Indices (0));
			Assert.Equal (Paths.blueMoves [0].ToString (), Tile (Pieces (0) [0]));
			Assert.Equal ("Move 5 spaces", Reason ());
			PlayTurn (device);
			// The second double keeps the turn with blue.
			Assert.Equal (GameRules.Team.Blue, Game.CurrentTurn);
			int[] before = Indices (0);

			// The third double moves nothing: "No possible moves", and the turn passes.
			device.Do ("tap RollBlue", "wait 1");
			Assert.Equal ((5, 5), (GameRules.diceValuex1, GameRules.diceValuex2));
			Assert.Equal ("No possible moves", Reason ());
			device.Do ("wait 2");
			Assert.Equal (before, Indices (0));
			Assert.NotEqual (GameRules.Team.Blue, Game.CurrentTurn);
			Assert.False (MatchTests.Answers ("RollBlue"));
		}

		[Fact]
		public void ACaptureGivesTwentyHomeGivesTenBlockadesAndSafeSquaresStopAMove ()
		{
			// blue at 5 rolls 4s; red on blue's 9th square (tile 15): captured, then 20 and the other 4: 33.
			// Tile 9 (blue's 7th square) is a safe square; two pieces on a square are a blockade.
			Match ();
			// These are red's own path indices for the tiles at blue's 9th and 7th squares, so red
			// can be placed there.
			int red9 = IndexOn (1, Paths.blueMoves [9]), red7 = IndexOn (1, Paths.blueMoves [7]);
			Assert.Equal (GameRules.TileStatus.Safe, Board.tiles [Paths.blueMoves [7]].tileProperty);
			foreach (var (blue, red, after, redAfter, reason) in new[] {
				("B5", "R" + red9 + " R-1", 33, -1, "20 extra moves awarded for the succesful smash"),
				("B67", "R-1 R-1", 67, -1, "10 extra moves awarded for sending a pawn home"),
				("B5", "R" + red9 + " R" + red9, 5, red9, "No possible moves"),
				("B3", "R" + red7 + " R-1", 3, red7, "No possible moves"),
			}) {
				Device device = Match ();
				Load (device, Board16 (blue + " B-1 B-1 B-1", red + " R-1 R-1"));
				Cheat (device, "Blue", 4);
				device.Do ("tap RollBlue");
				PlayTurn (device);
				// 67 + 4 = 71 reaches home, and a housed piece still reports index 67. In the
				// third case the two reds on square 9 block the move. In the fourth, a red on safe
				// square 7 cannot be captured, so the piece stays at 3.
				Assert.Equal (after, Indices (0) [0]);
				Assert.Equal (redAfter, Indices (1) [0]);
				Assert.Contains ("trigger reason : " + reason, device.Log.ToString ());
				if (blue == "B67") {
					Assert.Equal (GameRules.PieceStatus.Housed, Pieces (0) [0].PieceStatus);
					Assert.Equal ("BlueHome", Pieces (0) [0].transform.parent.name);
					Assert.Equal ("1", Board.teamScores [0].text);
				} else {
					Assert.Equal (Paths.blueMoves [after].ToString (), Tile (Pieces (0) [0]));
				}
				// A captured red goes back to its base. The home case is skipped because its reds
				// never left the base.
				if (redAfter == -1 && red != "R-1 R-1")
					Assert.Equal ("RedPieces", Pieces (1) [0].transform.parent.parent.name);
			}
		}
	}
}
