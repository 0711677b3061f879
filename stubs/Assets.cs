// Plain stand-in for Unity's assets, rendering and audio components, Resources and PlayerPrefs:
// not the real engine. Nothing is drawn or played; audio requests are only recorded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public Texture2D(int width, int height) { }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
	}

	public struct Bounds
	{
		public Vector3 center, size;
	}

	public abstract class Renderer : Component
	{
		public abstract Bounds bounds { get; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;

		public override Bounds bounds
		{
			get
			{
				var b = new Bounds { center = transform.position };
				if (sprite is not null)
				{
					Vector3 s = transform.localScale;
					float u = sprite.pixelsPerUnit;
					b.size = new Vector3(sprite.rect.width / u * Math.Abs(s.x), sprite.rect.height / u * Math.Abs(s.y), 0);
				}
				return b;
			}
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		// Clip name of every Play/PlayOneShot, in order.
		public static List<string> played = new List<string>();

		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip is not null;
			if (isPlaying) played.Add(clip.name);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip is not null) played.Add(clip.name);
		}
	}

	public static class Resources
	{
		public static Object Load(string path, Type type)
		{
			if (type == typeof(AudioClip)) return new AudioClip { name = path };
			if (type != typeof(TextAsset)) return null;
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
			return File.Exists(file) ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } : null;
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
	}

	// Saved as "key=value" lines in <LocalApplicationData>/platform_game/playerprefs.txt.
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;

		static string file => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "platform_game", "playerprefs.txt");

		static Dictionary<string, int> prefs()
		{
			if (values is not null) return values;
			values = new Dictionary<string, int>();
			if (File.Exists(file))
				foreach (var line in File.ReadAllLines(file))
				{
					int i = line.LastIndexOf('=');
					if (i > 0 && int.TryParse(line.Substring(i + 1), out var v)) values[line.Substring(0, i)] = v;
				}
			return values;
		}

		public static int GetInt(string key, int defaultValue = 0) => prefs().TryGetValue(key, out var v) ? v : defaultValue;

		public static void SetInt(string key, int value) => prefs()[key] = value;

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			var lines = new List<string>();
			foreach (var p in prefs()) lines.Add(p.Key + "=" + p.Value);
			File.WriteAllLines(file, lines);
		}

		public static void DeleteAll()
		{
			prefs().Clear();
			Save();
		}
	}
}
