/*
 * Drives the local multiplayer setup screen, which picks 2, 3 or 4 players and, for 2 and 3
 * players, one of two seat sets. Each handler writes the match size into GameManager.Versus and
 * benches the colours that will not play by setting their HasFinishedGame flag to true. It then
 * recolours borders, checkboxes and name plates and enables only the name inputs of seats in play.
 * Choosing a set restarts a fill animation on that set's tick. SelectedSet and SelectSetx3
 * remember the last choice, so switching match size restores it, and OnPlay hands off to
 * GameManager.
 */
using UnityEngine;
using System.Collections;
using gartaren.eleven.ludo;

public class LocalMultiplayerSettingsHandler : MonoBehaviour
{
	/// <summary>
	/// In 2-player mode Set1 seats Blue and Green and Set2 seats Red and Yellow. In 3-player mode
	/// Set1 benches Yellow and Set2 benches Blue.
	/// </summary>
	public enum Set
	{
		Set1,
		Set2,
	}

	public GameManager _gameManager;
	/// <summary>
	/// SelectedSet is used by 2-player mode and SelectSetx3 by 3-player mode.
	/// </summary>
	public Set SelectedSet;
	public Set SelectSetx3;

	public UI2DSprite versus2_Set1Border;
	public UI2DSprite versus2_Set2Border;

	public UI2DSprite versus3_Set1Border;
	public UI2DSprite versus3_Set2Border;

	public UI2DSprite versus2_Set1Tick;
	public UI2DSprite versus2_Set2Tick;

	public UI2DSprite versus3_Set1Tick;
	public UI2DSprite versus3_Set2Tick;

	public UI2DSprite versus2_Set1CheckBox1;
	public UI2DSprite versus2_Set1CheckBox2;
	public UI2DSprite versus2_Set2CheckBox1;
	public UI2DSprite versus2_Set2CheckBox2;

	public UI2DSprite versus2_Set1Color1;
	public UI2DSprite versus2_Set1Color2;
	public UI2DSprite versus2_Set2Color1;
	public UI2DSprite versus2_Set2Color2;

	public UI2DSprite versus3_Set1Color1;
	public UI2DSprite versus3_Set1Color2;
	public UI2DSprite versus3_Set1Color3;

	public UI2DSprite versus3_Set2Color1;
	public UI2DSprite versus3_Set2Color2;
	public UI2DSprite versus3_Set2Color3;

	public UI2DSprite versus2Players;
	public UI2DSprite versus3Players;
	public UI2DSprite versus4Players;

	public UILabel blueTeamName;
	public UILabel redTeamName;
	public UILabel greenTeamName;
	public UILabel yellowTeamName;

	public UIInput blueInput;
	public UIInput redInput;
	public UIInput greenInput;
	public UIInput yellowInput;

	public UI2DSprite[] playerNameSprites;
	/// <summary>
	/// playerNameSpritesx3 and select3Inputs need six entries: indexes 0 to 2 belong to Set1 and 3
	/// to 5 to Set2.
	/// </summary>
	public UI2DSprite[] playerNameSpritesx3;

	public BoxCollider[] selectSetColliders;
	public GameObject TwoOrFourSelect;
	public GameObject ThreeSelect;
	public UILabel[] select3PlayerNames;
	public UIInput[] select3Inputs;
	private UIButton versus2Button;
	private UIButton versus4Button;

	public Color selectedColor;
	public Color unselectedColor;
	public Color selectedColorBox;
	public Color unselectedColorBox;
	public UI2DSprite versus24checkBox1;
	public UI2DSprite versus24checkBox2;
	public UI2DSprite versus3checkBox1;
	public UI2DSprite versus3checkBox2;
	public Color disabledColor;

