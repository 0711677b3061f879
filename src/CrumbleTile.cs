/*
 * Plays a crumble animation once crumble() is first called, with a sound on step 14, then
 * deactivates the tile.
 */
using UnityEngine;

public class CrumbleTile : MonoBehaviour {

	public Sprite[] animSprites;
	private SpriteRenderer spriteRenderer;
	private int crumbleTimer;

	void Start () {
		spriteRenderer = GetComponent<Renderer> () as SpriteRenderer;
		spriteRenderer.sprite = animSprites [0];
	}
	
	void FixedUpdate () {
		if (crumbleTimer > 0) {
			// Steps in blocks of three, so timer 7 shows frame 6; the last frame drawn is 27.
			spriteRenderer.sprite = animSprites [(crumbleTimer / 3) * 3];
			crumbleTimer++;

			if (crumbleTimer == 14) {
				SoundManager.instance.playSound(Persistent.instance.crumbleAudioClip, 0.6f);
			}

			if (crumbleTimer >= 29) {
				gameObject.SetActive(false);
			}
		}
	}

	public void crumble() {
		if (crumbleTimer == 0) {
			crumbleTimer = 1;
		}
	}
}
