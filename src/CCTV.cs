using UnityEngine;

/// <summary>
/// A camera that pans through its frames and back, one frame every 8 steps.
/// </summary>
public class CCTV : MonoBehaviour {

	public Sprite[] sprites;
	private int frame;
	private int step = 1;
	private int timer;

	public void setup(bool flipped) {
		if (flipped) {
			frame = sprites.Length - 1;
			step = -1;
		}
	}

	void FixedUpdate () {
		if (timer % 8 == 0) {
			(GetComponent<Renderer>() as SpriteRenderer).sprite = sprites[frame];
			if (frame + step < 0 || frame + step >= sprites.Length) {
				step = -step;
			}
			frame += step;
		}
		timer++;
	}
}