	void Start ()
	{
		versus2Button = versus2Players.GetComponent<UIButton> ();
		versus4Button = versus4Players.GetComponent<UIButton> ();
		// Clearing tweenTarget keeps the sprite colours under this script's control rather than
		// the button's state tint.
		versus2Button.tweenTarget = null;
		versus4Button.tweenTarget = null;
		// On2PlayerMatch reapplies SelectedSet, which is Set1 here, so the screen opens in
		// 2-player Set1 mode. OnSet1Select therefore runs twice, and each call plays a click.
		OnSet1Select ();
		On2PlayerMatch ();
	}

	/// <summary>
	/// All four colours play here, so every HasFinishedGame flag is cleared and all four inputs are
	/// enabled. The set colliders are disabled because there is no set to choose.
	/// </summary>
	public void On4PlayerMatch ()
	{
		_gameManager.Versus = GameRules.Versus.Vs4;
		_gameManager._screenManager._sound.ButtonClick ();

		_gameManager.blueHasFinishedGame = false;
		_gameManager.redHasFinishedGame = false;
		_gameManager.greenHasFinishedGame = false;
		_gameManager.yellowHasFinishedGame = false;

		versus4Players.color = selectedColor;
		versus2Players.color = unselectedColor;
		versus3Players.color = unselectedColor;

		versus2Button.tweenTarget = null;
		versus4Button.tweenTarget = null;
		selectSetColliders [0].enabled = false;
		selectSetColliders [1].enabled = false;

		TwoOrFourSelect.SetActive (true);
		ThreeSelect.SetActive (false);

		versus2_Set1CheckBox1.color = disabledColor;
		versus2_Set1CheckBox2.color = disabledColor;
		versus2_Set2CheckBox1.color = disabledColor;
		versus2_Set2CheckBox2.color = disabledColor;

		versus2_Set2Color1.color = Color.white;
		versus2_Set2Color2.color = Color.white;
		versus2_Set1Color1.color = Color.white;
		versus2_Set1Color2.color = Color.white;

		versus2_Set1Border.color = selectedColorBox;
		versus2_Set2Border.color = selectedColorBox;
		// Both ticks are shown full at once instead of animating, since both sets are effectively
		// in play.
		versus2_Set1Tick.fillAmount = 1;
		versus2_Set2Tick.fillAmount = 1;

		versus24checkBox1.color = selectedColorBox;
		versus24checkBox2.color = selectedColorBox;

		blueInput.enabled = true;
		blueInput.GetComponent<BoxCollider> ().enabled = true;
		redInput.enabled = true;
		redInput.GetComponent<BoxCollider> ().enabled = true;
		greenInput.enabled = true;
		greenInput.GetComponent<BoxCollider> ().enabled = true;
		yellowInput.enabled = true;
		yellowInput.GetComponent<BoxCollider> ().enabled = true;

		// Names run Player1 to Player4 in blue, red, green, yellow order, unlike 2-player mode,
		// which gives Player2 to green.
		blueTeamName.text = "Player1";
		redTeamName.text = "Player2";
		greenTeamName.text = "Player3";
		yellowTeamName.text = "Player4";

		blueInput.enabled = true;
		redInput.enabled = true;
		greenInput.enabled = true;
		yellowInput.enabled = true;

		// playerNameSprites needs at least four entries.
		for (int i = 0; i < 4; i++) {
			playerNameSprites [i].color = Color.white;
		}

	}

	public void On2PlayerMatch ()
	{
		_gameManager.Versus = GameRules.Versus.Vs2;

		_gameManager._screenManager._sound.ButtonClick ();

		// Reapplying the remembered set also resets the flags and inputs that 4-player mode had
		// opened up.
		if (SelectedSet == Set.Set1) {
			
			OnSet1Select ();
		} else {
			
			OnSet2Select ();
		}

		// Player2 goes to green because Set1 seats blue and green.
		blueTeamName.text = "Player1";
		greenTeamName.text = "Player2";
		redTeamName.text = "Player3";
		yellowTeamName.text = "Player4";

		// Undoes the disabled colour that 4-player mode gave these checkboxes.
		versus2_Set1CheckBox1.color = Color.white;
		versus2_Set1CheckBox2.color = Color.white;
		versus2_Set2CheckBox1.color = Color.white;
		versus2_Set2CheckBox2.color = Color.white;

		TwoOrFourSelect.SetActive (true);
		ThreeSelect.SetActive (false);

		versus4Players.color = unselectedColor;
		versus2Players.color = selectedColor;	
		versus3Players.color = unselectedColor;
		versus2Button.tweenTarget = null;
		versus4Button.tweenTarget = null;
		// Re-enables the set colliders that 4-player mode turned off.
		selectSetColliders [0].enabled = true;
		selectSetColliders [1].enabled = true;
	}

