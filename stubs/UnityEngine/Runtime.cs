// Stand-in for the Unity engine's runtime services (UnityEngine): time, input fed by the host,
// application, debug printing, PlayerPrefs saved to a file, Resources reading src/Resources,
// screen, attributes and the plain asset types (blank placeholders: no rendering, no sound).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Static state stands in for the engine and the host drives it. Time moves only when Advance
	/// is called. Input holds key sets that Press and Release fill and EndFrame clears each frame.
	/// PlayerPrefs reads its JSON file on first access and writes it on Save or Quit. Resources
	/// tries host-built assets first, then files under a Resources folder beside the program, and
	/// caches what it finds.
	/// </summary>
	public static class Time
	{
		static float _time, _delta, _unscaledDelta, _realtime;
		internal static bool inFixedStep;
		internal static float timeSinceLevelLoadStart;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime;
		public static int frameCount;

		public static float time
		{
			get { return inFixedStep ? fixedTime : _time; }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : _delta; }
		}

		public static float unscaledDeltaTime
		{
			get { return _unscaledDelta; }
		}

		public static float realtimeSinceStartup
		{
			get { return _realtime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return _time - timeSinceLevelLoadStart; }
		}

		internal static void Advance(float frame)
		{
			_unscaledDelta = frame;
			_realtime += frame;
			_delta = frame * timeScale;
			_time += _delta;
			frameCount++;
		}
	}

	public enum KeyCode
	{
		Tab = 9, Escape = 27, Space = 32,
		A = 97, C = 99, D = 100, P = 112, S = 115, W = 119, Y = 121,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public struct Touch
	{
	}

	/// <summary>Input as the host feeds it: keys held, pressed and released this frame, tilt, touches.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;
		public static List<Touch> touchList = new List<Touch>();

		public static void Press(KeyCode key)
		{
			if (held.Add(key))
				down.Add(key);
		}

		public static void Release(KeyCode key)
		{
			if (held.Remove(key))
				up.Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		/// <summary>
		/// Keys give an instant -1, 0 or 1 with no smoothing, and an unknown axis name gives 0,
		/// whereas Unity smooths axes and throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axis)
		{
			switch (axis)
			{
				case "Horizontal":
					return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical":
					return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
				default:
					return 0f;
			}
		}

		public static int touchCount
		{
			get { return touchList.Count; }
		}

		public static string[] GetJoystickNames()
		{
			return new string[0];
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

	public enum RuntimePlatform { Android = 11 }

	public static class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>Set when the game asks to quit; the host then ends.</summary>
		public static bool quitRequested;
		/// <summary>Set only by tests that reach the billing stand-in; this machine has no network.</summary>
		public static bool ReachableForTests;

		public static NetworkReachability internetReachability
		{
			get { return ReachableForTests ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static string version
		{
			get { return "1.0"; }
		}

		public static void Quit()
		{
			if (quitRequested)
				return;
			quitRequested = true;
			PlayerPrefs.Save();
			Console.WriteLine("quit");
		}

		/// <summary>
		/// Only prints the address; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("open url: " + url);
		}

		public static void LoadLevel(string name)
		{
			SceneManagement.SceneManager.LoadScene(name);
		}

		public static void LoadLevel(int index)
		{
			SceneManagement.SceneManager.LoadScene(index);
		}
	}

	public static class SystemInfo
	{
		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}
	}

	/// <summary>Debug output goes to standard error, so standard output keeps the host's answers.</summary>
	public static class Debug
	{
		public static bool isDebugBuild = true;

		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("error: " + message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception e)
		{
			Console.Error.WriteLine("exception: " + e);
		}

		/// <summary>
		/// Empty body: nothing is drawn, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}
	}

	/// <summary>Saved to one file: PLAYERPREFS_FILE names it, else PlayerPrefs.json in the user's data folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;

		public static string FilePath
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				if (!string.IsNullOrEmpty(file))
					return file;
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "racing-game", "PlayerPrefs.json");
			}
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, JsonElement>();
					if (File.Exists(FilePath) && new FileInfo(FilePath).Length > 0)
						values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
				}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void Save()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	public static class Resources
	{
		/// <summary>Assets the host provides by path (prefabs built in code).</summary>
		public static readonly Dictionary<string, Func<Object>> Assets = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type)
		{
			if (loaded.TryGetValue(path, out Object cached) && cached && type.IsInstanceOfType(cached))
				return cached;
			Object result = null;
			if (Assets.TryGetValue(path, out Func<Object> make))
				result = make();
			else if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				if (file != null)
					result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			// A missing asset of any other concrete type comes from Engine.Placeholder and is
			// cached, where Unity's Load returns null.
			if (result == null && type != typeof(GameObject) && type != typeof(TextAsset) && type != typeof(Object) && !type.IsAbstract)
				result = Engine.Placeholder(type, Path.GetFileName(path), null);
			if (result != null && !(result is GameObject go && !go.isAsset))
				loaded[path] = result;
			return type.IsInstanceOfType(result) ? result : null;
		}

		/// <summary>
		/// Empty body, and the cached entry stays, so a later Load of the same path gives back the
		/// same object; Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object asset)
		{
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.AllObjects().SelectMany(g => g.GetComponents<T>()).ToArray();
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this(new byte[0])
		{
		}

		public TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return data; }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone;
		public bool allowSceneActivation = true;
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> task;
		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			task = client.GetStringAsync(url);
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		/// <summary>Holds the frame until the request is done or failed: game time here runs far ahead of the network.</summary>
		internal void WaitDone()
		{
			Task.WaitAny(task);
		}

		public string text
		{
			get { return task.IsCompletedSuccessfully ? task.Result : ""; }
		}

		public string error
		{
			get { return task.IsFaulted ? task.Exception.InnerException.Message : null; }
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "");
		}

		public void Dispose()
		{
		}
	}

	public enum ScreenOrientation { LandscapeLeft = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>
	/// Fixed size and density that nothing here changes; in Unity these report the real window and
	/// are read-only.
	/// </summary>
	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 320f;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class HideInInspector : Attribute
	{
	}

	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute()
		{
		}

		public SpaceAttribute(float height)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is dropped; Unity adds the required component whenever this one is added.
		/// </summary>
		public RequireComponent(Type type)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	public class Texture : Object
	{
		public int width = 1;
		public int height = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		Color[] pixels = new Color[1];

		/// <summary>
		/// Every pixel in the overlap with the texture is set to black instead of being read from
		/// the screen or RenderTexture.active as Unity does.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height && y + destY < height; y++)
				for (int x = 0; x < (int)source.width && x + destX < width; x++)
					pixels[(y + destY) * width + x + destX] = Color.black;
		}

		public void Apply()
		{
		}

		/// <summary>Writes the pixels as an uncompressed image (a placeholder for JPG: nothing is rendered here).</summary>
		public byte[] EncodeToJPG(int quality)
		{
			byte[] data = new byte[pixels.Length * 3];
			for (int i = 0; i < pixels.Length; i++)
			{
				Color32 c = pixels[i];
				data[i * 3] = c.r;
				data[i * 3 + 1] = c.g;
				data[i * 3 + 2] = c.b;
			}
			return data;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
	}

	public class Cubemap : Texture
	{
	}

	public class Sprite : Object
	{
		public Texture2D texture = new Texture2D();

		public float pixelsPerUnit = 100f;

		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(texture.width / pixelsPerUnit, texture.height / pixelsPerUnit, 0f)); }
		}
	}

	public class Shader : Object
	{
		static readonly List<string> ids = new List<string>();
		public static readonly HashSet<string> keywords = new HashSet<string>();

		public static int PropertyToID(string name)
		{
			if (!ids.Contains(name))
				ids.Add(name);
			return ids.IndexOf(name);
		}

		internal static string Name(int id)
		{
			return ids[id];
		}

		public static void EnableKeyword(string keyword)
		{
			keywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			keywords.Remove(keyword);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		internal Renderer owner;

		public Material()
		{
		}

		public Material(Material source)
		{
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			foreach (KeyValuePair<string, object> p in source.properties)
				properties[p.Key] = p.Value;
		}

		public void SetTexture(string name, Texture value)
		{
			properties[name] = value;
		}

		public void SetTexture(int id, Texture value)
		{
			SetTexture(Shader.Name(id), value);
		}

		public void SetVector(int id, Vector4 value)
		{
			SetVector(Shader.Name(id), value);
		}

		public void SetVector(string name, Vector4 value)
		{
			properties[name] = value;
		}

		/// <summary>
		/// True only for names set on this material; Unity asks the shader whether it has the
		/// property.
		/// </summary>
		public bool HasProperty(string name)
		{
			return properties.ContainsKey(name);
		}
	}

	public class Font : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public enum MeshTopology { Triangles = 0 }

	public class Mesh : Object
	{
		List<int[]> indices = new List<int[]> { new int[0] };
		List<MeshTopology> topologies = new List<MeshTopology> { MeshTopology.Triangles };
		public Vector4[] tangents = new Vector4[0];
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		public int[] triangles
		{
			get { return indices[0]; }
			set
			{
				indices[0] = value;
				topologies[0] = MeshTopology.Triangles;
			}
		}

		public int subMeshCount
		{
			get { return indices.Count; }
			set
			{
				while (indices.Count < value)
				{
					indices.Add(new int[0]);
					topologies.Add(MeshTopology.Triangles);
				}
				if (value < indices.Count)
				{
					indices.RemoveRange(value, indices.Count - value);
					topologies.RemoveRange(value, topologies.Count - value);
				}
			}
		}

		public void SetIndices(int[] values, MeshTopology topology, int submesh)
		{
			indices[submesh] = values;
			topologies[submesh] = topology;
		}

		public int[] GetIndices(int submesh)
		{
			return indices[submesh];
		}

		public MeshTopology GetTopology(int submesh)
		{
			return topologies[submesh];
		}
	}
}
