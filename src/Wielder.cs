/*
 * Moves an object one pixel per tick around a small rectangle and plays a wield animation at two
 * corners. Start lifts it half a tile, shifts it a tile right in flipped rooms and stores
 * startPos. FixedUpdate walks the legs by moveTimer and pauses them while wieldTimer runs.
 */
using UnityEngine;

public class Wielder : MonoBehaviour {

    private SpriteRenderer spriteRenderer;

    public Sprite[] sprites;

    private int moveTimer = 0;
    private int wieldTimer = 0;

    private Vector3 startPos;
    private GameObject parent;
    private Room roomScript;

    float speed = 1f / GameController.pixelsPerUnit;

    void Start () {
        spriteRenderer = gameObject.GetComponent<Renderer>() as SpriteRenderer;

        parent = transform.parent.gameObject;
        roomScript = parent.GetComponent<Room>();

        transform.position += new Vector3(0, GameController.tileSize / 2, 0);

        if (roomScript.flipped)
        {
            transform.position += new Vector3(GameController.tileSize, 0, 0);
        }

        startPos = transform.position;
    }

    void FixedUpdate()
    {
        if (wieldTimer == 0)
        {
            // Ticks 20, 40 and 60 move nothing. After the first cycle moveTimer restarts at 1, so
            // later down legs take 19 steps like the other legs.
            if (moveTimer < 20)
            {
	            transform.Translate(new Vector3(0, -speed, 0));
            }
            else if (moveTimer > 20 && moveTimer < 40)
            {
	            transform.Translate(new Vector3(-speed, 0, 0));
            }
            else if (moveTimer > 40 && moveTimer < 60)
            {
	            transform.Translate(new Vector3(0, speed, 0));
            }
            else if (moveTimer > 60 && moveTimer < 80)
            {
	            transform.Translate(new Vector3(speed, 0, 0));
            }
            else if (moveTimer == 81)
            {
                moveTimer = 0;
            }
        }
        else
        {
            // wieldTimer runs from 1 to 29 here, so sprites needs at least 15 entries.
            spriteRenderer.sprite = sprites[wieldTimer / 2];
            wieldTimer++;

            if (wieldTimer == 30)
            {
                wieldTimer = 0;
                spriteRenderer.sprite = sprites[0];
            }
        }

        if (wieldTimer == 0)
        {
            moveTimer++;
        }

        if (wieldTimer == 0)
        {
            if (moveTimer == 40 || moveTimer == 80)
            {
                wieldTimer = 1;

                if (moveTimer == 80)
                    transform.position = startPos;
            }
        }
    }
}
