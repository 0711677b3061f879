using UnityEngine;

public class TransitionController : MonoBehaviour {

	private string scene;
	private int timer;

	public void fadeIn(string scene) {
		this.scene = scene;
	}

	// Update, not FixedUpdate, so the fade runs while the game is paused.
	void Update () {
		if (scene != null) {
			timer++;
			if (timer == 20) {
				UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
			}
		}
	}
}
