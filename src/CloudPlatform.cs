/*
 * Makes the platform one-way. Each physics step its collider is switched on only while a character
 * exists, stands more than a third of its sprite height above the platform, and is not rising
 * faster than 0.05 units per second, so the character can jump up through it and land on top.
 */
using UnityEngine;

public class CloudPlatform : MonoBehaviour {
	private SpriteRenderer spriteRenderer;
	private float characterThirdHeight;
	private BoxCollider2D collider;

	public GameObject flame;

	void Start () {
		if (GameController.instance.character != null) {
			SpriteRenderer sr = GameController.instance.character.GetComponent<Renderer>() as SpriteRenderer;
			characterThirdHeight = sr.bounds.size.y / 3;
		}

		spriteRenderer = gameObject.GetComponent<Renderer>() as SpriteRenderer;
		collider = GetComponent<BoxCollider2D>();
	}
	
	void FixedUpdate () {
		// With no character the platform is not solid.
		Character c = GameController.instance.character;
		if (GameController.instance.character != null) {
			SpriteRenderer sr = GameController.instance.character.GetComponent<Renderer>() as SpriteRenderer;
			characterThirdHeight = sr.bounds.size.y / 3;
		}

		if (c != null && collider.transform.position.y < c.transform.position.y - characterThirdHeight) {
			if (c.GetComponent<Rigidbody2D>().velocity.y <= 0.05f) {
				collider.enabled = true;
			}
			else {
				collider.enabled = false;
			}
		}
		else {
			collider.enabled = false;
		}
	}
}
