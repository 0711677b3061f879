/*
 * Runs one play session of a room-to-room game. Start rebuilds saved progress from PlayerPrefs and
 * the current room from the Persistent object, and sorts every room layout into three difficulty
 * lists. FixedUpdate checks the character against the camera's room bounds; crossing an edge calls
 * moveToNewRoom, which starts changingRoomTimer. That counter then drives score, doors and music,
 * and at its last step picks the next neighbour rooms through pickNextRoom. updateRoomCreations,
 * called from Update, builds new rooms a line at a time, while pause, the resume countdown, the
 * coin counter, a fixed bullet pool and tile sprite lookup are reached by other code through the
 * static instance.
 */
using System.Collections.Generic;

using UnityEngine;

public class GameController : MonoBehaviour
{
	protected const int refWidth = 640;
	protected const int refHeight = 960;

	/// <summary>
	/// Assigned in Start rather than Awake, so it is still null for any script that reads it before
	/// this object's Start has run.
	/// </summary>
	public static GameController instance = null;

	protected int screenWidth;
	protected int screenHeight;

	public int nColumnsAdded = 0;

	/// <summary>
	/// Searched by name in getTilePrefab; createAutoTile and createBulletPool need entries named
	/// "tile_small", "background_tile" and "bullet_anim".
	/// </summary>
	public GameObject[] roomPrefabs;
	public Sprite[] tileSprites;
	/// <summary>
	/// Each flipped array must line up index for index with its unflipped array, since
	/// createAutoTile finds an index in one and reads the sprite from the other.
	/// </summary>
	public Sprite[] tileFlippedSprites;
	public Sprite[] backgroundSprites;
	public Sprite[] backgroundFlippedSprites;
	public Sprite[] background2Sprites;
	public Sprite[] background2FlippedSprites;
	public Sprite[] background2StampsSprites;
	public Sprite[] background2StampsFlippedSprites;
	public PhysicsMaterial2D wallMaterial;

	public TransitionController transition;
	public GameObject darkBackground;
	public InGamePopup popup;
	public TextComponent scoreText;
	public TextComponent coinText;
	public GameObject coinSymbol;
	public GameObject coinCounter;
	public SimpleButton cogButton;
	public GameObject pauseMenu;
	public GameObject bestLabel;
	public GameObject levelTickIcon;
	public Sprite[] coinSprites;
	public Sprite[] bestLabelSprites;
	/// <summary>
	/// 0 means idle; set to 1 when the score first passes the best, then counted up each fixed step
	/// until 132.
	/// </summary>
	int showBestLabelTimer = 0;
	public TextComponent countdown;
	public GameObject landingPuff;
	public GameObject wallImpact;
	public GameObject skateboard;
	public GameObject deathImpact;
	public Tutorial tutorial;
	public GameObject popupAdvert;

	/// <summary>
	/// Fixed-step counter; here its only use is the phase of the screen-shake sine.
	/// </summary>
	public int timer;

	/// <summary>
	/// Counts room changes in this scene; the score text is only refreshed and pulsed once this is
	/// above zero.
	/// </summary>
	public int nRoomsSinceRestarted = 0;
	int nRoomsInCurrentTheme = 0;
	bool paused = false;

	public GameObject currentRoom;
	GameObject previousRoom = null;

	/// <summary>
	/// With 64 pixels per unit and 16-pixel tiles, a tile is a quarter unit, so roomXOffset is 7
	/// tiles = 1.75 units and roomYOffset is 12 tiles = 3 units. These are half of a 14 by 24 tile
	/// room, which is why the camera moves by twice these per room and updateRoomCreations builds
	/// 24 lines.
	/// </summary>
	public static float pixelsPerUnit = 64.0f;
	public static float tileSizeInPixels = 16.0f;
	public static float tilesPerUnit = pixelsPerUnit / tileSizeInPixels;
	public static float tileSize = 1.0f / 4.0f;
	public static float roomXOffset = 7.0f * tileSize;
	public static float roomYOffset = 12.0f * tileSize;

	public Character character = null;
	public static int totalCharacters = 9;
	public static int totalCoins = 0;

	public static int bestScore = 0;

	public static int currentCharacterID = 0;

	/// <summary>
	/// One entry per character, matching totalCharacters; these defaults stay in force until Start
	/// finds saved values.
	/// </summary>
	public static int[] unlocked = new int[] {1, 0, 0, 0, 0, 0, 0, 0, 0};
	public static int[] upgraded = new int[] {0, 0, 0, 0, 0, 0, 0, 0, 0};
	public static int[] activated = new int[] {1, 1, 1, 1, 1, 1, 1, 1, 1};

	public static int hasSwipedUp = 0;
	public static int hasSwipedLeft = 0;
	public static int hasSwipedRight = 0;
	public static int hasSeenContinue = 0;
	public static int hasEverSeenBonusRoom = 0;
	public static int roomLayoutsCompleted = 0;

	/// <summary>
	/// Room-change sequence counter: 0 when idle, set to 1 by moveToNewRoom and advanced each fixed
	/// step. FixedUpdate acts at steps 2, 17, 18, 30, 40 and 45, and step 45 resets it to 0.
	/// </summary>
	public int changingRoomTimer = 0;

	protected float screenShakeXValue = 0.0f;
	protected float screenShakeYValue = 0.0f;

	/// <summary>
	/// Neighbour rooms built around the current room, one per side; Dictionary.Add throws on a
	/// second room for the same side, so an entered room may list at most one exit per side.
	/// </summary>
	Dictionary<DIRECTIONS, GameObject> newRooms = new Dictionary<DIRECTIONS, GameObject>();

	/// <summary>
	/// Where the camera should rest; cameraOnTarget goes false on a room change until the eased
	/// camera snaps onto it.
	/// </summary>
	Vector3 cameraTarget = Vector3.zero;
	bool cameraOnTarget = true;

