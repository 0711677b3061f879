using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Exits = RoomData.PossibleExits;

/// <summary>
/// The rules the jobs rest on: room parsing, mirroring, room picking and the controller's lookups.
/// </summary>
public class RuleTests {

	[Fact]
	public void theStartRoomHasItsExitsAndSolidEdgeBricks() {
		Run.start();
		RoomData rd = RoomData.create("start_dressed");
		Assert.Equal((14, 24), (rd.w, rd.h));
		Assert.Equal(new[] {Exits.RB, Exits.BL}, rd.exits);
		Assert.False(rd.tGrid[0, 0].solid);
		Assert.False(rd.tGrid[13, 23].solid);
		Assert.True(rd.tGrid[0, 5].solid);
		Assert.True(rd.tGrid[5, 0].solid);
		Assert.True(rd.tGrid[5, 23].solid);
		Assert.True(rd.tGrid[12, 22].solid && rd.tGrid[12, 22].flippedX);
	}

	const string rules = "<level w=\"4\" h=\"6\" d1=\"3\" d2=\"5\"><b>back_1:24</b>"
		+ "<t>1:3,-,2*,3**,4***,5*+,tile_door,1:2,-:6,warp_pipe1,warp_pipe2*,-,1:4</t>"
		+ "<a>-:9,enemy1,coin,-:2,squash_block1,squash_block2,squash_laser1,-:8</a>"
		+ "<f>-,flag_hard,-:2,exit,-:5,flag_hard,exit,-,group1:3,exit,-:2,exit,-,exit:2,-</f>"
		+ "<path x=\"1\" y=\"2\" pts=\"[1,2]>[3,2]\"/><path x=\"1\" y=\"3\" pts=\"[1,3]>[1,5]\"/>"
		+ "<conn sx=\"1\" sy=\"4\" mx=\"2\" my=\"4\"/></level>";

	static Vector2[] points(params int[] xy) {
		Vector2[] list = new Vector2[xy.Length / 2];
		for (int i = 0; i < list.Length; i++) {
			list[i] = new Vector2(xy[2 * i], xy[2 * i + 1]);
		}
		return list;
	}

