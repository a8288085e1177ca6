// The host's part of a Unity player, no more: it registers the scene as level 0, loads it, runs the frames,
// turns the player's commands (taps, typing, the back key, the app to the background) into what the engine
// stand-in receives, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using gartaren.eleven.ludo;

namespace Player
{
	public class Host
	{
		public Host (Action<string> output)
		{
			Engine.Reset ();
			Engine.Output = output;
			Engine.RegisterLevel (0, Level0.Build);
			Engine.LoadLevel (0);
			Engine.Frame ();
		}

		// Runs one command line; returns false for quit.
		public bool Do (string line)
		{
			string[] words = line.Trim ().Split (' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return true;
			switch (words [0]) {
			case "tap":
				Tap (Arg (words, 1));
				break;
			case "type":
				Type (Arg (words, 1), words.Length > 2 ? words [2] : string.Empty);
				break;
			case "back":
				Engine.PressBack ();
				Engine.Frame ();
				break;
			case "wait":
				Wait (float.Parse (Arg (words, 1), CultureInfo.InvariantCulture));
				break;
			case "pause":
				Engine.SetPaused (true);
				break;
			case "resume":
				Engine.SetPaused (false);
				Engine.Frame ();
				break;
			case "show":
				Engine.Output (Show ());
				break;
			case "quit":
				return false;
			default:
				Engine.Output ("commands: tap OBJECT | type OBJECT TEXT | back | wait SECONDS | pause | resume | show | quit");
				break;
			}
			return true;
		}

		static string Arg (string[] words, int i)
		{
			return words.Length > i ? words [i] : string.Empty;
		}

		// While the app is in the background no frame runs: the time passes for real.
		public void Wait (float seconds)
		{
			if (Engine.Paused)
				Thread.Sleep ((int)(seconds * 1000));
			else
				Engine.Run (seconds);
		}

		void Tap (string name)
		{
			GameObject go = Find (name);
			if (go == null) {
				Engine.Output ("no " + name + " on screen");
				return;
			}
			go.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
			Engine.Frame ();
		}

		void Type (string name, string text)
		{
			GameObject go = Find (name);
			UIInput input = go == null ? null : go.GetComponent<UIInput> ();
			UISlider slider = go == null ? null : go.GetComponent<UISlider> ();
			BoxCollider box = go == null ? null : go.GetComponent<BoxCollider> ();
			if (input != null && input.enabled && (box == null || box.enabled)) {
				input.value = text;
			} else if (slider != null) {
				slider.value = float.Parse (text, CultureInfo.InvariantCulture);
			} else {
				Engine.Output ("no input " + name + " on screen");
				return;
			}
			Engine.Frame ();
		}

		// An object on screen by name, or by the end of its path (Parent/Child); one that answers a tap first.
		public static GameObject Find (string name)
		{
			GameObject found = null;
			foreach (GameObject root in Engine.Roots)
				found = Find (root.transform, name, found);
			return found;
		}

		static GameObject Find (Transform t, string name, GameObject found)
		{
			if (!Visible (t))
				return found;
			if (Path (t).EndsWith ("/" + name) || t.name == name) {
				if (found == null || (!Tappable (found) && Tappable (t.gameObject)))
					found = t.gameObject;
			}
			for (int i = 0; i < t.childCount; i++)
				found = Find (t.GetChild (i), name, found);
			return found;
		}

		// Active and not faded out: a widget's or panel's alpha carries on to what it holds, as in NGUI.
		static bool Visible (Transform t)
		{
			if (!t.gameObject.activeInHierarchy)
				return false;
			UIWidget widget = t.GetComponent<UIWidget> ();
			UIPanel panel = t.GetComponent<UIPanel> ();
			if ((widget != null && widget.alpha <= 0f) || (panel != null && panel.alpha <= 0f))
				return false;
			return t.parent == null || Visible (t.parent);
		}

		static bool Tappable (GameObject go)
		{
			UIButton button = go.GetComponent<UIButton> ();
			BoxCollider box = go.GetComponent<BoxCollider> ();
			return button != null && button.enabled && (box == null || box.enabled);
		}

		static string Path (Transform t)
		{
			return t.parent == null ? "/" + t.name : Path (t.parent) + "/" + t.name;
		}

		// The active screens under the UI root, each with the text it shows and the buttons that answer a tap.
		public static string Show ()
		{
			StringBuilder sb = new StringBuilder ();
			foreach (GameObject root in Engine.Roots) {
				if (!root.activeInHierarchy || root.GetComponent<UIPanel> () == null)
					continue;
				for (int i = 0; i < root.transform.childCount; i++) {
					Transform screen = root.transform.GetChild (i);
					if (!Visible (screen))
						continue;
					List<string> items = new List<string> ();
					Collect (screen, items);
					sb.Append ("[" + screen.name + "] " + string.Join (" | ", items) + "\n");
				}
			}
			return sb.ToString ().TrimEnd ();
		}

		// Board tiles (named by their number) show only their pieces: their numbers are the board, not the screen's text.
		// A piece that answers a tap is listed by the path `tap` takes and its colour, its pop-up's dice with the roll they show.
		static void Collect (Transform t, List<string> items, bool tile = false)
		{
			if (!Visible (t))
				return;
			PieceManager piece = t.GetComponent<PieceManager> ();
			PieceManager popUp = t.parent != null && t.parent.parent != null ? t.parent.parent.GetComponent<PieceManager> () : null;
			tile = piece == null && (tile || int.TryParse (t.name, out _));
			UILabel label = t.GetComponent<UILabel> ();
			if (!tile && label != null && !string.IsNullOrEmpty (label.text))
				items.Add (label.text.Replace ("\n", " "));
			if (piece != null && Tappable (t.gameObject))
				items.Add ("<" + t.parent.parent.name + "/" + t.parent.name + "/" + t.name + "> " + piece.Team);
			else if (popUp != null && Tappable (t.gameObject))
				items.Add ("<" + t.name + "> " + t.GetComponent<UI2DSprite> ().sprite2D.name);
			else if (!tile && Tappable (t.gameObject) && !items.Contains ("<" + t.name + ">"))
				items.Add ("<" + t.name + ">");
			if (t.GetComponent<UIInput> () != null)
				items.Add ("{" + t.name + "}");
			for (int i = 0; i < t.childCount; i++)
				Collect (t.GetChild (i), items, tile);
		}
	}
}
