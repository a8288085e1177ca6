/*
 * Builds the in-game chat panel and passes the player's picks on to the screen manager. On Start
 * it binds each existing child of chatBoxParent to a phrase from chatStrings, spawns one emoticon
 * button per sprite in chatEmoticons, and opens the text tab. Each entry is given this handler and
 * its index, so a pick comes back through ChatSelected or EmoticonSelected. The index is then sent
 * with teamIndex, so SetPlayerTeam should run before the player chats.
 */
using UnityEngine;
using gartaren.eleven.ludo;

public class ChatSystemHandler : MonoBehaviour
{
	public string[] chatStrings;
	public Sprite[] chatEmoticons;
	public Transform chatBoxParent;
	public GameObject chatEmoticonParent;
	public GameObject emoticonPrefab;
	public ScreenManager _screenManager;

	public int teamIndex;

	public GameObject textMessageObject;
	public GameObject emoticonMessageObject;
	public UI2DSprite[] categoryButtons;
	public Color selectedColor;
	public Color unselectedColor;


	void Start ()
	{
		SetChatMessages ();
		SetEmoticons ();
		SelectTextMessage ();
	}

	/// <summary>
	/// Index 0 of categoryButtons is the text tab and index 1 is the emoticon tab, so the array
	/// needs at least two entries.
	/// </summary>
	public void SelectTextMessage ()
	{
		categoryButtons [0].color = selectedColor;
		categoryButtons [1].color = unselectedColor;
		textMessageObject.SetActive (true);
		emoticonMessageObject.SetActive (false);
	}

	public void SelectEmoticonMessage ()
	{
		categoryButtons [1].color = selectedColor;
		categoryButtons [0].color = unselectedColor;
		textMessageObject.SetActive (false);
		emoticonMessageObject.SetActive (true);
	}

	void SetChatMessages ()
	{
		// Child i gets chatStrings[i], so chatStrings needs at least as many entries as
		// chatBoxParent has children.
		int numberOfChatMessages = chatBoxParent.childCount;

		for (int i = 0; i < numberOfChatMessages; i++) {
		
			ChatboxManager chatBox = chatBoxParent.GetChild (i).GetComponent<ChatboxManager> ();
			chatBox.SetChatValue (this, chatStrings [i], i);
		}
	}

	void SetEmoticons ()
	{
		int numberOfEmoticons = chatEmoticons.Length;
		Debug.Log ("Emoticon List : " + numberOfEmoticons);

		for (int i = 0; i < numberOfEmoticons; i++) {
			GameObject go = NGUITools.AddChild (chatEmoticonParent, emoticonPrefab);
			ChatboxManager chatBox = go.GetComponent<ChatboxManager> ();
			chatBox.SetEmoticonValue (this, chatEmoticons [i], i);
		}

		// The grid is enabled only after every emoticon child has been added.
		chatEmoticonParent.GetComponent<UIGrid> ().enabled = true;
	}

	public void SetPlayerTeam (GameRules.Team team)
	{
		// Blue, Red and Green map to 0, 1 and 2, and any other team, Yellow included, falls
		// through to 3.
		if (team == GameRules.Team.Blue) {
			teamIndex = 0;	
		} else if (team == GameRules.Team.Red) {
			teamIndex = 1;
		} else if (team == GameRules.Team.Green) {
			teamIndex = 2;
		} else {
			teamIndex = 3;
		}
	}

	public void ChatSelected (int index)
	{
		_screenManager.DisplayChat (chatStrings [index], teamIndex);
	}

	public void EmoticonSelected (int index)
	{
		_screenManager.DisplayEmoticon (index, teamIndex);
	}
}
