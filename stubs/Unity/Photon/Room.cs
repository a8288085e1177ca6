// Stand-in for Photon PUN classic's Room and RoomInfo (not the real product): the room we are in, and the lobby's list.
using Hashtable = ExitGames.Client.Photon.Hashtable;

// An entry of PhotonNetwork.GetRoomList(): a visible room of the lobby (the game only counts them).
public class RoomInfo {
	public string Name { get; }

	internal RoomInfo (string name) {
		Name = name;
	}
}

// PhotonNetwork.room. Setting IsVisible/IsOpen tells the relay (and so the lobby and the other players).
public class Room {
	bool isVisible, isOpen;

	public string Name { get; }
	public int MaxPlayers { get; }
	public Hashtable CustomProperties { get; }

	internal Room (string name, int maxPlayers, bool visible, bool open, Hashtable props) {
		Name = name;
		MaxPlayers = maxPlayers;
		isVisible = visible;
		isOpen = open;
		CustomProperties = props;
	}

	public int PlayerCount {
		get { return PhotonNetwork.room == this ? PhotonNetwork.playerList.Length : 0; }
	}

	public int playerCount {
		get { return PlayerCount; }
	}

	public bool IsVisible {
		get { return isVisible; }
		set {
			if (value != isVisible) {
				isVisible = value;
				PhotonNetwork.SetRoomFlag (this, "visible", value);
			}
		}
	}

	public bool visible {
		get { return IsVisible; }
		set { IsVisible = value; }
	}

	public bool IsOpen {
		get { return isOpen; }
		set {
			if (value != isOpen) {
				isOpen = value;
				PhotonNetwork.SetRoomFlag (this, "open", value);
			}
		}
	}

	// Changes another player made, as the relay told us.
	internal void Update (bool visible, bool open) {
		isVisible = visible;
		isOpen = open;
	}
}
