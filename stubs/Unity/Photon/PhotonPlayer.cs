// Stand-in for Photon PUN classic's PhotonPlayer (not the real product): a player of the room, known by its actor number.
// The local player's NickName and anyone's custom properties are shared with the room through the relay.
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer {
	string nickName = "";

	public int ID { get; internal set; }           // actor number in the room; -1 outside a room
	public bool IsLocal { get; }
	public Hashtable CustomProperties { get; } = new Hashtable ();

	internal PhotonPlayer (bool isLocal, int id, string nickName) {
		IsLocal = isLocal;
		ID = id;
		this.nickName = nickName ?? "";
	}

	// Only the local player's name goes to the others; setting another player's name changes it here only.
	public string NickName {
		get { return nickName; }
		// Renaming a remote player takes effect here; PUN logs an error and keeps the old name.
		set {
			if (value == null || value == nickName) {
				return;
			}
			nickName = value;
			if (IsLocal) {
				PhotonNetwork.SendNickName (value);
			}
		}
	}

	// Merged here at once and sent to the room (a null value removes the key), as PUN does.
	public void SetCustomProperties (Hashtable propertiesToSet) {
		if (propertiesToSet == null) {
			return;
		}
		Merge (propertiesToSet);
		PhotonNetwork.SendPlayerProperties (this, propertiesToSet);
	}

	internal void Merge (Hashtable changes) {
		foreach (var kv in changes) {
			if (kv.Value == null) {
				CustomProperties.Remove (kv.Key);
			} else {
				CustomProperties [kv.Key] = kv.Value;
			}
		}
	}

	// The player with the next higher actor number in the room, wrapping around to the lowest; null when alone.
	public PhotonPlayer GetNext () {
		var players = PhotonNetwork.playerList;
		if (players.Length < 2) {
			return null;
		}
		return players.FirstOrDefault (p => p.ID > ID) ?? players [0];
	}

	public override string ToString () {
		return "#" + ID.ToString ("00") + " '" + nickName + "'";
	}
}
