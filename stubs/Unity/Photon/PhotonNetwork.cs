// Stand-in for Photon PUN classic's PhotonNetwork (not the real product): connects over TCP to the relay in
// stubs/PhotonServer (PARCHISI_PHOTON, default 127.0.0.1:5055), one JSON object per line (see the relay's Relay.cs).
// A background thread reads and queues what the relay sends; the queue is handled on the game thread at the start of each
// frame (Engine.BeforeFrame), not while the app is paused. PUN's callbacks go to the scene with Engine.Broadcast.
// As with PUN's fallback thread, the connection stays up in the background (Engine.Paused) for BackgroundTimeout seconds
// of real time, then it is closed (the others see us leave; we learn it on resuming).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork {
	enum State { Disconnected, Connecting, InLobby, Joining, InRoom }

	static State state;
	static volatile Connection connection;
	static Room currentRoom;
	static readonly SortedDictionary<int, PhotonPlayer> players = new SortedDictionary<int, PhotonPlayer> ();
	static int masterId;
	static RoomInfo[] roomList = new RoomInfo[0];
	static Thread watchdog;

	// Seconds in the background (Engine.Paused, real time) after which the connection is closed, as in PUN.
	public static float BackgroundTimeout = 60f;

	public static readonly PhotonPlayer player = new PhotonPlayer (true, -1, "");

	public static bool inRoom {
		get { return state == State.InRoom; }
	}

	public static Room room {
		get { return inRoom ? currentRoom : null; }
	}

	public static bool isMasterClient {
		get { return inRoom && masterId == player.ID; }
	}

	// The players of the room by actor number (ourselves included); outside a room only ourselves.
	public static PhotonPlayer[] playerList {
		get { return inRoom ? players.Values.ToArray () : new[] { player }; }
	}

	// The visible rooms as the relay last listed them to us in the lobby.
	public static RoomInfo[] GetRoomList () {
		return roomList;
	}

	// Connects and joins the default lobby: OnJoinedLobby, or OnFailedToConnectToPhoton(DisconnectCause).
	public static bool ConnectUsingSettings (string gameVersion) {
		if (state != State.Disconnected) {
			Debug.Log ("ConnectUsingSettings() failed: already connected or connecting");
			return false;
		}
		Engine.BeforeFrame -= Pump;
		Engine.BeforeFrame += Pump;
		if (watchdog == null) {
			watchdog = new Thread (WatchBackground) { IsBackground = true, Name = "Photon background timeout" };
			watchdog.Start ();
		}
		string address = Environment.GetEnvironmentVariable ("PARCHISI_PHOTON");
		if (string.IsNullOrEmpty (address)) {
			address = "127.0.0.1:5055";
		}
		int colon = address.LastIndexOf (':');
		connection = new Connection (address.Substring (0, colon), int.Parse (address.Substring (colon + 1)));
		state = State.Connecting;
		return true;
	}

	// Leaves the room and closes the connection (the others see us leave). Harmless when not connected.
	public static void Disconnect () {
		if (connection == null) {
			return;
		}
		connection.Close ();
		Forget ();
	}

	public static void SendOutgoingCommands () {
		// everything is written to the relay at once
	}

	// Joins a visible, open, non-full room whose lobby properties match (and size, unless 0):
	// OnJoinedRoom, or OnPhotonRandomJoinFailed.
	public static bool JoinRandomRoom (Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) {
		return Join ("JoinRandomRoom", new JsonObject {
			["op"] = "joinRandom", ["props"] = ToJson (expectedCustomRoomProperties), ["max"] = expectedMaxPlayers });
	}

	// A null name gets a unique one from the relay: OnJoinedRoom, or OnPhotonCreateRoomFailed when the name is taken.
	// The lobby is not used by the relay (every room is in the default lobby).
	public static bool CreateRoom (string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		var options = roomOptions ?? new RoomOptions ();
		return Join ("CreateRoom", new JsonObject {
			["op"] = "create", ["room"] = roomName, ["max"] = options.MaxPlayers,
			["props"] = ToJson (options.customRoomProperties),
			["lobbyProps"] = new JsonArray ((options.customRoomPropertiesForLobby ?? new string[0]).Select (k => (JsonNode)k).ToArray ()) });
	}

	// OnJoinedRoom, or OnPhotonJoinRoomFailed when the room is missing, closed or full.
	public static bool JoinRoom (string roomName) {
		return Join ("JoinRoom", new JsonObject { ["op"] = "join", ["room"] = roomName });
	}

	// Asks the relay to make another player the master; everyone (we too) gets OnMasterClientSwitched when it is done.
	public static bool SetMasterClient (PhotonPlayer masterClientPlayer) {
		if (!inRoom || masterClientPlayer == null) {
			Debug.Log ("SetMasterClient() failed: not in a room or no player given");
			return false;
		}
		return connection.Send (new JsonObject { ["op"] = "master", ["actor"] = masterClientPlayer.ID, ["expected"] = masterId });
	}

	// --- for Room, PhotonPlayer and PhotonView ---

	static bool Join (string what, JsonObject op) {
		if (state != State.InLobby) {
			Debug.Log (what + "() failed: not connected to the lobby (state " + state + ")");
			return false;
		}
		op ["nick"] = player.NickName;                 // the local player's name and properties go with the join
		op ["playerProps"] = ToJson (player.CustomProperties);
		state = State.Joining;
		return connection.Send (op);
	}

	internal static void SetRoomFlag (Room r, string flag, bool value) {
		if (r == room) {
			connection.Send (new JsonObject { ["op"] = "room", [flag] = value });
		}
	}

	internal static void SendNickName (string nickName) {
		if (inRoom) {
			connection.Send (new JsonObject { ["op"] = "nick", ["nick"] = nickName });
		}
	}

	internal static void SendPlayerProperties (PhotonPlayer p, Hashtable changes) {
		if (inRoom) {
			connection.Send (new JsonObject { ["op"] = "props", ["actor"] = p.ID, ["props"] = ToJson (changes) });
		}
	}

	internal static void SendRpc (int viewID, string methodName, JsonArray args, JsonNode target) {
		connection.Send (new JsonObject { ["op"] = "rpc", ["target"] = target, ["view"] = viewID, ["method"] = methodName,
			["args"] = args.DeepClone () });
	}

	internal static PhotonPlayer FindPlayer (int actor) {
		PhotonPlayer p;
		return inRoom && players.TryGetValue (actor, out p) ? p : null;
	}

	// Hashtable <-> JSON object (keys as strings; values strings, numbers, booleans).
	static JsonObject ToJson (Hashtable table) {
		var json = new JsonObject ();
		if (table != null) {
			foreach (var kv in table) {
				json [kv.Key.ToString ()] = kv.Value == null ? null : JsonSerializer.SerializeToNode (kv.Value, kv.Value.GetType ());
			}
		}
		return json;
	}

	static Hashtable ToHashtable (JsonNode json) {
		var table = new Hashtable ();
		foreach (var kv in (JsonObject)json) {
			table [kv.Key] = Plain (kv.Value);
		}
		return table;
	}

	internal static object Plain (JsonNode value) {
		if (value == null) {
			return null;
		}
		var e = value.Deserialize<JsonElement> ();
		switch (e.ValueKind) {
		case JsonValueKind.String:
			return e.GetString ();
		case JsonValueKind.True:
		case JsonValueKind.False:
			return e.GetBoolean ();
		case JsonValueKind.Number:
			int i;
			return e.TryGetInt32 (out i) ? (object)i : e.GetDouble ();
		default:
			return e.GetRawText ();
		}
	}

	// --- the game-thread side: one frame's worth of what the relay sent ---

	static void Pump () {
		if (Engine.Paused) {
			return;
		}
		var from = connection;
		JsonObject msg;
		while (from != null && from == connection && !Engine.Paused && from.Inbox.TryDequeue (out msg)) {
			try {
				Handle (msg);
			} catch (Exception e) {
				Engine.LogException (e);
			}
		}
	}

	static void Handle (JsonObject msg) {
		switch ((string)msg ["ev"]) {
		case "_connected":
			connection.Send (new JsonObject { ["op"] = "lobby" });
			break;
		case "_failed":
			Forget ();
			Callback ("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
			break;
		case "_timedOut":
			Debug.Log ("PhotonNetwork: disconnected after more than BackgroundTimeout (" + BackgroundTimeout + " s) in the background");
			Forget ();
			break;
		case "_lost":
			bool connecting = state == State.Connecting;
			Forget ();
			Callback (connecting ? "OnFailedToConnectToPhoton" : "OnConnectionFail", (DisconnectCause)(int)msg ["cause"]);
			break;
		case "lobby":
			state = State.InLobby;
			roomList = ToRoomList (msg ["rooms"]);
			Callback ("OnJoinedLobby");
			break;
		case "rooms":
			roomList = ToRoomList (msg ["rooms"]);
			break;
		case "joined":
			var r = msg ["room"];
			currentRoom = new Room ((string)r ["name"], (int)r ["max"], (bool)r ["visible"], (bool)r ["open"], ToHashtable (r ["props"]));
			player.ID = (int)msg ["actor"];
			players.Clear ();
			foreach (var p in (JsonArray)msg ["players"]) {
				AddPlayer (p);
			}
			masterId = (int)msg ["master"];
			state = State.InRoom;
			Callback ("OnJoinedRoom");
			break;
		case "createFailed":
		case "joinFailed":
		case "randomFailed":
			state = State.InLobby;
			string callback = (string)msg ["ev"] == "createFailed" ? "OnPhotonCreateRoomFailed"
				: (string)msg ["ev"] == "joinFailed" ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed";
			Callback (callback, (object)new object[] { (short)(int)msg ["code"], (string)msg ["msg"] });
			break;
		case "enter":
			Callback ("OnPhotonPlayerConnected", AddPlayer (msg ["player"]));
			break;
		case "leave":
			// as PUN: the new master first, then the leaver is removed and reported
			var left = FindPlayer ((int)msg ["actor"]);
			SwitchMaster ((int)msg ["master"]);
			if (left != null) {
				players.Remove (left.ID);
				Callback ("OnPhotonPlayerDisconnected", left);
			}
			break;
		case "master":
			SwitchMaster ((int)msg ["actor"]);
			break;
		case "nick":
			var named = FindPlayer ((int)msg ["actor"]);
			if (named != null && !named.IsLocal) {
				named.NickName = (string)msg ["nick"];
			}
			break;
		case "props":
			FindPlayer ((int)msg ["actor"])?.Merge (ToHashtable (msg ["props"]));
			break;
		case "room":
			currentRoom?.Update ((bool)msg ["visible"], (bool)msg ["open"]);
			break;
		case "rpc":
			if (inRoom) {
				PhotonView.Receive ((int)msg ["view"], (string)msg ["method"], (JsonArray)msg ["args"]);
			}
			break;
		}
	}

	static PhotonPlayer AddPlayer (JsonNode json) {
		int actor = (int)json ["actor"];
		if (actor == player.ID) {
			players [actor] = player;
			return player;
		}
		var p = new PhotonPlayer (false, actor, (string)json ["nick"]);
		p.Merge (ToHashtable (json ["props"]));
		players [actor] = p;
		return p;
	}

	static void SwitchMaster (int actor) {
		if (actor != masterId && players.ContainsKey (actor)) {
			masterId = actor;
			Callback ("OnMasterClientSwitched", players [actor]);
		}
	}

	static RoomInfo[] ToRoomList (JsonNode rooms) {
		return ((JsonArray)rooms).Select (r => new RoomInfo ((string)r ["name"])).ToArray ();
	}

	// Out of the room and disconnected, at once (inRoom is false right after Disconnect()).
	static void Forget () {
		connection = null;
		state = State.Disconnected;
		currentRoom = null;
		players.Clear ();
		player.ID = -1;
		masterId = 0;
		roomList = new RoomInfo[0];
	}

	// PUN calls a handler declared without parameters too (the game's OnPhotonRandomJoinFailed() and
	// OnPhotonJoinRoomFailed() take none); Engine.Broadcast matches the argument count, so both forms are sent.
	static void Callback (string name, params object[] args) {
		Engine.Broadcast (name, args);
		if (args.Length > 0) {
			Engine.Broadcast (name);
		}
	}

	// Runs beside the game thread (which does nothing while paused) and closes the connection when the app has been
	// paused for longer than BackgroundTimeout.
	static void WatchBackground () {
		var paused = new Stopwatch ();
		while (true) {
			Thread.Sleep (100);
			if (!Engine.Paused) {
				paused.Reset ();
				continue;
			}
			paused.Start ();
			var c = connection;
			if (c != null && BackgroundTimeout > 0.1f && paused.Elapsed.TotalSeconds > BackgroundTimeout) {
				c.TimeOut ();
			}
		}
	}

	// The TCP connection: connects and reads on its own thread; everything it reads waits in Inbox for Pump.
	sealed class Connection {
		public readonly ConcurrentQueue<JsonObject> Inbox = new ConcurrentQueue<JsonObject> ();
		readonly TcpClient tcp = new TcpClient ();
		StreamWriter writer;
		volatile bool closed;

		public Connection (string host, int port) {
			new Thread (() => Run (host, port)) { IsBackground = true, Name = "Photon connection" }.Start ();
		}

		void Run (string host, int port) {
			try {
				tcp.Connect (host, port);
				writer = new StreamWriter (tcp.GetStream (), new UTF8Encoding (false));
			} catch (Exception) {
				Event (new JsonObject { ["ev"] = "_failed" });
				return;
			}
			Event (new JsonObject { ["ev"] = "_connected" });
			var cause = DisconnectCause.DisconnectByServerTimeout;
			try {
				var reader = new StreamReader (tcp.GetStream (), Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine ()) != null) {
					Inbox.Enqueue (JsonNode.Parse (line).AsObject ());
				}
			} catch (Exception) {
				cause = DisconnectCause.InternalReceiveException;
			}
			Event (new JsonObject { ["ev"] = "_lost", ["cause"] = (int)cause });
		}

		// What happened to the connection itself; nothing once we closed it.
		void Event (JsonObject ev) {
			lock (Inbox) {
				if (!closed) {
					Inbox.Enqueue (ev);
				}
			}
		}

		public bool Send (JsonObject op) {
			if (closed || writer == null) {
				return false;
			}
			try {
				writer.WriteLine (op.ToJsonString ());
				writer.Flush ();
				return true;
			} catch (Exception) {
				return false;   // the reader reports the lost connection
			}
		}

		public void Close () {
			lock (Inbox) {
				closed = true;
			}
			tcp.Close ();
		}

		// Closed in the background: the game thread hears of it when it runs again.
		public void TimeOut () {
			Event (new JsonObject { ["ev"] = "_timedOut" });
			Close ();
		}
	}
}
