/*
 * Holds one entry of the chat picker, either a text line or an emoticon sprite together with its
 * index, and reports a click on it back to the ChatSystemHandler it was given.
 */
using gartaren.eleven.ludo;
using UnityEngine;
using UnityEngine.UI;

public class ChatboxManager : MonoBehaviour {

    public Chat ChatType;
    public ChatSystemHandler CSH;
    public UILabel chatValue;
    public UI2DSprite chatEmoticon;
    public int chatIndex;

	/// <summary>
	/// A click does nothing until this or SetEmoticonValue has stored the handler, because
	/// OnChatClick returns early while CSH is null.
	/// </summary>
	public void SetChatValue(ChatSystemHandler cshRef,string chat,int index) {
        this.CSH = cshRef;
        chatValue.text = chat;
        this.chatIndex = index;
        ChatType = Chat.Text;
    }

    public void OnChatClick() {
        Debug.Log("Click recieved : " + this.chatIndex);
        if (CSH == null) {
            return;
        }

        Debug.Log("CSH : " + CSH.gameObject.name);
        // ChatType decides which handler call receives the index, and the chat window is pulled
        // down in both cases.
        if (ChatType == Chat.Text) {
            this.CSH.ChatSelected(this.chatIndex);
        }
        else {
            this.CSH.EmoticonSelected(this.chatIndex);
        }
        this.CSH._screenManager.PullDownChatWindow();
    }

    /// <summary>
    /// Setting ChatType to Emoticon here routes later clicks to EmoticonSelected instead of
    /// ChatSelected.
    /// </summary>
    public void SetEmoticonValue(ChatSystemHandler cshRef,Sprite emoticon,int index) {
        this.CSH = cshRef;
        chatEmoticon.sprite2D = emoticon;
        chatIndex = index;
        ChatType = Chat.Emoticon;
    }

    public enum Chat {
        Text,
        Emoticon
    }
}
