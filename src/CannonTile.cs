using UnityEngine;

public class CannonTile : MonoBehaviour {

	private int fireRotation;
	private Vector3 position;
	private int interval = 90;
	private int timer;

	public void setup(int r, bool flipped, Vector3 position, int variant) {
		fireRotation = flipped ? r + 180 : r;
		this.position = position;
		if (variant == 2) {
			interval = 45;
		}
	}

	void FixedUpdate () {
		if (transform.parent.gameObject != GameController.instance.currentRoom) {
			return;
		}

		timer++;
		if (timer % interval == 0) {
			GameController.instance.createBullet(position, fireRotation);
		}
	}
}
