/*
 * Animates a coin and pulls it toward the character while the coin-magnet powerup is active in the
 * current room. On collect() it plays a short collected animation, then deactivates the object.
 * collectTimer stays 0 while idle and counts up once the coin is collected.
 */
using UnityEngine;

public class Coin : MonoBehaviour {

	public Sprite[] animSprites;
	public Sprite[] collectedSprites;
	private SpriteRenderer spriteRenderer;
	private int timer;
	private int collectTimer;
	private float speed = 0.01f;

	void Start () {
		spriteRenderer = GetComponent<Renderer> () as SpriteRenderer;
		spriteRenderer.sprite = animSprites [0];
		transform.Translate (new Vector3(GameController.tileSize / 2, -GameController.tileSize / 2 + 4.0f / GameController.pixelsPerUnit, 0));
	}
	
	void FixedUpdate () {
		timer++;
		if (collectTimer == 0) {
			// Loops 29 frames, each shown for two physics steps, so timer 10 shows frame 5.
			spriteRenderer.sprite = animSprites [(timer / 2) % 29];
		}
		else {
			// collectTimer runs from 1 to 8 here before reaching 9, so eight collected sprites are
			// used.
			spriteRenderer.sprite = collectedSprites [collectTimer - 1];

			collectTimer++;
			if (collectTimer == 9) {
				gameObject.SetActive (false);
			}

			// Reached once, on the first step after collect(), and shifts the coin down 16 pixels.
			if (collectTimer == 2) {
				transform.Translate (new Vector3(0, -16.0f / GameController.pixelsPerUnit, 0));
			}
		}

		if (GameController.instance.character != null) {
			if ((GameController.instance.character.powerups & Character.POWERUPS.COIN_MAGNET) != 0 && !GameController.instance.character.isDead()) {
				GameObject room = transform.parent.gameObject;
				if (room == GameController.instance.currentRoom && GameController.instance.changingRoomTimer == 0 && collectTimer == 0) {
					Vector3 direction = GameController.instance.character.transform.position - transform.position;
					direction.z = 0;
					direction.Normalize();
					transform.position += direction * speed;
					// speed never returns to its starting value once raised, so the magnet sound
					// plays only on the first pull step.
					if (speed == 0.01f) {
						SoundManager.instance.playSound(Persistent.instance.magnetAudioClip, 0.6f);
					}
					GameController.instance.character.activateMagnetField();
					// Accelerates by 0.002 per step and reaches the 0.05 cap after 20 steps.
					speed += 0.002f;
					if (speed > 0.05f) {
						speed = 0.05f;
					}
				}
			}
		}
	}

	public void collect() {
		if (collectTimer == 0) {
			collectTimer = 1;
			GameController.totalCoins++;
			Persistent.instance.totalCoinsCollectedInRun++;
			GameController.instance.coinsCollectedInLastRoom++;
			SoundManager.instance.playSound(Persistent.instance.coinAudioClip, 0.9f);

			// achievements
			if (Persistent.instance.score == 10 && Persistent.instance.totalCoinsCollectedInRun == Persistent.instance.totalCoinsInRun) {
				Debug.Log("Achievement: SCORE_10_ALL_COINS");
				Achievements.report(Achievements.ACHIEVEMENTS.SCORE_10_ALL_COINS);
			}
			if (GameController.instance.coinsCollectedInLastRoom >= 5) {
				Debug.Log("Achievement: COLLECT_5_COINS_IN_A_ROOM");
				Achievements.report(Achievements.ACHIEVEMENTS.COLLECT_5_COINS_IN_A_ROOM);
			}
		}
	}
}
