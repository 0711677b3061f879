/*
 * Moves an entity along a list of tile-grid path points inside its parent room, but only while
 * that room is the current one. Each physics step converts the local position to tile coordinates
 * and lets pathTargetControl snap to a reached point and choose the next one. It then steps by
 * speed toward the target on x and, if useVertical is set, on y. A path whose last point equals
 * its first loops; any other path runs back and forth. Subclasses react to arrivals by overriding
 * reachedPoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityOnPath : MonoBehaviour {
	
	public enum DIRECTIONS {UP, DOWN, LEFT, RIGHT};

	protected bool loop;
	protected RoomData roomData;
	protected List<Vector2> pathPoints = new List<Vector2>();

	protected float xPos, yPos;
	/// <summary>
	/// Starts at 1, so the entity is expected to begin at point 0, and paths need at least two
	/// points.
	/// </summary>
	protected int currentPoint = 1;
	protected bool pathOutBound = true;
	protected float offsetX = -0.5f, offsetY = 0.5f;
	public float speed = 0.012f;
	protected bool useVertical = true;
	protected bool onScreen;
	public DIRECTIONS direction;
	public bool flipped;

	public int activeTimer;

	void Start () {
	
	}

	public void setup(RoomData data, List<Vector2> points, bool flippedX) {
		roomData = data;
		flipped = flippedX;

		// create path and flip if necessary
		if (flippedX) {
			for (int i=0; i<points.Count; i++) {
				// Mirrors x across a 14-tile-wide room, so x 2 becomes 11.
				Vector2 t = new Vector2(13 - points[i].x, points[i].y);
				pathPoints.Add(t);
			}
		}
		else {
			// Uses the caller's list itself rather than a copy.
			pathPoints = points;
		}

		// set up loop
		if (pathPoints[pathPoints.Count-1] == pathPoints[0]) {
			loop = true;
		}
	}
	
	public virtual void FixedUpdate () {
		onScreen = true;

		GameObject room = transform.parent.gameObject;
		if (room != GameController.instance.currentRoom) {
			// not on screen - skip
			onScreen = false;
			return;
		}

		activeTimer++;
		if (this is SquashBlock || this is SquashBlockLaser || this is WallLaser) {
			// Squash blocks and lasers hold still for their first 16 steps in the current room,
			// unless nRoomsSinceRestarted is 0.
			if (activeTimer < 16 && GameController.instance.nRoomsSinceRestarted > 0) {
				return;
			}
		}

		xPos = (transform.localPosition.x) * GameController.tilesPerUnit + offsetX;
		// Negated because path y grows downward while Unity's y grows upward.
		yPos = -((transform.localPosition.y) * GameController.tilesPerUnit + offsetY);

		pathTargetControl();

		// move towards target for x or y position
		if (Mathf.Abs (pathPoints[currentPoint].x - xPos) >= 0.01f) {
			if (pathPoints[currentPoint].x < xPos) {
				transform.localPosition += new Vector3(-speed, 0, 0);
				direction = DIRECTIONS.LEFT;
			}
			else if (pathPoints[currentPoint].x > xPos) {
				transform.localPosition += new Vector3(speed, 0, 0);
				direction = DIRECTIONS.RIGHT;
			}
		}

		if (useVertical) {
			if (Mathf.Abs (pathPoints[currentPoint].y - yPos) >= 0.01f) {
				if (pathPoints[currentPoint].y < yPos) {
					transform.localPosition += new Vector3(0, speed, 0);
					direction = DIRECTIONS.UP;
				}
				else if (pathPoints[currentPoint].y > yPos) {
					transform.localPosition += new Vector3(0, -speed, 0);
					direction = DIRECTIONS.DOWN;
				}
			}
		}
	}

	public void pathTargetControl() {
		if (pathPoints.Count > 0) {
			// Being within 0.09 tiles on both axes counts as arrival, and the position is snapped
			// exactly onto the point before the next target is chosen.
			if (Mathf.Abs(xPos - pathPoints[currentPoint].x) < 0.09f && Mathf.Abs(yPos - pathPoints[currentPoint].y) < 0.09f) {
				xPos = (transform.localPosition.x) * GameController.tilesPerUnit + offsetX;
				yPos = -((transform.localPosition.y) * GameController.tilesPerUnit + offsetY);

				// snap to grid
				Vector3 newPos = new Vector3(pathPoints[currentPoint].x * GameController.tileSize, -pathPoints[currentPoint].y * GameController.tileSize, transform.localPosition.z) + new Vector3(-offsetX * GameController.tileSize, -offsetY * GameController.tileSize, 0);
				transform.localPosition = newPos;

				reachedPoint(); // overridable function
				findNextPoint(); // pick new target
			}
		}
	}

	public void findNextPoint() {
		if (pathOutBound) {
			currentPoint++;
			// Past the end, a loop restarts at 1 and skips point 0, which repeats the last point;
			// any other path reverses, so with three points, point 2 is followed by point 1.
			if (currentPoint >= pathPoints.Count) {
				if (loop) {
					currentPoint = 1; // reset
				}
				else {
					pathOutBound = false;
					currentPoint -= 2;
				}
			}
		}
		else {
			currentPoint--;
			if (currentPoint < 0) {
				if (loop) {
					currentPoint = pathPoints.Count - 2;
				}
				else {
					pathOutBound = true;
					currentPoint = 1;
				}
			}
		}
	}

	public void switchDirection() {
		pathOutBound = !pathOutBound;
		findNextPoint ();
	}

	protected virtual void reachedPoint() {

	}
}
