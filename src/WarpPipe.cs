/*
 * Moves a character or spike ball to a pipe's exit tile in the current room. setup adjusts the
 * exit rotation and tile for mirrored rooms, while connect replaces the exit tile outright. warp
 * places the object beside the exit according to rotationExit and clears its velocity along the
 * exit axis. It then resets per-object state, starts the object's warpTimer and plays the warp
 * sound.
 */
using UnityEngine;

public class WarpPipe : MonoBehaviour {

    public enum ORIENTATION
    {
        RIGHT,
        LEFT,
        UP,
        DOWN
    };

    public GameObject teleporter;

    public Vector2 exit;
    public int rotationExit;

    public ORIENTATION orientation;

	void Start () {
	
	}

    public void setup(int r)
    {
        rotationExit = r;
        GameObject parent = transform.parent.gameObject;
        Room roomScript = parent.GetComponent<Room>();

        if (roomScript.flipped)
        {
            // In a flipped room the two vertical rotations swap sign and the exit row moves by
            // two, e.g. 90 becomes -90 with y reduced by 2.
            if (rotationExit == 90)
            {
                rotationExit = -90;
                exit.y -= 2;
            }
            else if (rotationExit == -90)
            {
                rotationExit = 90;
                exit.y += 2;
            }

            // Mirrors the column, e.g. x 3 becomes 10; horizontal exits keep their rotation but
            // shift by two columns.
            exit.x = 13 - exit.x;
            if (rotationExit == 0)
            {
                exit.x -= 2;
            }
            else if (rotationExit == 180)
            {
                exit.x += 2;
            }
        }

        // Tests the unadjusted r, so the teleporter drops half a unit for any pipe set up with
        // 180, flipped or not.
        if (r == 180)
        {
            teleporter.transform.localPosition += new Vector3(0, -0.5f, 0);
        }
    }

    public void connect(Vector2 e)
    {
        exit = e;
    }

    public void warp(GameObject obj)
    {
        Character charScript = obj.GetComponent<Character>();
        SpikeBall spikeBallScript = obj.GetComponent<SpikeBall>();

        GameObject currentRoom = GameController.instance.currentRoom.gameObject;

        Rigidbody2D rbody = null;

        if (charScript)
            rbody = charScript.GetComponent<Rigidbody2D>();
        else if (spikeBallScript)
            rbody = spikeBallScript.GetComponent<Rigidbody2D>();

        float tileSize = GameController.tileSize;

        // Room rows grow downward, hence -exit.y. For -90 the object goes half a tile into the
        // exit column and one tile plus 0.1 below the row; for 90 it goes just above the row.
        if (rotationExit == -90)
        {
            if (charScript)
            {
                charScript.goingLeft = false;
                charScript.disableSwipeTimer = 12;
            }

            rbody.velocity = new Vector2(rbody.velocity.x, 0);
            obj.transform.position = currentRoom.transform.position + new Vector3(exit.x * tileSize + (tileSize / 2) + .02f, -exit.y * tileSize - tileSize - .1f, obj.transform.position.z);
        }
        else if (rotationExit == 90)
        {
            if (charScript)
            {
                charScript.goingLeft = true;
                charScript.disableSwipeTimer = 12;
            }

            rbody.velocity = new Vector2(rbody.velocity.x, 0);
            obj.transform.position = currentRoom.transform.position + new Vector3(exit.x * tileSize + (tileSize / 2) - .02f, -exit.y * tileSize + .14f, obj.transform.position.z);
        }
        else if (rotationExit == 180)
        {
            if (charScript)
            {
                charScript.hasSwipedFirstTime = false;
            }

            if (spikeBallScript)
            {
                spikeBallScript.hasTouchedGround = false;
            }

            rbody.velocity = new Vector2(0, rbody.velocity.y);
            // Places the object half a tile left of the exit column.
            obj.transform.position = currentRoom.transform.position + new Vector3(exit.x * tileSize - tileSize / 2, -exit.y * tileSize, obj.transform.position.z);
        }
        else if (rotationExit == 0)
        {
            if (charScript)
            {
                charScript.hasSwipedFirstTime = false;
            }

            if (spikeBallScript)
            {
                spikeBallScript.hasTouchedGround = false;
            }

            rbody.velocity = new Vector2(0, rbody.velocity.y);
            // Places the object a tile and a half right of the exit column: with tileSize 1 and
            // exit (4,2) this is (5.5, -2) from the room origin.
            obj.transform.position = currentRoom.transform.position + new Vector3(exit.x * tileSize + tileSize + (tileSize / 2), -exit.y * tileSize, obj.transform.position.z);
        }

        if (charScript)
        {
            charScript.warpTimer = 1;
        }
        if (spikeBallScript)
        {
            spikeBallScript.warpTimer = 1;
        }

        SoundManager.instance.playSound(Persistent.instance.warpAudioClip, 0.5f, false);
    }
}
