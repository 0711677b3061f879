using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One test a job, through the example's scene and the stand-in's player loop.
/// </summary>
public class JobTests {

	static string shown(TextComponent t) => Program.shown(t);

	[Fact]
	public void aNewRunReadsSavedValuesAndBuildsTheStartRoom() {
		AudioSource.played.Clear();
		Run.start(("total coins", 7), ("best score", 4), ("character", 5), ("unlocked1", 1), ("upgraded6", 1), ("activated6", 1));
		Assert.Equal("start_dressed", Run.room.roomData.roomName);
		Assert.Equal(Run.cell(6, -2).x, Run.character.transform.position.x, 3);
		Assert.Equal(4, GameController.bestScore);
		Assert.Equal(3, Persistent.instance.score);
		Assert.Equal("3", shown(Run.game.scoreText));
		Assert.Equal("7", shown(Run.game.coinText));
		Assert.Equal(new[] {"sounds/trapdoor_fall_short"}, AudioSource.played);
		Assert.Equal("New Game", GameServices.screenViews.Last());
		Assert.False(Run.game.isPaused());
	}

	[Fact]
	public void aContinuedRunWaitsBehindTheCountdownThenRuns() {
		Run.start();
		Run.cmd("exit");
		string name = Run.room.roomData.roomName;
		Run.cmd("reload");
		Assert.Equal(name, Run.room.roomData.roomName);
		Assert.True(Run.game.isPaused());
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("3", shown(Run.game.countdown));
		Assert.Equal("Continue Game", GameServices.screenViews.Last());
		Run.frames(50);
		Assert.Equal("2", shown(Run.game.countdown));
		Run.frames(90);
		Assert.False(Run.game.isPaused());
		Assert.Equal(1, Time.timeScale);
		Assert.False(Run.game.countdown.gameObject.activeSelf);
		Assert.True(Run.character.gameObject.activeSelf);
	}

