// Stand-in for Unity's Time, Input, KeyCode, Application, NetworkReachability, Debug and Random (not the real engine).
using System;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;

		// A fixed step per frame, scaled.
		public static float deltaTime {
			get { return Engine.FrameStep * timeScale; }
		}

		// Scaled game seconds since the start.
		public static float time {
			get { return (float)Engine.time; }
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		// The host's back key is the Escape key, down during the frame after Engine.PressBack.
		public static bool GetKeyDown (KeyCode key)
		{
			return key == KeyCode.Escape && Engine.backThisFrame;
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		// PARCHISI_OFFLINE=1 takes the device offline.
		public static NetworkReachability internetReachability {
			get {
				string offline = Environment.GetEnvironmentVariable ("PARCHISI_OFFLINE");
				return string.IsNullOrEmpty (offline) || offline == "0" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			}
		}

		// PARCHISI_VERSION, default 1.1.
		public static string version {
			get { return Environment.GetEnvironmentVariable ("PARCHISI_VERSION") ?? "1.1"; }
		}

		public static void LoadLevel (int index)
		{
			Engine.LoadLevel (index);
		}

		// The device's browser is not rebuilt: the address is printed.
		public static void OpenURL (string url)
		{
			Engine.Output ("OpenURL: " + url);
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Engine.Output (message == null ? "Null" : message.ToString ());
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();

		// min inclusive, max exclusive.
		public static int Range (int min, int max)
		{
			return max <= min ? min : random.Next (min, max);
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
