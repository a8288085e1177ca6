// Stand-in for Photon PUN classic's small types (not the real product): Photon.MonoBehaviour, [PunRPC], PhotonTargets,
// DisconnectCause, LobbyType, TypedLobby, RoomOptions and ExitGames.Client.Photon.Hashtable.
using System;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon {
	public class Hashtable : Dictionary<object, object> {
	}
}

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
	}
}

[AttributeUsage (AttributeTargets.Method)]
public sealed class PunRPC : Attribute {
}

public enum PhotonTargets {
	All,
	Others,
	MasterClient,
}

// Values as in PUN (Photon status codes).
public enum DisconnectCause {
	ExceptionOnConnect = 1023,           // the relay is not there
	InternalReceiveException = 1039,     // the connection broke while reading
	DisconnectByServerTimeout = 1041,    // the relay closed the connection
}

public enum LobbyType : byte {
	Default = 0,
	SqlLobby = 2,
}

public class TypedLobby {
	public string Name;
	public LobbyType Type;

	public TypedLobby (string name, LobbyType type) {
		Name = name;
		Type = type;
	}
}

// New rooms are visible and open, as in PUN.
public class RoomOptions {
	public byte MaxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];

	public byte maxPlayers {
		get { return MaxPlayers; }
		set { MaxPlayers = value; }
	}
}
