using UnityEngine;

/// <summary>
/// Run state kept across scene loads for the whole process; made once by create().
/// </summary>
public class Persistent {

	public static Persistent instance;

	static string[] sideTopNames = {"LT_lasers_dressed", "LT_pipes_dressed"};
	static string[] sideBottomNames = {"LB_cannons_dressed", "LB_squash_dressed"};
	static string[] topNames = {"TL_clouds_dressed", "TL_spikeballs_dressed"};
	// Order matters: pickNextRoom reads [0] side-bottom, [1] side-top, [2] top.
	static string[] bonusNames = {"LB_rb_bonus_stage_dressed", "LT_rb_bonus_stage_dressed", "TL_rb_bonus_stage_dressed"};

	public RoomData[] sideTopRooms = System.Array.ConvertAll(sideTopNames, RoomData.create);
	public RoomData[] sideBottomRooms = System.Array.ConvertAll(sideBottomNames, RoomData.create);
	public RoomData[] topRooms = System.Array.ConvertAll(topNames, RoomData.create);
	public RoomData[] bonusRooms = System.Array.ConvertAll(bonusNames, RoomData.create);

	public RoomData currentRoomData = RoomData.create("start_dressed");
	public bool currentRoomIsFlipped;
	public bool currentRoomIsHard;
	public int score;
	public int totalUsedContinue;
	public bool isPlayingLongFall;
	public bool hasSeenBonusRoom;
	public int totalCoinsCollectedInRun;
	public int totalCoinsInRun;
	public float timeScale = 1;

	public AudioClip trapdoorFallShortAudioClip = Resources.Load<AudioClip>("sounds/trapdoor_fall_short");
	public AudioClip newBestAudioClip = Resources.Load<AudioClip>("sounds/new_best");
	public AudioClip coinAudioClip = Resources.Load<AudioClip>("sounds/coin");
	public AudioClip magnetAudioClip = Resources.Load<AudioClip>("sounds/magnet");
	public AudioClip crumbleAudioClip = Resources.Load<AudioClip>("sounds/crumble");
	public AudioClip doorHitAudioClip = Resources.Load<AudioClip>("sounds/door_hit");
	public AudioClip doorCloseAudioClip = Resources.Load<AudioClip>("sounds/door_close");
	public AudioClip warpAudioClip = Resources.Load<AudioClip>("sounds/warp");

	public static Persistent create() {
		if (instance == null) {
			instance = new Persistent();
		}
		return instance;
	}
}
