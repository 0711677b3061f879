using UnityEngine;

public class Tutorial : MonoBehaviour {

	public void hide() {
		gameObject.SetActive(false);
	}
}
