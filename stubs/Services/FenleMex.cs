// Stand-in for the publisher's more-games package (FenleMex): the game list is read from a local JSON
// file (MOREGAMES_FILE, else Resources/moregames.json beside the build) in place of the publisher's
// server; images are local PNG files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace FenleMex
{
	public static class MoreGamesSettings
	{
		public static bool unityGui = true;

		public static void LoadSettings()
		{
			JsonElement root;
			if (MoreGamesDataDownloader.ReadData(out root) && root.ValueKind == JsonValueKind.Object && root.TryGetProperty("unityGui", out JsonElement v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False))
				unityGui = v.GetBoolean();
		}
	}

	public class GameBoxData
	{
		public string name;
		public string description;
		public string icon;
		public string link;
		public Texture2D texture;
		public event Action<Texture2D> textureLoaded;

		internal void SetTexture(Texture2D t)
		{
			texture = t;
			textureLoaded?.Invoke(t);
		}
	}

	public class MoreGamesDataDownloader : MonoBehaviour
	{
		public event Action jsonReadSuccess;
		public string headerText;
		public string headerImageLink;
		public string headerImageData;
		public List<GameBoxData> gameBoxDataList = new List<GameBoxData>();

		internal static string DataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("MOREGAMES_FILE");
				return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources", "moregames.json") : path;
			}
		}

		internal static bool ReadData(out JsonElement root)
		{
			root = default(JsonElement);
			string path = DataPath;
			if (!File.Exists(path))
				return false;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
					root = doc.RootElement.Clone();
				return true;
			}
			catch (JsonException e)
			{
				Debug.LogWarning("more games: bad data in " + path + ": " + e.Message);
				return false;
			}
		}

		static string Field(JsonElement e, string key)
		{
			JsonElement v;
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		public void DownloadJSONData()
		{
			Debug.Log("more games: read " + DataPath);
			JsonElement root;
			if (!ReadData(out root))
			{
				Debug.LogWarning("more games: no data");
				return;
			}
			JsonElement games = root;
			if (root.ValueKind == JsonValueKind.Object && !root.TryGetProperty("games", out games))
				games = default(JsonElement);
			headerText = Field(root, "headerText") ?? "";
			headerImageLink = Field(root, "headerImage") ?? "";
			headerImageData = Field(root, "headerImageData");
			gameBoxDataList = new List<GameBoxData>();
			if (games.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement g in games.EnumerateArray())
					gameBoxDataList.Add(new GameBoxData { name = Field(g, "name") ?? "", description = Field(g, "description") ?? "", icon = Field(g, "icon") ?? "", link = Field(g, "link") ?? "" });
			}
			Debug.Log("more games: " + gameBoxDataList.Count + " games");
			jsonReadSuccess?.Invoke();
		}

		public void DownloadImageAsTexture(string link, Action<Texture2D> result)
		{
			Texture2D texture = null;
			if (!string.IsNullOrEmpty(link))
			{
				string path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataPath)), link);
				if (File.Exists(path))
					texture = LoadTexture(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
				if (texture == null)
					Debug.LogWarning("more games: no image at " + path);
			}
			result(texture);
		}

		public Texture2D ConvertBase64ToTexture(string data, RectTransform rect)
		{
			byte[] bytes;
			try
			{
				bytes = Convert.FromBase64String(data);
			}
			catch (FormatException)
			{
				return null;
			}
			Texture2D texture = LoadTexture(bytes, "header");
			if (texture != null && rect != null)
				rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.width * texture.height / texture.width);
			return texture;
		}

		public void DowloadGameBoxTexture(int index)
		{
			if (index < 0 || index >= gameBoxDataList.Count)
				return;
			GameBoxData data = gameBoxDataList[index];
			DownloadImageAsTexture(data.icon, t =>
			{
				data.SetTexture(t);
				DowloadGameBoxTexture(index + 1);
			});
		}

		/// <summary>
		/// Only the PNG's width and height are read, so the texture has that size but none of the
		/// image's pixels; Unity's Texture2D.LoadImage decodes the pixels.
		/// </summary>
		static Texture2D LoadTexture(byte[] bytes, string name)
		{
			byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if (bytes.Length < 24 || !bytes.AsSpan(0, 8).SequenceEqual(png))
				return null;
			int width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
			int height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			if (width <= 0 || height <= 0)
				return null;
			return new Texture2D(width, height) { name = name };
		}
	}

	public class GameBox : MonoBehaviour
	{
		public Text gameName;
		public Text gameDescription;
		public RawImage gameIcon;
		GameBoxData data;

		public void Initialize(GameBoxData data)
		{
			if (gameName == null)
				gameName = (Text)Engine.Placeholder(typeof(Text), "gameName", gameObject);
			if (gameDescription == null)
				gameDescription = (Text)Engine.Placeholder(typeof(Text), "gameDescription", gameObject);
			if (gameIcon == null)
				gameIcon = (RawImage)Engine.Placeholder(typeof(RawImage), "gameIcon", gameObject);
			this.data = data;
			gameName.text = data.name;
			gameDescription.text = data.description;
			gameIcon.texture = data.texture;
			data.textureLoaded += t =>
			{
				if (gameIcon != null)
					gameIcon.texture = t;
			};
		}
	}

	public class CameraConfig
	{
		public Camera camera;
		public bool enabled;

		public CameraConfig(Camera camera)
		{
			this.camera = camera;
			enabled = camera.gameObject.activeSelf;
		}
	}

	public class GUIEffects : MonoBehaviour
	{
		const float Duration = 0.3f;
		public bool isRandom;
		Vector3 targetScale;
		float delay;
		float t;

		void Start()
		{
			targetScale = transform.localScale;
			delay = isRandom ? UnityEngine.Random.Range(0f, 0.4f) : 0f;
			transform.localScale = Vector3.zero;
		}

		void Update()
		{
			if (delay > 0f)
			{
				delay -= Time.unscaledDeltaTime;
				return;
			}
			t = Mathf.Min(t + Time.unscaledDeltaTime / Duration, 1f);
			float k = 1f - (1f - t) * (1f - t);
			transform.localScale = targetScale * k;
			if (t >= 1f)
				enabled = false;
		}

		void OnDestroy()
		{
			if (t < 1f && targetScale != Vector3.zero)
				transform.localScale = targetScale;
		}
	}

	public class OverrideAnchor : MonoBehaviour
	{
		public void ApplyAnchorSettings()
		{
			RectTransform t = transform as RectTransform;
			RectTransform p = t != null ? t.parent as RectTransform : null;
			if (p == null)
				return;
			Rect pr = p.rect;
			if (pr.width == 0f || pr.height == 0f)
				return;
			Vector2 min = new Vector2(t.anchorMin.x + t.offsetMin.x / pr.width, t.anchorMin.y + t.offsetMin.y / pr.height);
			Vector2 max = new Vector2(t.anchorMax.x + t.offsetMax.x / pr.width, t.anchorMax.y + t.offsetMax.y / pr.height);
			t.anchorMin = min;
			t.anchorMax = max;
			t.offsetMin = t.offsetMax = Vector2.zero;
		}
	}

	public static class RectTransformExtensions
	{
		public static float GetWidth(this RectTransform trans)
		{
			return trans.rect.width;
		}

		public static float GetHeight(this RectTransform trans)
		{
			return trans.rect.height;
		}

		public static void SetSize(this RectTransform trans, Vector2 newSize)
		{
			Vector2 delta = newSize - trans.rect.size;
			trans.offsetMin = trans.offsetMin - Vector2.Scale(delta, trans.pivot);
			trans.offsetMax = trans.offsetMax + Vector2.Scale(delta, Vector2.one - trans.pivot);
		}

		public static void SetTopPosition(this RectTransform trans, Vector3 top)
		{
			Vector3 p = trans.position;
			p.y = top.y - (1f - trans.pivot.y) * trans.rect.height * trans.lossyScale.y;
			trans.position = p;
		}
	}
}