	[Fact]
	public void leavingRightDownAndLeftChangesRoomAndTheCeilingHolds() {
		Run.start(("room layouts completed", 24));
		Social.reports.Clear();
		Run.cmd("exit", "right");
		Assert.Equal(1, Persistent.instance.score);
		Assert.StartsWith("LB_", Run.room.roomData.roomName);
		Assert.True(Run.room.doorTiles[0].GetComponent<BoxCollider2D>().enabled);
		var neighbours = Run.get<Dictionary<GameController.DIRECTIONS, GameObject>>(Run.game, "newRooms");
		Assert.NotEmpty(neighbours);
		Assert.All(neighbours.Values, r => Assert.True(r.GetComponentsInChildren<Transform>().Length > 300));
		string id = (string)Run.call(Run.game, "getRoomId", Run.game.currentRoom);
		Run.cmd("exit", "down");
		Assert.Equal(2, Persistent.instance.score);
		Assert.StartsWith("TL_", Run.room.roomData.roomName);
		Assert.Equal(1, PlayerPrefs.GetInt(id));
		Assert.Equal(new[] {"COMPLETE_25_ROOM_LAYOUTS 100"}, Social.reports);
		Run.cmd("exit", "left");
		Assert.Equal(3, Persistent.instance.score);
		Assert.True(Run.room.flipped);
		Run.character.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2);
		Run.cmd("ceiling");
		Assert.Equal(Camera.main.transform.position.y + GameController.roomYOffset, Run.character.transform.position.y, 3);
		Assert.Equal(0, Run.character.GetComponent<Rigidbody2D>().velocity.y);
	}

	static int coins(GameObject room) => room.GetComponentsInChildren<Coin>(true).Length;

	[Fact]
	public void roomsAreBuiltLineByLineAndPlaceTilesByTheRules() {
		Run.start();
		RoomData lasers = Persistent.instance.sideTopRooms[0];
		GameObject easy = lasers.launchRoomCreation(10, 0, true, false, false);
		Run.frames(1);
		Assert.All(easy.GetComponentsInChildren<Transform>(), t => Assert.True(t.localPosition.y > -0.01f));
		Run.frames(47);
		Room r = easy.GetComponent<Room>();
		Assert.Equal(3.5f, r.doorTiles[0].transform.localPosition.x, 3);
		Assert.Equal(-1, r.doorTiles[0].transform.localScale.x);
		Assert.InRange(r.totalActiveCoins, 1, coins(easy));
		GameObject hard = lasers.launchRoomCreation(20, 0, false, true, true);
		GameObject bonus = Persistent.instance.bonusRooms[0].launchRoomCreation(30, 0, false, false, true);
		Run.frames(1);
		Assert.Equal(coins(easy) + 1, coins(hard));
		Assert.Equal(coins(bonus), bonus.GetComponent<Room>().totalActiveCoins);
	}

	[Fact]
	public void escapeTheCogAndAppPausePauseAndResumeAndEscapeOverAPopupLeaves() {
		Run.start();
		foreach (string key in new[] {"esc", "cog"}) {
			Run.cmd(key);
			Assert.True(Run.game.isPaused());
			Assert.True(Run.game.pauseMenu.activeSelf);
			Assert.Equal(0, Time.timeScale);
			Run.cmd(key);
			Assert.False(Run.game.isPaused());
			Assert.False(Run.game.pauseMenu.activeSelf);
			Assert.Equal(1, Time.timeScale);
		}
		Run.cmd("apppause");
		Assert.True(Run.game.isPaused());
		Run.cmd("esc");
		Run.cmd("store");
		Run.cmd("esc");
		Run.frames(20);
		Assert.Equal("title_screen", SceneManager.loads.Last());
		Assert.False(Run.game);
	}

	[Fact]
	public void theHudCountsCoinsPulsesTheScoreAndShowsANewBest() {
		Run.start(("total coins", 100), ("best score", 2));
		GameController.totalCoins = 60;
		Run.frames(10);
		Assert.InRange(int.Parse(shown(Run.game.coinText)), 61, 99);
		Run.frames(100);
		Assert.Equal("60", shown(Run.game.coinText));
		Assert.Same(Run.game.coinSprites[0], Run.game.coinSymbol.GetComponent<SpriteRenderer>().sprite);
		GameController.totalCoins = 70;
		Run.frames(1);
		Assert.Equal("70", shown(Run.game.coinText));
		Run.character.transform.position = new Vector3(3.6f, -4.9f, 1);
		Run.frames(17);
		Assert.Equal("1", shown(Run.game.scoreText));
		Assert.Equal(1.2f, Run.game.scoreText.transform.localScale.x, 3);
		Run.frames(4);
		Assert.Equal(1f, Run.game.scoreText.transform.localScale.x, 3);
		Run.frames(100);
		AudioSource.played.Clear();
		Run.cmd("exit");
		Assert.DoesNotContain("sounds/new_best", AudioSource.played);
		Run.cmd("exit");
		Assert.Contains("sounds/new_best", AudioSource.played);
		Assert.Same(Run.game.bestLabelSprites[0], Run.game.bestLabel.GetComponent<SpriteRenderer>().sprite);
		Run.frames(60);
		Assert.False(Run.game.bestLabel.activeSelf);
	}

	[Fact]
	public void screenShakeMovesTheCameraThenSettles() {
		Run.start();
		Vector3 target = Camera.main.transform.position;
		Run.game.screenShake(2, 8);
		float x = 0, y = 0;
		for (int i = 0; i < 3; i++) {
			Run.frames(1);
			x += Mathf.Abs(Camera.main.transform.position.x - target.x);
			y += Mathf.Abs(Camera.main.transform.position.y - target.y);
		}
		Assert.True(x > 0.01f);
		Assert.InRange(y / x, 3.9f, 4.5f);
		Run.frames(70);
		Vector3 settled = Camera.main.transform.position;
		Run.frames(5);
		Assert.Equal(settled, Camera.main.transform.position);
		Assert.Equal(target.y, settled.y, 2);
	}

	[Fact]
	public void cannonsFirePooledBulletsThatReturnAndARoomChangeClearsThem() {
		Run.start();
		Run.resume(Persistent.instance.sideBottomRooms[0]);
		Run.frames(50);
		Bullet b = Assert.Single(Run.pieces<Bullet>());
		Assert.Equal(180, b.rotation);
		float x = b.transform.position.x;
		Run.frames(5);
		Assert.Equal(x - 0.2f, b.transform.position.x, 3);
		Run.frames(67);
		Assert.False(b.gameObject.activeSelf);
		Assert.Contains(Run.game.bullets, i => i.bulletScript == b && i.available);
		Run.frames(30);
		Assert.NotEmpty(Run.pieces<Bullet>());
		Run.cmd("exit");
		Assert.All(Run.game.bullets, i => Assert.True(i.available && !i.bulletScript.gameObject.activeSelf));
	}

	[Fact]
	public void coinsFollowTheMagnetAreCollectedOnceAndReportAchievements() {
		Run.start();
		AudioSource.played.Clear();
		Social.reports.Clear();
		Persistent.instance.score = 10;
		Persistent.instance.totalCoinsInRun = 1;
		Run.game.coinsCollectedInLastRoom = 4;
		Coin coin = Assert.Single(Run.pieces<Coin>());
		float far = (coin.transform.position - Run.character.transform.position).sqrMagnitude;
		Run.character.powerups = Character.POWERUPS.COIN_MAGNET;
		Run.frames(1);
		Assert.True((coin.transform.position - Run.character.transform.position).sqrMagnitude < far);
		Assert.True(Run.character.magnetField.activeSelf);
		Run.frames(100);
		coin.collect();
		Assert.Equal(1, GameController.totalCoins);
		Assert.Equal(new[] {"sounds/magnet", "sounds/coin"}, AudioSource.played);
		Assert.Equal(new[] {"SCORE_10_ALL_COINS 100", "COLLECT_5_COINS_IN_A_ROOM 100"}, Social.reports);
		Assert.False(coin.gameObject.activeSelf);
		Assert.False(Run.character.magnetField.activeSelf);
	}

	[Fact]
	public void aCrumblingTileCrumblesOnceTouchedThenGoes() {
		Run.start();
		AudioSource.played.Clear();
		CrumbleTile[] tiles = Run.pieces<CrumbleTile>();
		Run.cmd("touch", "crumble");
		Assert.NotSame(tiles[0].animSprites[0], tiles[0].GetComponent<SpriteRenderer>().sprite);
		Assert.Same(tiles[1].animSprites[0], tiles[1].GetComponent<SpriteRenderer>().sprite);
		Run.frames(10);
		Assert.Equal(new[] {"sounds/crumble"}, AudioSource.played);
		Run.frames(15);
		Assert.False(tiles[0].gameObject.activeSelf);
		Assert.True(tiles[1].gameObject.activeSelf);
	}

	[Fact]
	public void theDoorBehindClosesWithASoundAndAShake() {
		Run.start();
		Run.frames(50);
		AudioSource.played.Clear();
		Run.character.transform.position = new Vector3(3.6f, -4.9f, 1);
		Run.frames(17);
		BoxCollider2D door = Run.room.doorTiles[0].GetComponent<BoxCollider2D>();
		Assert.False(door.enabled);
		Run.frames(1);
		Assert.True(door.enabled);
		Assert.Equal(new[] {"sounds/door_close"}, AudioSource.played);
		Run.frames(6);
		Assert.Equal("sounds/door_hit", AudioSource.played.Last());
		Assert.True(Run.get<float>(Run.game, "screenShakeYValue") > 0);
	}

	[Fact]
	public void aCloudPlatformHoldsOnlyFromAbove() {
		Run.start();
		CloudPlatform cloud = Run.pieces<CloudPlatform>()[0];
		BoxCollider2D box = cloud.GetComponent<BoxCollider2D>();
		Rigidbody2D body = Run.character.GetComponent<Rigidbody2D>();
		Run.character.transform.position = cloud.transform.position + new Vector3(0, 0.5f, 0);
		Run.frames(1);
		Assert.True(box.enabled);
		body.velocity = new Vector2(0, 1);
		Run.frames(1);
		Assert.False(box.enabled);
		body.velocity = Vector2.zero;
		Run.character.transform.position = cloud.transform.position - new Vector3(0, 0.5f, 0);
		Run.frames(1);
		Assert.False(box.enabled);
		// With the character gone, a step still runs.
		Run.character.transform.position = cloud.transform.position + new Vector3(0, 0.5f, 0);
		Object.Destroy(Run.character.gameObject);
		Run.frames(1);
		Assert.False(box.enabled);
	}

	static SquashBlock mover(List<Vector2> points, bool flipped) {
		GameObject go = Object.Instantiate(Run.game.getTilePrefab("squash_block1"));
		go.transform.parent = Run.game.currentRoom.transform;
		go.transform.localPosition = Run.cell(flipped ? 13 - (int)points[0].x : (int)points[0].x, (int)points[0].y);
		SquashBlock b = go.GetComponent<SquashBlock>();
		b.setup(Run.room.roomData, points, flipped);
		return b;
	}

	[Fact]
	public void pathMoversWaitAfterARestartTurnBackLoopAndMirror() {
		Run.start();
		Run.game.nRoomsSinceRestarted = 1;
		SquashBlock line = mover(new List<Vector2> {new Vector2(2, 3), new Vector2(4, 3)}, false);
		SquashBlock loop = mover(new List<Vector2> {new Vector2(2, 3), new Vector2(4, 3), new Vector2(4, 5), new Vector2(2, 5), new Vector2(2, 3)}, true);
		Vector3 start = line.transform.localPosition;
		Run.frames(15);
		Assert.Equal(start, line.transform.localPosition);
		Run.frames(60);
		Assert.Equal(EntityOnPath.DIRECTIONS.LEFT, line.direction);
		line.switchDirection();
		Run.frames(1);
		Assert.Equal(EntityOnPath.DIRECTIONS.RIGHT, line.direction);
		Assert.Equal(9, Run.get<List<Vector2>>(loop, "pathPoints")[1].x);
		HashSet<int> targets = new HashSet<int>();
		for (int i = 0; i < 250; i++) {
			Run.frames(1);
			targets.Add(Run.get<int>(loop, "currentPoint"));
		}
		Assert.Equal(new HashSet<int> {1, 2, 3, 4}, targets);
	}

	[Fact]
	public void rotatingLasersSweepAndSwing() {
		Run.start();
		Run.resume(Persistent.instance.sideTopRooms[0]);
		RotatingLaser[] lasers = Run.pieces<RotatingLaser>();
		float sweep = Run.get<float>(lasers[0], "rotation");
		Run.frames(1);
		Assert.Equal((sweep + 359.5f) % 360, Run.get<float>(lasers[0], "rotation"), 3);
		Assert.Equal(sweep + 90, lasers[0].laser.GetComponent<Laser>().rotation, 3);
		for (int turn = 0; turn < 2; turn++) {
			bool clockwise = Run.get<bool>(lasers[1], "clockwise");
			for (int i = 0; i < 200 && Run.get<bool>(lasers[1], "clockwise") == clockwise; i++) {
				Run.frames(1);
			}
			Assert.Equal(turn == 0 ? 270 : 0, Run.get<float>(lasers[1], "rotation"));
		}
	}

	[Fact]
	public void aWallLaserReachesTheWallAndKills() {
		Run.start();
		Run.frames(40);
		WallLaser wall = Run.pieces<WallLaser>()[0];
		Assert.Equal(2.875f, wall.laser.transform.localScale.x, 3);
		Sprite s = wall.GetComponent<SpriteRenderer>().sprite;
		Run.frames(2);
		Assert.NotSame(s, wall.GetComponent<SpriteRenderer>().sprite);
		Run.cmd("touch", "laser");
		Assert.True(Run.character.isDead());
		Run.cmd("exit");
		Assert.Equal(0, Persistent.instance.score);
		Assert.Equal("start_dressed", Run.room.roomData.roomName);
		// Mirrored, it casts where its beam is drawn, away from the wall it stands on.
		Run.resume(Persistent.instance.sideTopRooms[0], true);
		Run.frames(40);
		wall = Run.pieces<WallLaser>()[0];
		Assert.Equal(2.875f, wall.laser.transform.localScale.x, 3);
		Run.cmd("touch", "laser");
		Assert.True(Run.character.isDead());
	}

	[Fact]
	public void warpPipesCarryTheCharacterAndSpikeBallsToTheirMirroredExit() {
		Run.start();
		Run.resume(Persistent.instance.sideTopRooms[1], true);
		AudioSource.played.Clear();
		WarpPipe pipe = Run.pieces<WarpPipe>()[0];
		Run.cmd("touch", "warp");
		Assert.Equal(new Vector3(2.125f, -5.5f, 0), Run.character.transform.position - new Vector3(0, 0, Run.character.transform.position.z));
		Assert.InRange(Run.character.warpTimer, 1, 10);
		Assert.Equal(new[] {"sounds/warp"}, AudioSource.played);
		GameObject ball = Object.Instantiate(Run.game.getTilePrefab("spike_ball"), pipe.teleporter.transform.position, Quaternion.identity);
		ball.transform.parent = Run.game.currentRoom.transform;
		Run.frames(2);
		Assert.True(ball.GetComponent<SpikeBall>().warpTimer > 0);
		Assert.Equal(2.125f, ball.transform.position.x, 3);
		Assert.True(Run.character.isDead());
	}

	[Fact]
	public void theWelderGoesRoundItsSquareAndWelds() {
		Run.start();
		Wielder w = Run.pieces<Wielder>()[0];
		Vector3 start = w.transform.position + new Vector3(0, 1 / 64f, 0);
		Run.frames(10);
		Assert.Equal(start.y - 11 / 64f, w.transform.position.y, 4);
		Sprite[] seen = new Sprite[120];
		for (int i = 0; i < 120; i++) {
			Run.frames(1);
			seen[i] = w.GetComponent<SpriteRenderer>().sprite;
		}
		Assert.Contains(w.sprites[14], seen);
		Assert.Equal(start, w.transform.position);
	}

	[Fact]
	public void theShopGreysItsTiersWithoutPricesAndAsksForPurchasesWithThem() {
		Run.start();
		GameServices.purchaseRequests.Clear();
		Run.cmd("store");
		StorePanel store = GameScene.store;
		Assert.True(store.greyButton1.activeSelf && store.greyButton2.activeSelf && store.greyButton3.activeSelf);
		Assert.Equal(new[] {"250", "1000", "5000"}, new[] {shown(store.textQuantity1), shown(store.textQuantity2), shown(store.textQuantity3)});
		Assert.Equal("Shop", GameServices.screenViews.Last());
		Run.cmd("tier1");
		Assert.Empty(GameServices.purchaseRequests);
		Run.cmd("back");
		Assert.Equal(InGamePopup.PANEL_IDS.NO_POPUP, GameScene.popup.getCurrentPanelId());
		Assert.False(store.gameObject.activeSelf || Run.game.darkBackground.activeSelf);

		string tier1 = StorePanel.tierQuantities.First(q => q.Value == 250).Key;
		string tier3 = StorePanel.tierQuantities.First(q => q.Value == 5000).Key;
		Run.start();
		StorePanel.tierPrices[tier1] = "$1";
		StorePanel.tierPrices[tier3] = "$19,999.99";
		Run.cmd("store");
		store = GameScene.store;
		Assert.False(store.greyButton1.activeSelf);
		Assert.Equal("$1", shown(store.textPrice1));
		Assert.Equal(1, store.textPrice1.transform.localScale.x);
		Assert.Equal(0.8f * 64 / 120, store.textPrice3.transform.localScale.x, 3);
		Run.cmd("tier1");
		Assert.Equal(new[] {tier1}, GameServices.purchaseRequests);
		Assert.Equal(0, GameController.totalCoins);
	}

	[Fact]
	public void bonusRoomAndTeleportPowerUpsOnThePrefab() {
		Run.start();
		Character prefab = Run.game.getTilePrefab("blue_rodent").GetComponent<Character>();
		prefab.powerups = Character.POWERUPS.BONUS_ROOM | Character.POWERUPS.TELEPORT;
		try {
			Run.start();
			Run.character.teleportRoomCounter = 9;
			Run.cmd("exit", "right");
			Assert.Equal("LB_rb_bonus_stage_dressed", Run.room.roomData.roomName);
			Assert.Equal(12, Run.room.totalActiveCoins);
			Assert.Equal(1, PlayerPrefs.GetInt("has seen bonus"));
			Assert.True(Run.character.ninjutsuSign.activeSelf);
		}
		finally {
			prefab.powerups = 0;
		}
	}
}
