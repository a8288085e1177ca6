/*
 * Handles the profile form. Picking a photo stores its index and shows its sprite in the game
 * manager's profile image. Confirming hands the typed name, that index and a player ID to
 * GuestSuccessfulCallback.
 */
using UnityEngine;
using gartaren.eleven.ludo;

public class ProfileSettingsHandler : MonoBehaviour
{
	public GameManager _gameManager;
	public Sprite[] availableProfileSprites;
	public int selectedIndex;
	public UIInput nameInput;

	public void OnPhotoSelected (int index)
	{
		selectedIndex = index;
		_gameManager.existingProfile.sprite2D = availableProfileSprites [index];
	}

	public void OnConfirm ()
	{
		string playerName = nameInput.value;
		// An empty field keeps the name the game manager already shows.
		if (playerName == string.Empty) {
			playerName = _gameManager.existingName.text;
		}
		//Edit mode keeps the player's ID so the stats and registration stay the same player
		System.Guid id;
		if (!_gameManager.isEditMode || !System.Guid.TryParse (PlayerPrefs.GetString ("PlayerID"), out id)) {
			id = System.Guid.NewGuid ();
		}
		_gameManager.GuestSuccessfulCallback (playerName, selectedIndex, id);
	}
}
