using UnityEngine;

public class Bullet : MonoBehaviour {

	public int rotation;

	public void reset() {
		// From the cannon cell's corner to its centre.
		transform.localPosition += new Vector3(GameController.tileSize / 2, -GameController.tileSize / 2, 0);
	}

	void FixedUpdate () {
		float step = 0.04f;
		Vector2 dir = new Vector2(Mathf.Cos(rotation * Mathf.Deg2Rad), Mathf.Sin(rotation * Mathf.Deg2Rad));
		RaycastHit2D hit = Physics2D.Raycast(transform.position, dir, step);
		if (hit) {
			Character c = hit.collider.GetComponent<Character>();
			if (c) {
				c.die();
			}
			GameController.instance.destroyBullet(this);
			return;
		}

		transform.localPosition += new Vector3(dir.x * step, dir.y * step, 0);

		Vector3 p = transform.localPosition;
		if (p.x < 0 || p.x > 14 * GameController.tileSize || p.y < -24 * GameController.tileSize || p.y > 0) {
			GameController.instance.destroyBullet(this);
		}
	}
}
