using UnityEngine;
using System.Collections.Generic;

public class Tile {

	public GameObject tileType;
	public int gridX;
	public int gridY;
	public int rotation;
	public bool flippedX;
	public string tileName;
	public int variant;
	public bool hard;
	public bool isUnderHardTile;
	public bool solid;
	public int group;
	public List<Vector2> pathPoints = new List<Vector2>();
	public Vector2 connection;
	public GameObject go;

	public void addPathPoint(Vector2 p) {
		pathPoints.Add(p);
	}

	public void setup(GameObject prefab, int x, int y, int r, bool flippedX, string name, int variant) {
		tileType = prefab;
		gridX = x;
		gridY = y;
		rotation = r;
		this.flippedX = flippedX;
		tileName = name;
		this.variant = variant;
	}
}
