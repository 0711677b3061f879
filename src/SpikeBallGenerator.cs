using UnityEngine;

public class SpikeBallGenerator : MonoBehaviour {

	private int rotation;
	private int timer;

	public void setRotation(int r) {
		rotation = r;
	}

	void FixedUpdate () {
		GameObject room = transform.parent.gameObject;
		if (room != GameController.instance.currentRoom) {
			return;
		}

		timer++;
		if (timer % 120 == 0) {
			Vector3 pos = transform.position + new Vector3(GameController.tileSize / 2, -GameController.tileSize / 2, 0);
			GameObject ball = Instantiate(GameController.instance.getTilePrefab("spike_ball"), pos, Quaternion.identity);
			ball.transform.parent = room.transform;
			ball.GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Cos(rotation * Mathf.Deg2Rad), Mathf.Sin(rotation * Mathf.Deg2Rad)) * 1.5f;
		}
	}
}
