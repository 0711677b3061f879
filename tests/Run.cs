using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the example joins it (its scene, the stand-in's player loop), after clearing
/// what the game keeps in statics and saved values between runs.
/// </summary>
static class Run {

	static Run() {
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "game-tests"));
	}

	public static GameController game => GameScene.controller;
	public static Character character => game.character;
	public static Room room => game.currentRoom.GetComponent<Room>();

	public static void start(params (string, int)[] prefs) {
		PlayerPrefs.DeleteAll();
		foreach ((string key, int value) in prefs) {
			PlayerPrefs.SetInt(key, value);
		}
		Persistent.instance = null;
		StorePanel.tierPrices.Clear();
		UnityEngine.Random.InitState(1);
		Program.start();
	}

	/// <summary>
	/// A continued run in the given room: reloads the scene and waits out the countdown.
	/// </summary>
	public static void resume(RoomData rd, bool flipped = false, bool hard = false) {
		Persistent.instance.currentRoomData = rd;
		Persistent.instance.currentRoomIsFlipped = flipped;
		Persistent.instance.currentRoomIsHard = hard;
		cmd("reload");
		frames(140);
	}

	public static string cmd(params string[] words) => Program.run(words);

	public static void frames(int n) => Program.frames(n);

	public static T[] pieces<T>() => game.currentRoom.GetComponentsInChildren<T>();

	public static T get<T>(object o, string name) =>
		(T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(o);

	public static object call(object o, string name, params object[] args) =>
		o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

	public static Vector3 cell(int x, int row) => new Vector3(x * GameController.tileSize, -row * GameController.tileSize, 0);
}
