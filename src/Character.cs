using UnityEngine;

public class Character : MonoBehaviour {

	[System.Flags]
	public enum POWERUPS {COIN_MAGNET = 1, BONUS_ROOM = 2, TELEPORT = 4};
	public POWERUPS powerups;

	public Vector3 enterRoomPos;
	public bool goingLeft;
	public int disableSwipeTimer;
	public bool hasSwipedFirstTime;
	public int teleportRoomCounter;
	public GameObject ninjutsuSign;
	public GameObject magnetField;
	public int warpTimer;

	private bool dead;
	private int magnetTimer;

	void Start () {
		GameController.instance.character = this;
		magnetField.SetActive(false);
	}

	void FixedUpdate () {
		// Blocks warping again for 10 steps after a warp.
		if (warpTimer > 0) {
			warpTimer++;
			if (warpTimer > 10) {
				warpTimer = 0;
			}
		}

		// Coins call activateMagnetField every step while pulled.
		if (magnetTimer > 0) {
			magnetTimer--;
			if (magnetTimer == 0) {
				magnetField.SetActive(false);
			}
		}
	}

	public bool isDead() {
		return dead;
	}

	public void die() {
		dead = true;
	}

	public void activateMagnetField() {
		magnetField.SetActive(true);
		magnetTimer = 5;
	}

	public void blockCeiling() {
		Rigidbody2D rb = GetComponent<Rigidbody2D>();
		if (rb.velocity.y > 0) {
			rb.velocity = new Vector2(rb.velocity.x, 0);
		}
	}

	public void switchDirection(int dir) {
		goingLeft = dir == 0;
		Vector3 s = transform.localScale;
		s.x = goingLeft ? -Mathf.Abs(s.x) : Mathf.Abs(s.x);
		transform.localScale = s;
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (dead) {
			return;
		}

		Coin coin = other.GetComponent<Coin>();
		if (coin) {
			coin.collect();
		}

		// A teleporter is a child of its WarpPipe.
		Transform p = other.transform.parent;
		if (p && warpTimer == 0) {
			WarpPipe pipe = p.GetComponent<WarpPipe>();
			if (pipe && pipe.teleporter == other.gameObject) {
				pipe.warp(gameObject);
			}
		}
	}

	void OnCollisionEnter2D (Collision2D c) {
		if (dead) {
			return;
		}

		CrumbleTile tile = c.gameObject.GetComponent<CrumbleTile>();
		if (tile) {
			tile.crumble();
		}
	}
}
