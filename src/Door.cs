/*
 * A door with no collider until close() enables it and plays a 22-frame closing animation, with
 * screen shake and a hit sound on frame 7.
 */
using UnityEngine;

public class Door : MonoBehaviour {

	public Sprite[] animSprites;
	private SpriteRenderer spriteRenderer;
	private BoxCollider2D collider;
	private int timer;

	void Start () {
		spriteRenderer = GetComponent<Renderer> () as SpriteRenderer;
		spriteRenderer.sprite = animSprites [0];
		collider = GetComponent<BoxCollider2D> ();
		collider.enabled = false;
	}
	
	void FixedUpdate () {
		if (timer > 0) {
			spriteRenderer.sprite = animSprites [timer];
			timer++;

			if (timer == 7) {
				GameController.instance.screenShake(0.2f, 1.7f);
				SoundManager.instance.playSound(Persistent.instance.doorHitAudioClip, 0.4f);
			}

			if (timer >= 23) {
				// Resetting lets close() run again, while the collider stays enabled and the last
				// sprite stays shown.
				timer = 0;
			}
		}
	}

	public void close () {
		if (timer == 0) {
			timer = 1;
			collider.enabled = true;
			SoundManager.instance.playSound(Persistent.instance.doorCloseAudioClip, 0.3f);
		}
	}
}
