/*
 * Acts as one selectable picture on the profile screen; when tapped it reports its own index to
 * ProfileSettingsHandler.OnPhotoSelected.
 */
using UnityEngine;

public class PlayerDPTemplateHandler : MonoBehaviour
{
	public ProfileSettingsHandler profileSettingsHandler;
	public int index;
	public UI2DSprite pictureSprite;
	public GameObject templateObject;

	public void OnPhotoSelect ()
	{
		profileSettingsHandler.OnPhotoSelected (index);
	}
}
