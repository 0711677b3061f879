using UnityEngine;
using System.Collections.Generic;

public class Room : MonoBehaviour {

	public RoomData roomData;
	public bool flipped;
	public bool hard;
	public int totalActiveCoins;
	public List<GameObject> doorTiles = new List<GameObject>();
}
