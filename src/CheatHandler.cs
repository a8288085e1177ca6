/*
 * Holds debug overrides set from UI controls: an on/off toggle, a forced roll value and a chosen
 * piece index, read back through IsCheatOn, CheatRoll and CheatPieceIndex. It starts off, with
 * roll 6 and piece 0.
 */
using UnityEngine;
using gartaren.eleven.ludo;

public class CheatHandler : MonoBehaviour
{
	public CheatManager _cheatManager;
	public GameRules.Team Team;


	private bool isCheatEnabled;

	public UILabel rollValueDisplay;
	public UISlider rollSlider;
	public UILabel showSelectPiece;

	private int cheatPieceIndex;
	private int cheatRoll = 6;

	public void OnRollValueChange ()
	{
		// Maps the slider's 0..1 value onto 1..6 by truncation. For example, 0.5 gives 3, 1.0
		// gives 6, and 0.1 gives 0, which Max raises to 1.
		cheatRoll = System.Math.Max (1, (int)(6 * rollSlider.value));
		rollValueDisplay.text = "" + cheatRoll;
	}

	public void OnToggle ()
	{
		isCheatEnabled = !isCheatEnabled;
	}

	public void PlayPiece0 ()
	{
		cheatPieceIndex = 0;
		showSelectPiece.text = "" + cheatPieceIndex;
	}

	public void PlayPiece1 ()
	{
		cheatPieceIndex = 1;
		showSelectPiece.text = "" + cheatPieceIndex;
	}

	public void PlayerPiece2 ()
	{
		cheatPieceIndex = 2;
		showSelectPiece.text = "" + cheatPieceIndex;
	}

	public void PlayerPiece3 ()
	{
		cheatPieceIndex = 3;
		showSelectPiece.text = "" + cheatPieceIndex;
	}

	public bool IsCheatOn ()
	{
		return isCheatEnabled;
	}

	public int CheatRoll ()
	{
		return cheatRoll;
	}

	public int CheatPieceIndex ()
	{
		return cheatPieceIndex;
	}

}
