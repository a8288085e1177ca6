/*
 * Animates a settings panel whose direct children are buttons. Awake records each child's resting
 * local position. CallSettingsAnimation drops all the buttons below the screen, hidden, then
 * slides them back one at a time from last child to first, timeGap apart. CloseSettingsAnimation
 * fades the panel sprite's alpha out. GameManager.isTransistioning serves as a shared busy flag:
 * opening waits for it to be false and holds it true while running, and closing holds it true
 * until the fade ends.
 */
using UnityEngine;
using System.Collections;

public class SettingsAnimation : MonoBehaviour
{
    public gartaren.eleven.ludo.GameManager _gameManager;
	private GameObject[] buttonObjects;
	private Transform[] buttonTransforms;
	private Vector3[] buttonPositions;
	public float animTimer;
	public float timeGap;
	private int childCount;

	Transform trans;
	Vector3 vectBottom = new Vector3 (0f, -1500, 0f);
	public GameObject parentObject;

	UI2DSprite sprite;

	void Awake ()
	{
		trans = GetComponent<Transform> ();
		// The child count is read once here, so children added later are not animated.
		childCount = trans.childCount;
		Init ();
	}


	public void CallSettingsAnimation ()
	{
		ResetObjects ();
		TriggerAnimation ();
	}

	private void TriggerAnimation ()
	{
		StartCoroutine (SettingsAnim ());
	}

	IEnumerator SettingsAnim ()
	{
		
		// Polls every 0.1 s until no other transition is running, then claims the flag.
		while (_gameManager.isTransistioning) {
			yield return new WaitForSeconds (0.1f);
		}
		_gameManager.isTransistioning = true;
		for (int i = 0; i < childCount; i++) {
			// Walks the children in reverse, so with three children the order is 2, 1, 0.
			int index = childCount - i - 1;
			buttonObjects [index].SetActive (true);
			buttonObjects [index].transform.localPositionTo (animTimer, buttonPositions [index]);
			yield return new WaitForSeconds (timeGap);
		}
		// The flag clears timeGap after the last slide starts, which can be before that slide
		// finishes if animTimer exceeds timeGap.
		_gameManager.isTransistioning = false;

	}

	private void ResetObjects ()
	{
		for (int j = 0; j < childCount; j++) {
			buttonTransforms [j].localPosition = vectBottom;
			buttonObjects [j].SetActive (false);
		}
		// The sprite is looked up lazily and cached on first use.
		if (sprite == null) {
			sprite = gameObject.GetComponent<UI2DSprite> ();
		}
		// Restores full opacity after any earlier close fade.
		sprite.alpha = 1f;
	}

	private void Init ()
	{

		buttonObjects = new GameObject[childCount];
		buttonTransforms = new Transform[childCount];
		buttonPositions = new Vector3[childCount];
		for (int i = 0; i < childCount; i++) {
			buttonTransforms [i] = trans.GetChild (i);
			buttonObjects [i] = buttonTransforms [i].gameObject;
			buttonPositions [i] = buttonTransforms [i].localPosition;
		}
	}

	public void CloseSettingsAnimation ()
	{
		Debug.Log ("Called");
        _gameManager.isTransistioning = true;
		StartCoroutine (CloseSettingsAnim ());
	}

	IEnumerator CloseSettingsAnim ()
	{
						
		if (sprite == null) {
			sprite = gameObject.GetComponent<UI2DSprite> ();
		}
		// Steps of 0.2 take alpha from 1 to 0 or below in five steps. Then the flag is released
		// and the title animation is switched on.
		while (sprite.alpha > 0f) {
			sprite.alpha -= 0.2f;
			yield return new WaitForSeconds (0.01f);
		}
        _gameManager.isTransistioning = false;
        _gameManager._screenManager.ToggleTitleAnimation (true);
	}

	/// <summary>
	/// Slides one button down to vectBottom and deactivates it once animTimer has elapsed.
	/// </summary>
	IEnumerator IndiPiecesAnim (int index, int finalIndex)
	{
		buttonObjects [index].transform.localPositionTo (animTimer, vectBottom);
	
						
		yield return new WaitForSeconds (animTimer);
		buttonObjects [index].SetActive (false);
	}

}
