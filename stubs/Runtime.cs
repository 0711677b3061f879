// Plain stand-in for Unity's runtime (player loop, Time, Screen, Input, Camera, Debug, SceneManager,
// Social): not the real engine. The host drives it by calling PlayerLoop.frame().
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		// Every GameObject and component, in creation order (dead ones are pruned each frame).
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static bool inFrame;
		static float accumulator;

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// Method by name and parameter count, any visibility, most derived declaration first.
		static MethodInfo find(Type type, string name, int argc)
		{
			if (methods.TryGetValue((type, name, argc), out var m)) return m;
			for (var t = type; t is not null && m is null; t = t.BaseType)
				foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && x.GetParameters().Length == argc) { m = x; break; }
			return methods[(type, name, argc)] = m;
		}

		static void invoke(MethodInfo m, Component c, object[] args) =>
			m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);

		internal static void call(Component c, string name) => invoke(find(c.GetType(), name, 0), c, null);

		// A message with a value prefers the one-parameter method; without, the parameterless one.
		internal static void message(Component c, string name, object value)
		{
			int p = value is null ? 0 : 1;
			var m = find(c.GetType(), name, p) ?? find(c.GetType(), name, 1 - p);
			invoke(m, c, m is null || m.GetParameters().Length == 0 ? null : new[] { value });
		}

		internal static bool live(Behaviour b) => !b.dead && b.enabled && b.go.activeInHierarchy;

		static void start()
		{
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour b && !b.started && live(b))
				{
					b.started = true;
					call(b, "Start");
				}
		}

		static void each(string name)
		{
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour b && b.started && live(b)) call(b, name);
		}

		public static void frame()
		{
			objects.RemoveAll(o => o.dead);
			components.RemoveAll(c => c.dead);
			inFrame = true;
			try
			{
				start();
				accumulator += Time.timeScale;
				while (accumulator >= 1)
				{
					accumulator -= 1;
					start();
					each("FixedUpdate");
					Physics2D.step();
				}
				start();
				each("Update");
				each("LateUpdate");
				Input.keys.Clear();
			}
			finally { inFrame = false; }
			var scene = SceneManagement.SceneManager.pending;
			SceneManagement.SceneManager.pending = null;
			if (scene is not null) SceneManagement.SceneManager.load(scene);
		}

		public static void sendApplicationPause(bool paused)
		{
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour b && live(b)) message(b, "OnApplicationPause", paused);
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
	}

	public static class Screen
	{
		public static int width => 640;
		public static int height => 960;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

		// Host side: the key reads as pressed until the end of the next frame.
		public static void pressKey(KeyCode key) => keys.Add(key);
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (var c in PlayerLoop.components)
					if (c is Camera cam && PlayerLoop.live(cam)) return cam;
				return null;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			if (Environment.GetEnvironmentVariable("UNITY_DEBUG") is not null) Console.Error.WriteLine(message);
		}
	}

	public static class Social
	{
		public static List<string> reports = new List<string>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			reports.Add(FormattableString.Invariant($"{achievementID} {progress}"));
			callback?.Invoke(true);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static List<string> loads = new List<string>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static string pending;

		public static void register(string name, Action build) => builders[name] = build;

		// Outside a frame at once; during a frame at its end.
		public static void LoadScene(string sceneName)
		{
			if (PlayerLoop.inFrame) pending = sceneName;
			else load(sceneName);
		}

		internal static void load(string name)
		{
			loads.Add(name);
			foreach (var g in PlayerLoop.objects.ToArray())
				if (!g.dead && g.transform.parent is null && !g.kept) Object.Destroy(g);
			if (builders.TryGetValue(name, out var build)) build();
		}
	}
}
