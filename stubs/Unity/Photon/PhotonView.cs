// Stand-in for Photon PUN classic's PhotonView (not the real product): the scene's networked component. RPC sends a call
// of a [PunRPC] method to the other players through the relay; they run it on the behaviours of their own PhotonView's
// GameObject (the scene has one PhotonView, matched by viewID), with the arguments converted to the method's parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour {
	static readonly List<PhotonView> views = new List<PhotonView> ();

	public int viewID = 1;

	public PhotonView () {
		views.Add (this);
	}

	// PhotonTargets.All runs here at once (after sending to the others), MasterClient here if we are the master.
	// Outside a room nothing is sent nor run (PUN logs an error).
	public void RPC (string methodName, PhotonTargets target, params object[] parameters) {
		if (!CanSend (methodName)) {
			return;
		}
		var args = Encode (parameters);
		if (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient) {
			Execute (methodName, args);
			return;
		}
		PhotonNetwork.SendRpc (viewID, methodName, args, target == PhotonTargets.MasterClient ? "master" : "others");
		if (target == PhotonTargets.All) {
			Execute (methodName, args);
		}
	}

	public void RPC (string methodName, PhotonPlayer targetPlayer, params object[] parameters) {
		if (!CanSend (methodName)) {
			return;
		}
		if (targetPlayer == null) {
			Debug.Log ("PhotonView.RPC \"" + methodName + "\": the target player is null");
			return;
		}
		var args = Encode (parameters);
		if (targetPlayer.IsLocal) {
			Execute (methodName, args);
		} else {
			PhotonNetwork.SendRpc (viewID, methodName, args, targetPlayer.ID);
		}
	}

	static bool CanSend (string methodName) {
		if (!PhotonNetwork.inRoom) {
			Debug.Log ("PhotonView.RPC \"" + methodName + "\" not sent: RPCs can only be sent in rooms (as in PUN)");
			return false;
		}
		return true;
	}

	// An RPC from the relay. Exceptions in the called method are logged, as Unity logs them.
	internal static void Receive (int viewID, string methodName, JsonArray args) {
		views.RemoveAll (v => v == null);
		var view = views.LastOrDefault (v => v.viewID == viewID);
		if (view == null) {
			Debug.Log ("Received RPC \"" + methodName + "\" for viewID " + viewID + " but this PhotonView does not exist");
			return;
		}
		try {
			view.Execute (methodName, args);
		} catch (Exception e) {
			Engine.LogException (e);
		}
	}

	// Calls the method on every MonoBehaviour of this GameObject that has it, as PUN does; a method may take fewer
	// arguments only when the rest of its parameters have default values.
	void Execute (string methodName, JsonArray args) {
		bool found = false;
		foreach (var mb in gameObject.components.OfType<UnityEngine.MonoBehaviour> ().ToArray ()) {
			if (mb == null) {
				continue;
			}
			var method = FindRpc (mb.GetType (), methodName, args.Count);
			if (method == null) {
				continue;
			}
			found = true;
			var parameters = method.GetParameters ();
			var values = new object[parameters.Length];
			try {
				for (int i = 0; i < parameters.Length; i++) {
					values [i] = i < args.Count ? Decode (args [i], parameters [i].ParameterType) : parameters [i].DefaultValue;
				}
			} catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NotSupportedException) {
				Debug.Log ("PhotonView.RPC \"" + methodName + "\": arguments " + args.ToJsonString () + " do not fit " + method + " (" + e.Message + ")");
				continue;
			}
			try {
				method.Invoke (mb, values);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
			}
		}
		if (!found) {
			Debug.Log ("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with [PunRPC] that takes " + args.Count + " argument(s)");
		}
	}

	static MethodInfo FindRpc (Type type, string name, int argCount) {
		for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
			foreach (var m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name != name || !m.IsDefined (typeof(PunRPC), false)) {
					continue;
				}
				var ps = m.GetParameters ();
				if (ps.Length >= argCount && ps.Skip (argCount).All (p => p.HasDefaultValue)) {
					return m;
				}
			}
		}
		return null;
	}

	// Arguments travel as JSON: numbers, strings, booleans, enums as their number, a PhotonPlayer as {"actor": n}.
	static JsonArray Encode (object[] parameters) {
		var args = new JsonArray ();
		foreach (var p in parameters ?? new object[0]) {
			if (p is PhotonPlayer) {
				args.Add (new JsonObject { ["actor"] = ((PhotonPlayer)p).ID });
			} else {
				args.Add (p == null ? null : JsonSerializer.SerializeToNode (p, p.GetType ()));
			}
		}
		return args;
	}

	static object Decode (JsonNode arg, Type type) {
		if (type == typeof(PhotonPlayer)) {
			return arg == null ? null : PhotonNetwork.FindPlayer ((int)arg ["actor"]);
		}
		if (type == typeof(object)) {
			return PhotonNetwork.Plain (arg);
		}
		return arg == null ? (type.IsValueType ? Activator.CreateInstance (type) : null) : arg.Deserialize (type);
	}
}
