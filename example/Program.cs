using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part at run time: loads the game scene, runs frames and delivers input, taking
/// commands from the arguments or, with none, from standard input. After each command it prints
/// a status line and what the stand-ins recorded since the last one.
/// </summary>
public static class Program {

	static int sounds, views, reports, purchases, loads;

	public static void Main(string[] args) {
		start();
		List<string> words = new List<string>(args);
		if (words.Count == 0) {
			string line;
			while ((line = Console.ReadLine()) != null) {
				words.AddRange(split(line));
			}
		}
		int i = 0;
		while (i < words.Count) {
			int used = 1 + Math.Min(arity(words, i), words.Count - i - 1);
			Console.WriteLine(run(words.GetRange(i, used).ToArray()));
			i += used;
		}
	}

	/// <summary>
	/// Loads the game scene and runs two frames: the first room is built on the first, and its
	/// character starts on the second.
	/// </summary>
	public static void start() {
		GameScene.register();
		SceneManager.LoadScene("game");
		frames(2);
	}

	static List<string> split(string line) {
		List<string> words = new List<string>();
		string[] parts = line.Split('"');
		for (int i = 0; i < parts.Length; i++) {
			if (i % 2 == 1) {
				words.Add(parts[i]);
			}
			else {
				words.AddRange(parts[i].Split(new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries));
			}
		}
		return words;
	}

	/// <summary>
	/// How many words follow the command at i; exit takes a side only when one is given.
	/// </summary>
	static int arity(List<string> words, int i) {
		switch (words[i]) {
			case "frames": case "touch": case "powerup": return 1;
			case "pref": return 2;
			case "exit": return i + 1 < words.Count && (words[i + 1] == "right" || words[i + 1] == "left" || words[i + 1] == "down") ? 1 : 0;
			default: return 0;
		}
	}

	public static void frames(int n) {
		for (int i = 0; i < n; i++) {
			PlayerLoop.frame();
		}
	}

	static void click(GameObject button) {
		button.SendMessage("OnMouseDown");
		PlayerLoop.frame();
		button.SendMessage("OnMouseUpAsButton");
		button.SendMessage("OnMouseUp");
		PlayerLoop.frame();
	}

	static Room room() {
		return GameScene.controller.currentRoom.GetComponent<Room>();
	}

	static T piece<T>() where T : Component {
		foreach (T t in GameScene.controller.currentRoom.GetComponentsInChildren<T>()) {
			return t;
		}
		return null;
	}

	/// <summary>
	/// The side of an exit as the current room shows it; side exits use the middle of their half,
	/// bottom exits the column of their opening.
	/// </summary>
	static Vector3 outside(RoomData.PossibleExits e) {
		Vector3 cam = Camera.main.transform.position;
		float x = GameController.roomXOffset + 0.1f;
		float top = cam.y + GameController.roomYOffset;
		switch (e) {
			case RoomData.PossibleExits.LT: return new Vector3(cam.x - x, top - 9.5f * GameController.tileSize, 1);
			case RoomData.PossibleExits.LB: return new Vector3(cam.x - x, top - 19.5f * GameController.tileSize, 1);
			case RoomData.PossibleExits.RT: return new Vector3(cam.x + x, top - 9.5f * GameController.tileSize, 1);
			case RoomData.PossibleExits.RB: return new Vector3(cam.x + x, top - 19.5f * GameController.tileSize, 1);
			case RoomData.PossibleExits.BL: return new Vector3(cam.x - GameController.roomXOffset + 2.5f * GameController.tileSize, cam.y - GameController.roomYOffset - 0.1f, 1);
			default: return new Vector3(cam.x - GameController.roomXOffset + 11.5f * GameController.tileSize, cam.y - GameController.roomYOffset - 0.1f, 1);
		}
	}

	static string exit(string side) {
		// Walking to an exit takes longer than the neighbours take to build.
		while (GameScene.controller.roomCreations.Count > 0) {
			PlayerLoop.frame();
		}
		Room r = room();
		foreach (RoomData.PossibleExits e in r.roomData.exits) {
			RoomData.PossibleExits shown = r.flipped ? RoomData.getFlippedX(e) : e;
			string s = shown == RoomData.PossibleExits.LT || shown == RoomData.PossibleExits.LB ? "left" : shown == RoomData.PossibleExits.RT || shown == RoomData.PossibleExits.RB ? "right" : "down";
			if (side == null || side == s) {
				GameScene.controller.character.transform.position = outside(shown);
				for (int i = 0; i < 150; i++) {
					PlayerLoop.frame();
					if (i > 1 && GameScene.controller.changingRoomTimer == 0 && GameScene.controller.roomCreations.Count == 0) {
						break;
					}
				}
				return null;
			}
		}
		return "no exit " + side + " in this room";
	}

