using UnityEngine;

public class SpikeBall : MonoBehaviour {

	public bool hasTouchedGround;
	public int warpTimer;

	void FixedUpdate () {
		if (warpTimer > 0) {
			warpTimer++;
			if (warpTimer > 10) {
				warpTimer = 0;
			}
		}
	}

	void OnCollisionEnter2D (Collision2D c) {
		Character character = c.gameObject.GetComponent<Character>();
		if (character) {
			character.die();
		}
		else {
			hasTouchedGround = true;
		}
	}

	void OnTriggerEnter2D (Collider2D other) {
		// A teleporter is a child of its WarpPipe.
		Transform p = other.transform.parent;
		if (p && warpTimer == 0) {
			WarpPipe pipe = p.GetComponent<WarpPipe>();
			if (pipe && pipe.teleporter == other.gameObject) {
				pipe.warp(gameObject);
			}
		}
	}
}