	/// <summary>
	/// Each room layout appears twice in its list, once as easy and once as hard, sorted by
	/// jittered difficulty in Start.
	/// </summary>
	List<OrderedRoomInfo> sideTopRoomsOrdered = new List<OrderedRoomInfo>();
	List<OrderedRoomInfo> sideBottomRoomsOrdered = new List<OrderedRoomInfo>();
	List<OrderedRoomInfo> topRoomsOrdered = new List<OrderedRoomInfo>();
	/// <summary>
	/// Alternates between 1 and 2; pickNextRoom only takes rooms whose theme equals it.
	/// </summary>
	int currentTheme = 1;

	int coinTimer = 0;
	int coinCounterStep = 0;
	/// <summary>
	/// Coin count on screen, which lags behind totalCoins when coins are spent so that Update can
	/// count it down.
	/// </summary>
	int displayedCoins = 0;

	/// <summary>
	/// 0 when no resume countdown runs; Start sets 1 when continuing a run, and Update counts it up
	/// per frame.
	/// </summary>
	int countdownTimer = 0;

	public int coinsCollectedInLastRoom = 0;

	float scoreScale = 1.0f;

	public List<RoomCreation> roomCreations = new List<RoomCreation>();

	public class RoomCreation
	{
		public bool allAtOnce = false;
		public RoomData roomData = null;
		public float xOffset = 0.0f;
		public float yOffset = 0.0f;
		public bool roomFlippedX = false;
		public bool hard = false;
		public int timer = 0;
		public GameObject room = null;
		public Room roomScript = null;
		public List<GameObject> coins = new List<GameObject>();
	}

	/// <summary>
	/// An entry in the difficulty lists; hard marks the entry made from difficulty2.
	/// </summary>
	public struct OrderedRoomInfo
	{
		public float difficulty;
		public RoomData roomData;
		public bool hard;
	}

	public struct BulletInfo
	{
		public bool available;
		public Bullet bulletScript;
	}
	/// <summary>
	/// Fixed pool of 16 bullets, filled by createBulletPool; createBullet returns null when every
	/// slot is in use.
	/// </summary>
	public BulletInfo[] bullets = new BulletInfo[16];

	public enum DIRECTIONS
	{
		LEFT,
		RIGHT,
		BOTTOM
	}

	static bool sfxEnabled = true;

	public bool isSfxEnabled()
	{
		return sfxEnabled;
	}