	static string touch(string what) {
		Character c = GameScene.controller.character;
		Component p = null;
		Vector3 at = Vector3.zero;
		if (what == "coin") {
			p = piece<Coin>();
			at = p ? p.transform.position : at;
		}
		else if (what == "crumble") {
			p = piece<CrumbleTile>();
			at = p ? p.transform.position + new Vector3(0.125f, 0.05f, 0) : at;
		}
		else if (what == "warp") {
			WarpPipe w = piece<WarpPipe>();
			p = w;
			at = w ? w.teleporter.transform.position : at;
		}
		else if (what == "laser") {
			Laser l = piece<Laser>();
			p = l;
			at = l ? l.transform.position + new Vector3(Mathf.Cos(l.rotation * Mathf.Deg2Rad), Mathf.Sin(l.rotation * Mathf.Deg2Rad), 0) * 0.3f : at;
		}
		else if (what == "bullet") {
			if (!piece<CannonTile>()) {
				return "no bullet in this room";
			}
			for (int i = 0; i < 200 && !p; i++) {
				PlayerLoop.frame();
				p = piece<Bullet>();
			}
			at = p ? p.transform.position : at;
		}
		if (!p) {
			return "no " + what + " in this room";
		}
		c.transform.position = new Vector3(at.x, at.y, c.transform.position.z);
		frames(5);
		return null;
	}

	/// <summary>
	/// What a text component shows: the names of its glyph sprites.
	/// </summary>
	public static string shown(TextComponent t) {
		string s = "";
		foreach (SpriteRenderer r in t.GetComponentsInChildren<SpriteRenderer>()) {
			s += r.sprite.name;
		}
		return s == "" ? "-" : s;
	}

	static string shop() {
		StorePanel p = GameScene.store;
		return "shop quantities " + shown(p.textQuantity1) + " " + shown(p.textQuantity2) + " " + shown(p.textQuantity3)
			+ " prices " + shown(p.textPrice1) + " " + shown(p.textPrice2) + " " + shown(p.textPrice3)
			+ " greyed " + (p.greyButton1.activeSelf && p.greyButton2.activeSelf && p.greyButton3.activeSelf);
	}

	public static string run(string[] w) {
		string said = null;
		switch (w[0]) {
			case "frames": frames(int.Parse(w[1])); break;
			case "exit": said = exit(w.Length > 1 ? w[1] : null); break;
			case "ceiling":
				Transform t = GameScene.controller.character.transform;
				t.position = new Vector3(t.position.x, Camera.main.transform.position.y + GameController.roomYOffset + 0.2f, t.position.z);
				PlayerLoop.frame();
				said = "character y " + t.position.y.ToString("0.00");
				break;
			case "touch": said = touch(w[1]); break;
			case "esc": Input.pressKey(KeyCode.Escape); PlayerLoop.frame(); break;
			case "cog": click(GameScene.cog); break;
			case "apppause": PlayerLoop.sendApplicationPause(true); PlayerLoop.frame(); break;
			case "store": GameScene.popup.switchPanel(InGamePopup.PANEL_IDS.STORE); PlayerLoop.frame(); said = shop(); break;
			case "tier1": click(GameScene.store.tier1Button); break;
			case "back": click(GameScene.store.backButton); break;
			case "powerup":
				GameScene.controller.character.powerups |= w[1] == "magnet" ? Character.POWERUPS.COIN_MAGNET : w[1] == "bonus" ? Character.POWERUPS.BONUS_ROOM : Character.POWERUPS.TELEPORT;
				break;
			case "pref": PlayerPrefs.SetInt(w[1], int.Parse(w[2])); PlayerPrefs.Save(); break;
			case "reload": start(); break;
			default: said = "unknown command " + w[0]; break;
		}
		return string.Join(" ", w) + (said != null ? ": " + said : "") + "\n" + status();
	}

	static string recorded(string title, List<string> list, ref int seen) {
		string s = list.Count > seen ? "\n  " + title + ": " + string.Join(", ", list.GetRange(seen, list.Count - seen)) : "";
		seen = list.Count;
		return s;
	}

	public static string status() {
		string s;
		if (!GameScene.controller) {
			s = "  no game scene";
		}
		else {
			Room r = room();
			Character c = GameScene.controller.character;
			s = "  room " + r.roomData.roomName + " flipped " + r.flipped + " hard " + r.hard + " score " + Persistent.instance.score
				+ " coins " + GameController.totalCoins + " timeScale " + Time.timeScale.ToString("0.000") + " paused " + GameScene.controller.isPaused()
				+ " dead " + (c ? c.isDead() : false);
			if (GameScene.controller.countdown.gameObject.activeSelf) {
				s += " countdown " + shown(GameScene.controller.countdown);
			}
			if (GameScene.controller.bestLabel.activeSelf) {
				s += " best-label";
			}
			if (GameScene.popup.getCurrentPanelId() != InGamePopup.PANEL_IDS.NO_POPUP) {
				s += " popup " + GameScene.popup.getCurrentPanelId();
			}
		}
		s += recorded("sounds", AudioSource.played, ref sounds);
		s += recorded("screens", GameServices.screenViews, ref views);
		s += recorded("achievements", Social.reports, ref reports);
		s += recorded("purchases", GameServices.purchaseRequests, ref purchases);
		s += recorded("scenes", SceneManager.loads, ref loads);
		return s;
	}
}