	public void On3PlayerMatch ()
	{
		_gameManager.Versus = GameRules.Versus.Vs3;
		_gameManager._screenManager._sound.ButtonClick ();

		// 3-player mode keeps its own set choice, independent of the 2-player SelectedSet.
		if (SelectSetx3 == Set.Set1) {
			
			OnSet1_3Select ();
		} else {
			
			OnSet2_3Select ();
		}

		TwoOrFourSelect.SetActive (false);
		ThreeSelect.SetActive (true);

		versus4Players.color = unselectedColor;
		versus2Players.color = unselectedColor;
		versus3Players.color = selectedColor;
	}

	public void OnSet1_3Select ()
	{
		SelectSetx3 = Set.Set1;
		_gameManager._screenManager._sound.ButtonClick ();

		versus3_Set1Border.color = selectedColorBox;
		versus3_Set2Border.color = unselectedColorBox;

		versus3checkBox1.color = selectedColorBox;
		versus3checkBox2.color = unselectedColorBox;


		// Set1 opens name slots 0 to 2 and closes 3 to 5, with the colliders following so closed
		// slots take no taps.
		for (int i = 0; i < 3; i++) {
			playerNameSpritesx3 [i].color = Color.white;
			select3Inputs [i].enabled = true;
			select3Inputs [i].GetComponent<BoxCollider> ().enabled = true;
		}

		for (int i = 3; i < 6; i++) {
			playerNameSpritesx3 [i].color = disabledColor;
			select3Inputs [i].enabled = false;
			select3Inputs [i].GetComponent<BoxCollider> ().enabled = false;
		}

		_gameManager.blueHasFinishedGame = false;
		_gameManager.redHasFinishedGame = false;
		_gameManager.greenHasFinishedGame = false;
		// Only yellow is benched in this 3-player layout.
		_gameManager.yellowHasFinishedGame = true;
		CallTickAnimation ();
	}

	public void OnSet2_3Select ()
	{
		SelectSetx3 = Set.Set2;
		_gameManager._screenManager._sound.ButtonClick ();

		versus3_Set2Border.color = selectedColorBox;
		versus3_Set1Border.color = unselectedColorBox;

		versus3checkBox1.color = unselectedColorBox;
		versus3checkBox2.color = selectedColorBox;


		for (int i = 3; i < 6; i++) {
			playerNameSpritesx3 [i].color = Color.white;
			select3Inputs [i].enabled = true;
			select3Inputs [i].GetComponent<BoxCollider> ().enabled = true;
		}

		for (int i = 0; i < 3; i++) {
			playerNameSpritesx3 [i].color = disabledColor;
			select3Inputs [i].enabled = false;
			select3Inputs [i].GetComponent<BoxCollider> ().enabled = false;
		}

		// Only blue is benched in this 3-player layout.
		_gameManager.blueHasFinishedGame = true;
		_gameManager.redHasFinishedGame = false;
		_gameManager.greenHasFinishedGame = false;
		_gameManager.yellowHasFinishedGame = false;

		CallTickAnimation ();
	}

	public void OnPlay ()
	{
		_gameManager.LaunchLocalMultiplayerGame ();
	}

