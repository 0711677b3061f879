/*
 * Loads a room layout from an XML text resource into three tile grids (the b, t and a layers) and
 * later turns those grids into scene objects one row at a time. create runs init, which reads the
 * level's size and difficulty and fills the grids from run-length encoded layer strings through
 * readLayerXml and storeTile. It then attaches paths and pipe links, copies squash-block paths
 * across each group and marks which bricks need colliders. launchRoomCreation only spawns the
 * empty room object and adds a GameController.RoomCreation record to
 * GameController.instance.roomCreations; createRoomLine builds the tiles of one row from that
 * record, mirroring positions, rotations and offsets when the room is flipped.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

public class RoomData {

	/// <summary>
	/// Grids are indexed [column, row], with row 0 the first row read from the XML. All three are w
	/// by h and hold null for empty cells.
	/// </summary>
	public Tile[,] bGrid;
	public Tile[,] tGrid;
	public Tile[,] aGrid;

	public int w;
	public int h;

	public int difficulty1 = 1;
	public int difficulty2 = 2;
	public int theme = 1;

	/// <summary>
	/// Values come from "exit" markers in storeTile. LT and LB are the upper and lower half of
	/// column 0, RT and RB the same for any other column, and BL and BR are the bottom row at
	/// column 2 or elsewhere.
	/// </summary>
	public enum PossibleExits {LT, LB, RT, RB, BL, BR};
	public List<PossibleExits> exits = new List<PossibleExits>();

	public string roomName;

	/// <summary>
	/// Filled by storeTile while the layers are read, then consumed after parsing to give every
	/// member of a squash group the primary's path.
	/// </summary>
	public List<Tile> squashBlockTiles = new List<Tile>();
	public List<Tile> squashBlockLasers = new List<Tile>();

	private TextAsset textXML;
	private static Dictionary<string,int> ac;

	public static RoomData create(string name) {
		RoomData rd = new RoomData();
		rd.init(name);
		return rd;
	}

	void Start () {
	
	}
	
	/// <summary>
	/// Loads from the Resources path levels/room_&lt;name&gt;. readLevelXml does all the parsing
	/// synchronously, so the grids are complete when init returns.
	/// </summary>
	public void init(string levelName) {
		roomName = levelName;
		readLevelXml("levels/room_"+roomName);
	}

	/// <summary>
	/// Mirrors an exit across the vertical axis: left and right swap and the half is kept, so LB
	/// becomes RB and BL becomes BR. The final return is only reached for a value outside the six
	/// cases.
	/// </summary>
	public static PossibleExits getFlippedX(PossibleExits exit) {

		switch (exit) {
			case PossibleExits.LT: return PossibleExits.RT;
			case PossibleExits.LB: return PossibleExits.RB;
			case PossibleExits.RT: return PossibleExits.LT;
			case PossibleExits.RB: return PossibleExits.LB;
			case PossibleExits.BL: return PossibleExits.BR;
			case PossibleExits.BR: return PossibleExits.BL;
		}

		return PossibleExits.RT;
	}

	/// <summary>
	/// Only the first &lt;level&gt; element is read; if there is none, w, h and the grids stay
	/// unset. Children are handled in document order, so the a and t layers must come before the f
	/// layer, whose flags look up tiles already stored. Path and conn elements must likewise follow
	/// the layers that hold the tiles they reference.
	/// </summary>
	void readLevelXml(string levelName) {
		XmlDocument doc = new XmlDocument();
		textXML = (TextAsset)Resources.Load(levelName,typeof(TextAsset));
		
		doc.LoadXml(textXML.text);
		
		XmlNodeList levelList = doc.GetElementsByTagName("level");
		
		XmlNode levelInfo = null;
		if(levelList.Count > 0) {
			levelInfo = levelList.Item(0);
		}
		
		
		if(levelInfo != null) {
			w = XmlConvert.ToInt32(levelInfo.Attributes.GetNamedItem("w").Value);
			h = XmlConvert.ToInt32(levelInfo.Attributes.GetNamedItem("h").Value);
			difficulty1 = XmlConvert.ToInt32(levelInfo.Attributes.GetNamedItem("d1").Value);
			difficulty2 = XmlConvert.ToInt32(levelInfo.Attributes.GetNamedItem("d2").Value);
			
			bGrid = new Tile[w,h];
			tGrid = new Tile[w,h];
			aGrid = new Tile[w,h];

			foreach (XmlNode childrenNode in levelInfo.ChildNodes)
			{						
				if(childrenNode.Name == "b") {
					// b and b2 both fill bGrid; the tag alone selects theme 1 or 2, which
					// createRoomLine uses to pick the auto-tile set.
					readLayerXml(childrenNode.InnerText,bGrid);
					theme = 1;
				}
				else if(childrenNode.Name == "b2") {
					readLayerXml(childrenNode.InnerText,bGrid);
					theme = 2;
				}
				if(childrenNode.Name == "t") {
					readLayerXml(childrenNode.InnerText,tGrid);
				}
				if(childrenNode.Name == "a") {
					readLayerXml(childrenNode.InnerText,aGrid);
				}
				if(childrenNode.Name == "f") {
					// The f layer carries flags (flag_hard, group markers, empties); storeTile
					// applies those to aGrid and tGrid directly, so the null grid is not written
					// for those names.
					readLayerXml(childrenNode.InnerText,null);
                }
                // Attaches waypoints to the aGrid tile at column x, row y; a path on an empty cell
                // is ignored.
                if(childrenNode.Name == "path") {
					int px = XmlConvert.ToInt32(childrenNode.Attributes.GetNamedItem("x").Value);
					int py = XmlConvert.ToInt32(childrenNode.Attributes.GetNamedItem("y").Value);
					string str = childrenNode.Attributes.GetNamedItem("pts").Value;
					Tile t = aGrid[px,py];
					if(t != null) {
						processPathPoints(str,t);
					}
				}
				// Links two tGrid cells both ways, each storing the other's column and row in
				// connection. createRoomLine later follows it to read the partner tile's rotation
				// for warp pipes.
				if(childrenNode.Name == "conn") {
					int sx = XmlConvert.ToInt32(childrenNode.Attributes.GetNamedItem("sx").Value);
					int sy = XmlConvert.ToInt32(childrenNode.Attributes.GetNamedItem("sy").Value);
					int mx = XmlConvert.ToInt32(childrenNode.Attributes.GetNamedItem("mx").Value);
					int my = XmlConvert.ToInt32(childrenNode.Attributes.GetNamedItem("my").Value);
					Tile t = tGrid[sx,sy];
					Tile t2 = tGrid[mx,my];
					if(t != null && t2 != null) {
						t.connection = new Vector2(mx,my);
						t2.connection = new Vector2(sx,sy);
					}
				}
			}

			//setup squash block groups
			for(int i=1;i<=3;i++) {
				// For each group 1 to 3, the first squash block in list (reading) order is the
				// primary. Every later block in the group gets the primary's waypoints shifted by
				// its own grid offset from the primary, with the row difference negated. Example:
				// primary at gridX 3 and block at gridX 5 give xDif 2, so waypoint (10, 4) becomes
				// (12, 4 + yDif).
				Tile squashBlockPrimary = null;
				for(int j=0;j<squashBlockTiles.Count;j++) {
					if(squashBlockTiles[j].group == i) {
						if(squashBlockPrimary == null) {
							squashBlockPrimary = squashBlockTiles[j];
						}
						else {
							for(int k=0;k<squashBlockPrimary.pathPoints.Count;k++) {
								int xDif = squashBlockTiles[j].gridX - squashBlockPrimary.gridX;
								int yDif = -(squashBlockTiles[j].gridY - squashBlockPrimary.gridY);
								squashBlockTiles[j].addPathPoint(new Vector2(squashBlockPrimary.pathPoints[k].x + xDif, squashBlockPrimary.pathPoints[k].y + yDif));
							}
						}
					}
				}
				// Lasers in the group receive the same shifted copy, so every member's waypoints
				// keep the same relative offsets as their start cells.
				for(int j=0;j<squashBlockLasers.Count;j++) {
					if(squashBlockLasers[j].group == i) {
						for(int k=0;k<squashBlockPrimary.pathPoints.Count;k++) {
							int xDif = squashBlockLasers[j].gridX - squashBlockPrimary.gridX;
							int yDif = -(squashBlockLasers[j].gridY - squashBlockPrimary.gridY);
							squashBlockLasers[j].addPathPoint(new Vector2(squashBlockPrimary.pathPoints[k].x + xDif, squashBlockPrimary.pathPoints[k].y + yDif));
						}
					}
				}
			}


			//prep for collisions
			for(int x=0;x<w;x++) {
				// A variant-0 tGrid tile is marked solid when any in-bounds neighbour above, left,
				// right or below is empty or has a non-zero variant; cells outside the grid do not
				// count. Bricks surrounded by bricks stay non-solid, and createRoomLine gives them
				// no collider.
				for(int y=0;y<h;y++) {
					if(y > 0) {
						if(tGrid[x,y-1] == null || tGrid[x,y-1].variant != 0) {
							if(tGrid[x,y] != null && tGrid[x,y].variant == 0) {
								tGrid[x,y].solid = true;
							}
						}			
					}
					if(x > 0) {
						if(tGrid[x-1,y] == null || tGrid[x-1,y].variant != 0) {
							if(tGrid[x,y] != null && tGrid[x,y].variant == 0) {
								tGrid[x,y].solid = true;
							}
						}
					}
					if(x < w-1) {
						if(tGrid[x+1,y] == null || tGrid[x+1,y].variant != 0) {
							if(tGrid[x,y] != null && tGrid[x,y].variant == 0) {
								tGrid[x,y].solid = true;
							}
						}
					}
					if(y < h-1) {
						if(tGrid[x,y+1] == null || tGrid[x,y+1].variant != 0) {
							if(tGrid[x,y] != null && tGrid[x,y].variant == 0) {
								tGrid[x,y].solid = true;
							}
						}
					}
				}
			}


		}
	}

	/// <summary>
	/// Parses waypoints written as [x,y] pairs joined by '&gt;'. '[' and '&gt;' are skipped, a
	/// comma ends the x number and ']' ends y and appends the point. Example: "[1,2]&gt;[4,2]" adds
	/// (1,2) then (4,2).
	/// </summary>
	void processPathPoints(string str,Tile t) {
		string cur = string.Empty;
		int px = 0;
		int py = 0;
		for(int i=0;i<str.Length;i++) {
			if(str[i] == ']') {
				py = int.Parse(cur);
				t.addPathPoint(new Vector2(px,py));
				cur = string.Empty;
			} else if(str[i] == ',') {
				px = int.Parse(cur);
				cur = string.Empty;
			} else if(str[i] == '>') {

			} else if(str[i] == '[') {

			} else {
				cur += str[i];
			}
		}
	}

	/// <summary>
	/// Tokens are comma-separated, each a tile name with an optional ":count" repeat. Cells fill
	/// left to right and wrap to the next row every w cells; x runs 0..w-1 and y counts down from
	/// 0, so storeTile stores at row -y. Example with w 3: "a:4,b" puts a at (0,0), (1,0), (2,0),
	/// (0,-1) and b at (1,-1).
	/// </summary>
	void readLayerXml(string layerXml, Tile[,] tileGrid) {
		int x = 0;
		int y = 0;
		string[] tokenSeparator = new string[1]{","};
		string[] strArray = layerXml.Split(tokenSeparator,StringSplitOptions.None);
		for(int i=0;i<strArray.Length;i++) {
			string[] countSeparator = new string[1]{":"};
			string[] nameAndCount = strArray[i].Split(countSeparator,StringSplitOptions.None);
			int repetition = 0;
			if(nameAndCount.Length > 1) {
				repetition = int.Parse(nameAndCount[1]);
			}
			else {
				repetition = 1;
			}
			string surfaceName = nameAndCount[0];
			int rotation = 0;

			// Suffixes are stripped from the end, so any '+' must follow all '*' marks. Each '*'
			// adds 90 degrees: "brick**+" is flipped with rotation 180, while "brick+**" keeps the
			// name "brick+" unflipped.
			bool flippedX = false;
			while(surfaceName[surfaceName.Length-1] == '+') {
				surfaceName = surfaceName.Substring(0,surfaceName.Length-1);
				flippedX = true;
			}
			while(surfaceName[surfaceName.Length-1] == '*') {
				surfaceName = surfaceName.Substring(0,surfaceName.Length-1);
				rotation += 90;
			}
			// One star (90) becomes -90 and three (270) become 90; two stay 180 and four would
			// stay 360.
			if(rotation == 90) {
				rotation = -90;
			}
			else if(rotation == 270) {
				rotation = 90;
			}

			for(int j=0;j<repetition;j++) {
				storeTile(surfaceName,x,y,rotation,flippedX,tileGrid);
				x += 1;
				if(x >= w) {
					x = 0;
					y -= 1;
				}
			}	
		}
	}

	/// <summary>
	/// Chooses the prefab, stored name and variant: 1 for the listed entities, 2 or 3 for aliases
	/// that reuse an existing prefab, -1 for SimpleAnim decorations and 0 for everything else.
	/// Marker names (exit, flag_hard, group1-3) store no tile.
	/// </summary>
	void storeTile(string tileName, int x, int y, int r, bool flippedX, Tile[,] tileGrid) {
		// Returns without storing, but readLayerXml still advances past the cell, leaving it null.
		if(tileName == "-" || tileName == "separator") {
			return;
		}

		if(tileName == "cloud_platform" || tileName == "enemy1" || tileName == "hopper" || tileName == "moving_tile" || tileName == "moving_tile_corner" || tileName == "moving_tile_corner_flip" || tileName == "spring_tile" || tileName == "tile_crumble" || tileName == "coin" || tileName == "spikes_0" || tileName == "tile_cannon_0" || tileName == "icicle" || tileName == "icicle_wall" || tileName == "trap_spikes" || tileName == "mine" || tileName == "camera" || tileName == "neon_star" || tileName == "warp_pipe1" || tileName == "warp_pipe2" || tileName == "warp_pipe3" || tileName == "warp_pipe4" || tileName == "spike_ball" || tileName == "spikeball_tunnel_mouth" || tileName == "spikeball_tunnel1" || tileName == "spikeball_tunnel2" || tileName == "spikeball_tunnel3" || tileName == "extra_tile1" || tileName == "extra_tile2" || tileName == "wall_laser" || tileName == "rotating_laser" || tileName == "wielder") {
			GameObject go = GameController.instance.getTilePrefab(tileName);
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,tileName,1);	
		}
		else if(tileName == "character") {
			GameObject go = GameController.instance.getTilePrefab("blue_rodent");
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,false,"blue_rodent",1);
		}
		else if(tileName == "tile_cannon_2") {
			GameObject go = GameController.instance.getTilePrefab("tile_cannon_0");
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,"tile_cannon_0",2);	
		}
		else if(tileName == "enemy2") {
			GameObject go = GameController.instance.getTilePrefab("enemy1");
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,"enemy1",2);	
		}
		else if(tileName == "enemy3") {
			GameObject go = GameController.instance.getTilePrefab("enemy1");
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,"enemy1",3);	
		}
		else if(tileName == "flickering_light" || tileName == "compartment" || tileName == "tree" || tileName == "robot_eyes" || tileName == "dragonbot" || tileName == "metroid" || tileName == "light" || tileName == "smaller_light") {
			GameObject go = GameController.instance.getTilePrefab("SimpleAnim");
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,tileName,-1);
		}
		else if(tileName == "tile_door") {
			GameObject go = GameController.instance.getTilePrefab(tileName);
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,tileName,1);
			tileGrid[x,-(y-1)] = new Tile();
			tileGrid[x,-(y-1)].setup(null,x,y,r,flippedX,"door_collider",1);
			tileGrid[x,-(y-2)] = new Tile();
			tileGrid[x,-(y-2)].setup(null,x,y,r,flippedX,"door_collider",1);
		}
		else if(tileName == "squash_block1" || tileName == "squash_block2" || tileName == "squash_block3" || tileName == "squash_block4" || tileName == "squash_block5") {
			GameObject go = GameController.instance.getTilePrefab(tileName);
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,tileName,1);
			squashBlockTiles.Add(tileGrid[x,-y]);
		}
		else if(tileName == "squash_laser1" || tileName == "squash_laser2") {
			GameObject go = GameController.instance.getTilePrefab(tileName);
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,tileName,1);
			squashBlockLasers.Add(tileGrid[x,-y]);
		}
		else if(tileName == "rotating_laser_90") {
			GameObject go = GameController.instance.getTilePrefab("rotating_laser");
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,"rotating_laser",2);	
		}
		else if(tileName == "wall_laser_fast") {
			GameObject go = GameController.instance.getTilePrefab("wall_laser");
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,"wall_laser",2);	
		}
		else if(tileName == "exit") {
			// The bottom row (y = -(h-1)) gives BL at column 2 and BR elsewhere; otherwise column
			// 0 is the left wall and any other column the right. Rows below the middle give the
			// lower half: with h 10, row 7 (y -7 < -5) gives LB, while row 5 gives LT.
			if(y == -(h-1)) {
				if(x == 2) {
					exits.Add (PossibleExits.BL);
				}
				else {
					exits.Add (PossibleExits.BR);
				}
			}
			else if(x == 0) {
				if(y < -(h/2)) {
					exits.Add (PossibleExits.LB);
				}
				else {
					exits.Add (PossibleExits.LT);
				}
			}
			else {
				if(y < -(h/2)) {
					exits.Add (PossibleExits.RB);
				}
				else {
					exits.Add (PossibleExits.RT);
				}
			}
		}
		else if(tileName == "flag_hard") {
			// A hard aGrid tile also marks the tGrid tile under it, so hard-mode creation shows
			// the aGrid tile in its place. With no aGrid tile, the tGrid tile itself becomes
			// hard-only.
			if(aGrid[x,-y] != null) {
				aGrid[x,-y].hard = true;
				if(tGrid[x,-y] != null) {
					tGrid[x,-y].isUnderHardTile = true;
				}
			}
			else {
				if(tGrid[x,-y] != null) {
					tGrid[x,-y].hard = true;
				}
			}
		}
		else if(tileName == "group1" || tileName == "group2" || tileName == "group3") {
			// Group markers only tag an aGrid tile; a marker over an empty aGrid cell is dropped.
			if(aGrid[x,-y] != null) {
				switch(tileName) {
					case "group1" : aGrid[x,-y].group = 1; break;
					case "group2" : aGrid[x,-y].group = 2; break;
					case "group3" : aGrid[x,-y].group = 3; break;
				}
			}
		}
		else {
			GameObject go = GameController.instance.getTilePrefab(tileName);
			tileGrid[x,-y] = new Tile();
			tileGrid[x,-y].setup(go,x,y,r,flippedX,tileName,0);
		}
	}

	/// <summary>
	/// Spawns the room prefab at (x, y), links it to this data and registers the record; no tiles
	/// are created here. The parameter h is the hard-mode flag and hides the height field inside
	/// this method.
	/// </summary>
	public GameObject launchRoomCreation(float x=0, float y=0, bool flipped=false, bool h=false, bool allLines=true) {

		GameController.RoomCreation rc = new GameController.RoomCreation();
		rc.allAtOnce = allLines;
		rc.roomData = this;
		rc.xOffset = x;
		rc.yOffset = y;
		rc.roomFlippedX = flipped;
		rc.hard = h;
		rc.timer = 0;

		GameObject roomPrefab = GameController.instance.getTilePrefab("room");
		GameObject newRoomGO = GameObject.Instantiate (roomPrefab, new Vector3 (x,y,0), Quaternion.identity);
		Room newRoomRoom = newRoomGO.GetComponent<Room>();
		newRoomRoom.roomData = this;

		rc.room = newRoomGO;
		rc.roomScript = newRoomRoom;

		GameController.instance.roomCreations.Add(rc);

		return newRoomGO;
	}

	/// <summary>
	/// For each column the three grids are visited in the order bGrid, tGrid, aGrid, so within a
	/// cell the layers are created in that order.
	/// </summary>
	public void createRoomLine(GameController.RoomCreation roomCreation,int line) {
		Tile[,] tg = null;
		for(int x=0;x<w;x++) {
			int y = line;
			for(int n=0;n<3;n++) {
				switch(n) {
					case 0: tg = bGrid; break;
					case 1: tg = tGrid; break;
					case 2: tg = aGrid; break;
				}
				if(tg[x,y] != null) {
					// The character is skipped unless the whole room is built at once;
					// door_collider placeholders never get objects.
					if(tg[x,y].tileName == "blue_rodent" && roomCreation.allAtOnce == false) {
						continue;
					}
					if(tg[x,y].tileName == "door_collider") {
						continue;
					}
					// Normal mode skips hard-only tiles; hard mode instead hides tGrid tiles
					// covered by a hard aGrid tile.
					if(roomCreation.hard == false) {
						if(tg[x,y].hard == true) {
							continue;
						}
					}
					if(roomCreation.hard == true && n == 1) {
						if(tg[x,y].isUnderHardTile == true) {
							continue;
						}
					}

					GameObject tileObj = null;
					// The object is chosen in this order: SimpleAnim decorations, then bGrid
					// auto-tiles from set 2 or 3 by theme, then prefab instances for any non-zero
					// variant or aGrid tile, and finally tGrid bricks as set-1 auto-tiles. Each
					// flip is the room flip XORed with the tile's own flip.
					if(tg[x,y].variant == -1) {
						tileObj = GameObject.Instantiate (tg[x,y].tileType);
						SimpleAnim sa = tileObj.GetComponent<SimpleAnim>();
						sa.setup(tg[x,y].tileName);
					}
					else if(n == 0) {	//background, big static
						if(tg[x,y].tileName != "wielder") {

							bool flipXBackground = roomCreation.roomFlippedX;
							if(tg[x,y].flippedX == true) {
								flipXBackground = !flipXBackground;
							}

							if(roomCreation.roomScript.roomData.theme == 1) {
								tileObj = GameController.instance.createAutoTile(2,tg[x,y].tileName,flipXBackground);
							}
							else if(roomCreation.roomScript.roomData.theme == 2) {
								tileObj = GameController.instance.createAutoTile(3,tg[x,y].tileName,flipXBackground);
							}
						}
						else {
							tileObj = GameObject.Instantiate (tg[x,y].tileType);
						}
					}
					else if(tg[x,y].variant != 0 || n == 2) {
						tileObj = GameObject.Instantiate (tg[x,y].tileType);
					}
					else {		//bricks
						bool flipXBricks = roomCreation.roomFlippedX;
						if(tg[x,y].flippedX == true) {
							flipXBricks = !flipXBricks;
						}
						tileObj = GameController.instance.createAutoTile(1,tg[x,y].tileName,flipXBricks);

						// Only bricks marked solid in readLevelXml get a one-tile box collider
						// with the wall material.
						if(tg[x,y].solid == true) {
							BoxCollider2D boxCollider2D = tileObj.AddComponent<BoxCollider2D>();
							boxCollider2D.size = new Vector2(GameController.tileSize,GameController.tileSize);
							// The collider is shifted toward the tile centre in its mirrored
							// direction; 0.125 is half a tile.
							if(flipXBricks == false) {
								boxCollider2D.offset = new Vector2(0.125f,-0.125f);
							}
							else {
								boxCollider2D.offset = new Vector2(-0.125f,-0.125f);
							}
							boxCollider2D.sharedMaterial = GameController.instance.wallMaterial;
						}
					}

					tg[x,y].go = tileObj;

					if(tg[x,y].tileName == "tile_door") {
						roomCreation.roomScript.doorTiles.Add(tileObj);
					}

					// Coins are gathered in the record and start inactive.
					if(tg[x,y].tileName == "coin") {
						roomCreation.coins.Add(tileObj);
						tileObj.SetActive(false);
					}
					
					// Every object except the character is parented to the room, so the
					// localPosition set below is room-relative for them and world-space for the
					// character.
					if(tg[x,y].tileName != "blue_rodent") {
						tileObj.transform.parent = roomCreation.room.transform;
					}

					// A flipped room mirrors the column across 14 columns: finalX = 13 - gridX, so
					// column 0 lands at 13 and column 13 at 0.
					float finalX = tg[x,y].gridX;
					if(roomCreation.roomFlippedX) {
						finalX = 14f - finalX;
						finalX -= 1;
					}

					// The first matching rule sets z, so the names listed earlier win over the
					// background and aGrid defaults; unmatched tGrid tiles stay at 0.
					float depth = 0;
					if(tg[x,y].tileName == "coin") {
						depth = -2;
					}
					else if(tg[x,y].tileName == "mine") {
						depth = 1.5f;
					}
					else if(tg[x,y].tileName == "blue_rodent"){
						depth = 1f;	
					}
					else if(tg[x,y].tileName == "wielder"){
						depth = 2.5f;	
					}
					else if(tg[x,y].tileName == "robot_eyes"){
						depth = 3f;	
					}
					else if(n == 0 || tileObj.tag == "background") {
						depth = 4;
					}
					else if(tg[x,y].tileName == "cloud_platform" || tg[x,y].tileName == "camera") {
						depth = 2;
					}
					else if(tg[x,y].tileName == "neon_star" || tg[x,y].tileName == "flickering_light") {
						depth = 3;
					}
					else if(tg[x,y].tileName == "spike_ball") {
						depth = 1;	
					}
					else if(n==2) {
						depth = -1;
					}
					tileObj.transform.localPosition = new Vector3(finalX*GameController.tileSize,tg[x,y].gridY*GameController.tileSize,depth);

					if(tg[x,y].pathPoints.Count > 0) {
						EntityOnPath entityOnPath = tileObj.GetComponent<EntityOnPath>();
						entityOnPath.setup(this,tg[x,y].pathPoints, roomCreation.roomFlippedX);
					}

					WarpPipe warpPipe = tileObj.GetComponent<WarpPipe>();
					if(warpPipe) {
						warpPipe.connect(tg[x,y].connection);
					}


					// Rotation and mirroring skip enemy1, hopper, coin, blue_rodent and
					// rotating_laser. Other tiles in a flipped room have 90 and -90 swapped before
					// rotating, and only non-zero variants are mirrored by negating the x scale.
					bool flipXFinal = roomCreation.roomFlippedX;
					if(tg[x,y].flippedX == true) {
						flipXFinal = !flipXFinal;
					}
					int r = tg[x,y].rotation;		
					if(r != 0 || flipXFinal) {

						if(tg[x,y].tileName != "enemy1" && tg[x,y].tileName != "hopper" && tg[x,y].tileName != "coin" && tg[x,y].tileName != "blue_rodent" && tg[x,y].tileName != "rotating_laser") {
							if(roomCreation.roomFlippedX) {
								if(tg[x,y].rotation == 90) {
									r = -90;
								}
								else if(tg[x,y].rotation == -90) {
									r = 90;
								}
							}

							tileObj.transform.Rotate(new Vector3(0,0,r));
							if(flipXFinal) {
								if(tg[x,y].variant != 0) {
									Vector3 v3 = tileObj.transform.localScale;
									v3.x *= -1;
									tileObj.transform.localScale = v3;
								}
							}

							// Static tiles are then shifted by the tile offset for their rotation
							// and flip; tiles on paths, squash lasers and wall lasers stay in
							// place.
							if(tg[x,y].pathPoints.Count == 0 && tg[x,y].tileName != "squash_laser1" && tg[x,y].tileName != "squash_laser2" && tg[x,y].tileName != "wall_laser") {
								translate(tileObj,r,flipXFinal);	
							}
							
						}
					}

					// Here r is the rotation after the flipped-room swap, except for the skipped
					// names, where it is still the stored rotation.
					CannonTile cannonTile = tileObj.GetComponent<CannonTile>();
					if(cannonTile) {
						cannonTile.setup(r,flipXFinal,new Vector3(finalX*GameController.tileSize,tg[x,y].gridY*GameController.tileSize,0), tg[x,y].variant);
					}

					if(warpPipe) {
						// The pipe is set up with its partner's rotation, looked up in the same
						// grid through the connection written by a conn element.
						Tile m = tg[(int)tg[x,y].connection.x,(int)tg[x,y].connection.y];
						warpPipe.setup(m.rotation);
					}

					SpikeBallGenerator sbg = tileObj.GetComponent<SpikeBallGenerator>();
					if(sbg) {
						sbg.setRotation(tg[x,y].rotation);
					}

					WallLaser wl = tileObj.GetComponent<WallLaser>();
					if(wl) {
						wl.setup(tg[x,y].rotation,roomCreation.roomFlippedX,tg[x,y].variant);
					}

					RotatingLaser rl = tileObj.GetComponent<RotatingLaser>();
					if(rl) {
						// The rotating laser was left out of the rotation block, so its 90/-90
						// swap for flipped rooms is done here before setup.
						if(roomCreation.roomFlippedX) {
							if(tg[x,y].rotation == 90) {
								r = -90;
							}
							else if(tg[x,y].rotation == -90) {
								r = 90;
							}
						}
						rl.setup(r,flipXFinal,tg[x,y].variant);
					}

					CCTV cctv = tileObj.GetComponent<CCTV>();
					if(cctv) {
						cctv.setup(flipXFinal);
					}

					EnemyOnPath eop = tileObj.GetComponent<EnemyOnPath>();
					if(eop) {
						eop.setVariant(tg[x,y].variant);
					}
				}
			}
		}

	}

	/// <summary>
	/// Converts the whole-tile offset to world units with tileSizeInPixels / pixelsPerUnit.
	/// </summary>
	public void translate(GameObject obj, int rotation,bool flipped) {
		Vector2 v2 = tileOffsetForRotationAndFlip(rotation,flipped);
		obj.transform.localPosition += new Vector3(v2.x*GameController.tileSizeInPixels/GameController.pixelsPerUnit,v2.y*GameController.tileSizeInPixels/GameController.pixelsPerUnit,0);
	}

	/// <summary>
	/// Only 0, 90, -90 and 180 match. Unflipped: 90 gives (0,-1), -90 gives (1,0) and 180 gives
	/// (1,-1). Flipping adds (1,0) at 0, (0,1) at 90, (-1,0) at 180 and (0,-1) at -90, so flipped
	/// 90 is (0,0) and flipped -90 is (1,-1).
	/// </summary>
	public static Vector2 tileOffsetForRotationAndFlip(int rotation,bool flipped) {
		float offsetX = 0;
		float offsetY = 0;
		if(rotation == 90) {
			offsetY = -1;
		}
		if(rotation == -90) {
			offsetX = 1;
		}
		if(rotation == 180) {
			offsetX = 1;
			offsetY = -1;
		}		
		if(flipped == true) {
			if(rotation == 0) {
				offsetX += 1;
				offsetY += 0;
			}
			if(rotation == 90) {
				offsetX += 0;
				offsetY += 1;
			}
			if(rotation == 180) {
				offsetX += -1;
				offsetY += 0;
			}
			if(rotation == -90) {
				offsetX += 0;
				offsetY += -1;
			}
		}	
		return new Vector2(offsetX,offsetY);
	}

}
