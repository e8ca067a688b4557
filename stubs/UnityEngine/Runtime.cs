// Stand-in for the engine's services: Application (settings from environment variables), Debug (console),
// Screen (fixed size), Input (set by the start), Camera (orthographic), Resources (files under Assets/Resources),
// the asset types (TextAsset, Sprite), renderers and the editor-only GUI/Gizmos/TextEditor. Not the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	/// <summary>Settings come from the environment (GAME_DATA_PATH, GAME_CACHE_PATH, GAME_VERSION, GAME_SERVER,
	/// GAME_EDITOR); the start and the tests may also set them.</summary>
	public static class Application
	{
		static string mDataPath, mCachePath;
		/// <summary>The folders exist, as the engine makes them.</summary>
		public static string persistentDataPath { get { Directory.CreateDirectory(mDataPath); return mDataPath; } set { mDataPath = value; } }
		public static string temporaryCachePath { get { Directory.CreateDirectory(mCachePath); return mCachePath; } set { mCachePath = value; } }
		public static string version { get; set; }
		public static bool isEditor { get; set; }
		/// <summary>
		/// Always true here; Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static SystemLanguage systemLanguage { get; set; }
		/// <summary>
		/// Always a Linux value here; Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform => isEditor ? RuntimePlatform.LinuxEditor : RuntimePlatform.LinuxPlayer;
		/// <summary>host:port that every WWW request is sent to (GAME_SERVER), or null.</summary>
		public static string gameServer { get; set; }
		/// <summary>
		/// Follows gameServer here; Unity reports the device's network state.
		/// </summary>
		public static NetworkReachability internetReachability =>
			string.IsNullOrEmpty(gameServer) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>The last URL given to OpenURL.</summary>
		public static string lastOpenedURL { get; private set; }

		static Application() { Init(); }
		internal static void Init()
		{
			string Env(string n) { string v = Environment.GetEnvironmentVariable(n); return string.IsNullOrEmpty(v) ? null : v; }
			persistentDataPath = Env("GAME_DATA_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/game-data");
			temporaryCachePath = Env("GAME_CACHE_PATH") ?? "/tmp/game-cache";
			version = Env("GAME_VERSION") ?? "1.0";
			gameServer = Env("GAME_SERVER");
			isEditor = Env("GAME_EDITOR") == "1";
			// Fixed to English here; Unity reports the device's language.
			systemLanguage = SystemLanguage.English;
			lastOpenedURL = null;
		}

		public static void OpenURL(string url) { lastOpenedURL = url; Console.Out.WriteLine("[Application.OpenURL] " + url); }
		/// <summary>
		/// Logs and sets a loop flag here; Unity closes the player and ignores the call in the
		/// editor.
		/// </summary>
		public static void Quit() { Console.Out.WriteLine("[Application.Quit]"); EngineLoop.QuitRequested = true; }
	}

	public static class Debug
	{
		/// <summary>
		/// True only when isEditor is set; Unity is also true in development builds.
		/// </summary>
		public static bool isDebugBuild => Application.isEditor;
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("[Error] " + message); }
		/// <summary>
		/// Draws nothing here; Unity draws the line in the scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void Break() { }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size here; Unity gives the size of the actual window.
		/// </summary>
		public static int width => 1152;
		public static int height => 648;
		public static int sleepTimeout { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>Mouse and keys as the start sets them between frames; Down/Up hold for the next frame only.</summary>
	public static class Input
	{
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount => 0;
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (held[button] == pressed) return;
			held[button] = pressed;
			if (pressed) down[button] = true; else up[button] = true;
		}
		/// <summary>A key pressed and released: GetKeyDown and GetKey true for the next frame.</summary>
		public static void PressKey(KeyCode key) { keysDown.Add(key); keysHeld.Add(key); }

		internal static void EndFrame()
		{
			Array.Clear(down, 0, 3); Array.Clear(up, 0, 3);
			// keysHeld is cleared too, so GetKey is true for one frame only; in Unity it stays
			// true while the key is held down.
			keysDown.Clear(); keysHeld.Clear();
		}
		internal static void Clear() { EndFrame(); Array.Clear(held, 0, 3); mousePosition = Vector3.zero; }
	}

	/// <summary>An orthographic camera looking along +z, without rotation.</summary>
	public sealed class Camera : Behaviour
	{
		internal static List<Camera> all = new List<Camera>();
		public float orthographicSize = 5;
		const float near = 0.3f;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main => all.FirstOrDefault(c => c.mEnabled && c.go.activeInHierarchy && c.tag == "MainCamera");

		float UnitsPerPixel => 2 * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel, c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f, (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 pos) { return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, near)), Vector3.forward); }
	}

	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		internal TextAsset(byte[] bytes) { mBytes = bytes; }
		public byte[] bytes => mBytes;
		public string text => Encoding.UTF8.GetString(mBytes);
	}

	public sealed class Sprite : Object
	{
		internal Rect mRect;
		public Rect rect => mRect;
	}

	/// <summary>Loads from the files under `root` (Assets/Resources by default, relative to the working directory),
	/// as conventions.md describes; each file gives one instance, kept for later calls.</summary>
	public static class Resources
	{
		public static string root = "Assets/Resources";
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] extensions = { ".txt", ".json", ".bytes", ".png", ".wav", ".controller" };

		internal static void Clear() { cache.Clear(); root = "Assets/Resources"; }

		public static Object Load(string path) { return LoadAll(path).FirstOrDefault(); }
		public static T Load<T>(string path) where T : Object { return LoadAll(path).OfType<T>().FirstOrDefault(); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path).OfType<T>().ToArray(); }

		/// <summary>The assets at that path: every file of a folder in natural name order, else the files named path.*.</summary>
		public static Object[] LoadAll(string path)
		{
			path = path.Trim('/');
			string full = Path.Combine(root, path);
			IEnumerable<string> files = Directory.Exists(full)
				? Directory.GetFiles(full).OrderBy(f => Regex.Replace(Path.GetFileName(f), @"\d+", m => m.Value.PadLeft(10, '0')), StringComparer.Ordinal)
				: extensions.Select(e => full + e).Where(File.Exists);
			var r = new List<Object>();
			foreach (string f in files) { Object o = LoadFile(f); if (o != null) r.Add(o); }
			return r.ToArray();
		}

		static Object LoadFile(string file)
		{
			if (cache.TryGetValue(file, out Object o)) return o;
			byte[] b = File.ReadAllBytes(file);
			switch (Path.GetExtension(file))
			{
				case ".txt": case ".json": case ".bytes": o = new TextAsset(b); break;
				case ".png":
					bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
					o = new Sprite { mRect = png ? new Rect(0, 0, BigEndian(b, 16), BigEndian(b, 20)) : new Rect(0, 0, 100, 100) };
					break;
				case ".wav": o = new AudioClip(WavLength(b)); break;
				case ".controller": o = new RuntimeAnimatorController(Encoding.UTF8.GetString(b)); break;
				default: return null;
			}
			o.mName = Path.GetFileNameWithoutExtension(file);
			return cache[file] = o;
		}

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		static float WavLength(byte[] b)
		{
			int byteRate = 0;
			for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
			{
				string id = Encoding.ASCII.GetString(b, i, 4);
				if (id == "fmt " && i + 16 <= b.Length) byteRate = BitConverter.ToInt32(b, i + 16);
				if (id == "data") return byteRate > 0 ? BitConverter.ToInt32(b, i + 4) / (float)byteRate : 0;
				if (BitConverter.ToInt32(b, i + 4) < 0) break;
			}
			return 0;
		}
	}

	public class Material : Object { public Color color = Color.white; }
	public class Mesh : Object { }
	public class Font : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		Material mMaterial;
		public Material material { get { return mMaterial ?? (mMaterial = new Material()); } set { mMaterial = value; } }
	}
	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}
	public sealed class MeshRenderer : Renderer { }

	public class GUISkin : Object { }
	/// <summary>Immediate-mode GUI: nothing is drawn here.</summary>
	public static class GUI
	{
		public static GUISkin skin { get; set; }
		/// <summary>
		/// Draws nothing here; Unity draws a box during OnGUI.
		/// </summary>
		public static void Box(Rect position, string text) { }
	}
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
	/// <summary>Copy puts the text on a clipboard kept in the process.</summary>
	public class TextEditor
	{
		internal static string clipboard;
		public string text = "";
		public void SelectAll() { }
		/// <summary>
		/// Keeps the text in a static field rather than on the system clipboard, and SelectAll does
		/// nothing.
		/// </summary>
		public void Copy() { clipboard = text; }
	}
}
