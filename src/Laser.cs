using UnityEngine;

/// <summary>
/// A beam: localScale.x is its length in units, grown each step until it hits a collider.
/// </summary>
public class Laser : MonoBehaviour {

	public float rotation;
	private float length;

	public void setRotation(int r) {
		rotation = r;
	}

	void FixedUpdate () {
		length += 0.1f;
		Vector2 dir = new Vector2(Mathf.Cos(rotation * Mathf.Deg2Rad), Mathf.Sin(rotation * Mathf.Deg2Rad));
		RaycastHit2D hit = Physics2D.Raycast(transform.position, dir, length);
		if (hit) {
			length = hit.distance;
			Character c = hit.collider.GetComponent<Character>();
			if (c) {
				c.die();
			}
		}

		Vector3 s = transform.localScale;
		s.x = length;
		transform.localScale = s;
	}
}
