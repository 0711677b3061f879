/*
 * Sweeps a laser around a pin, either continuously or back and forth over a quarter turn. setup
 * takes the tile's rotation, flip and variant and sets the start angle, direction and sweep limit.
 * FixedUpdate then turns the laser half a degree per physics step while its parent room is the
 * current room, keeping the Laser angle, the pin's quadrant and the sprite frame in step.
 */
using UnityEngine;

public class RotatingLaser : MonoBehaviour {

	private float rotation = 90f;
	public GameObject laser;
	public GameObject pin;
	public Sprite[] sprites;
	private SpriteRenderer sr;

	private bool limitedAngle;
	private float rotationStart;
	private float rotationLimit;
	private int limitTimer;

	private int activeTimer = 0;

	private bool clockwise = true;
	private bool outbound = true;

	// Use this for initialization
	void Start () {
		sr = pin.GetComponent<Renderer>() as SpriteRenderer;
		laser.SetActive(false);

		// Moves the object half a tile right and down, onto the cell centre.
		transform.position += new Vector3(GameController.tileSize/2,-GameController.tileSize/2,0);
	}

	/// <summary>
	/// Angles are kept in 0..360, and variant 2 limits the sweep to 90 degrees in the rotation
	/// direction. Example: r -90 becomes 270; clockwise, the limit is 180.
	/// </summary>
	public void setup(int r, bool flipped, int variant=1) {
		rotation = r;
		if(rotation < 0) {
			rotation += 360;
		}
		setPinAngle();

		clockwise = !flipped;

		if(variant == 2) {
			limitedAngle = true;
		}

		rotationStart = rotation;
		if(clockwise == true) {
			rotationLimit = rotation - 90;
			if(rotationLimit < 0) {
				rotationLimit += 360;
			}
		}
		else {
			rotationLimit = rotation + 90;
			if(rotationLimit > 360) {
				rotationLimit -= 360;
			}
		}
	}

	/// <summary>
	/// Snaps the pin to the quadrant the angle falls in; 360 counts as 0.
	/// </summary>
	void setPinAngle() {
		int d = ((int)rotation % 360);
		if(d >= 0 && d < 90) {
			pin.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
		}
		else if(d >= 90 && d < 180) {
			pin.transform.localRotation = Quaternion.Euler(new Vector3(0,0,90));
		}
		else if(d >= 180 && d < 270) {
			pin.transform.localRotation = Quaternion.Euler(new Vector3(0,0,180));
		}
		else if(d >= 270 && d < 360) {
			pin.transform.localRotation = Quaternion.Euler(new Vector3(0,0,270));
		}
	}

	void FixedUpdate () {
		if(laser.activeInHierarchy == false) {
			laser.SetActive(true);
		}
		GameObject room = transform.parent.gameObject;
		if(room != GameController.instance.currentRoom) {
			return;
		}
		laser.transform.localRotation = Quaternion.Euler(new Vector3(0,0,rotation+90));
		laser.GetComponent<Laser>().rotation = rotation+90;

		setPinAngle();

		// The frame is the angle within its quadrant divided by 8, capped at 11: 45 degrees gives
		// frame 5.
		int r = ((int)rotation % 90);
		int i = r / 8;

		if(i > 11) {
			i = 11;
		}

		sr.sprite = sprites[i];

		activeTimer++;
		if(activeTimer < 16 && GameController.instance.nRoomsSinceRestarted > 0) {	//gives time for the player to move away
			return;
		}
		if(clockwise == true) {
			rotation -= 0.5f;
		}
		else {
			rotation += 0.5f;
		}
		if(rotation < 0) {
			rotation += 360;
		}
		if(rotation > 360) {
			rotation -= 360;
		}

		// Limited sweeps reverse every 180 steps, which at 0.5 degrees is exactly 90 degrees, then
		// snap to the limit or the start, alternating.
		if(limitedAngle == true) {
			limitTimer++;
			if(limitTimer >= 180) {
				clockwise = !clockwise;
				limitTimer = 0;
				if(outbound == true) {
					rotation = rotationLimit;
				}	
				else {
					rotation = rotationStart;
				}
				outbound = !outbound;
			}
		}
	}
}
