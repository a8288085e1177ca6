// Stand-in for the Android Native Functions plugin (not the real plugin): the share sheet is not rebuilt, what is shared is printed.
using UnityEngine;

public static class AndroidNativeFunctions {
	public static string lastSharedText;

	public static void ShareText (string text, string subject, string chooserText) {
		lastSharedText = text;
		Engine.Output ("Share (" + chooserText + "): " + subject + " - " + text);
	}
}
