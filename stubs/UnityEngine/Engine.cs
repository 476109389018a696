// Stand-in for Unity 4's engine services (UnityEngine.Time, Input, Screen, Application,
// SystemInfo, Debug, Resources, GUI, GL): fixed 0.02 s frames, input, screen, platform and data
// path as the host sets them, deferred scene loads, assets the host registers, and the log and
// GUI lines the host prints.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 0.02f; } }
	}

	public enum KeyCode
	{
		UpArrow = 273,
		DownArrow = 274
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static bool mouseDown;
		internal static Vector3 mouse;
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static Vector3 tilt;

		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector3 acceleration { get { return tilt; } }
		public static int touchCount { get { return touches.Count; } }

		public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}

	public static class Screen
	{
		internal static int widthField = 1280;
		internal static int heightField = 800;

		public static int width { get { return widthField; } }
		public static int height { get { return heightField; } }
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		internal static RuntimePlatform platformField = RuntimePlatform.LinuxPlayer;
		internal static string dataPathField = Path.Combine(Environment.CurrentDirectory, "Data");

		public static RuntimePlatform platform { get { return platformField; } }
		public static string dataPath { get { return dataPathField; } }

		/// <summary>
		/// The same folder as dataPath, so the save file is the same one on every platform.
		/// </summary>
		public static string persistentDataPath { get { return dataPathField; } }

		/// <summary>
		/// The scene switches at the end of the frame.
		/// </summary>
		public static void LoadLevel(string name)
		{
			Host.Event("level " + name);
			Host.pendingLevel = name;
		}

		/// <summary>
		/// The run ends at the end of the frame.
		/// </summary>
		public static void Quit()
		{
			if (!Host.Quitted)
			{
				Host.Event("quit");
			}
			Host.Quitted = true;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// This machine's OS and memory, which stay the same between runs.
		/// </summary>
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int graphicsMemorySize { get { return 0; } }

		public static int systemMemorySize
		{
			get
			{
				if (File.Exists("/proc/meminfo"))
				{
					foreach (string line in File.ReadLines("/proc/meminfo"))
					{
						if (line.StartsWith("MemTotal:"))
						{
							return (int)(long.Parse(line.Substring(9).Trim().Split(' ')[0]) / 1024);
						}
					}
				}
				return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Event("log " + message); }
		public static void LogWarning(object message) { Host.Event("log " + message); }
	}

	public sealed class AsyncOperation
	{
		internal AsyncOperation()
		{
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> paths = new List<string>();

		/// <summary>
		/// Paths ignore case; an unknown one gives null.
		/// </summary>
		public static Object Load(string path)
		{
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset : null;
		}

		/// <summary>
		/// Every asset under the folder.
		/// </summary>
		public static Object[] LoadAll(string path)
		{
			List<Object> found = new List<Object>();
			foreach (string p in paths)
			{
				if (p.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
				{
					found.Add(assets[p]);
				}
			}
			return found.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}

	public static class GUI
	{
		public static void Label(Rect position, string text)
		{
			Host.Event("gui " + text);
		}
	}

	public static class GL
	{
		internal static bool revertBackfacing;

		public static void SetRevertBackfacing(bool revertBackFaces)
		{
			revertBackfacing = revertBackFaces;
		}
	}
}
