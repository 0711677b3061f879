/*
 * Offsets a wall laser onto its tile, points its beam through the Laser component, picks a speed
 * by variant and swaps between two sprites; the inherited update runs only when pathPoints has
 * entries.
 */
using UnityEngine;

public class WallLaser : EntityOnPath
{
    public GameObject laser;
    public Sprite[] sprites;
    private SpriteRenderer sr;
    private float rotation;

	void Start()
    {
        transform.position += new Vector3(GameController.tileSize / 2f, -GameController.tileSize / 2f, 0f);

        Vector3 vector = laser.transform.localScale;
        vector.x = 0f;
        laser.transform.localScale = vector;

        sr = gameObject.GetComponent<Renderer>() as SpriteRenderer;
	}

    public void setup(int r, bool roomFlipped, int variant)
    {
        rotation = r;

        if (roomFlipped)
        {
            // A flipped room mirrors the direction, so 90 becomes 270.
            rotation += 180;
        }

        Laser laserScript = laser.GetComponent<Laser>();
        laserScript.setRotation((int)rotation);

        if (variant == 2)
        {
            speed = 0.016f;
        }
        else
        {
            speed = 0.009f;
        }
    }
	
	void FixedUpdate ()
    {
        if (pathPoints.Count > 0)
        {
            base.FixedUpdate();
        }

        // The frame changes every two ticks: timer 0–1 shows sprites[0], 2–3 shows sprites[1], and
        // then the pattern repeats.
        sr.sprite = sprites[GameController.instance.timer / 2 % 2];
	}
}
