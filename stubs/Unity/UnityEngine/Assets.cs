// Stand-in for Unity's Sprite, Texture2D, TextAsset and Resources (not the real engine): named placeholders, text files.
using System;
using System.IO;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public readonly int width, height;

		public Texture2D (int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	// Art is a placeholder: a name and the texture it was cut from.
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, name = texture == null ? "Sprite" : texture.name };
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		// A TextAsset from Resources/<path>.txt beside the program, or null.
		public static Object Load (string path)
		{
			string file = Path.Combine (AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!File.Exists (file))
				return null;
			return new TextAsset { name = Path.GetFileName (path), text = File.ReadAllText (file) };
		}
	}
}
