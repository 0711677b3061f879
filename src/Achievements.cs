using UnityEngine;

public static class Achievements {

	public enum ACHIEVEMENTS {SCORE_10_ALL_COINS, COLLECT_5_COINS_IN_A_ROOM, COMPLETE_25_ROOM_LAYOUTS, COMPLETE_50_ROOM_LAYOUTS, COMPLETE_100_ROOM_LAYOUTS, COMPLETE_157_ROOM_LAYOUTS};

	public static void report(ACHIEVEMENTS a) {
		Social.ReportProgress(a.ToString(), 100, success => {});
	}
}