	[Fact]
	public void roomDataParsesLayersMarkersPathsAndLinks() {
		Run.start();
		File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "levels", "room_rules.xml"), rules);
		RoomData rd = RoomData.create("rules");
		Tile[,] t = rd.tGrid, a = rd.aGrid;
		Assert.Equal((3, 5, 1), (rd.difficulty1, rd.difficulty2, rd.theme));
		Assert.Equal(new[] {"1", "1", "1"}, new[] {t[0, 0].tileName, t[1, 0].tileName, t[2, 0].tileName});
		Assert.Null(t[3, 0]);
		Assert.Equal(new[] {-90, 180, 90, -90}, new[] {t[0, 1].rotation, t[1, 1].rotation, t[2, 1].rotation, t[3, 1].rotation});
		Assert.Equal(new[] {false, true}, new[] {t[2, 1].flippedX, t[3, 1].flippedX});
		Assert.Equal("door_collider", t[0, 3].tileName);
		Assert.Equal("door_collider", t[0, 4].tileName);
		Assert.Equal(new[] {Exits.LT, Exits.RT, Exits.LB, Exits.RB, Exits.BR, Exits.BL}, rd.exits);
		Assert.True(a[2, 2].hard && t[2, 2].isUnderHardTile && !t[2, 2].hard);
		Assert.True(t[1, 0].hard);
		Assert.Equal(new[] {1, 1, 1, 0}, new[] {a[1, 3].group, a[2, 3].group, a[3, 3].group, a[1, 2].group});
		Assert.Equal(points(1, 2, 3, 2), a[1, 2].pathPoints);
		Assert.Equal(points(2, 3, 2, 5), a[2, 3].pathPoints);
		Assert.Equal(points(3, 3, 3, 5), a[3, 3].pathPoints);
		Assert.Equal(new Vector2(2, 4), t[1, 4].connection);
		Assert.Equal(new Vector2(1, 4), t[2, 4].connection);
		Assert.False(t[0, 0].solid || t[1, 0].solid);
		Assert.True(t[2, 0].solid && t[1, 2].solid);
	}

	[Fact]
	public void exitsMirrorAndRotatedTilesKeepInsideTheirCell() {
		Exits[] from = {Exits.LT, Exits.LB, Exits.RT, Exits.RB, Exits.BL, Exits.BR};
		Exits[] to = {Exits.RT, Exits.RB, Exits.LT, Exits.LB, Exits.BR, Exits.BL};
		for (int i = 0; i < from.Length; i++) {
			Assert.Equal(to[i], RoomData.getFlippedX(from[i]));
		}
		int[] rotations = {0, 90, -90, 180};
		Vector2[] plain = points(0, 0, 0, -1, 1, 0, 1, -1);
		Vector2[] flipped = points(1, 0, 0, 0, 1, -1, 0, -1);
		for (int i = 0; i < rotations.Length; i++) {
			Assert.Equal(plain[i], RoomData.tileOffsetForRotationAndFlip(rotations[i], false));
			Assert.Equal(flipped[i], RoomData.tileOffsetForRotationAndFlip(rotations[i], true));
		}
	}

	[Fact]
	public void pickNextRoomMapsDifficultyAndSkipsTheCurrentLayoutAndOtherThemes() {
		Run.start();
		Run.frames(50);
		RoomData lasers = Persistent.instance.sideTopRooms[0], pipes = Persistent.instance.sideTopRooms[1];
		var list = new List<GameController.OrderedRoomInfo>();
		for (int i = 0; i < 19; i++) {
			list.Add(new GameController.OrderedRoomInfo {difficulty = i, hard = i == 10, roomData = i == 8 ? Run.room.roomData : i % 2 == 0 ? lasers : pipes});
		}
		var neighbours = Run.get<Dictionary<GameController.DIRECTIONS, GameObject>>(Run.game, "newRooms");
		neighbours.Clear();
		Room pick(float difficulty, GameController.DIRECTIONS dir, int theme) {
			Run.call(Run.game, "pickNextRoom", list, difficulty, true, dir, theme);
			return neighbours[dir].GetComponent<Room>();
		}
		Room r = pick(4.3f, GameController.DIRECTIONS.LEFT, 1);
		Assert.True(r.roomData == lasers && r.hard && r.flipped);
		Assert.Same(pipes, pick(1.2f, GameController.DIRECTIONS.RIGHT, 2).roomData);
		Assert.Same(pipes, pick(9f, GameController.DIRECTIONS.BOTTOM, 2).roomData);
	}

	[Fact]
	public void roomIdsOrderAndAutoTilesFollowTheirRules() {
		Run.start();
		GameController g = Run.game;
		string id(RoomData rd, bool hard) {
			GameObject room = rd.launchRoomCreation(20, 0);
			room.GetComponent<Room>().hard = hard;
			return (string)Run.call(g, "getRoomId", room);
		}
		Assert.Equal("LT_lasers_dressed_h", id(Persistent.instance.sideTopRooms[0], true));
		Assert.Equal("LT_lasers_dressed_e", id(Persistent.instance.sideTopRooms[0], false));
		Assert.Equal("LB_rb_bonus_stage_dressed_e", id(Persistent.instance.bonusRooms[0], true));

		var list = new List<GameController.OrderedRoomInfo>();
		foreach (float d in new[] {3, 1, 2, 1.5f, 0}) {
			list.Add(new GameController.OrderedRoomInfo {difficulty = d});
		}
		list = (List<GameController.OrderedRoomInfo>)Run.call(g, "order", list);
		Assert.Equal(new[] {0, 1, 1.5f, 2, 3}, list.ConvertAll(o => o.difficulty));

		Sprite sprite(int type, string name, bool flipped = false) => g.createAutoTile(type, name, flipped).GetComponent<SpriteRenderer>().sprite;
		Assert.Same(g.tileSprites[15], sprite(1, "99"));
		Assert.Same(g.tileFlippedSprites[0], sprite(1, "tile_small", true));
		Assert.Same(g.backgroundSprites[2], sprite(2, "back_3"));
		Assert.Same(g.backgroundSprites[3], sprite(2, "back_9"));
		Assert.Same(g.background2Sprites[1], sprite(3, "bg2_2"));
		Assert.Same(g.background2StampsFlippedSprites[1], sprite(3, "stamp_2", true));
	}
}
