using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part of the game scene: what the Unity editor would hold. Builds the scene's
/// objects and the room prefabs in code, with blank placeholder sprites named and counted as the
/// scripts index them. No game logic lives here.
/// </summary>
public static class GameScene {

	public static GameController controller;
	public static InGamePopup popup;
	public static StorePanel store;
	public static GameObject cog;

	static GameObject prefabRoot;
	static List<GameObject> prefabs = new List<GameObject>();

	public static void register() {
		SceneManager.register("game", build);
	}

	static Sprite sprite(string name, int w = 16, int h = 16) {
		Sprite s = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0, 1), GameController.pixelsPerUnit);
		s.name = name;
		return s;
	}

	static Sprite[] sprites(string prefix, int first, int count, int w = 16, int h = 16) {
		Sprite[] list = new Sprite[count];
		for (int i = 0; i < count; i++) {
			list[i] = sprite(prefix + (first + i), w, h);
		}
		return list;
	}

	static GameObject child(GameObject parent, string name, bool active = true) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	static T add<T>(GameObject go, string spriteName = null) where T : Component {
		if (spriteName != null) {
			go.AddComponent<SpriteRenderer>().sprite = sprite(spriteName);
		}
		return go.AddComponent<T>();
	}

	static BoxCollider2D box(GameObject go, float w, float h, float x, float y, bool trigger) {
		BoxCollider2D b = go.AddComponent<BoxCollider2D>();
		b.size = new Vector2(w, h);
		b.offset = new Vector2(x, y);
		b.isTrigger = trigger;
		return b;
	}

	static GameObject prefab(string name) {
		GameObject go = child(prefabRoot, name);
		go.AddComponent<SpriteRenderer>().sprite = sprite(name);
		prefabs.Add(go);
		return go;
	}

	static TextComponent text(GameObject parent, string name, Sprite[] glyphs) {
		TextComponent t = add<TextComponent>(child(parent, name));
		t.glyphs = glyphs;
		return t;
	}

	/// <summary>
	/// Prefabs are assets in Unity: made once, under an inactive root kept across scene loads.
	/// </summary>
	static void buildPrefabs() {
		prefabRoot = new GameObject("prefabs");
		prefabRoot.SetActive(false);
		Object.DontDestroyOnLoad(prefabRoot);

		prefabs.Add(child(prefabRoot, "room"));
		prefabs[0].AddComponent<Room>();
		prefab("tile_small");
		prefab("background_tile").tag = "background";

		GameObject rodent = prefab("blue_rodent");
		Character character = rodent.AddComponent<Character>();
		box(rodent, 0.2f, 0.2f, 0, 0, false);
		rodent.AddComponent<Rigidbody2D>();
		character.magnetField = child(rodent, "magnetField");
		character.ninjutsuSign = child(rodent, "ninjutsuSign", false);

		GameObject coin = prefab("coin");
		Coin c = coin.AddComponent<Coin>();
		c.animSprites = sprites("coin_", 0, 29);
		c.collectedSprites = sprites("coin_collected_", 0, 8);
		box(coin, 0.15f, 0.15f, 0, 0, true);

		GameObject crumble = prefab("tile_crumble");
		crumble.AddComponent<CrumbleTile>().animSprites = sprites("crumble_", 0, 28);
		box(crumble, 0.25f, 0.25f, 0.125f, -0.125f, false);

		GameObject door = prefab("tile_door");
		door.AddComponent<Door>().animSprites = sprites("door_", 0, 23);
		box(door, 0.25f, 0.75f, 0.125f, -0.375f, false);

		GameObject cloud = prefab("cloud_platform");
		cloud.AddComponent<CloudPlatform>();
		box(cloud, 0.25f, 0.125f, 0.125f, -0.0625f, false);

		GameObject wallLaser = prefab("wall_laser");
		WallLaser wl = wallLaser.AddComponent<WallLaser>();
		wl.sprites = sprites("wall_laser_", 0, 2);
		wl.laser = child(wallLaser, "laser");
		add<Laser>(wl.laser, "laser_beam");

		GameObject rotatingLaser = prefab("rotating_laser");
		RotatingLaser rl = rotatingLaser.AddComponent<RotatingLaser>();
		rl.sprites = sprites("rotating_laser_", 0, 12);
		rl.laser = child(rotatingLaser, "laser");
		add<Laser>(rl.laser, "laser_beam");
		rl.pin = child(rotatingLaser, "pin");
		rl.pin.AddComponent<SpriteRenderer>();

		for (int i = 1; i <= 2; i++) {
			GameObject pipe = prefab("warp_pipe" + i);
			WarpPipe wp = pipe.AddComponent<WarpPipe>();
			wp.teleporter = child(pipe, "teleporter");
			wp.teleporter.transform.localPosition = new Vector3(0.125f, -0.125f, 0);
			box(wp.teleporter, 0.25f, 0.25f, 0, 0, true);
		}

		prefab("wielder").AddComponent<Wielder>().sprites = sprites("wielder_", 0, 15);
		prefab("squash_block1").AddComponent<SquashBlock>();
		prefab("squash_block2").AddComponent<SquashBlock>();
		prefab("squash_laser1").AddComponent<SquashBlockLaser>();
		prefab("tile_cannon_0").AddComponent<CannonTile>();
		prefab("bullet_anim").AddComponent<Bullet>();
		prefab("spikeball_tunnel_mouth").AddComponent<SpikeBallGenerator>();
		GameObject spikeBall = prefab("spike_ball");
		spikeBall.AddComponent<SpikeBall>();
		box(spikeBall, 0.2f, 0.2f, 0, 0, false);
		spikeBall.AddComponent<Rigidbody2D>();
		prefab("camera").AddComponent<CCTV>().sprites = sprites("cctv_", 0, 5);
		prefab("enemy1").AddComponent<EnemyOnPath>();
		prefab("SimpleAnim").AddComponent<SimpleAnim>().sprites = sprites("light_", 0, 4);
	}

	public static void build() {
		if (prefabRoot == null) {
			buildPrefabs();
		}

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();

		SoundManager sm = add<SoundManager>(new GameObject("SoundManager"));
		sm.musicAudioClip = Resources.Load<AudioClip>("sounds/music");

		Sprite[] glyphs = new Sprite[13];
		string chars = "0123456789$.,";
		for (int i = 0; i < chars.Length; i++) {
			glyphs[i] = sprite(chars.Substring(i, 1), 12, 16);
		}

		GameObject hud = new GameObject("HUD");
		controller = add<GameController>(new GameObject("GameController"));
		GameController gc = controller;
		gc.roomPrefabs = prefabs.ToArray();
		gc.tileSprites = sprites("tile_", 1, 16);
		gc.tileFlippedSprites = sprites("tile_flipped_", 1, 16);
		gc.backgroundSprites = sprites("back_", 1, 4);
		gc.backgroundFlippedSprites = sprites("back_flipped_", 1, 4);
		gc.background2Sprites = sprites("bg2_", 1, 2);
		gc.background2FlippedSprites = sprites("bg2_flipped_", 1, 2);
		gc.background2StampsSprites = sprites("stamp_", 1, 2);
		gc.background2StampsFlippedSprites = sprites("stamp_flipped_", 1, 2);
		gc.wallMaterial = new PhysicsMaterial2D();
		gc.transition = add<TransitionController>(child(hud, "transition"));
		gc.darkBackground = child(hud, "darkBackground", false);
		gc.scoreText = text(hud, "scoreText", glyphs);
		gc.coinText = text(hud, "coinText", glyphs);
		gc.coinSymbol = child(hud, "coinSymbol");
		gc.coinSymbol.AddComponent<SpriteRenderer>();
		gc.coinCounter = child(hud, "coinCounter");
		cog = child(hud, "cogButton");
		gc.cogButton = add<SimpleButton>(cog);
		gc.pauseMenu = child(hud, "pauseMenu", false);
		gc.bestLabel = child(hud, "bestLabel", false);
		gc.bestLabel.AddComponent<SpriteRenderer>();
		gc.levelTickIcon = child(hud, "levelTickIcon");
		gc.coinSprites = sprites("coin_symbol_", 0, 8);
		gc.bestLabelSprites = sprites("best_label_", 0, 1);
		gc.countdown = text(hud, "countdown", glyphs);
		gc.tutorial = add<Tutorial>(child(hud, "tutorial"));

		popup = add<InGamePopup>(child(hud, "popup"));
		gc.popup = popup;
		GameObject panel = child(popup.gameObject, "storePanel", false);
		store = panel.AddComponent<StorePanel>();
		popup.panels = new GameObject[] {null, panel};
		store.backButton = child(panel, "backButton");
		store.tier1Button = child(panel, "tier1Button");
		store.tier2Button = child(panel, "tier2Button");
		store.tier3Button = child(panel, "tier3Button");
		foreach (GameObject button in new GameObject[] {store.backButton, store.tier1Button, store.tier2Button, store.tier3Button}) {
			button.AddComponent<SimpleButton>();
		}
		store.greyButton1 = child(panel, "greyButton1", false);
		store.greyButton2 = child(panel, "greyButton2", false);
		store.greyButton3 = child(panel, "greyButton3", false);
		store.textPrice1 = text(store.tier1Button, "price", glyphs);
		store.textPrice2 = text(store.tier2Button, "price", glyphs);
		store.textPrice3 = text(store.tier3Button, "price", glyphs);
		store.textQuantity1 = text(store.tier1Button, "quantity", glyphs);
		store.textQuantity2 = text(store.tier2Button, "quantity", glyphs);
		store.textQuantity3 = text(store.tier3Button, "quantity", glyphs);
	}
}
