using UnityEngine;

public class SimpleButton : MonoBehaviour {

	private bool clickable = true;
	private bool down;
	private bool pressed;

	void OnMouseDown () {
		down = true;
	}

	void OnMouseUp () {
		down = false;
	}

	void OnMouseUpAsButton () {
		pressed = clickable;
	}

	// A click is seen by Update for one frame only.
	void LateUpdate () {
		pressed = false;
	}

	public bool isDown() {
		return down && clickable;
	}

	public bool isPressed() {
		return pressed;
	}

	public void setClickable(bool c) {
		clickable = c;
	}
}