	public void OnSet1Select ()
	{
		SelectedSet = Set.Set1;
		_gameManager._screenManager._sound.ButtonClick ();

		versus2_Set1Border.color = selectedColorBox;
		versus2_Set2Border.color = unselectedColorBox;

		versus24checkBox1.color = selectedColorBox;
		versus24checkBox2.color = unselectedColorBox;

		blueInput.enabled = true;
		blueInput.GetComponent<BoxCollider> ().enabled = true;
		redInput.enabled = false;
		redInput.GetComponent<BoxCollider> ().enabled = false;
		greenInput.enabled = true;
		greenInput.GetComponent<BoxCollider> ().enabled = true;
		yellowInput.enabled = false;
		yellowInput.GetComponent<BoxCollider> ().enabled = false;
	
		_gameManager.blueHasFinishedGame = false;
		// Red and yellow are flagged as finished so they sit out the 2-player match.
		_gameManager.redHasFinishedGame = true;
		_gameManager.greenHasFinishedGame = false;
		_gameManager.yellowHasFinishedGame = true;

		// Indexes 2 and 3 (i > 1) are greyed, and 0 and 1 stay white.
		for (int i = 0; i < 4; i++) {
			if (i > 1) {
				playerNameSprites [i].color = disabledColor;
			} else {
				playerNameSprites [i].color = Color.white;
			}
		}

		CallTickAnimation ();
	}

	public void OnSet2Select ()
	{
		SelectedSet = Set.Set2;
		_gameManager._screenManager._sound.ButtonClick ();

		versus2_Set1Border.color = unselectedColorBox;
		versus2_Set2Border.color = selectedColorBox;

		versus24checkBox1.color = unselectedColorBox;
		versus24checkBox2.color = selectedColorBox;

		blueInput.enabled = false;
		blueInput.GetComponent<BoxCollider> ().enabled = false;
		redInput.enabled = true;
		redInput.GetComponent<BoxCollider> ().enabled = true;
		greenInput.enabled = false;
		greenInput.GetComponent<BoxCollider> ().enabled = false;
		yellowInput.enabled = true;
		yellowInput.GetComponent<BoxCollider> ().enabled = true;

		_gameManager.blueHasFinishedGame = true;
		_gameManager.redHasFinishedGame = false;
		_gameManager.greenHasFinishedGame = true;
		_gameManager.yellowHasFinishedGame = false;

		// The reverse of Set1: indexes 0 and 1 are greyed and 2 and 3 stay white.
		for (int i = 0; i < 4; i++) {
			if (i > 1) {
				playerNameSprites [i].color = Color.white;
			} else {
				playerNameSprites [i].color = disabledColor;
			}
		}

		CallTickAnimation ();
	}

	void CallTickAnimation ()
	{
		// StopCoroutine with a string stops only coroutines started by name, which is why
		// StartCoroutine below uses the same string form. All four ticks are zeroed so only the
		// selected one refills.
		StopCoroutine ("AnimateTick");
		versus2_Set1Tick.fillAmount = 0f;
		versus2_Set2Tick.fillAmount = 0f;
		versus3_Set1Tick.fillAmount = 0f;
		versus3_Set2Tick.fillAmount = 0f;
		StartCoroutine ("AnimateTick");
	}

	IEnumerator AnimateTick ()
	{
		UI2DSprite animTarget = null;
		// IsVs3 picks which remembered set applies. Every other mode uses the 2/4-player ticks.
		if (_gameManager.IsVs3 ()) {
			if (SelectSetx3 == Set.Set1) {
				animTarget = versus3_Set1Tick;
			} else {
				animTarget = versus3_Set2Tick;
			}
		} else {
			if (SelectedSet == Set.Set1) {
				animTarget = versus2_Set1Tick;
			} else {
				animTarget = versus2_Set2Tick;
			}
		}

		// Each step adds 0.1 and waits one frame's deltaTime, so ten steps take fillAmount from 0
		// to 1.
		for (int i = 0; i < 100; i++) {
			animTarget.fillAmount += 0.1f;
			yield return new WaitForSeconds (Time.deltaTime);
		}
	}
}
