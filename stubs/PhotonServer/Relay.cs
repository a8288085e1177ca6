// Stand-in for the Photon cloud (the servers PUN talks to; not the real product): a room relay on loopback.
// Protocol: one JSON object per line over TCP. The client (stubs/Unity/Photon) sends {"op":...}, the relay answers and tells
// the other players with {"ev":...}:
//   lobby                                    -> lobby {rooms}; later rooms {rooms} whenever the list changes (visible rooms only)
//   create {room|null, max, props, lobbyProps, nick, playerProps} -> joined | createFailed {code, msg}
//   join {room, nick, playerProps}           -> joined | joinFailed {code, msg}
//   joinRandom {props, max, nick, playerProps} -> joined | randomFailed {code, msg}
//        joined {room {name, max, visible, open, props}, actor, master, players [{actor, nick, props}]}; the others get enter {player}
//   nick {nick}; props {actor, props}; room {visible?, open?}  -> the others get the same event
//   master {actor, expected}                 -> everyone in the room gets master {actor} (only if the master still is `expected`)
//   rpc {target "others"|"master"|actor, view, method, args} -> rpc {sender, view, method, args} to the target(s)
// A closed connection leaves the room: the others get leave {actor, master} (master = lowest actor left if the master went).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace PhotonServer {
	public static class Relay {
		// Photon's error codes for the failed joins.
		const int GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764, NoRandomMatchFound = 32760, GameDoesNotExist = 32758;

		class Client {
			public TcpClient Tcp;
			public StreamWriter Writer;
			public bool InLobby;
			public Room Room;
			public int Actor;
			public string Nick;
			public JsonObject Props;
		}

		class Room {
			public string Name;
			public int Max;                    // 0: no limit
			public bool Visible = true, Open = true;
			public JsonObject Props;
			public string[] LobbyProps;        // the properties listed in the lobby and matched by joinRandom
			public readonly List<Client> Players = new List<Client> ();
			public int NextActor = 1;
			public int Master;
			public bool Full => Max > 0 && Players.Count >= Max;
		}

		static readonly object gate = new object ();
		static TcpListener listener;
		static readonly List<Client> clients = new List<Client> ();
		static readonly List<Room> rooms = new List<Room> ();   // in creation order: random join fills the oldest room first

		// port 0 picks a free port; returns the port listened on (127.0.0.1 only).
		public static int Start (int port) {
			lock (gate) {
				if (listener != null) {
					throw new InvalidOperationException ("Photon relay already started");
				}
				listener = new TcpListener (IPAddress.Loopback, port);
				listener.Start ();
				var l = listener;
				new Thread (() => AcceptLoop (l)) { IsBackground = true, Name = "Photon relay" }.Start ();
				return ((IPEndPoint)listener.LocalEndpoint).Port;
			}
		}

		public static void Stop () {
			lock (gate) {
				if (listener == null) {
					return;
				}
				listener.Stop ();
				listener = null;
				foreach (var c in clients) {
					c.Room = null;
					c.Tcp.Close ();
				}
				clients.Clear ();
				rooms.Clear ();
			}
		}

		static void AcceptLoop (TcpListener l) {
			while (true) {
				TcpClient tcp;
				try {
					tcp = l.AcceptTcpClient ();
				} catch (Exception) {
					return;   // stopped
				}
				var c = new Client { Tcp = tcp, Writer = new StreamWriter (tcp.GetStream (), new UTF8Encoding (false)) };
				lock (gate) {
					if (listener != l) {
						tcp.Close ();
						return;
					}
					clients.Add (c);
				}
				new Thread (() => Serve (c)) { IsBackground = true, Name = "Photon relay client" }.Start ();
			}
		}

		static void Serve (Client c) {
			try {
				var reader = new StreamReader (c.Tcp.GetStream (), Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine ()) != null) {
					var msg = JsonNode.Parse (line).AsObject ();
					lock (gate) {
						Handle (c, msg);
					}
				}
			} catch (Exception) {
				// connection closed or garbage: the client is gone
			}
			lock (gate) {
				Leave (c);
				clients.Remove (c);
				c.Tcp.Close ();
			}
		}

		static void Handle (Client c, JsonObject msg) {
			Room room = c.Room;
			switch ((string)msg ["op"]) {
			case "lobby":
				c.InLobby = true;
				Send (c, new JsonObject { ["ev"] = "lobby", ["rooms"] = RoomList () });
				break;
			case "create":
				if (room == null) {
					string name = (string)msg ["room"] ?? Guid.NewGuid ().ToString ();
					if (Find (name) != null) {
						Fail (c, "createFailed", GameIdAlreadyExists, "A game with the specified id already exist.");
						break;
					}
					room = new Room {
						Name = name,
						Max = (int?)msg ["max"] ?? 0,
						Props = msg ["props"]?.DeepClone () as JsonObject ?? new JsonObject (),
						LobbyProps = (msg ["lobbyProps"] as JsonArray)?.Select (k => (string)k).ToArray () ?? new string[0],
					};
					rooms.Add (room);
					Enter (c, room, msg);
				}
				break;
			case "join":
				if (room == null) {
					room = Find ((string)msg ["room"]);
					if (room == null) {
						Fail (c, "joinFailed", GameDoesNotExist, "Game does not exist");
					} else if (!room.Open) {
						Fail (c, "joinFailed", GameClosed, "Game closed");
					} else if (room.Full) {
						Fail (c, "joinFailed", GameFull, "Game full");
					} else {
						Enter (c, room, msg);
					}
				}
				break;
			case "joinRandom":
				if (room == null) {
					int max = (int?)msg ["max"] ?? 0;
					var expected = msg ["props"] as JsonObject ?? new JsonObject ();
					room = rooms.FirstOrDefault (r => r.Visible && r.Open && !r.Full && (max == 0 || r.Max == max)
						&& expected.All (kv => r.LobbyProps.Contains (kv.Key) && JsonNode.DeepEquals (r.Props [kv.Key], kv.Value)));
					if (room == null) {
						Fail (c, "randomFailed", NoRandomMatchFound, "No match found");
					} else {
						Enter (c, room, msg);
					}
				}
				break;
			case "nick":
				if (room != null) {
					c.Nick = (string)msg ["nick"];
					ToOthers (c, new JsonObject { ["ev"] = "nick", ["actor"] = c.Actor, ["nick"] = c.Nick });
				}
				break;
			case "props":
				var target = room?.Players.Find (p => p.Actor == (int)msg ["actor"]);
				if (target != null) {
					Merge (target.Props, (JsonObject)msg ["props"]);
					ToOthers (c, new JsonObject { ["ev"] = "props", ["actor"] = target.Actor, ["props"] = msg ["props"].DeepClone () });
				}
				break;
			case "room":
				if (room != null) {
					room.Visible = (bool?)msg ["visible"] ?? room.Visible;
					room.Open = (bool?)msg ["open"] ?? room.Open;
					ToOthers (c, new JsonObject { ["ev"] = "room", ["visible"] = room.Visible, ["open"] = room.Open });
					LobbyChanged ();
				}
				break;
			case "master":
				int actor = (int)msg ["actor"];
				if (room != null && room.Master == (int)msg ["expected"] && room.Players.Exists (p => p.Actor == actor)) {
					room.Master = actor;
					ToAll (room, new JsonObject { ["ev"] = "master", ["actor"] = actor });
				}
				break;
			case "rpc":
				if (room != null) {
					var ev = new JsonObject { ["ev"] = "rpc", ["sender"] = c.Actor, ["view"] = msg ["view"].DeepClone (),
						["method"] = msg ["method"].DeepClone (), ["args"] = msg ["args"].DeepClone () };
					var to = msg ["target"];
					string group = to.GetValueKind () == JsonValueKind.String ? (string)to : null;
					if (group == "others") {
						ToOthers (c, ev);
					} else {
						int id = group == "master" ? room.Master : (int)to;
						var p = room.Players.Find (x => x.Actor == id);
						if (p != null) {
							Send (p, ev);
						}
					}
				}
				break;
			}
		}

		static void Enter (Client c, Room room, JsonObject msg) {
			c.InLobby = false;
			c.Room = room;
			c.Actor = room.NextActor++;
			c.Nick = (string)msg ["nick"] ?? "";
			c.Props = msg ["playerProps"]?.DeepClone () as JsonObject ?? new JsonObject ();
			room.Players.Add (c);
			if (room.Players.Count == 1) {
				room.Master = c.Actor;
			}
			Send (c, new JsonObject {
				["ev"] = "joined",
				["room"] = new JsonObject { ["name"] = room.Name, ["max"] = room.Max, ["visible"] = room.Visible, ["open"] = room.Open,
					["props"] = room.Props.DeepClone () },
				["actor"] = c.Actor,
				["master"] = room.Master,
				["players"] = new JsonArray (room.Players.Select (PlayerJson).ToArray ()),
			});
			ToOthers (c, new JsonObject { ["ev"] = "enter", ["player"] = PlayerJson (c) });
			LobbyChanged ();
		}

		static void Leave (Client c) {
			var room = c.Room;
			if (room == null) {
				return;
			}
			c.Room = null;
			room.Players.Remove (c);
			if (room.Players.Count == 0) {
				rooms.Remove (room);
			} else {
				if (room.Master == c.Actor) {
					room.Master = room.Players.Min (p => p.Actor);
				}
				ToAll (room, new JsonObject { ["ev"] = "leave", ["actor"] = c.Actor, ["master"] = room.Master });
			}
			LobbyChanged ();
		}

		static Room Find (string name) {
			return rooms.Find (r => r.Name == name);
		}

		static void Merge (JsonObject into, JsonObject changes) {
			foreach (var kv in changes) {
				if (kv.Value == null) {
					into.Remove (kv.Key);
				} else {
					into [kv.Key] = kv.Value.DeepClone ();
				}
			}
		}

		static JsonNode PlayerJson (Client p) {
			return new JsonObject { ["actor"] = p.Actor, ["nick"] = p.Nick, ["props"] = p.Props.DeepClone () };
		}

		// What the lobby lists: visible rooms with their lobby properties.
		static JsonArray RoomList () {
			var list = new JsonArray ();
			foreach (var r in rooms.Where (r => r.Visible)) {
				var props = new JsonObject ();
				foreach (var key in r.LobbyProps.Where (r.Props.ContainsKey)) {
					props [key] = r.Props [key].DeepClone ();
				}
				list.Add (new JsonObject { ["name"] = r.Name, ["players"] = r.Players.Count, ["max"] = r.Max, ["open"] = r.Open, ["props"] = props });
			}
			return list;
		}

		static void LobbyChanged () {
			foreach (var c in clients.Where (c => c.InLobby)) {
				Send (c, new JsonObject { ["ev"] = "rooms", ["rooms"] = RoomList () });
			}
		}

		static void Fail (Client c, string ev, int code, string message) {
			Send (c, new JsonObject { ["ev"] = ev, ["code"] = code, ["msg"] = message });
		}

		static void ToOthers (Client c, JsonObject ev) {
			foreach (var p in c.Room.Players.Where (p => p != c)) {
				Send (p, ev);
			}
		}

		static void ToAll (Room room, JsonObject ev) {
			foreach (var p in room.Players) {
				Send (p, ev);
			}
		}

		static void Send (Client c, JsonObject ev) {
			try {
				c.Writer.WriteLine (ev.ToJsonString ());
				c.Writer.Flush ();
			} catch (Exception) {
				// gone: its reader notices and leaves the room
			}
		}
	}
}