	/// <summary>
	/// pauseStatus is not read, so any pause or resume notice from Unity opens the pause menu, but
	/// only when no countdown is running and no popup is showing.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (countdownTimer == 0 && popup.getCurrentPanelId() == InGamePopup.PANEL_IDS.NO_POPUP)
		{
			pauseMenu.gameObject.SetActive(true);
			pauseGame();
		}
	}

	/// <summary>
	/// Sets up the scene in a fixed order: saved progress, sorted room lists, the current room,
	/// then the pause or run state, the bullet pool and the HUD.
	/// </summary>
	void Start ()
	{
		AdsManager.instance.LoadAd();
		
		instance = this;

		screenWidth = Screen.width;
		screenHeight = Screen.height;

		// Holds the visible width fixed: orthographicSize is 2.5 × (height/width) / 1.5, so the
		// view is always 2 × size × width/height = 10/3 units wide. A 640×960 screen gives ratio
		// 1.5, fraction 1 and size 2.5; a 1080×2340 screen gives fraction about 1.44 and size
		// about 3.61.
		float yTolerance = 1.5f;
		float ar = Screen.height;
		ar /= Screen.width;
		float fraction = ar / yTolerance;
		float cameraSize = 5.0f / 2.0f;
		cameraSize *= fraction;
		Camera.main.orthographicSize = cameraSize;
	
		totalCoins = PlayerPrefs.GetInt("total coins");
		displayedCoins = totalCoins;

		bestScore = PlayerPrefs.GetInt("best score");

		currentCharacterID = PlayerPrefs.GetInt("character");

		// A missing PlayerPrefs key reads as 0 and character 1 is unlocked by default, so a zero
		// here means nothing was saved and the default arrays are kept rather than cleared.
		if (PlayerPrefs.GetInt("unlocked1") != 0)
		{
			for (int i = 0; i < totalCharacters; i++)
			{
				unlocked[i] = PlayerPrefs.GetInt("unlocked"+(i+1));
				upgraded[i] = PlayerPrefs.GetInt("upgraded"+(i+1));
				activated[i] = PlayerPrefs.GetInt("activated"+(i+1));
			}
		}

		hasSwipedUp = PlayerPrefs.GetInt("has swiped up");
		hasSwipedLeft = PlayerPrefs.GetInt("has swiped left");
		hasSwipedRight = PlayerPrefs.GetInt("has swiped right");
		hasSeenContinue = PlayerPrefs.GetInt("has seen continue");
		hasEverSeenBonusRoom = PlayerPrefs.GetInt("has seen bonus");
		roomLayoutsCompleted = PlayerPrefs.GetInt("room layouts completed");

		Persistent.create();

		// Each layout is added with difficulty1 and with difficulty2, each moved by up to ±0.2 at
		// random, so layouts of close difficulty come out in a different order each session.
		for (int i = 0; i < Persistent.instance.sideTopRooms.Length; i++)
		{
			float difficulty = Persistent.instance.sideTopRooms[i].difficulty1 + (Random.Range(-0.2f, 0.2f));
			sideTopRoomsOrdered.Add(new OrderedRoomInfo{difficulty = difficulty, roomData = Persistent.instance.sideTopRooms[i]});
			difficulty = Persistent.instance.sideTopRooms[i].difficulty2 + (Random.Range(-0.2f, 0.2f));
			sideTopRoomsOrdered.Add(new OrderedRoomInfo{difficulty = difficulty, hard = true, roomData = Persistent.instance.sideTopRooms[i]});
		}

		for (int i = 0; i < Persistent.instance.sideBottomRooms.Length; i++)
		{
			float difficulty = Persistent.instance.sideBottomRooms[i].difficulty1 + (Random.Range(-0.2f, 0.2f));
			sideBottomRoomsOrdered.Add(new OrderedRoomInfo{difficulty = difficulty, roomData = Persistent.instance.sideBottomRooms[i]});
			difficulty = Persistent.instance.sideBottomRooms[i].difficulty2 + (Random.Range(-0.2f, 0.2f));
			sideBottomRoomsOrdered.Add(new OrderedRoomInfo{difficulty = difficulty, hard = true, roomData = Persistent.instance.sideBottomRooms[i]});
		}

		for (int i = 0; i < Persistent.instance.topRooms.Length; i++)
		{
			float difficulty = Persistent.instance.topRooms[i].difficulty1 + (Random.Range(-0.2f, 0.2f));
			topRoomsOrdered.Add(new OrderedRoomInfo{difficulty = difficulty, roomData = Persistent.instance.topRooms[i]});
			difficulty = Persistent.instance.topRooms[i].difficulty2 + (Random.Range(-0.2f, 0.2f));
			topRoomsOrdered.Add(new OrderedRoomInfo{difficulty = difficulty, hard = true, roomData = Persistent.instance.topRooms[i]});
		}

		sideBottomRoomsOrdered = order(sideBottomRoomsOrdered);
		sideTopRoomsOrdered = order(sideTopRoomsOrdered);
		topRoomsOrdered = order(topRoomsOrdered);

		// The room built at (0,0) has its origin at its top-left corner, so the camera sits at its
		// centre, half a room right and half a room down; a z of -10 keeps it in front of the
		// sprites.
		Camera.main.transform.position = new Vector3(roomXOffset, -roomYOffset, -10f);
		cameraTarget = Camera.main.transform.position;

		GameObject r = Persistent.instance.currentRoomData.launchRoomCreation(0, 0, Persistent.instance.currentRoomIsFlipped, Persistent.instance.currentRoomIsHard, true);
		currentRoom = r;

		currentRoom.GetComponent<Room>().flipped = Persistent.instance.currentRoomIsFlipped;
		currentRoom.GetComponent<Room>().hard = Persistent.instance.currentRoomIsHard;
		// Neighbours come at step 45 as for every room entered; 43 reaches it on the second fixed step, once the character has started.
		changingRoomTimer = 43;

		// Resuming mid-run from a saved room: the game starts paused with a 3 shown, and Update
		// runs the countdown.
		if (!isStartRoom(Persistent.instance.currentRoomData.roomName))
		{
			pauseGame();
			countdownTimer = 1;
			countdown.setValue(3);
			GameServices.TrackScreenView("Continue Game");
		}
		else
		{
			Time.timeScale = Persistent.instance.timeScale;
			countdown.setVisible(false);
			GameServices.TrackScreenView("New Game");
		}

		previousRoom = null;

		createBulletPool();

		// With this character upgraded and active, a fresh run starts at a score of 3.
		if (currentCharacterID == 5 && upgraded[5] == 1 && activated[5] == 1 && Persistent.instance.score == 0)
		{
			Persistent.instance.score = 3;
		}

		scoreText.setValue(Persistent.instance.score);
		// Adds cameraSize - 2.5 (fraction × 2.5 - 2.5) so the top HUD items follow the top screen
		// edge on taller screens; the tick icon moves down by the same amount to follow the bottom
		// edge.
		scoreText.transform.position = new Vector3(scoreText.transform.position.x, scoreText.transform.position.y + fraction * 2.5f - 2.5f, scoreText.transform.position.z);
		coinText.setValue(totalCoins);
		coinText.transform.position = new Vector3(coinText.transform.position.x, coinText.transform.position.y + fraction * 2.5f - 2.5f, coinText.transform.position.z);
		coinCounter.transform.position = new Vector3(coinCounter.transform.position.x, coinCounter.transform.position.y + fraction * 2.5f - 2.5f, coinCounter.transform.position.z);
		cogButton.transform.position = new Vector3(cogButton.transform.position.x, cogButton.transform.position.y + fraction * 2.5f - 2.5f, cogButton.transform.position.z);
		levelTickIcon.transform.position = new Vector3(levelTickIcon.transform.position.x, levelTickIcon.transform.position.y - fraction * 2.5f + 2.5f, levelTickIcon.transform.position.z);

		if (Persistent.instance.score > 0 && hasSwipedUp == 1 && hasSwipedLeft == 1 && hasSwipedRight == 1)
		{
			tutorial.hide();
		}

		if (Persistent.instance.totalUsedContinue == 0 && !Persistent.instance.isPlayingLongFall && isStartRoom(Persistent.instance.currentRoomData.roomName))
		{
			SoundManager.instance.playSound(Persistent.instance.trapdoorFallShortAudioClip, 0.5f, false);
		}

		Persistent.instance.isPlayingLongFall = false;

		// The tick icon shows whether this layout, at this difficulty, has been completed before,
		// using the key built by getRoomId.
		if (!isStartRoom(Persistent.instance.currentRoomData.roomName))
		{
			string id = getRoomId(currentRoom);
			if (PlayerPrefs.GetInt(id) == 0)
			{
				levelTickIcon.SetActive(false);
			}
			else
			{
				levelTickIcon.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Walks the list backwards so RemoveAt on a finished entry does not skip the next one.
	/// </summary>
	void updateRoomCreations()
	{
		for (int i = roomCreations.Count-1; i >= 0; i--)
		{
			float num = 0;

			if (roomCreations[i].allAtOnce)
			{
				do
				{
					roomCreations[i].roomData.createRoomLine(roomCreations[i], (int)num);
					num++;
				}
				while (num < 24);
			}
			else
			{
				// create a room line once every 2 increments
				num = roomCreations[i].timer/2.0f;
				// Only even timer values give a whole num, so line timer/2 is built on every other
				// call.
				if (num == (int)num)
				{
					roomCreations[i].roomData.createRoomLine(roomCreations[i], (int)num);
				}

				roomCreations[i].timer++;
			}

			if (num > 23)
			{
				bool oneSelected = false;
				for (int j=0; j<roomCreations[i].coins.Count; j++)
				{
					// Each coin is switched on with a chance of 1 in (16 - score)/2, never worse
					// than 1 in 2. Score 0 gives 1 in 8, score 10 gives 1 in 3, and any score from
					// 12 up gives 1 in 2. Bonus rooms switch on every coin.
					int odds = (16 - Persistent.instance.score) / 2;
					if (odds < 2) odds = 2;

					int roll = Random.Range(0, odds);
					if (roll == 0 || isBonusRoom(roomCreations[i].roomData.roomName))
					{
						oneSelected = true;
						roomCreations[i].coins[j].SetActive(true);
						roomCreations[i].roomScript.totalActiveCoins++;
					}
				}

				// Makes sure any room that has coin slots shows at least one coin.
				if (!oneSelected && roomCreations[i].coins.Count > 0)
				{
					int n = Random.Range(0, roomCreations[i].coins.Count);
					roomCreations[i].coins[n].SetActive(true);
					roomCreations[i].roomScript.totalActiveCoins++;
				}

				roomCreations[i] = null;
				roomCreations.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Update keeps running while timeScale is 0, so pause input and the resume countdown are
	/// handled here rather than in FixedUpdate.
	/// </summary>
	void Update ()
	{
		if (cogButton.isPressed() || Input.GetKeyDown(KeyCode.Escape))
		{
			if (pauseMenu.gameObject.activeInHierarchy && countdownTimer == 0)
			{
				pauseMenu.gameObject.SetActive(false);
				unpauseGame();
			}
			else if (popup.getCurrentPanelId() != InGamePopup.PANEL_IDS.NO_POPUP)
			{
				// A popup is open, so the button leaves for the title screen rather than pausing.
				GameController.instance.transition.fadeIn("title_screen");
			}
			else if (countdownTimer == 0)
			{
				pauseMenu.gameObject.SetActive(true);
				pauseGame();
			}
		}

		updateRoomCreations();

		if (countdownTimer > 0)
		{
			if (character == null)
			{
				return;
			}

			// Counts frames, not fixed steps; the character blinks by toggling every 5 frames.
			countdownTimer++;

			if (countdownTimer % 5 == 0 && character != null)
			{
				character.gameObject.SetActive(!character.gameObject.activeInHierarchy);
			}

			// The digit changes every 45 frames: timer 46 shows 2, timer 91 shows 1, and timer 136
			// gives n = 0, which ends the countdown and unpauses.
			if ((countdownTimer-1) % 45 == 0)
			{
				int n = 3;
				n -= (countdownTimer-1) / 45;

				if (n > 0)
				{
					countdown.setValue(n);
				}
				else
				{
					countdownTimer = 0;
					countdown.setVisible(false);
					// Forced active because the blinking may have left it hidden.
					character.gameObject.SetActive(true);
					unpauseGame();
				}
			}
		}

		coinTimer++;

		// Gains show at once; only spending is counted down.
		if (totalCoins > displayedCoins)
		{
			displayedCoins = totalCoins;
			coinText.setValue(displayedCoins);
		}

		if (totalCoins < displayedCoins)
		{
			SpriteRenderer csRenderer = coinSymbol.GetComponent<Renderer>() as SpriteRenderer;
			coinText.setValue(displayedCoins);
			csRenderer.sprite = coinSprites[(coinTimer / 2) % 8];

			// The step is a twentieth of the gap, at least 1, taken every 5 frames. A drop of 500
			// coins moves 25 at a time and takes 20 steps, about 100 frames, while the coin sprite
			// cycles through its 8 frames.
			if (coinCounterStep == 0)
			{
				coinCounterStep = (displayedCoins - totalCoins) / 20;
				if (coinCounterStep < 1) coinCounterStep = 1;
			}

			if (coinTimer % 5 == 0)
			{
				displayedCoins -= coinCounterStep;
				if (displayedCoins <= totalCoins)
				{
					displayedCoins = totalCoins;
					coinCounterStep = 0;
					csRenderer.sprite = coinSprites[0];
					coinText.setValue(displayedCoins);
				}
			}
		}
	}

	/// <summary>
	/// Runs the room-change sequence, room-edge checks, camera easing and screen shake at a fixed
	/// rate, so all of these stop while paused.
	/// </summary>
	void FixedUpdate ()
	{
		timer++;

		// Set to 1.2 when the score changes; it shrinks by 0.07 per step and is back to 1 in three
		// steps.
		if (scoreScale > 1.0f)
		{
			scoreScale -= 0.07f;
			if (scoreScale < 1.0f) scoreScale = 1.0f;
			scoreText.setScale(scoreScale);
		}

		if (showBestLabelTimer > 0)
		{
			showBestLabelTimer++;

			// The label first appears 30 steps after the record is passed, together with the
			// sound; it then shows for 10 steps and hides for 8 in each 18-step cycle.
			if (showBestLabelTimer >= 30)
			{
				if (showBestLabelTimer == 30)
				{
					SoundManager.instance.playSound(Persistent.instance.newBestAudioClip, 0.7f, false);
				}

				// Blink label
				if (((showBestLabelTimer - 30) % 18) <= 9)
				{
					bestLabel.SetActive(true);
					SpriteRenderer img = bestLabel.GetComponent<Renderer>() as SpriteRenderer;
					img.sprite = bestLabelSprites[0];
				}
				else
				{
					bestLabel.SetActive(false);
				}
			}

			// Stop displaying best label after 132 fixed updates
			if (showBestLabelTimer == 132)
			
			{
				bestLabel.SetActive(false);
				showBestLabelTimer = 0;
			}
		}

		if (changingRoomTimer > 0)
		{
			changingRoomTimer++;

			// Adds the coins that were switched on in the room just entered to the run total.
			if (changingRoomTimer == 2)
			{
				coinsCollectedInLastRoom = 0;
				Persistent.instance.totalCoinsInRun += currentRoom.GetComponent<Room>().totalActiveCoins;
			}

			// Close door when passed a certain point.
			if (changingRoomTimer == 18)
			{
				Room r = currentRoom.GetComponent<Room>();
				for (int i = 0; i < r.doorTiles.Count; i++)
				{
					Door d = r.doorTiles[i].GetComponent<Door>();
					d.close();
				}
			}

			// With the teleport powerup, each room entered while the sign is hidden counts toward
			// it, and the sign appears at 10 rooms.
			if (changingRoomTimer == 30)
			{
				if (character && (character.powerups & Character.POWERUPS.TELEPORT) != 0)
				{
					if (!character.ninjutsuSign.activeInHierarchy)
					{
						character.teleportRoomCounter++;

						if (character.teleportRoomCounter >= 10)
						{
							character.ninjutsuSign.SetActive(true);
						}
					}
				}
			}

			if (changingRoomTimer == 40)
			{
				SoundManager.instance.playMusic(SoundManager.instance.musicAudioClip, 0.85f);
			}

			if (changingRoomTimer == 100)
			{
				bestLabel.SetActive(false);
			}

			// Last step: neighbours not entered and the room left behind are deactivated, not
			// destroyed, and new neighbours are built around the entered room. cameraTarget
			// already holds that room's centre, set by moveToNewRoom.
			if (changingRoomTimer == 45)
			{
				changingRoomTimer = 0;

				foreach(KeyValuePair<DIRECTIONS, GameObject> entry in newRooms)
				{
					GameObject r = entry.Value;

					if (r == currentRoom)
					{
						continue;
					}

					r.SetActive(false);
				}

				if (previousRoom)
				{
					previousRoom.SetActive(false);
				}

				// Forget old rooms
				newRooms.Clear();

				// Move to next room theme (new bg)
				nRoomsInCurrentTheme++;

				Debug.Log(nRoomsInCurrentTheme);

				// After 3 rooms in one theme, or on reaching score 1, each room change has a 1 in
				// 2 chance to switch theme and restart the count.
				if (nRoomsInCurrentTheme >= 3 || Persistent.instance.score == 1)
				{
					int n = Random.Range(0, 2);
					if (n == 0)
					{
						currentTheme = currentTheme == 1 ? 2 : 1;
						nRoomsInCurrentTheme = 0;
					}
				}

				Room enteredRoom = currentRoom.GetComponent<Room>();
				for (int i=0; i<enteredRoom.roomData.exits.Count; i++)
				{
					RoomData.PossibleExits possibleExit = enteredRoom.roomData.exits[i];
					// Exits are stored for the unflipped layout, so a flipped room's exits are
					// mirrored before use.
					if (enteredRoom.flipped)
					{
						possibleExit = RoomData.getFlippedX(possibleExit);
					}

					// Difficulty from 0 to 9 starts at score/2.4, capped at 9; below 7 it moves by
					// ±2.4, and from 7 up by -3.4 to +1, then it is clamped. Score 12 gives 5, so
					// 2.6 to 7.4; score 24 caps at 9, so 5.6 to 9 after the clamp.
					float difficultyValue = Persistent.instance.score / 2.4f;
					if (difficultyValue > 9f)
					{
						difficultyValue = 9f;
					}

					if (difficultyValue < 7f)
					{
						difficultyValue += (Random.Range(-2.4f, 2.4f));
					}
					else
					{
						difficultyValue += (Random.Range(-3.4f, 1f));
					}

					if (difficultyValue < 0f)
					{
						difficultyValue = 0f;
					}

					if (difficultyValue > 9f)
					{
						difficultyValue = 9f;
					}

					// Auto select a new room from the list
					// Left
					if (possibleExit == RoomData.PossibleExits.LT)
					{
						// Rooms to the left are built flipped and rooms to the right unflipped;
						// below, a BL exit gives an unflipped room and a BR exit a flipped one.
						pickNextRoom(sideTopRoomsOrdered, difficultyValue, true, DIRECTIONS.LEFT, currentTheme);
					}

					// Left
					if (possibleExit == RoomData.PossibleExits.LB)
					{
						pickNextRoom(sideBottomRoomsOrdered, difficultyValue, true, DIRECTIONS.LEFT, currentTheme);
					}

					// Right
					if (possibleExit == RoomData.PossibleExits.RT)
					{
						pickNextRoom(sideTopRoomsOrdered, difficultyValue, false, DIRECTIONS.RIGHT, currentTheme);
					}

					// Right
					if (possibleExit == RoomData.PossibleExits.RB)
					{
						pickNextRoom(sideBottomRoomsOrdered, difficultyValue, false, DIRECTIONS.RIGHT, currentTheme);
					}

					// Bottom
					if (possibleExit == RoomData.PossibleExits.BL)
					{
						pickNextRoom(topRoomsOrdered, difficultyValue, false, DIRECTIONS.BOTTOM, currentTheme);
					}

					// Bottom
					if (possibleExit == RoomData.PossibleExits.BR)
					{
						pickNextRoom(topRoomsOrdered, difficultyValue, true, DIRECTIONS.BOTTOM, currentTheme);
					}
				}
			}
		}

		// The checks below need a live character.
		if (instance.character == null)
		{
			return;
		}

		if (!instance.character.isDead())
		{
			// Moving past half a room width on either side, or below the bottom edge, starts a
			// room change; moving above the top is stopped by clamping the character to the top
			// edge.
			if (instance.character.transform.position.x > Camera.main.transform.position.x + roomXOffset)
			{
				moveToNewRoom(DIRECTIONS.RIGHT);
			}
			else if (instance.character.transform.position.x < Camera.main.transform.position.x - roomXOffset)
			{
				moveToNewRoom(DIRECTIONS.LEFT);
			}
			else if (instance.character.transform.position.y < Camera.main.transform.position.y - roomYOffset)
			{
				moveToNewRoom(DIRECTIONS.BOTTOM);
			}
			else if (instance.character.transform.position.y > Camera.main.transform.position.y + roomYOffset)
			{
				instance.character.transform.position = new Vector3(instance.character.transform.position.x, Camera.main.transform.position.y + roomYOffset, instance.character.transform.position.z);
				instance.character.blockCeiling();
			}

			// First frame in the new room
			if (changingRoomTimer == 1)
			{
				// Runs in the same fixed step as moveToNewRoom, because the timer was still 0 when
				// the sequence block above ran.
				Persistent.instance.score++;

				// Fires once, in the room that takes the score one past the best, and only when
				// the best is above 1.
				if (Persistent.instance.score - bestScore == 1 && bestScore > 1)
				{
					showBestLabelTimer = 1;
				}

				// Remember position now that we are in a new room.
				instance.character.enterRoomPos = instance.character.transform.position;

				// From score 6 on, each room adds 0.011 to the game speed, up to 1.5.
				if (Persistent.instance.score >= 6)
				{
					Persistent.instance.timeScale += 0.011f;
					if (Persistent.instance.timeScale > 1.5f) Persistent.instance.timeScale = 1.5f;

					Time.timeScale = Persistent.instance.timeScale;
				}

				// Bullets are cleared on entering any room.
				destroyAllBullets();
			}

			// Update score when player is blocked by next room walls
			if (changingRoomTimer == 17)
			{
				if (nRoomsSinceRestarted > 0)
				{
					scoreText.setValue(Persistent.instance.score);
					scoreScale = 1.2f;
					scoreText.setScale(scoreScale);
				}
			}

			if (!cameraOnTarget)
			{
				// Moves a quarter of the remaining gap per step, so the gap shrinks by 0.75 each
				// step. Snapping when the squared distance is under 0.00097 (about 0.031 units)
				// takes 17 steps for a 3.5-unit sideways move and 19 for a 6-unit drop; distance
				// is a Vector2, so only x and y count.
				Camera.main.transform.position += (cameraTarget - Camera.main.transform.position) / 4;

				Vector2 distance = cameraTarget - Camera.main.transform.position;
				float sqDist = Mathf.Abs(distance.sqrMagnitude);

				if (sqDist < 0.00097f)
				{
					Camera.main.transform.position = cameraTarget;
					cameraOnTarget = true;
				}
			}
		}
		else
		{
			// With the character dead, the camera jumps straight to its target.
			Camera.main.transform.position = cameraTarget;
		}

		// Shake only runs when no room change is under way; it sets the camera to cameraTarget
		// plus a sine offset.
		if (changingRoomTimer == 0)
		{
			if (screenShakeXValue > 0.0f || screenShakeYValue > 0.0f)
			{
				Vector3 shakeOffset = new Vector3(0, 0, 0);
				// The sine of timer × 3.14/2.8 repeats about every 5.6 steps, and each amplitude
				// drops by 0.002 units per step, so a 64-pixel shake (1 unit) lasts 500 steps.
				shakeOffset.x = Mathf.Sin(timer * 3.14f / 2.8f) * screenShakeXValue;
				shakeOffset.y = Mathf.Sin(timer * 3.14f / 2.8f) * screenShakeYValue;

				Camera.main.transform.position = cameraTarget + shakeOffset;

				screenShakeXValue -= 2.0f / 1000.0f;
				if (screenShakeXValue < 0) screenShakeXValue = 0;
				screenShakeYValue -= 2.0f / 1000.0f;
				if (screenShakeYValue < 0) screenShakeYValue = 0;
			}
		}
	}

	/// <summary>
	/// Picks the neighbour for one exit and starts building it. The index is (count - 1)/9 ×
	/// difficulty, so difficulty 0 takes the easiest entry and 9 the hardest: with 41 entries, a
	/// difficulty of 4.5 gives index 20.
	/// </summary>
	void pickNextRoom(List<OrderedRoomInfo> list, float roomDifficulty, bool flipped, DIRECTIONS dir, int theme)
	{
		int index = (int)(((list.Count-1) / 9.0f) * roomDifficulty);
		RoomData roomData = list[index].roomData;

		// If that entry is the room just entered or of another theme, it walks forward to the next
		// entry that is neither. On running off the end it tries random entries until one matches
		// the theme, which needs the list to hold at least one; that random pick can be the
		// current room.
		if (roomData == currentRoom.GetComponent<Room>().roomData || roomData.theme != theme)
		{
			do
			{
				index++;

				if (index == list.Count)
				{
					do
					{
						index = Random.Range(0, list.Count);
					}
					while (list[index].roomData.theme != theme);
					break;
				}
			}
			while (list[index].roomData == currentRoom.GetComponent<Room>().roomData || list[index].roomData.theme != theme);

			roomData = list[index].roomData;
		}

		// Needs the powerup, theme 1 and no bonus room yet in this run: then a bonus room replaces
		// the pick with a 1 in 20 chance per exit, or always if the player has never seen one. The
		// hard flag still comes from list[index].
		if ((character.powerups & Character.POWERUPS.BONUS_ROOM) != 0 && !Persistent.instance.hasSeenBonusRoom && theme == 1)
		{
			// 1 in 20
			int n = Random.Range(0, 20);
			if (n == 0 || hasEverSeenBonusRoom == 0)
			{
				if (list == sideBottomRoomsOrdered)
				{
					roomData = Persistent.instance.bonusRooms[0];
				}
				else if (list == sideTopRoomsOrdered)
				{
					roomData = Persistent.instance.bonusRooms[1];
				}
				else if (list == topRoomsOrdered)
				{
					roomData = Persistent.instance.bonusRooms[2];
				}

				// True when a bonus room has been seen in the current run.
				Persistent.instance.hasSeenBonusRoom = true;

				// Remember that the user has seen a bonus room before.
				if (hasEverSeenBonusRoom == 0)
				{
					PlayerPrefs.SetInt("has seen bonus", 1);
					PlayerPrefs.Save();
				}
			}
		}

		GameObject go = null;
		// Positions are top-left corners: the left room starts three half-widths left of the
		// camera, the right room at the current room's right edge, both level with its top; the
		// bottom room starts at the current room's bottom-left corner.
		if (dir == DIRECTIONS.LEFT)
		{
			go = roomData.launchRoomCreation(cameraTarget.x - roomXOffset*3, cameraTarget.y + roomYOffset, flipped, list[index].hard, false);
		}
		else if (dir == DIRECTIONS.RIGHT)
		{
			go = roomData.launchRoomCreation(cameraTarget.x +roomXOffset, cameraTarget.y + roomYOffset, flipped, list[index].hard, false);
		}
		else if (dir == DIRECTIONS.BOTTOM)
		{
			go = roomData.launchRoomCreation(cameraTarget.x - roomXOffset, cameraTarget.y - roomYOffset, flipped, list[index].hard, false);
		}

		newRooms.Add(dir, go);

		Room r = go.GetComponent<Room>();
		r.flipped = flipped;
		r.hard = list[index].hard;
	}

	/// <summary>
	/// Key for the completed-layout record: the room name plus "_h" for the hard version, or "_e"
	/// otherwise. Layouts whose two difficulties are equal always get "_e", so their easy and hard
	/// entries share one record.
	/// </summary>
	string getRoomId(GameObject roomObj)
	{
		Room room = roomObj.GetComponent<Room>();
		RoomData rd = room.roomData;
		string id = rd.roomName;
		
		if (rd.difficulty1 == rd.difficulty2)
		{
			id += "_e";
		}
		else if (room.hard)
		{
			id += "_h";
		}
		else
		{
			id += "_e";
		}
		
		return id;
	}

	/// <summary>
	/// Rooms with these names switch on every coin and are never recorded as completed.
	/// </summary>
	bool isBonusRoom(string roomName)
	{
		if (roomName == "LB_rb_bonus_stage_dressed"
			|| roomName == "LT_rb_bonus_stage_dressed"
			|| roomName == "TL_rb_bonus_stage_dressed")
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The start room is not recorded as completed, and loading the scene in it starts play at once
	/// without a countdown.
	/// </summary>
	bool isStartRoom(string roomName)
	{
		if (roomName == "start_dressed")
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Does nothing while a room change is under way, so only one change runs at a time. The first
	/// visit to a layout records it, raises the completed count and saves. The achievement checks
	/// run from the highest tier down, so reaching a count of 100 reports only the 100-layout
	/// achievement.
	/// </summary>
	void moveToNewRoom(DIRECTIONS direction)
	{
		if (changingRoomTimer == 0)
		{
			if (!isStartRoom(currentRoom.GetComponent<Room>().roomData.roomName) && !isBonusRoom(currentRoom.GetComponent<Room>().roomData.roomName))
			{
				string id = getRoomId(currentRoom);

				if (PlayerPrefs.GetInt(id) == 0)
				{
					PlayerPrefs.SetInt(id, 1);
					roomLayoutsCompleted++;
					
					if (roomLayoutsCompleted >= 157)
					{
						Achievements.report(Achievements.ACHIEVEMENTS.COMPLETE_157_ROOM_LAYOUTS);
					}
					else if (roomLayoutsCompleted >= 100)
					{
						Achievements.report(Achievements.ACHIEVEMENTS.COMPLETE_100_ROOM_LAYOUTS);
					}
					else if (roomLayoutsCompleted >= 50)
					{
						Achievements.report(Achievements.ACHIEVEMENTS.COMPLETE_50_ROOM_LAYOUTS);
					}
					else if (roomLayoutsCompleted >= 25)
					{
						Achievements.report(Achievements.ACHIEVEMENTS.COMPLETE_25_ROOM_LAYOUTS);
					}

					
					PlayerPrefs.SetInt("room layouts completed", roomLayoutsCompleted);
					PlayerPrefs.Save();
				}
			}
			
			changingRoomTimer = 1;

			// Side exits turn the character to face the way it went (0 left, 1 right) and set
			// disableSwipeTimer to 15.
			if (direction != DIRECTIONS.BOTTOM)
			{
				character.disableSwipeTimer = 15;

				if (direction == DIRECTIONS.LEFT)
				{
					character.switchDirection(0);
				}
				if (direction == DIRECTIONS.RIGHT)
				{
					character.switchDirection(1);
				}
			}

			cameraOnTarget = false;
			nRoomsSinceRestarted++;

			Vector3 cameraChange = new Vector3();

			if (direction == DIRECTIONS.RIGHT)
			{
				cameraChange = new Vector3(roomXOffset*2, 0, 0);
			}
			else if (direction == DIRECTIONS.LEFT)
			{
				cameraChange = new Vector3(-roomXOffset*2, 0, 0);
			}
			else if (direction == DIRECTIONS.BOTTOM)
			{
				cameraChange = new Vector3(0, -roomYOffset*2, 0);
			}

			// The target moves by a whole room width or height; FixedUpdate then eases the camera
			// onto it.
			cameraTarget += cameraChange;

			// Makes the neighbour on that side current and stores it in Persistent, so a continued
			// game rebuilds this room in Start. If no neighbour was built on that side,
			// currentRoom stays as it was.
			foreach(KeyValuePair<DIRECTIONS, GameObject> entry in newRooms)
			{
				if (entry.Key == direction)
				{
					previousRoom = currentRoom;
					currentRoom = entry.Value;

					Persistent.instance.currentRoomData = currentRoom.GetComponent<Room>().roomData;
					Persistent.instance.currentRoomIsHard = currentRoom.GetComponent<Room>().hard;
					Persistent.instance.currentRoomIsFlipped = currentRoom.GetComponent<Room>().flipped;
				}
			}

			if (hasSwipedUp == 1 && hasSwipedLeft == 1 && hasSwipedRight == 1)
			{
				tutorial.hide();
			}

			string roomId = getRoomId(currentRoom);
			if (PlayerPrefs.GetInt(roomId) == 0)
			{
				levelTickIcon.SetActive(false);
			}
			else
			{
				levelTickIcon.SetActive(true);
			}
		}
	}

	/// <summary>
	/// A timeScale of 0 stops FixedUpdate, which halts the room sequence and physics, while Update
	/// keeps running.
	/// </summary>
	public void pauseGame()
	{
		Time.timeScale = 0;
		paused = true;
	}

	/// <summary>
	/// Restores the speed stored in Persistent rather than 1, so the speed-up from FixedUpdate
	/// survives a pause.
	/// </summary>
	public void unpauseGame()
	{
		Time.timeScale = Persistent.instance.timeScale;
		paused = false;
	}

	public bool isPaused()
	{
		return paused;
	}

	/// <summary>
	/// Converts pixels to units; a yValue of -1 means the x amount is used for both axes.
	/// </summary>
	public void screenShake(float xValue, float yValue = -1)
	{
		screenShakeXValue = xValue / pixelsPerUnit;

		// If no 2nd parameter specified, use 1st arg for both X and Y.
		if (yValue == -1)
		{
			screenShakeYValue = screenShakeXValue;
		}
		else
		{
			screenShakeYValue = yValue / pixelsPerUnit;
		}
	}

	/// <summary>
	/// "-" marks an empty cell and gives null, as does a name with no matching prefab.
	/// </summary>
	public GameObject getTilePrefab(string name)
	{
		if (name == "-")
		{
			return null;
		}

		for (int i = 0; i < roomPrefabs.Length; i++)
		{
			if (roomPrefabs[i].name == name)
			{
				return roomPrefabs[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Returns -1 when no sprite has the name.
	/// </summary>
	public int getSpriteNumber(Sprite[] list, string name)
	{
		for (int i=0; i<list.Length; i++)
		{
			if (list[i].name == name)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Builds one tile object. Types 1 and 2 are foreground and background tiles, chosen by a
	/// 1-based number in the name and clamped to the last sprite. Type 3 looks the whole name up in
	/// background2Sprites, then in the stamp sprites. Any other type returns null.
	/// </summary>
	public GameObject createAutoTile(int type, string name, bool flipped = false)
	{
		string number = string.Empty;
		Sprite[] list = null;
		GameObject tileObject = null;


		if (type == 1 || type == 2)
		{
			number = name;

			if (type == 1)
			{
				if (number == "tile_small")
				{
					number = "1";
				}

				if (flipped)
				{
					list = tileFlippedSprites;
				}
				else
				{
					list = tileSprites;
				}

				GameObject prefab = getTilePrefab("tile_small");

				tileObject = Instantiate(prefab);
			}
			else if (type == 2)
			{
				// Drops the first five characters; the rest must parse as an integer, or int.Parse
				// throws.
				number = name.Remove(0, 5);

				if (flipped)
				{
					list = backgroundFlippedSprites;
				}
				else
				{
					list = backgroundSprites;
				}

				GameObject prefab = getTilePrefab("background_tile");

				tileObject = Instantiate(prefab);
			}

			// Numbers are 1-based: "3" picks list[2], and a number past the end picks the last
			// sprite.
			int n = int.Parse(number);
			n--;

			if (n > list.Length-1)
			{
				n = list.Length-1;
			}

			SpriteRenderer spriteRenderer = tileObject.GetComponent<Renderer>() as SpriteRenderer;
			spriteRenderer.sprite = list[n];
		}
		else if (type == 3)
		{
			GameObject prefab = getTilePrefab("background_tile");
			tileObject = Instantiate(prefab);
			SpriteRenderer spriteRenderer = tileObject.GetComponent<Renderer>() as SpriteRenderer;

			if (flipped)
			{
				// The index found in the unflipped list is used to read the flipped list.
				int n = getSpriteNumber(background2Sprites, name);
				if (n >= 0)
				{
					spriteRenderer.sprite = background2FlippedSprites[n];
				}
				else
				{
					n = getSpriteNumber(background2StampsSprites, name);
					spriteRenderer.sprite = background2StampsFlippedSprites[n];
				}
			}
			else
			{
				int n = getSpriteNumber(background2Sprites, name);
				if (n >= 0)
				{
					spriteRenderer.sprite = background2Sprites[n];
				}
				else
				{
					n = getSpriteNumber(background2StampsSprites, name);
					spriteRenderer.sprite = background2StampsSprites[n];
				}
			}
		}

		return tileObject;
	}

	// Bullets

	void createBulletPool()
	{
		// Bullets start inactive and available, at z 2.
		for (int i = 0; i < bullets.Length; i++)
		{
			GameObject prefab = instance.getTilePrefab("bullet_anim");
			GameObject bObject = Instantiate(prefab);
			bObject.SetActive(false);
			bObject.transform.localPosition = new Vector3(0.0f, 0.0f, 2.0f);
			bullets[i].bulletScript = bObject.GetComponent<Bullet>();
			bullets[i].available = true;
		}
	}

	/// <summary>
	/// Takes the first free slot and parents it to the current room, so pos is local to that room.
	/// The previous rotation is undone before r is applied, so the angle does not build up when a
	/// bullet is reused.
	/// </summary>
	public GameObject createBullet(Vector3 pos, int r)
	{
		GameObject bulletObj = null;

		for (int i = 0; i < bullets.Length; i++)
		{
			if (bullets[i].available)
			{
				bullets[i].available = false;
				bullets[i].bulletScript.gameObject.transform.parent = currentRoom.transform;
				bullets[i].bulletScript.gameObject.transform.Rotate(new Vector3(0, 0, -bullets[i].bulletScript.rotation));
				bullets[i].bulletScript.rotation = r;
				bullets[i].bulletScript.gameObject.transform.localPosition = pos;
				bullets[i].bulletScript.gameObject.transform.Rotate(new Vector3(0, 0, r));
				bullets[i].bulletScript.gameObject.SetActive(true);
				bullets[i].bulletScript.reset();

				bulletObj = bullets[i].bulletScript.gameObject;

				break;
			}
		}

		return bulletObj;
	}

	/// <summary>
	/// Returns the bullet to the pool by matching its script; a bullet not in the pool is ignored.
	/// </summary>
	public void destroyBullet(Bullet bullet)
	{
		for (int i = 0; i < bullets.Length; i++)
		{
			if (bullets[i].bulletScript == bullet)
			{
				bullets[i].available = true;
				bullets[i].bulletScript.gameObject.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// Releases every slot, whether in use or not.
	/// </summary>
	public void destroyAllBullets()
	{
		for (int i = 0; i < bullets.Length; i++)
		{
			destroyBullet(bullets[i].bulletScript);
		}
	}

	/// <summary>
	/// Insertion sort in place: each entry moves in front of the first earlier entry with a larger
	/// difficulty. This leaves the list ascending, with equal entries in their original order, and
	/// the same list object is returned.
	/// </summary>
	List<OrderedRoomInfo> order(List<OrderedRoomInfo> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			for (int j = 0; j < i; j++)
			{
				if (list[i].difficulty < list[j].difficulty)
				{
					OrderedRoomInfo o = list[i];
					list.RemoveAt(i);
					list.Insert(j, o);
					break;
				}
			}
		}
		return list;
	}
}
