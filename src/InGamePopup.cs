using UnityEngine;

public class InGamePopup : MonoBehaviour {

	public enum PANEL_IDS {NO_POPUP, STORE};

	// Indexed by PANEL_IDS; [0] (NO_POPUP) is unused.
	public GameObject[] panels;
	private PANEL_IDS currentId;
	private PANEL_IDS previousId;

	public void switchPanel(PANEL_IDS id) {
		if (currentId != PANEL_IDS.NO_POPUP) {
			panels[(int)currentId].SetActive(false);
		}
		if (id != PANEL_IDS.NO_POPUP) {
			panels[(int)id].SetActive(true);
		}
		previousId = currentId;
		currentId = id;
		GameController.instance.darkBackground.SetActive(id != PANEL_IDS.NO_POPUP);
	}

	public PANEL_IDS getCurrentPanelId() {
		return currentId;
	}

	public PANEL_IDS getBackButtonPanelId() {
		return previousId;
	}
}
