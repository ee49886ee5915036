// Stand-in for the Unity engine (Application, Screen): the data folder on disk (STANDIN_DATA_PATH moves it), a portrait screen whose size the caller may set.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum ThreadPriority { Low, BelowNormal, Normal, High }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32 }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("STANDIN_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game-standin");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// This is the app's base folder, not the separate data folder beside the executable that
		/// Unity gives.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static bool isPlaying { get { return true; } }
		public static string version { get; set; } = "1.0";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>The links opened, in order; nothing is opened.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested { get; private set; }
		public static event Action quitting;
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("[Application] OpenURL " + url); }
		/// <summary>
		/// Only the request is recorded and quitting raised, so the process keeps running, where
		/// Unity ends the player.
		/// </summary>
		public static void Quit() { QuitRequested = true; quitting?.Invoke(); }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 326f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get; set; } =
		{
			new Resolution { width = 720, height = 1280, refreshRate = 60 },
			new Resolution { width = 1080, height = 1920, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		/// <summary>
		/// This takes effect at once, where Unity changes the resolution only after the current
		/// frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}
}
