// Stand-in for Unity's engine services (UnityEngine): Time, Input, Application, Resources and
// assets, PlayerPrefs (kept in a file), rendering and audio components that only hold their
// state. No renderer or audio device is rebuilt. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Each host frame lasts one fixed step of 0.02 s.</summary>
		public const float frameLength = 0.02f;
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		/// <summary>
		/// In this stub fixedDeltaTime is read-only and always 0.02, unlike Unity, where scripts
		/// can set it.
		/// </summary>
		public static float fixedDeltaTime { get { return frameLength; } }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// In this stub deltaTime and realtimeSinceStartup advance by a fixed step per host frame,
		/// unlike Unity, which measures real elapsed time.
		/// </summary>
		internal static void Advance() { deltaTime = frameLength * timeScale; time += deltaTime; realtimeSinceStartup += frameLength; }
		internal static void Reset() { timeScale = 1; deltaTime = 0; time = 0; realtimeSinceStartup = 0; }
	}

	/// <summary>
	/// Only these keys exist in this stub, and their numeric values differ from Unity's KeyCode.
	/// </summary>
	public enum KeyCode { None, Space, Escape, Return, LeftArrow, RightArrow, UpArrow, DownArrow, F2, O }

	public static class Input
	{
		private static Dictionary<string, float> m_axes = new Dictionary<string, float>();
		private static HashSet<KeyCode> m_held = new HashSet<KeyCode>(), m_down = new HashSet<KeyCode>();
		private static bool m_mouseUp;
		public static float GetAxis(string name) { float v; return m_axes.TryGetValue(name, out v) ? v : 0; }
		public static bool GetKey(KeyCode key) { return m_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return m_down.Contains(key); }
		/// <summary>
		/// In this stub only button 0 can report a release, unlike Unity, which tracks the other
		/// mouse buttons too.
		/// </summary>
		public static bool GetMouseButtonUp(int button) { return button == 0 && m_mouseUp; }
		// Host side: the start program and the tests set the user's input.
		public static void SetAxis(string name, float value) { m_axes[name] = value; }
		public static void SetKey(KeyCode key, bool held)
		{
			if (held && m_held.Add(key)) m_down.Add(key);
			if (!held) m_held.Remove(key);
		}
		public static void SetMouseButtonUp() { m_mouseUp = true; }
		internal static void EndFrame() { m_down.Clear(); m_mouseUp = false; }
		internal static void Clear() { m_axes.Clear(); m_held.Clear(); m_down.Clear(); m_mouseUp = false; }
	}

	public static class Application
	{
		private static string m_dataPath;
		/// <summary>A folder of this machine: GAME_DATA_PATH, else ./save; the host may point it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (m_dataPath == null) m_dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.GetFullPath("save");
				Directory.CreateDirectory(m_dataPath);
				return m_dataPath;
			}
			// Unity's persistentDataPath cannot be set. Setting it in this stub also drops the
			// cached PlayerPrefs, so they are read again from the new folder.
			set { m_dataPath = value; PlayerPrefs.Reload(); }
		}
		public static void LoadLevel(string name) { Host.RequestScene(name); }
		public static void Quit() { Host.quitRequested = true; }
	}

	public class TextAsset : Object { public string text; }
	public class Texture2D : Object { public int width, height; }
	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
		}
	}

	public static class Resources
	{
		private static Dictionary<string, Object> m_registered = new Dictionary<string, Object>();
		/// <summary>The Resources folder that ships with the game code, copied beside the program.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		// Host side: prefabs that a scene file would have left in a Resources folder.
		public static void Register(string path, Object o) { m_registered[path] = o; }
		internal static void Clear() { m_registered.Clear(); }
		public static Object Load(string path)
		{
			Object o;
			if (m_registered.TryGetValue(path, out o)) return o;
			string file = Path.Combine(root, path);
			foreach (string ext in new[] { ".txt", ".xml", ".bytes" })
				if (File.Exists(file + ext)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ext) };
			if (File.Exists(file + ".png"))
			{
				byte[] b = File.ReadAllBytes(file + ".png");
				// A PNG's IHDR chunk holds width and height, big-endian, at bytes 16 and 20.
				return new Texture2D { name = Path.GetFileName(path), width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23] };
			}
			return null;
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, string> m_values;
		private static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		internal static void Reload() { m_values = null; }
		private static Dictionary<string, string> values
		{
			get
			{
				if (m_values == null)
				{
					m_values = new Dictionary<string, string>();
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file))
						{
							int i = line.IndexOf('=');
							if (i > 0) m_values[line.Substring(0, i)] = line.Substring(i + 1);
						}
				}
				return m_values;
			}
		}
		public static int GetInt(string key, int defaultValue)
		{
			string v; int r;
			return values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		/// <summary>
		/// In this stub SetInt writes the file at once, unlike Unity, which keeps changes in memory
		/// until Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in values) lines.Add(p.Key + "=" + p.Value);
			File.WriteAllLines(file, lines);
		}
	}

	public static class RenderSettings { public static Color ambientLight = Color.black; }

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { foreach (Camera c in Host.FindAll<Camera>()) if (c.enabled && c.tag == "MainCamera") return c; return null; }
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
	}

	public class Animator : Behaviour
	{
		private Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) { m_bools[name] = value; }
		public bool GetBool(string name) { bool v; return m_bools.TryGetValue(name, out v) && v; }
	}

	public class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioListener : Behaviour { public static float volume = 1; }

	/// <summary>Holds what would play; no sound is made.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		private float m_startedAt = -1;
		public void Play() { m_startedAt = Time.realtimeSinceStartup; }
		public void Stop() { m_startedAt = -1; }
		public bool isPlaying
		{
			get { return m_startedAt >= 0 && clip != null && (loop || Time.realtimeSinceStartup - m_startedAt < clip.length); }
		}
	}
}
