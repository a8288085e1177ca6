// Stand-in for Unity's BoxCollider, AudioClip, AudioSource, Animation and the Android bridge (not the real engine).
// Device parts that only record what they are asked.
using System;

namespace UnityEngine
{
	// Only its enabled flag matters: a tap reaches a button only while its collider is enabled.
	public class BoxCollider : Behaviour
	{
	}

	public class AudioClip : Object
	{
		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name };
		}
	}

	// No sound: it is playing from Play until Stop.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		bool playing;

		public bool isPlaying {
			get { return playing; }
		}

		public void Play ()
		{
			playing = true;
		}

		public void Stop ()
		{
			playing = false;
		}
	}

	// An instant animation: it has played as soon as it is asked to.
	public class Animation : Behaviour
	{
		internal int plays;

		public bool isPlaying {
			get { return false; }
		}

		public bool Play ()
		{
			plays++;
			return true;
		}
	}

	// The Android bridge: moveTaskToBack on the current activity sends the app to the background.
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject (string className)
		{
			this.className = className;
		}

		public T GetStatic<T> (string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject (className + "." + fieldName);
			return default(T);
		}

		public T Call<T> (string methodName, params object[] args)
		{
			Engine.Output ("Android: " + className + "." + methodName + "(" + string.Join (", ", args) + ")");
			if (methodName == "moveTaskToBack") {
				Engine.PauseAfterCall (true);
				if (typeof(T) == typeof(bool))
					return (T)(object)true;
			}
			return default(T);
		}

		public void Dispose ()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass (string className) : base (className)
		{
		}
	}
}
