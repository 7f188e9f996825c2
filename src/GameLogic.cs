/*
 * Runs one race session in the scene: Awake builds the terrain, creates the AI opponents and the
 * player car, picks a spawn set and places every car, and Start then builds the component for the
 * chosen game mode, which subscribes to GameStateChangedHandler. Update drives a state machine:
 * Starting runs the countdown, Racing updates the compass and labels, Ending computes results
 * once, and Ended tears down the race UI; Paused stops everything but the escape check. Results,
 * rewards, career and quick race progression, and analytics events are all produced in
 * UpdateResults and its helpers. UI buttons then route to restart, pause, menu, next level and
 * purchase handlers, several of them through a confirm popup. Awake must finish before Play,
 * because every mode builder reads the terrain offset and, in career Knockout, vehicles.Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameLogic : MonoBehaviour
{
	public GameObject navMeshAgentPrefab;

	[HideInInspector]
	private static GameLogic instance;

	private TerrainManager terrainManager;

	private GameMode gameMode;

	private GameState gameState;

	/// <summary>
	/// All drivers in creation order: AI opponents first, then the player last. Index i pairs with
	/// spawnPoints[i] in SpawnVehicles.
	/// </summary>
	public List<Driver> vehicles = new List<Driver>();

	private DriverPlayer playerVehicle;

	private List<EventInstance> emitters = new List<EventInstance>();

	/// <summary>
	/// Seconds left on the start countdown. It starts at 4, RefreshCountDown lowers it each frame,
	/// and RestartGame sets it back to 4. Racing begins when it reaches 0.
	/// </summary>
	private float countDown = 4f;

	/// <summary>
	/// Children of one randomly chosen spawn set, filled once by SetupSpawnPoints. SpawnVehicles
	/// indexes it by vehicle index, so it needs at least vehicles.Count entries.
	/// </summary>
	private List<Transform> spawnPoints = new List<Transform>();

	[HideInInspector]
	public GameObject CurrentCheckpoint;

	/// <summary>
	/// Straight-line distance from the player to its current target, recomputed every unpaused
	/// frame in Update and shown by DistanceLabel while racing.
	/// </summary>
	public float Distance;

	/// <summary>
	/// Sum of distances between consecutive checkpoints, rebuilt by the race builders. For example,
	/// checkpoints at (0,0,0), (30,0,40) and (30,0,100) give 50 + 60 = 110. UpdatePositionsLabel
	/// multiplies DistanceTraveled gaps by it to get a distance.
	/// </summary>
	public float trackLength;

	public GameObject waterParticleSystem;

	private GameObject WorldArrow;

	public GameObject GUIArrow;

	public GameObject GUIArrowTarget;

	public GameObject RTCam;

	public GameObject Compass;

	public GameObject CameraChangedButton;

	public GameObject autoBut;

	public Image CountDownPanel;

	public Text CountDownLabel;

	public Image ResultsPanel;

	public Text ResultsScoreLabel;

	public Image[] ResultsStars;

	public Image PreResultsPanel;

	public Text PreResultsPanelStateLabel;

	public Text stLabel;

	public Text placeLabel;

	public Image ResultsShield;

	public Image ResultsShield2;

	public Image PausePanel;

	public Button PauseButton;

	public Text DistanceLabel;

	public Image CompassPanel;

	public Text PositionsLabel;

	public Text TopInfoLabel;

	public Image RewardPanel;

	public RawImage RewardImage;

	public Image RewardImage2;

	public Text RewardText;

	public Text RewardText2;

	public Button RewardButton;

	public Button Rescue;

	public PositionLabel[] positionLabels;

	public ResultsPositionLabel[] resultsPositionLabels;

	public Text playerSpeed;

	public Text playerSpeed2;

	private GameObject playerSpeedPanel;

	public Image IngameMessage;

	public Text IngameMessageText;

	public Image WrongCheckpoint;

	public Text ResultTitle;

	public Text ResultLabel;

	public Text ResultsPosition;

	public Text ResultsPosition2;

	public Text ResultsPosition3;

	public Text ResultsPosition4;

	public GameObject ResultsCareerItemsHolder;

	public Image[] ResultsCareerBadges;

	public Image[] ResultsQuickRaceImages;

	public Text ResultsCareerRewardText;

	private Animator ResultsCareerRewardTextAnimator;

	/// <summary>
	/// Coins awarded for the finished race. It is zeroed every Starting frame and set in
	/// UpdateResults. DoubleReward adds the same amount once more.
	/// </summary>
	private int CareerRewad;

	public MenuSound GUISounds;

	public VoiceEmitter Voices;

	private GameObject playArea;

	private SoundManager soundManager;

	private CarCamera carCamera;

	public Text lblOpponentEliminated;

	/// <summary>
	/// Driver and progress-value pairs that UpdatePositionsLabel sorts in place. While it is null,
	/// label updates stop right after the position panel is toggled.
	/// </summary>
	public List<KeyValuePair<Driver, float>> Positions;

	public GameObject StartCamera;

	public Font fnt;

	private SpriteRenderer CompassTargetIndicator;

	private Sprite CompasstargetSprite;

	private Sprite CompasstargetSpriteArrow;

	private bool videoLoaded;

	/// <summary>
	/// True when the career event just won is the last entry of the career list; set in
	/// HandleCareer and read in menuCoroutine.
	/// </summary>
	private bool waslast;

	/// <summary>
	/// Guards the one-time Ended UI teardown in Update. It is cleared on every Starting frame, so a
	/// restarted race tears down again.
	/// </summary>
	private bool gameendedonce;

	/// <summary>
	/// Value sent as the "Source" parameter of the next start analytics event. Pause, interim,
	/// end-screen and restart paths set it; StartGA reads it and then clears it.
	/// </summary>
	public static string startSource;

	private CareerSettings.sCareerEvent CurrentCareerEvent;

	/// <summary>
	/// Set by resumeCoroutinefromLoading so the following StartGame skips StartGA, because
	/// OnResumeFromLoading has already logged the start. StartGame clears it again.
	/// </summary>
	private bool isFromLoading;

	public int currentRaceTrack;

	public Text playerPosiText;

	/// <summary>
	/// Grace timer for UpdatePositionsLabel. Race-type positions are not sorted until it passes 6
	/// seconds, and only that method advances it.
	/// </summary>
	private float timeSinceStart;

	public GameObject YoYoPanel;

	public GameObject h2pPanel;

	private UnityEngine.EventSystems.EventSystem evSys;

	public GameObject controlsPanel;

	public Image[] lefthandimages;

	public Image[] righthandimages;

	public Color activeColor;

	/// <summary>
	/// Action that OnPopupYes runs. Pause-menu buttons store it instead of acting at once, and
	/// OnPopupNo clears it. LSFunction and MenuFunction compare against it to tell a confirmed
	/// pause abandon apart from an end-screen call.
	/// </summary>
	private Action popupConfirmAction;

	public GameObject shop;

	/// <summary>
	/// Player's final position saved by UpdateResults; OnShowLEScreen reads it to pick the win or
	/// lose analytics label.
	/// </summary>
	private int posi;

	private bool TutsShown;

	/// <summary>
	/// Pairs of reward kind and id returned when career items unlock. OnRewardNextButton consumes
	/// them from the end of the list.
	/// </summary>
	private List<KeyValuePair<string, string>> rewards = new List<KeyValuePair<string, string>>();

	private float defaultTimeScale = 1f;

	/// <summary>
	/// Floor of countDown on the previous countdown frame. It lets each voice cue (Three, Two, One,
	/// Go) play once per one-second band instead of every frame.
	/// </summary>
	private int countdownlastnumber = 4;

	/// <summary>
	/// Buffers for the tie-break pass in UpdatePositionsLabel, kept as fields and cleared each call
	/// so a frame allocates nothing new for them.
	/// </summary>
	private List<KeyValuePair<Driver, float>> Positions_sublist = new List<KeyValuePair<Driver, float>>();

	private List<KeyValuePair<Driver, float>> Positions_temp = new List<KeyValuePair<Driver, float>>();

	/// <summary>
	/// Both scene properties look up the SceneMgr with a scene search only while its static
	/// instance is null, and cache the result in that static field.
	/// </summary>
	public GameObject groundParticleSystem
	{
		get
		{
			if (SceneMgr.instance == null)
			{
				SceneMgr.instance = FindObjectOfType<SceneMgr>();
			}
			return SceneMgr.instance.particObj;
		}
	}

	[HideInInspector]
	public GameObject referenceTerrain
	{
		get
		{
			if (SceneMgr.instance == null)
			{
				SceneMgr.instance = FindObjectOfType<SceneMgr>();
			}
			return SceneMgr.instance.prefab;
		}
	}

	public string GroundSoundEvent = "event:/CarSounds/Ground";

	public float GroundSoundType = 0.1f;

	public float WaterLevel = 0.1f;

	/// <summary>
	/// Drivers in finishing order. UpdateResults appends any driver still missing, in current
	/// Positions order, and RestartGame clears the list.
	/// </summary>
	public List<Driver> finished = new List<Driver>();

	public string playerNameShort = string.Empty;

	public string playerNameShorter = string.Empty;

	public static GameLogic Instance
	{
		get
		{
			return instance;
		}
	}

	public TerrainManager TerrainManager
	{
		get
		{
			return terrainManager;
		}
	}

	public GameMode GameMode
	{
		get
		{
			return gameMode;
		}
	}

	public GameState GameState
	{
		get
		{
			return gameState;
		}
	}

	public DriverPlayer PlayerVehicle
	{
		get
		{
			return playerVehicle;
		}
	}

	public bool isOptionsFromLE { get; set; }

	/// <summary>
	/// Mode components subscribe in the Create* builders; GameStateChanged raises the event with
	/// the new state.
	/// </summary>
	public event GameStateChangedHandler GameStateChangedHandler;

	/// <summary>
	/// Disables the scene's EventSystem for one second after the component is enabled, blocking UI
	/// input during that second; EnableEVS turns it back on through Invoke.
	/// </summary>
	private void OnEnable()
	{
		evSys = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
		evSys.gameObject.SetActive(false);
		Invoke("EnableEVS", 1f);
		if (InAppManager.Instance.Skus != null)
		{
			string storePrice = RALVENIXHelper.GetStorePrice(InAppManager.Instance.Skus, string.Empty);
			string otherStorePrice = RALVENIXHelper.GetStorePrice(InAppManager.Instance.Skus, string.Empty);
		}
	}

	private void EnableEVS()
	{
		evSys.gameObject.SetActive(true);
	}

	/// <summary>
	/// Called from Start, so the terrain and vehicles from Awake already exist. It builds the mode
	/// component from career event data or from GameSettings, then picks compass sprites: Collector
	/// uses the geo icons and every other mode the gate icons. In-race UI stays hidden until the
	/// countdown reveals it.
	/// </summary>
	internal void Play()
	{
		if (!RALVENIXDynamicConstants.InGameBannerEnabled)
		{
			RALVENIXAdHelper.HideBanner();
		}
		countdownlastnumber = 4;
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			CreateCarrierGameMode();
		}
		else
		{
			CreateGameMode();
		}
		CompassTargetIndicator = GUIArrowTarget.GetComponent<SpriteRenderer>();
		CompasstargetSpriteArrow = ((gameMode != GameMode.Collector) ? Resources.Load<Sprite>("compass_icon_gatearrow") : Resources.Load<Sprite>("compass_icon_geoarrow"));
		CompasstargetSprite = ((gameMode != GameMode.Collector) ? Resources.Load<Sprite>("compass_icon_gate") : Resources.Load<Sprite>("compass_icon_geo"));
		CompassTargetIndicator.sprite = CompasstargetSprite;
		RewardPanel.gameObject.SetActive(false);
		PausePanel.gameObject.SetActive(false);
		PauseButton.gameObject.SetActive(false);
		PositionsLabel.gameObject.SetActive(false);
		timeSinceStart = 0f;
		playerSpeedPanel = playerSpeed.transform.parent.gameObject;
		playerSpeedPanel.SetActive(false);
		playerPosiText.transform.parent.gameObject.SetActive(false);
		TopInfoLabel.transform.parent.gameObject.SetActive(false);
		RTCam.transform.parent.gameObject.SetActive(true);
		WrongCheckpoint.gameObject.SetActive(false);
		IngameMessage.gameObject.SetActive(false);
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			LoadRewardVideo();
		}
	}

	/// <summary>
	/// The global shader keywords SIMPLE_ON and SIMPLE_OFF are switched as a pair, so exactly one
	/// is enabled.
	/// </summary>
	private void SetupQuality()
	{
		if (GameSettings.Instance.ShaderQuality == QualityShader.QS_Simple)
		{
			Shader.EnableKeyword("SIMPLE_OFF");
			Shader.DisableKeyword("SIMPLE_ON");
		}
		else
		{
			Shader.EnableKeyword("SIMPLE_ON");
			Shader.DisableKeyword("SIMPLE_OFF");
		}
		// Bloom is off for QP_None, on without flare for QP_WithoutFlare, and on with flare for
		// any other value. A camera without Bloom is left as it is.
		Bloom bloom = Camera.main.GetComponent<Bloom>();
		if (bloom)
		{
			QualityPosteffect posteffectQuality = GameSettings.Instance.PosteffectQuality;
			if (posteffectQuality != QualityPosteffect.QP_None)
			{
				if (posteffectQuality != QualityPosteffect.QP_WithoutFlare)
				{
					bloom.enabled = true;
					bloom.enableFlare = true;
				}
				else
				{
					bloom.enabled = true;
					bloom.enableFlare = false;
				}
			}
			else
			{
				bloom.enabled = false;
			}
		}
		Transform rain = Camera.main.transform.Find("Rain");
		Transform rainCollision = Camera.main.transform.Find("Rain_coll");
		// QR_Simple shows only the plain rain, QR_Full only the collision variant, and any other
		// setting neither. Missing children are skipped.
		if (GameSettings.Instance.RainQuality == QualityRain.QR_Simple)
		{
			if (rain)
			{
				rain.gameObject.SetActive(true);
			}
			if (rainCollision)
			{
				rainCollision.gameObject.SetActive(false);
			}
		}
		else if (GameSettings.Instance.RainQuality == QualityRain.QR_Full)
		{
			if (rain)
			{
				rain.gameObject.SetActive(false);
			}
			if (rainCollision)
			{
				rainCollision.gameObject.SetActive(true);
			}
		}
		else
		{
			if (rain)
			{
				rain.gameObject.SetActive(false);
			}
			if (rainCollision)
			{
				rainCollision.gameObject.SetActive(false);
			}
		}
		Transform cameraEffects = Camera.main.transform.Find("Camera_Effects");
		if (GameSettings.Instance.SandstormQuality == QualitySandStorm.QSS_Full)
		{
			if (cameraEffects)
			{
				cameraEffects.gameObject.SetActive(true);
			}
		}
		else if (cameraEffects)
		{
			cameraEffects.gameObject.SetActive(false);
		}
	}

	public void UpdatePurchaseUI()
	{
	}

	/// <summary>
	/// Startup order matters here. SetupQuality and the letterbox need Camera.main, instance is set
	/// before the vehicles are built, and SetupTerrainAndVehicles must finish before the
	/// TopInfoLabel text reads playerVehicle.
	/// </summary>
	private void Awake()
	{
		WorldArrow = GameObject.FindGameObjectWithTag("world_arrow");
		UpdatePurchaseUI();
		RALVENIXHelper.LetterboxIFiPhoneX(Camera.main);
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		SetupQuality();
		currentRaceTrack = GameSettings.Instance.raceTrack;
		soundManager = GameObject.Find("soundmanager").GetComponent<SoundManager>();
		if (soundManager != null)
		{
			soundManager.PlayRandomMusicFromPool();
		}
		StartCoroutine(AddLocalizer());
		instance = this;
		gameMode = GameSettings.Instance.GameMode;
		SetupTerrainAndVehicles();
		if (gameMode == GameMode.Freeride)
		{
			TopInfoLabel.transform.parent.gameObject.SetActive(false);
		}
		else if (gameMode == GameMode.Jam)
		{
			TopInfoLabel.text = "Gates: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
		}
		else if (gameMode == GameMode.ABRace)
		{
			// Progress shown as a percentage of the fractional DistanceTraveled, floored at 0 and
			// clamped to 100. For example, 0.456 shows "46%".
			TopInfoLabel.text = Mathf.Clamp(Mathf.RoundToInt(Mathf.Max(0f, playerVehicle.DistanceTraveled) * 100f), 0, 100) + "%";
		}
		else if (gameMode == GameMode.Collector)
		{
			TopInfoLabel.text = "Score: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
		}
		else if (gameMode == GameMode.Race || gameMode == GameMode.Knockout)
		{
			// The lap shown is capped at the total, so a driver on lap 4 of 3 shows "Laps: 3/3".
			TopInfoLabel.text = "Laps: " + ((playerVehicle.currentLap <= GameSettings.Instance.laps) ? playerVehicle.currentLap : GameSettings.Instance.laps) + "/" + GameSettings.Instance.laps;
		}
		// Only the first NumberOfDrivers labels are shown, and none in Freeride. With 4 drivers,
		// labels 0 to 3 are active.
		for (int i = 0; i < positionLabels.Length; i++)
		{
			positionLabels[i].gameObject.SetActive(i < GameSettings.Instance.NumberOfDrivers && !(gameMode == GameMode.Freeride));
		}
		for (int j = 0; j < resultsPositionLabels.Length; j++)
		{
			resultsPositionLabels[j].gameObject.SetActive(j < GameSettings.Instance.NumberOfDrivers && !(gameMode == GameMode.Freeride));
		}
		CountDownPanel.GetComponent<Animator>().SetTrigger("default1");
		PreResultsPanel.gameObject.SetActive(false);
		Time.timeScale = defaultTimeScale;
		Input.multiTouchEnabled = true;
		RewardImage2.gameObject.SetActive(false);
		ResultsCareerRewardTextAnimator = ResultsCareerRewardText.gameObject.GetComponent<Animator>();
	}

	/// <summary>
	/// The order is required. The terrain must exist for heights and the player area, vehicles must
	/// exist before spawning, and spawn points must be filled before SpawnVehicles indexes them.
	/// </summary>
	private void SetupTerrainAndVehicles()
	{
		CreateTerrain();
		CreateVehicles();
		SetupSpawnPoints();
		SpawnVehicles();
	}

	private IEnumerator TestResume()
	{
		yield return new WaitForSecondsRealtime(5f);
		OnResume();
	}

	private IEnumerator AddLocalizer()
	{
		base.gameObject.AddComponent<Localizer>();
		yield return null;
	}

	/// <summary>
	/// Counts the level launch, builds the mode and HUD through Play, then logs the start event.
	/// </summary>
	private void Start()
	{
		RALVENIXHelper.LevelLaunchCount++;
		Play();
		StartGA();
	}

	private void LoadRewardVideo()
	{
	}

	/// <summary>
	/// Only 1, 2 and 3 get special suffixes; every other value, including 11 and 21, gets "th".
	/// </summary>
	private string PositionPostfix(int pos)
	{
		string result;
		switch (pos)
		{
		case 1:
			result = "st";
			break;
		case 2:
			result = "nd";
			break;
		case 3:
			result = "rd";
			break;
		default:
			result = "th";
			break;
		}
		return result;
	}

	/// <summary>
	/// Shows the next pending reward only when one is queued.
	/// </summary>
	public void UpdateRewards()
	{
		if (rewards.Count == 0)
		{
			return;
		}
		OnRewardNextButton();
	}

	/// <summary>
	/// Runs once, from the Ending branch of Update. It ranks every driver for the current mode,
	/// fills the result rows and stars, finds the player's position, and plays the voice cue. It
	/// then runs career and quick race progression, adds the coin reward, and logs analytics.
	/// </summary>
	public void UpdateResults()
	{
		CameraChangedButton.SetActive(false);
		autoBut.SetActive(false);
		UpdatePositionsLabel();
		int position = 0;
		if (gameMode == GameMode.Race)
		{
			List<KeyValuePair<Driver, float>> list = new List<KeyValuePair<Driver, float>>();
			foreach (KeyValuePair<Driver, float> entry in Positions)
			{
				list.Add(new KeyValuePair<Driver, float>(entry.Key, entry.Key.time));
			}
			for (int i = 0; i < list.Count; i++)
			{
				// Drivers that have finished, and the player, keep their recorded time. Each
				// driver still racing gets a time extrapolated from the player's time and its
				// distance gap. For example, a player time of 120 s, player DistanceTraveled 1.0
				// and AI 0.8 give 120 × 1.2 = 144 s.
				if (!list[i].Key.isRacing || list[i].Key.Equals(playerVehicle))
				{
					continue;
				}
				list[i].Key.time = playerVehicle.time * (1f + playerVehicle.DistanceTraveled - list[i].Key.DistanceTraveled);
			}
			list.Sort((KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair) => firstPair.Value.CompareTo(nextPair.Value));
			// Any driver that has not crossed the line is appended after the finishers, in the
			// current Positions order.
			if (finished.Count < vehicles.Count)
			{
				for (int j = 0; j < Positions.Count; j++)
				{
					if (!finished.Contains(Positions[j].Key))
					{
						finished.Add(Positions[j].Key);
					}
				}
			}
			// RacePosition is only a fallback; the loop below replaces it with the player's index
			// in finished, plus 1.
			position = Instance.PlayerVehicle.RacePosition;
			for (int k = 0; k < finished.Count; k++)
			{
				// Time is formatted as minutes and seconds with milliseconds. For example, 83.5 s
				// gives minutes 1 and seconds 23.5, shown as "01:23.500".
				int minutes = Mathf.FloorToInt(finished[k].time / 60f);
				float seconds = Mathf.Clamp(finished[k].time - minutes * 60, 0f, 60f);
				string timeText = string.Format("{0:00}:{1:00.000}", minutes, seconds);
				// The reward value handed to each row is 3 for first, down to 0 for fourth and
				// below.
				resultsPositionLabels[k].SetValues(finished[k].identifier, timeText, finished[k].carName, k + 1 + ".", (3 - k >= 0) ? (3 - k) : 0, finished[k].Equals(playerVehicle), GameSettings.Instance.GameType == GameType.Career);
				if (finished[k].Equals(playerVehicle))
				{
					position = k + 1;
					if (GameSettings.Instance.NumberOfDrivers > 1 && position == 1)
					{
						PlayerProfile.Instance.RacesWon++;
					}
				}
			}
			// Stars shown equal 4 minus the position: first shows 3, third shows 1, and fourth or
			// worse shows none.
			for (int l = 0; l < ResultsStars.Length; l++)
			{
				ResultsStars[l].gameObject.SetActive(l < 4 - position);
			}
		}
		else if (gameMode == GameMode.ABRace)
		{
			TopInfoLabel.text = "100%";
			List<KeyValuePair<Driver, float>> abList = new List<KeyValuePair<Driver, float>>();
			foreach (KeyValuePair<Driver, float> entry in Positions)
			{
				abList.Add(new KeyValuePair<Driver, float>(entry.Key, entry.Key.time));
			}
			for (int m = 0; m < abList.Count; m++)
			{
				if (!abList[m].Key.isRacing || abList[m].Key.Equals(playerVehicle))
				{
					continue;
				}
				abList[m].Key.time = playerVehicle.time * (1f + playerVehicle.DistanceTraveled - abList[m].Key.DistanceTraveled);
			}
			abList.Sort((KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair) => firstPair.Value.CompareTo(nextPair.Value));
			if (finished.Count < vehicles.Count)
			{
				for (int n = 0; n < Positions.Count; n++)
				{
					if (!finished.Contains(Positions[n].Key))
					{
						finished.Add(Positions[n].Key);
					}
				}
			}
			position = Instance.PlayerVehicle.RacePosition;
			for (int idx = 0; idx < finished.Count; idx++)
			{
				int minutes = Mathf.FloorToInt(finished[idx].time / 60f);
				float seconds = Mathf.Clamp(finished[idx].time - minutes * 60, 0f, 60f);
				string timeText = string.Format("{0:00}:{1:00.000}", minutes, seconds);
				resultsPositionLabels[idx].SetValues(finished[idx].identifier, timeText, finished[idx].carName, idx + 1 + ".", (3 - idx >= 0) ? (3 - idx) : 0, finished[idx].Equals(playerVehicle), GameSettings.Instance.GameType == GameType.Career);
				if (finished[idx].Equals(playerVehicle))
				{
					position = idx + 1;
					if (GameSettings.Instance.NumberOfDrivers > 1 && position == 1)
					{
						PlayerProfile.Instance.RacesWon++;
					}
				}
			}
			for (int star = 0; star < ResultsStars.Length; star++)
			{
				ResultsStars[star].gameObject.SetActive(star < 4 - position);
			}
		}
		else if (gameMode == GameMode.Jam || gameMode == GameMode.Collector)
		{
			// Drivers are ranked by score, highest first. Each run of equal scores is then ordered
			// by earlier lastPickupTime. The outer loop moves start to orderedList.Count, so each
			// pass consumes exactly one run of equal scores. For example, scores 5, 5, 3 with
			// pickups at 40 s and 32 s put the 32 s driver first.
			List<KeyValuePair<Driver, int>> scoreList = new List<KeyValuePair<Driver, int>>();
			foreach (Driver vehicle in vehicles)
			{
				scoreList.Add(new KeyValuePair<Driver, int>(vehicle, vehicle.Score));
			}
			scoreList.Sort((KeyValuePair<Driver, int> firstPair, KeyValuePair<Driver, int> nextPair) => nextPair.Value.CompareTo(firstPair.Value));
			List<KeyValuePair<Driver, int>> tieGroup = new List<KeyValuePair<Driver, int>>();
			List<KeyValuePair<Driver, int>> orderedList = new List<KeyValuePair<Driver, int>>();
			int rank = 1;
			for (int start = 0; start < scoreList.Count; start = orderedList.Count)
			{
				int score = scoreList[start].Key.Score;
				tieGroup.Clear();
				for (int idx = start; idx < scoreList.Count; idx++)
				{
					rank += idx;
					if (scoreList[idx].Key.Score != score)
					{
						break;
					}
					tieGroup.Add(scoreList[idx]);
				}
				if (tieGroup.Count > 1)
				{
					tieGroup.Sort((KeyValuePair<Driver, int> firstPair, KeyValuePair<Driver, int> nextPair) => firstPair.Key.lastPickupTime.CompareTo(nextPair.Key.lastPickupTime));
				}
				orderedList.AddRange(tieGroup);
			}
			scoreList = orderedList;
			for (int idx = 0; idx < scoreList.Count; idx++)
			{
				int driverScore = scoreList[idx].Key.Score;
				resultsPositionLabels[idx].SetValues(scoreList[idx].Key.identifier, driverScore.ToString(), scoreList[idx].Key.carName, idx + 1 + ".", (3 - idx >= 0) ? (3 - idx) : 0, scoreList[idx].Key.Equals(playerVehicle), GameSettings.Instance.GameType == GameType.Career);
				if (scoreList[idx].Key.Equals(playerVehicle))
				{
					// Gates or pins are added to the profile only in races with more than one
					// driver.
					if (GameSettings.Instance.NumberOfDrivers > 1)
					{
						if (gameMode == GameMode.Jam)
						{
							PlayerProfile.Instance.GatesCollected += driverScore;
						}
						else
						{
							PlayerProfile.Instance.PinsCollected += driverScore;
						}
					}
					position = idx + 1;
				}
			}
			Debug.Log("JAMMMMMMMMMMMMM: " + position);
			for (int star = 0; star < ResultsStars.Length; star++)
			{
				ResultsStars[star].gameObject.SetActive(star < 4 - position);
			}
		}
		else if (GameSettings.Instance.GameMode == GameMode.Knockout)
		{
			// Knockout ranks by Score, highest first. Only the top row reads WINNER and every
			// other row KO, and the player's row index replaces RacePosition.
			position = Instance.PlayerVehicle.RacePosition;
			List<KeyValuePair<Driver, int>> knockoutList = new List<KeyValuePair<Driver, int>>();
			foreach (Driver vehicle in vehicles)
			{
				knockoutList.Add(new KeyValuePair<Driver, int>(vehicle, vehicle.Score));
			}
			knockoutList.Sort((KeyValuePair<Driver, int> firstPair, KeyValuePair<Driver, int> nextPair) => nextPair.Value.CompareTo(firstPair.Value));
			for (int idx = 0; idx < knockoutList.Count; idx++)
			{
				string resultText = "KO";
				if (idx == 0)
				{
					resultText = "WINNER";
				}
				if (knockoutList[idx].Key == PlayerVehicle)
				{
					position = idx + 1;
				}
				resultsPositionLabels[idx].SetValues(knockoutList[idx].Key.identifier, resultText, knockoutList[idx].Key.carName, idx + 1 + ".", (3 - idx >= 0) ? (3 - idx) : 0, knockoutList[idx].Key.Equals(playerVehicle), GameSettings.Instance.GameType == GameType.Career);
				if (knockoutList[idx].Key.Equals(playerVehicle) && GameSettings.Instance.NumberOfDrivers > 1 && idx == 0)
				{
					PlayerProfile.Instance.RacesWon++;
				}
			}
			for (int star = 0; star < ResultsStars.Length; star++)
			{
				ResultsStars[star].gameObject.SetActive(star < 4 - position);
			}
		}
		// Positions 1 to 3 get a congratulation cue followed by the place cue, positions 4 to 6
		// only the place cue, and anything else no cue.
		switch (position)
		{
		case 1:
			Voices.PlayEvent(eVoices.Congratulations, 1.5f);
			Voices.PlayEvent(eVoices.You_Win, 3f);
			break;
		case 2:
			Voices.PlayEvent(eVoices.Congratulations, 1.5f);
			Voices.PlayEvent(eVoices.Second, 3f);
			break;
		case 3:
			Voices.PlayEvent(eVoices.Congratulations, 1.5f);
			Voices.PlayEvent(eVoices.Third, 3f);
			break;
		case 4:
			Voices.PlayEvent(eVoices.Fourth, 3f);
			break;
		case 5:
			Voices.PlayEvent(eVoices.Fifth, 3f);
			break;
		case 6:
			Voices.PlayEvent(eVoices.Sixth, 3f);
			break;
		}
		posi = position;
		// Position 0 means the player was never found in the ranking. It shows the localized loss
		// text and hides the place suffix and its backing image.
		PreResultsPanelStateLabel.text = ((position != 0) ? position.ToString() : Locale.Get("ig.preresults.state.value.loss"));
		// Localization keys exist for positions 1 to 3, and anything higher uses the "format.4"
		// key.
		stLabel.text = Locale.Get("format." + ((position <= 3) ? position : 4));
		stLabel.gameObject.SetActive(position != 0);
		placeLabel.gameObject.SetActive(position != 0);
		PreResultsPanelStateLabel.transform.parent.GetComponent<Image>().enabled = position != 0;
		// Progression is saved through HandleCareer and HandleQR before the coin reward is added
		// below.
		HandleCareer(position);
		HandleQR(position);
		ResultsPosition.text = position.ToString();
		ResultsPosition3.text = position.ToString();
		ResultsPosition2.text = Locale.Get("format." + ((position <= 3) ? position : 4));
		ResultsPosition4.text = Locale.Get("format." + ((position <= 3) ? position : 4));
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			// In career mode the reward comes from the event's per-place tables and is 0 below
			// third. Win analytics use LastPlayedCareerLevel, which HandleCareer has already
			// updated.
			CareerRewad = GetCareerReward(position);
			PlayerProfile.Instance.Coins += CareerRewad;
			if (position <= 3)
			{
				RALVENIXAnalyticsHelper.LogEvent("End Level-Career:" + PlayerProfile.Instance.LastPlayedCareerLevel, "Time", Time.timeSinceLevelLoad);
				RALVENIXAnalyticsHelper.LogEvent("Win Level-Career:" + PlayerProfile.Instance.LastPlayedCareerLevel, "Position", position);
				RALVENIXAnalyticsHelper.LogEvent("Win Level-Career:" + PlayerProfile.Instance.LastPlayedCareerLevel, "Star", Mathf.Clamp(4 - position, 0, 3).ToString());
				RALVENIXAnalyticsHelper.LogEvent("Win Level-Career:" + PlayerProfile.Instance.LastPlayedCareerLevel, "Closing Coins Balance", PlayerProfile.Instance.Coins.ToString());
				RALVENIXAnalyticsHelper.LogEvent("Win Level-Career:" + PlayerProfile.Instance.LastPlayedCareerLevel, "Car used", (PlayerProfile.Instance.PlayerVehicleIndex + 1) + ":" + GameSettings.Instance.AllVehicle[PlayerProfile.Instance.PlayerVehicleIndex].Name);
			}
			else
			{
				RALVENIXAnalyticsHelper.LogEvent("End Level-Career:" + (PlayerProfile.Instance.LastPlayedCareerLevel + 1), "Time", Time.timeSinceLevelLoad);
				RALVENIXAnalyticsHelper.LogEvent("Lose Level-Career:" + (PlayerProfile.Instance.LastPlayedCareerLevel + 1), "Closing Coins Balance", PlayerProfile.Instance.Coins.ToString());
			}
			ResultsCareerRewardText.text = CareerRewad.ToString();
		}
		else if (GameSettings.Instance.GameType == GameType.QUickRace)
		{
			// In quick race the reward comes from the league's tables, indexed by the current
			// race. The league switch only picks the league code, since the race number logged is
			// always currentRace + 1.
			CareerRewad = GetQRReward(position, RALVENIXQuickRaceSelection.LeagueSelected);
			PlayerProfile.Instance.Coins += CareerRewad;
			RALVENIXHelper.EarnedCoins += CareerRewad;
			ResultsCareerRewardText.text = CareerRewad.ToString();
			string leagueCode = string.Empty;
			int raceNumber;
			switch (RALVENIXQuickRaceSelection.LeagueSelected)
			{
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
				raceNumber = RALVENIXQuickRaceSelection.BLStageUnlocked;
				leagueCode = "BL";
				break;
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
				raceNumber = RALVENIXQuickRaceSelection.MLStageUnlocked;
				leagueCode = "ML";
				break;
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
				raceNumber = RALVENIXQuickRaceSelection.PLStageUnlocked;
				leagueCode = "PL";
				break;
			}
			raceNumber = RALVENIXQuickRaceSelection.currentRace + 1;
			RALVENIXAnalyticsHelper.LogEvent("End Level-QuickRace-" + leagueCode + ":" + raceNumber);
			RALVENIXAnalyticsHelper.LogEvent("End Level-QuickRace-" + leagueCode + ":" + raceNumber, "Time", Time.timeSinceLevelLoad);
			if (position <= 3)
			{
				RALVENIXAnalyticsHelper.LogEvent("Win Level-QuickRace-" + leagueCode + ":" + raceNumber, "Position", position);
				RALVENIXAnalyticsHelper.LogEvent("Win Level-QuickRace-" + leagueCode + ":" + raceNumber, "Star", Mathf.Clamp(4 - position, 0, 3).ToString());
				RALVENIXAnalyticsHelper.LogEvent("Win Level-QuickRace-" + leagueCode + ":" + raceNumber, "Coins Earned", CareerRewad.ToString());
				RALVENIXAnalyticsHelper.LogEvent("Win Level-QuickRace-" + leagueCode + ":" + raceNumber, "Closing Coins Balance", PlayerProfile.Instance.Coins.ToString());
				RALVENIXAnalyticsHelper.LogEvent("Win Level-QuickRace-" + leagueCode + ":" + raceNumber, "Car used", (PlayerProfile.Instance.PlayerVehicleIndex + 1) + ":" + GameSettings.Instance.AllVehicle[PlayerProfile.Instance.PlayerVehicleIndex].Name);
			}
			else
			{
				RALVENIXAnalyticsHelper.LogEvent("Lose Level-QuickRace-" + leagueCode + ":" + raceNumber, "Closing Coins Balance", PlayerProfile.Instance.Coins.ToString());
			}
		}
		RALVENIXAnalyticsHelper.LogEvent("Total Coins Earned", "Level", CareerRewad.ToString());
		RALVENIXAnalyticsHelper.LogEvent("Coins Earned levelWise", RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.GameType) + ":Coins Earned", CareerRewad.ToString());
		switch (position)
		{
		case 1:
			ResultsShield.color = new Color(1f, 0.8941177f, 0f, 1f);
			ResultsShield2.color = new Color(1f, 0.8941177f, 0f, 1f);
			break;
		case 2:
			ResultsShield.color = new Color(0.8039216f, 0.8039216f, 0.8039216f, 1f);
			ResultsShield2.color = new Color(0.8039216f, 0.8039216f, 0.8039216f, 1f);
			break;
		case 3:
			ResultsShield.color = new Color(0.9019608f, 0.61960787f, 0.18431373f, 1f);
			ResultsShield2.color = new Color(0.9019608f, 0.61960787f, 0.18431373f, 1f);
			break;
		default:
			ResultsShield.color = new Color(0f, 0f, 0f, 0f);
			ResultsShield2.color = new Color(0f, 0f, 0f, 0f);
			break;
		}
		if (ResultsShield != null)
		{
			ResultsShield.color = new Color(0f, 0f, 0f, 0f);
		}
		if (ResultsShield2 != null)
		{
			ResultsShield2.color = new Color(0f, 0f, 0f, 0f);
		}
		UpdateEntryFee();
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			dictionary.Add("Career Event", CurrentCareerEvent._EventName);
		}
		dictionary.Add("GameMode", gameMode.ToString());
		dictionary.Add("Player Car", GameSettings.Instance.PlayerVehicle.Name);
		dictionary.Add("pos", position.ToString());
		// Disables the reward row's layout group and re-enables it after 0.25 s through EnableHLG.
		HorizontalLayoutGroup layoutGroup = ResultsCareerRewardText.transform.parent.GetComponent<HorizontalLayoutGroup>();
		if (layoutGroup != null)
		{
			layoutGroup.enabled = false;
			Invoke("EnableHLG", 0.25f);
		}
	}

	/// <summary>
	/// For a quick race finished in the top 3, this unlocks the next stage of the selected league.
	/// That happens only when the current race is the furthest unlocked one and not the league's
	/// last. Finishing the last Beginner race unlocks the Medium league, and the last Medium race
	/// unlocks the Pro league. For example, BLStageUnlocked 2, currentRace 2 and first place make
	/// BLStageUnlocked 3.
	/// </summary>
	private void HandleQR(int pos)
	{
		bool progressed = false;
		if (GameSettings.Instance.GameType == GameType.QUickRace && pos < 4)
		{
			RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague leagueSelected = RALVENIXQuickRaceSelection.LeagueSelected;
			if (leagueSelected == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague)
			{
				if (RALVENIXQuickRaceSelection.currentRace == RALVENIXQuickRaceSelection.BLStageUnlocked && RALVENIXQuickRaceSelection.currentRace != RALVENIXDynamicConstants.QRBLRewardCoins1stPlace.Length - 1 && RALVENIXQuickRaceSelection.currentRace != RALVENIXQuickRaceSelection.BeginnerLeagueRaces_ST.Length - 1)
				{
					RALVENIXQuickRaceSelection.BLStageUnlocked = Mathf.Max(RALVENIXQuickRaceSelection.BLStageUnlocked, RALVENIXQuickRaceSelection.currentRace + 1);
				}
				if (RALVENIXQuickRaceSelection.currentRace == RALVENIXQuickRaceSelection.BeginnerLeagueRaces_ST.Length - 1)
				{
					RALVENIXHelper.IsQRMLUnlocked = true;
				}
				progressed = true;
			}
			else if (leagueSelected == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague)
			{
				if (RALVENIXQuickRaceSelection.currentRace == RALVENIXQuickRaceSelection.MLStageUnlocked && RALVENIXQuickRaceSelection.currentRace != RALVENIXDynamicConstants.QRMLRewardCoins1stPlace.Length - 1 && RALVENIXQuickRaceSelection.currentRace != RALVENIXQuickRaceSelection.MediumLeagueRaces_ST.Length - 1)
				{
					RALVENIXQuickRaceSelection.MLStageUnlocked = Mathf.Max(RALVENIXQuickRaceSelection.MLStageUnlocked, RALVENIXQuickRaceSelection.currentRace + 1);
				}
				if (RALVENIXQuickRaceSelection.currentRace == RALVENIXQuickRaceSelection.MediumLeagueRaces_ST.Length - 1)
				{
					RALVENIXHelper.IsQRPLUnlocked = true;
				}
				progressed = true;
			}
			else if (leagueSelected == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague)
			{
				if (RALVENIXQuickRaceSelection.currentRace == RALVENIXQuickRaceSelection.PLStageUnlocked && RALVENIXQuickRaceSelection.currentRace != RALVENIXDynamicConstants.QRPLRewardCoins1stPlace.Length - 1 && RALVENIXQuickRaceSelection.currentRace != RALVENIXQuickRaceSelection.ProLeagueRaces_ST.Length - 1)
				{
					RALVENIXQuickRaceSelection.PLStageUnlocked = Mathf.Max(RALVENIXQuickRaceSelection.PLStageUnlocked, RALVENIXQuickRaceSelection.currentRace + 1);
				}
				progressed = true;
			}
			// Stars stored equal 4 minus the position, so first place stores 3, and the profile is
			// saved right away.
			PlayerProfile.Instance.SetStarForQR(RALVENIXQuickRaceSelection.LeagueSelected, RALVENIXQuickRaceSelection.currentRace, 4 - pos);
			PlayerProfile.Instance.Save();
		}
		if (GameSettings.Instance.GameType == GameType.QUickRace && pos >= 4)
		{
			int stageUnlocked = 0;
			RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague league = RALVENIXQuickRaceSelection.LeagueSelected;
			if (league == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague)
			{
				stageUnlocked = RALVENIXQuickRaceSelection.BLStageUnlocked;
			}
			else if (league == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague)
			{
				stageUnlocked = RALVENIXQuickRaceSelection.MLStageUnlocked;
			}
			else if (league == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague)
			{
				stageUnlocked = RALVENIXQuickRaceSelection.PLStageUnlocked;
			}
			progressed = RALVENIXQuickRaceSelection.currentRace < stageUnlocked;
		}
	}

	/// <summary>
	/// Indexes the per-place coin tables by the current career event. Any position other than 1 to
	/// 3 earns 0.
	/// </summary>
	private int GetCareerReward(int pos)
	{
		switch (pos)
		{
		case 1:
			return RALVENIXDynamicConstants.CareerRewardCoins1stPlace[GameSettings.Instance.currentCareerEvent];
		case 2:
			return RALVENIXDynamicConstants.CareerRewardCoins2ndPlace[GameSettings.Instance.currentCareerEvent];
		case 3:
			return RALVENIXDynamicConstants.CareerRewardCoins3rdPlace[GameSettings.Instance.currentCareerEvent];
		default:
			return 0;
		}
	}

	/// <summary>
	/// Looks up the coin table for the selected league, indexed by the current race. Positions
	/// outside 1 to 3, or an unknown league, earn 0.
	/// </summary>
	private int GetQRReward(int pos, RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague leagueSelected)
	{
		if (leagueSelected == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague)
		{
			if (pos == 1)
			{
				return RALVENIXDynamicConstants.QRBLRewardCoins1stPlace[RALVENIXQuickRaceSelection.currentRace];
			}
			if (pos == 2)
			{
				return RALVENIXDynamicConstants.QRBLRewardCoins2ndPlace[RALVENIXQuickRaceSelection.currentRace];
			}
			if (pos == 3)
			{
				return RALVENIXDynamicConstants.QRBLRewardCoins3rdPlace[RALVENIXQuickRaceSelection.currentRace];
			}
		}
		else if (leagueSelected == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague)
		{
			if (pos == 1)
			{
				return RALVENIXDynamicConstants.QRMLRewardCoins1stPlace[RALVENIXQuickRaceSelection.currentRace];
			}
			if (pos == 2)
			{
				return RALVENIXDynamicConstants.QRMLRewardCoins2ndPlace[RALVENIXQuickRaceSelection.currentRace];
			}
			if (pos == 3)
			{
				return RALVENIXDynamicConstants.QRMLRewardCoins3rdPlace[RALVENIXQuickRaceSelection.currentRace];
			}
		}
		else if (leagueSelected == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague)
		{
			if (pos == 1)
			{
				return RALVENIXDynamicConstants.QRPLRewardCoins1stPlace[RALVENIXQuickRaceSelection.currentRace];
			}
			if (pos == 2)
			{
				return RALVENIXDynamicConstants.QRPLRewardCoins2ndPlace[RALVENIXQuickRaceSelection.currentRace];
			}
			if (pos == 3)
			{
				return RALVENIXDynamicConstants.QRPLRewardCoins3rdPlace[RALVENIXQuickRaceSelection.currentRace];
			}
		}
		return 0;
	}

	/// <summary>
	/// Re-enables the reward row layout group and widens its spacing by 10% on each call. For
	/// example, spacing 20 becomes 22.
	/// </summary>
	private void EnableHLG()
	{
		HorizontalLayoutGroup layoutGroup = ResultsCareerRewardText.transform.parent.GetComponent<HorizontalLayoutGroup>();
		if (layoutGroup != null)
		{
			layoutGroup.enabled = true;
			layoutGroup.spacing += layoutGroup.spacing * 0.1f;
			Debug.LogWarning("HLG Spacing fixed");
		}
	}

	private void UpdateEntryFee()
	{
	}

	/// <summary>
	/// For a career top-3 finish, this records 4 minus the position as the event reward and queues
	/// the unlocked items into rewards. It moves CareerStageUnlocked forward only when this event
	/// was the frontier and not the last. LastPlayedCareerLevel points at the next event unless
	/// this one was last. Any other career finish keeps LastPlayedCareerLevel on this event. The
	/// profile is saved on every call.
	/// </summary>
	public void HandleCareer(int myPosition)
	{
		if (GameSettings.Instance.GameType == GameType.Career && myPosition < 4)
		{
			PlayerProfile.Instance.SetRewardForCareerEvent(GameSettings.Instance.currentCareerEvent, 4 - myPosition);
			rewards = PlayerProfile.Instance.UnlockItemsForCareerEvent(GameSettings.Instance.currentCareerEvent);
			if (GameSettings.Instance.currentCareerEvent == PlayerProfile.Instance.CareerStageUnlocked && GameSettings.Instance.currentCareerEvent + 1 != CareerSettings.Instance.Career.Length)
			{
				PlayerProfile.Instance.CareerStageUnlocked = Mathf.Max(GameSettings.Instance.currentCareerEvent + 1, PlayerProfile.Instance.CareerStageUnlocked);
			}
			if (GameSettings.Instance.currentCareerEvent + 1 != CareerSettings.Instance.Career.Length)
			{
				PlayerProfile.Instance.LastPlayedCareerLevel = GameSettings.Instance.currentCareerEvent + 1;
			}
			waslast = GameSettings.Instance.currentCareerEvent + 1 == CareerSettings.Instance.Career.Length;
		}
		else if (GameSettings.Instance.GameType == GameType.Career)
		{
			PlayerProfile.Instance.LastPlayedCareerLevel = GameSettings.Instance.currentCareerEvent;
		}
		PlayerProfile.Instance.Save();
	}

	private void OnDiable()
	{
	}

	/// <summary>
	/// Per-frame state machine. Ending runs its work once and moves straight to Ended, so results,
	/// the results coroutine and the state event are not repeated.
	/// </summary>
	private void Update()
	{
		switch (gameState)
		{
		case GameState.Starting:
			CareerRewad = 0;
			if (DistanceLabel.enabled)
			{
				DistanceLabel.enabled = false;
			}
			RefreshCountDown();
			UpdatePositionsLabel();
			gameendedonce = false;
			break;
		case GameState.Racing:
			// RefreshCountDown switches the state to Racing at countDown ≤ 0. This branch keeps
			// calling it only while countDown is still non-negative.
			if (countDown >= 0f)
			{
				RefreshCountDown();
			}
			if (!DistanceLabel.enabled)
			{
				DistanceLabel.enabled = true;
			}
			DistanceLabel.text = PlayerProfile.Instance.GetDistance(Distance);
			UpdatePositionsLabel();
			break;
		case GameState.Ending:
			GameStateChanged();
			UpdateResults();
			Rescue.gameObject.SetActive(false);
			StartCoroutine(ShowResults());
			gameState = GameState.Ended;
			break;
		case GameState.Ended:
			if (!gameendedonce)
			{
				PreResultsPanel.gameObject.SetActive(true);
				CompassPanel.gameObject.SetActive(false);
				WorldArrow.gameObject.SetActive(false);
				TopInfoLabel.transform.parent.gameObject.SetActive(false);
				playerSpeedPanel.SetActive(false);
				gameendedonce = true;
			}
			break;
		}
		// Escape toggles pause and resume unless a popup has set ignoreEscape.
		if (!EscapeKeyGate.ignoreEscape)
		{
			if (gameState == GameState.Paused && Input.GetKeyUp(KeyCode.Escape))
			{
				OnResume();
			}
			else if (gameState == GameState.Racing && Input.GetKeyUp(KeyCode.Escape))
			{
				OnPause();
			}
		}
		// Compass, screen wrap and speed updates stop while paused and after the race ends.
		if (gameState == GameState.Ended || gameState == GameState.Ending || gameState == GameState.Paused)
		{
			return;
		}
		if (playerVehicle.Target && WorldArrow)
		{
			Distance = Vector3.Distance(playerVehicle.Target.position, playerVehicle.transform.position);
			// The world arrow looks at the target, 0.15 below the arrow's own height. Its local
			// yaw then drives the on-screen arrow.
			WorldArrow.transform.LookAt(new Vector3(playerVehicle.Target.position.x, WorldArrow.transform.position.y - 0.15f, playerVehicle.Target.position.z));
			float angle = WorldArrow.transform.localRotation.eulerAngles.y;
			Vector3 up = Vector3.up;
			CompassTargetIndicator.sprite = CompasstargetSprite;
			CompassTargetIndicator.transform.rotation = Quaternion.identity;
			// The on-screen arrow's yaw is confined to the window from 310° through 0° to 50°. A
			// target outside it, for example at yaw 90°, is pinned to the nearer edge (50°) and
			// shown with the arrow sprite. Targets between 180° and 310° go to 310° and flip the
			// up vector.
			if (angle < 180f)
			{
				if (angle > 50f)
				{
					angle = 50f;
					CompassTargetIndicator.sprite = CompasstargetSpriteArrow;
				}
			}
			else if (angle < 310f)
			{
				angle = 310f;
				CompassTargetIndicator.sprite = CompasstargetSpriteArrow;
				up = Vector3.down;
			}
			GUIArrow.transform.localRotation = Quaternion.Euler(0f, angle, 0f);
			Compass.transform.rotation = Quaternion.Euler(0f, 0f - Camera.main.transform.rotation.eulerAngles.y, 0f);
			GUIArrowTarget.transform.LookAt(RTCam.transform, up);
		}
		if (playerVehicle != null)
		{
			// Wraps the player into the range of minus half to plus half the terrain size on x and
			// z by one terrain size. For example, with a size of 1000, x = 520 becomes -480. The
			// transform is written only when a coordinate changed.
			Vector2 terrainSize = terrainManager.TerrainSize;
			float halfWidth = terrainSize.x * 0.5f;
			float halfHeight = terrainSize.y * 0.5f;
			float posX = playerVehicle.transform.position.x;
			if (posX > halfWidth)
			{
				posX -= terrainSize.x;
			}
			if (posX < 0f - halfWidth)
			{
				posX += terrainSize.x;
			}
			float posZ = playerVehicle.transform.position.z;
			if (posZ > halfHeight)
			{
				posZ -= terrainSize.y;
			}
			if (posZ < 0f - halfHeight)
			{
				posZ += terrainSize.y;
			}
			if (playerVehicle.transform.position.x != posX || playerVehicle.transform.position.z != posZ)
			{
				playerVehicle.transform.position = new Vector3(posX, playerVehicle.transform.position.y, posZ);
			}
			playerSpeed.text = PlayerProfile.Instance.GetSpeed(playerVehicle.GetComponent<Rigidbody>().velocity.magnitude, true);
			playerSpeed2.text = PlayerProfile.Instance.GetSpeed(playerVehicle.GetComponent<Rigidbody>().velocity.magnitude, false);
		}
	}

	/// <summary>
	/// Count of first-place results, kept in PlayerPrefs so it survives sessions.
	/// </summary>
	private int _3StarWinCount
	{
		get
		{
			return PlayerPrefs.GetInt("RALVENIX_3StarWinCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("RALVENIX_3StarWinCount", value);
		}
	}

	/// <summary>
	/// Number of later review prompts already shown, kept in PlayerPrefs.
	/// </summary>
	private int ReviewAskedCount
	{
		get
		{
			return PlayerPrefs.GetInt("RALVENIX_ReviewAskedCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("RALVENIX_ReviewAskedCount", value);
		}
	}

	/// <summary>
	/// A first-place result counts as a win. The first prompt comes when the win count reaches
	/// exactly 3 and no prompt time is stored yet. After that, each first-place win can prompt
	/// again, at most twice more, and only when at least one full day has passed since the stored
	/// time. The time is stored as DateTime ticks in a string. Setting ignoreEscape keeps escape
	/// from pausing, and RateNow or RateLater clear it.
	/// </summary>
	private void ShowRateUsIfNeeded()
	{
		if (ResultsPosition.text.Trim() == "1")
		{
			_3StarWinCount++;
		}
		if (!PlayerPrefs.HasKey("RALVENIX_REVIEW_ASKED_AT") && _3StarWinCount == 3)
		{
			EscapeKeyGate.ignoreEscape = true;
			RALVENIXAnalyticsHelper.LogEvent("Rate popup - Shown");
			PlayerPrefs.SetString("RALVENIX_REVIEW_ASKED_AT", DateTime.Now.Ticks.ToString());
			Debug.Log("3 stars gained 3 times- ASK FOR REVIEW");
		}
		else if (PlayerPrefs.HasKey("RALVENIX_REVIEW_ASKED_AT") && ResultsPosition.text.Trim() == "1" && ReviewAskedCount < 2)
		{
			DateTime dateTime = new DateTime(long.Parse(PlayerPrefs.GetString("RALVENIX_REVIEW_ASKED_AT")));
			DateTime now = DateTime.Now;
			if (now.Subtract(dateTime).Days >= 1)
			{
				ReviewAskedCount++;
				EscapeKeyGate.ignoreEscape = true;
				RALVENIXAnalyticsHelper.LogEvent("Rate popup - Shown");
				PlayerPrefs.SetString("RALVENIX_REVIEW_ASKED_AT", DateTime.Now.Ticks.ToString());
				Debug.Log(string.Format("Last asked on {0}, now its {1}. Have asked {2} times. - ASK FOR REVIEW", dateTime, now, ReviewAskedCount));
			}
			else
			{
				Debug.Log("Not more than 24 hours to ASK FOR REVIEW");
			}
		}
	}

	public void RateNow()
	{
		EscapeKeyGate.ignoreEscape = false;
		RALVENIXAnalyticsHelper.LogEvent("Rate popup - Rate Now");
		Application.OpenURL("https://play.google.com/store/apps/details?id=APP_PACKAGE_ID");
	}

	public void RateLater()
	{
		EscapeKeyGate.ignoreEscape = false;
		RALVENIXAnalyticsHelper.LogEvent("Rate popup - Later");
	}

	/// <summary>
	/// Waits 3 s of scaled time while the pre-results panel shows. It then disables the car camera,
	/// resets the main camera to the origin, shows the results panel and logs the interim event. A
	/// top-3 finish raises the win counter.
	/// </summary>
	private IEnumerator ShowResults()
	{
		yield return new WaitForSeconds(3f);
		PreResultsPanel.gameObject.SetActive(false);
		RALVENIXAdHelper.ShowBanner();
		carCamera.enabled = false;
		Camera.main.transform.position = Vector3.zero;
		Camera.main.transform.rotation = Quaternion.identity;
		ResultsPanel.gameObject.SetActive(true);
		startSource = "Interim";
		InterimGA();
		ShowRateUsIfNeeded();
		if (Instance.PlayerVehicle.RacePosition <= 3)
		{
			RALVENIXHelper.WinCount = RALVENIXHelper.WinCount + 1;
		}
		RALVENIXAdHelper.ShowBanner();
	}

	/// <summary>
	/// Career logs the 1-based event number. Other types log the league code and currentRace + 1.
	/// </summary>
	private void InterimGA()
	{
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			RALVENIXAnalyticsHelper.LogEvent("Interim Screen Shown-" + GameSettings.Instance.GameType + ":" + (GameSettings.Instance.currentCareerEvent + 1));
			return;
		}
		string leagueCode = string.Empty;
		int raceNumber;
		switch (RALVENIXQuickRaceSelection.LeagueSelected)
		{
		case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
			raceNumber = RALVENIXQuickRaceSelection.BLStageUnlocked;
			leagueCode = "BL";
			break;
		case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
			raceNumber = RALVENIXQuickRaceSelection.MLStageUnlocked;
			leagueCode = "ML";
			break;
		case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
			raceNumber = RALVENIXQuickRaceSelection.PLStageUnlocked;
			leagueCode = "PL";
			break;
		}
		raceNumber = RALVENIXQuickRaceSelection.currentRace + 1;
		RALVENIXAnalyticsHelper.LogEvent("Interim Screen Shown-" + GameSettings.Instance.GameType + "-" + leagueCode + ":" + raceNumber);
	}

	/// <summary>
	/// Trace from 4: in the band from 3 to 4 the label shows 3 and Three plays once. Two and One
	/// follow in the next bands. At 1 or below the label reads "GO!", Go plays, the panel fades and
	/// the HUD appears. At 0 or below the controls are shown and the state becomes Racing. While
	/// counting, the controls are hidden again every frame.
	/// </summary>
	private void RefreshCountDown()
	{
		countDown -= Time.deltaTime;
		Rescue.gameObject.SetActive(false);
		CameraChangedButton.gameObject.SetActive(false);
		autoBut.SetActive(false);
		CompassPanel.gameObject.SetActive(false);
		WorldArrow.SetActive(false);
		CountDownPanel.gameObject.SetActive(true);
		string previousText = CountDownLabel.text;
		if (countDown <= 0f)
		{
			CountDownPanel.gameObject.SetActive(false);
			Rescue.gameObject.SetActive(true);
			CompassPanel.gameObject.SetActive(!(GameMode.Freeride == gameMode));
			WorldArrow.SetActive(!(GameMode.Freeride == gameMode));
			CameraChangedButton.gameObject.SetActive(true);
			autoBut.SetActive(true);
			PauseButton.gameObject.SetActive(true);
			gameState = GameState.Racing;
			GameStateChanged();
		}
		else if (countDown <= 1f)
		{
			if (Mathf.FloorToInt(countdownlastnumber) != 0)
			{
				Voices.PlayEvent(eVoices.Go, 0f);
			}
			// Storing the floor means the next band's check differs and plays its cue once. For
			// example, after Three plays at 3.98 the value is 3, so the first frame at 2.98 plays
			// Two.
			countdownlastnumber = Mathf.FloorToInt(countDown);
			CountDownPanel.GetComponent<Animator>().SetTrigger("fadeoutstart");
			PositionsLabel.gameObject.SetActive(false);
			TopInfoLabel.transform.parent.gameObject.SetActive(GameMode.Freeride != gameMode);
			playerSpeedPanel.SetActive(true);
		}
		else if (countDown <= 2f)
		{
			if (Mathf.FloorToInt(countdownlastnumber) != 1)
			{
				Voices.PlayEvent(eVoices.One, 0f);
			}
			countdownlastnumber = Mathf.FloorToInt(countDown);
		}
		else if (countDown <= 3f)
		{
			if (Mathf.FloorToInt(countdownlastnumber) != 2)
			{
				Voices.PlayEvent(eVoices.Two, 0f);
			}
			countdownlastnumber = Mathf.FloorToInt(countDown);
		}
		else if (countDown <= 4f)
		{
			if (Mathf.FloorToInt(countdownlastnumber) != 3)
			{
				Voices.PlayEvent(eVoices.Three, 0f);
			}
			countdownlastnumber = Mathf.FloorToInt(countDown);
		}
		CountDownLabel.text = ((countDown <= 1f) ? "GO!" : Mathf.FloorToInt(countDown).ToString());
		// The Change animation restarts only when the shown text changes, so once per second band.
		if (CountDownLabel.text != previousText)
		{
			CountDownLabel.GetComponent<Animator>().Play("Change", -1, 0f);
		}
	}

	/// <summary>
	/// Respawns every car, returns to Starting so the countdown reruns, and resets the top label.
	/// StartGA is skipped when resuming from loading, because that path has already logged the
	/// start.
	/// </summary>
	private void StartGame()
	{
		if (!isFromLoading)
		{
			StartGA();
		}
		CountDownPanel.GetComponent<Animator>().SetTrigger("default1");
		SpawnVehicles();
		gameState = GameState.Starting;
		GameStateChanged();
		PositionsLabel.gameObject.SetActive(false);
		timeSinceStart = 0f;
		if (TopInfoLabel != null)
		{
			if (gameMode == GameMode.Freeride)
			{
				TopInfoLabel.transform.parent.gameObject.SetActive(false);
			}
			else if (gameMode == GameMode.ABRace)
			{
				TopInfoLabel.text = Mathf.RoundToInt(Mathf.Max(0f, playerVehicle.DistanceTraveled) * 100f) + "%";
			}
			else if (gameMode == GameMode.Jam)
			{
				TopInfoLabel.text = "Gates: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
			}
			else if (gameMode == GameMode.Collector)
			{
				TopInfoLabel.text = "Score: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
			}
			else if (gameMode == GameMode.Race || gameMode == GameMode.Knockout)
			{
				TopInfoLabel.text = "Laps: " + ((playerVehicle.currentLap <= GameSettings.Instance.laps) ? playerVehicle.currentLap : GameSettings.Instance.laps) + "/" + GameSettings.Instance.laps;
			}
			RewardPanel.gameObject.SetActive(false);
			PausePanel.gameObject.SetActive(false);
			PauseButton.gameObject.SetActive(false);
			PositionsLabel.gameObject.SetActive(false);
		}
		isFromLoading = false;
	}

	/// <summary>
	/// Logs the funnel and start events with a 1-based level number and the opening coin balance.
	/// Freeride quick races log the map path instead. startSource is cleared afterwards, so a later
	/// start with no new source logs an empty source.
	/// </summary>
	private void StartGA()
	{
		startSource += string.Empty;
		GameType gameType = GameSettings.Instance.GameType;
		if (gameType == GameType.Career)
		{
			RALVENIXAnalyticsHelper.LogEvent("Funnel-Start Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1));
			RALVENIXAnalyticsHelper.LogEvent("Start Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1), "Source", startSource);
			RALVENIXAnalyticsHelper.LogEvent("Start Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1), "Opening Coin Balance", PlayerProfile.Instance.Coins.ToString());
		}
		else if (gameType == GameType.QUickRace)
		{
			if (GameSettings.Instance.GameMode == GameMode.Freeride)
			{
				RALVENIXAnalyticsHelper.LogEvent("Funnel-Start FreeDrive-" + GameSettings.Instance.mapPath);
				RALVENIXAnalyticsHelper.LogEvent("Start FreeDrive-" + GameSettings.Instance.mapPath, "Opening Coin Balance", PlayerProfile.Instance.Coins.ToString());
			}
			else
			{
				string leagueCode = string.Empty;
				switch (RALVENIXQuickRaceSelection.LeagueSelected)
				{
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
				{
					QuickRaceInfo quickRaceInfo = RALVENIXQuickRaceSelection.BeginnerLeagueRaces_ST[RALVENIXQuickRaceSelection.currentRace];
					leagueCode = "BL";
					break;
				}
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
				{
					QuickRaceInfo quickRaceInfo = RALVENIXQuickRaceSelection.MediumLeagueRaces_ST[RALVENIXQuickRaceSelection.currentRace];
					leagueCode = "ML";
					break;
				}
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
				{
					QuickRaceInfo quickRaceInfo = RALVENIXQuickRaceSelection.ProLeagueRaces_ST[RALVENIXQuickRaceSelection.currentRace];
					leagueCode = "PL";
					break;
				}
				}
				int raceIndex = RALVENIXQuickRaceSelection.currentRace;
				RALVENIXAnalyticsHelper.LogEvent("Funnel-Start Level-QuickRace-" + leagueCode + ":" + (raceIndex + 1));
				RALVENIXAnalyticsHelper.LogEvent("Start Level-QuickRace-" + leagueCode + ":" + (raceIndex + 1), "Source", startSource + string.Empty);
				RALVENIXAnalyticsHelper.LogEvent("Start Level-QuickRace-" + leagueCode + ":" + (raceIndex + 1), "Opening Coin Balance", PlayerProfile.Instance.Coins.ToString());
			}
		}
		startSource = string.Empty;
	}

	/// <summary>
	/// Clears the finish order and each driver's score, lap and position, and marks every driver
	/// racing again. It re-arms the countdown to 4, then StartGame respawns the cars and sets
	/// Starting. Finally the camera and result panels are reset.
	/// </summary>
	public void RestartGame()
	{
		if (!RALVENIXDynamicConstants.InGameBannerEnabled)
		{
			RALVENIXAdHelper.HideBanner();
		}
		WrongCheckpoint.gameObject.SetActive(false);
		IngameMessage.gameObject.SetActive(false);
		finished.Clear();
		for (int i = 0; i < Instance.vehicles.Count; i++)
		{
			Instance.vehicles[i].Score = 0;
			Instance.vehicles[i].currentLap = 0;
			Instance.vehicles[i].RacePosition = 0;
			Instance.vehicles[i].isRacing = true;
		}
		UpdatePositionsLabel();
		countdownlastnumber = 4;
		countDown = 4f;
		StartGame();
		carCamera.Reset();
		carCamera.enabled = true;
		PreResultsPanel.gameObject.SetActive(false);
		ResultsPanel.gameObject.SetActive(false);
		ResultsPanel.transform.Find("Results").gameObject.SetActive(true);
		if (!RALVENIXDynamicConstants.InGameBannerEnabled)
		{
			RALVENIXAdHelper.HideBanner();
		}
	}

	/// <summary>
	/// Moves the race to Ending, so the next Update computes the results. An interstitial is
	/// requested when the profile still shows ads.
	/// </summary>
	public void GameOver()
	{
		WrongCheckpoint.gameObject.SetActive(false);
		IngameMessage.gameObject.SetActive(false);
		gameState = GameState.Ending;
		GameStateChanged();
		UpdatePositionsLabel();
		RewardPanel.gameObject.SetActive(false);
		PausePanel.gameObject.SetActive(false);
		PauseButton.gameObject.SetActive(false);
		PositionsLabel.gameObject.SetActive(false);
		timeSinceStart = 0f;
		if (PlayerProfile.Instance.ShowAds > 0)
		{
			CytarenSdk.Instance.ShowInterstitial();
		}
	}

	/// <summary>
	/// Knockout reuses the Race layout, and a missing mode node falls back to "Jam". Track-based
	/// modes look under the track number, for example "Race/2/SpawnPoints" for track 2. One child
	/// set is chosen at random, and each of its children becomes a spawn point.
	/// </summary>
	private void SetupSpawnPoints()
	{
		GameMode gameMode = GameSettings.Instance.GameMode;
		Transform modeRoot = referenceTerrain.transform.Find((gameMode != GameMode.Knockout) ? gameMode.ToString() : GameMode.Race.ToString());
		if (modeRoot == null)
		{
			modeRoot = referenceTerrain.transform.Find("Jam");
		}
		Transform spawnRoot;
		if (gameMode == GameMode.Race || gameMode == GameMode.Knockout || gameMode == GameMode.ABRace)
		{
			spawnRoot = modeRoot.Find(currentRaceTrack.ToString() + "/SpawnPoints");
		}
		else
		{
			spawnRoot = modeRoot.Find("SpawnPoints");
		}
		Transform spawnSet = spawnRoot.GetChild(UnityEngine.Random.Range(0, spawnRoot.childCount));
		for (int i = 0; i < spawnSet.childCount; i++)
		{
			spawnPoints.Add(spawnSet.transform.GetChild(i));
		}
	}

	/// <summary>
	/// Every GameMode name is passed to the terrain manager. An existing TerrainManager on this
	/// object is reused, otherwise one is added.
	/// </summary>
	private void CreateTerrain()
	{
		List<string> list = new List<string>();
		string[] names = Enum.GetNames(typeof(GameMode));
		foreach (string item in names)
		{
			list.Add(item);
		}
		terrainManager = base.gameObject.GetComponent<TerrainManager>();
		if (terrainManager == null)
		{
			terrainManager = base.gameObject.AddComponent<TerrainManager>();
		}
		terrainManager.CreateTerrain(referenceTerrain, list.ToArray(), GameSettings.Instance.TerrainQuality);
	}

	private void CreateVehicles()
	{
		// Shuffles the driver name list by swapping each index with a random index; opponent j
		// then takes name j.
		List<DriverInfo> drivers = new List<DriverInfo>(GameSettings.Instance.AllDirverNames);
		for (int i = 0; i < drivers.Count; i++)
		{
			int swapIndex = UnityEngine.Random.Range(0, drivers.Count);
			DriverInfo value = drivers[i];
			drivers[i] = drivers[swapIndex];
			drivers[swapIndex] = value;
		}
		VehicleInfo playerVehicle = GameSettings.Instance.PlayerVehicle;
		int playerPaint = PlayerProfile.Instance.LastPainted[PlayerProfile.Instance.PlayerVehicleIndex];
		int paintStep = 1;
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			CareerSettings careerSettings = CareerSettings.Instance;
			CurrentCareerEvent = CareerSettings.Instance.Career[GameSettings.Instance.currentCareerEvent];
			// Career opponents come from the event's opponent list, NumberOfDrivers − 1 of them.
			// The first career event also gives each AI a timeDelay of 2.
			for (int j = 0; j < GameSettings.Instance.NumberOfDrivers - 1; j++)
			{
				OpponentPlayer opponentPlayer = CurrentCareerEvent._Opponents[j];
				GameObject opponentObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(opponentPlayer.GetCar()), Vector3.zero, Quaternion.identity);
				opponentObject.name = j.ToString();
				DriverAI driverAI = opponentObject.AddComponent<DriverAI>();
				Driver opponentDriver = opponentObject.GetComponent<Driver>();
				if (GameSettings.Instance.currentCareerEvent < 1)
				{
					driverAI.timeDelay = 2f;
				}
				vehicles.Add(driverAI);
				opponentDriver.SetBoS(0.66f);
				driverAI.baseLevel = opponentPlayer.AIDifficulty;
				driverAI.SetLevel(opponentPlayer.AIDifficulty);
				opponentDriver.identifier = drivers[j].Name;
				VehicleInfo carByID = GameSettings.Instance.GetCarByID(opponentPlayer.GetCar());
				opponentDriver.carName = carByID.Name;
				TextureChanger textureChanger = opponentObject.GetComponentInChildren<TextureChanger>();
				int paint = UnityEngine.Random.Range(0, carByID.paints.Length);
				// Avoids giving an opponent the player's exact car and paint. The paint index is
				// nudged by paintStep, which alternates +1, −1, +1 because ~(1 − 1) = −1 and ~(−1
				// − 1) = 1. An index past the end wraps to 0, and one below 0 wraps to the last
				// paint. For example, with 4 paints and player paint 3, the first clash becomes 4,
				// which wraps to 0, and the next becomes 2.
				if (carByID.Id == playerVehicle.Id && paint == playerPaint)
				{
					paint += paintStep;
					paintStep = ~(paintStep - 1);
					if (paint >= carByID.paints.Length)
					{
						paint = 0;
					}
					else if (paint < 0)
					{
						paint = carByID.paints.Length - 1;
					}
				}
				textureChanger.ChangeTexture(carByID.paints[paint]);
			}
		}
		else
		{
			List<VehicleInfo> shuffledVehicles = new List<VehicleInfo>(GameSettings.Instance.AllVehicle);
			for (int k = 0; k < shuffledVehicles.Count; k++)
			{
				VehicleInfo swapped = shuffledVehicles[k];
				int swapIndex = UnityEngine.Random.Range(0, shuffledVehicles.Count);
				shuffledVehicles[k] = shuffledVehicles[swapIndex];
				shuffledVehicles[swapIndex] = swapped;
			}
			for (int l = 0; l < GameSettings.Instance.NumberOfDrivers - 1; l++)
			{
				// With the Same opponent setting, every opponent uses the player's car and paint l
				// modulo the paint count. Otherwise opponent l takes entry l of a shuffled copy of
				// all vehicles, so that list needs at least NumberOfDrivers − 1 entries.
				bool sameCar = GameSettings.Instance.opponents == OpponentsType.Same;
				VehicleInfo vehicleInfo = ((!sameCar) ? shuffledVehicles[l] : GameSettings.Instance.PlayerVehicle);
				GameObject opponentObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(vehicleInfo.Id), Vector3.zero, Quaternion.identity);
				opponentObject.name = l.ToString();
				DriverAI opponentAI = opponentObject.AddComponent<DriverAI>();
				Driver opponentDriver = opponentObject.GetComponent<Driver>();
				vehicles.Add(opponentAI);
				opponentDriver.SetBoS(0.66f);
				opponentAI.baseLevel = GameSettings.Instance.difficulty;
				opponentAI.SetLevel(GameSettings.Instance.difficulty);
				opponentDriver.carName = vehicleInfo.Name;
				opponentDriver.identifier = drivers[l].Name;
				TextureChanger opponentTextureChanger = opponentObject.GetComponentInChildren<TextureChanger>();
				int paint;
				if (sameCar)
				{
					paint = l % vehicleInfo.paints.Length;
					if (paint == playerPaint)
					{
						paint += paintStep;
						paintStep = ~(paintStep - 1);
						if (paint >= vehicleInfo.paints.Length)
						{
							paint = 0;
						}
						else if (paint < 0)
						{
							paint = vehicleInfo.paints.Length - 1;
						}
					}
				}
				else
				{
					paint = UnityEngine.Random.Range(0, vehicleInfo.paints.Length);
					if (vehicleInfo.Id == playerVehicle.Id && paint == playerPaint)
					{
						paint += paintStep;
						paintStep = ~(paintStep - 1);
						if (paint >= vehicleInfo.paints.Length)
						{
							paint = 0;
						}
						else if (paint < 0)
						{
							paint = vehicleInfo.paints.Length - 1;
						}
					}
				}
				opponentTextureChanger.ChangeTexture(vehicleInfo.paints[paint]);
			}
		}
		// Removes any CarCamera found in a child of an AI car. The player's car is created after
		// this loop, so its camera is kept.
		for (int m = 0; m < vehicles.Count; m++)
		{
			CarCamera childCamera = vehicles[m].GetComponentInChildren<CarCamera>();
			if (childCamera != null && childCamera.gameObject != vehicles[m].gameObject)
			{
				UnityEngine.Object.DestroyImmediate(childCamera.gameObject);
			}
		}
		// The player car is created last and named with its index in vehicles. It is added at the
		// end of the list and its CarCamera is activated and stored.
		GameObject playerObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(playerVehicle.Id), Vector3.zero, Quaternion.identity);
		this.playerVehicle = playerObject.AddComponent<DriverPlayer>();
		this.playerVehicle.name = vehicles.Count.ToString();
		this.playerVehicle.GetComponent<Driver>().identifier = PlayerProfile.Instance.playerName;
		TextureChanger playerTextureChanger = this.playerVehicle.GetComponentInChildren<TextureChanger>();
		playerTextureChanger.ChangeTexture(playerVehicle.paints[playerPaint]);
		vehicles.Add(this.playerVehicle);
		this.playerVehicle.GetComponent<Driver>().SetBoS(PlayerProfile.Instance.BrakeOnSteer * 0.66f);
		this.playerVehicle.transform.Find("CarCamera").gameObject.SetActive(true);
		carCamera = this.playerVehicle.transform.Find("CarCamera").GetComponent<CarCamera>();
		carCamera.Type = PlayerProfile.Instance.LastCamera;
		this.playerVehicle.carName = playerVehicle.Name;
		// Every computer driver is given the transform of every other vehicle, the player
		// included, as an opponent.
		for (int n = 0; n < vehicles.Count; n++)
		{
			if (vehicles[n].getType() != DriverType.Computer)
			{
				continue;
			}
			for (int o = 0; o < vehicles.Count; o++)
			{
				if (n != o)
				{
					((DriverAI)vehicles[n]).AddOpponent(vehicles[o].transform);
				}
			}
		}
	}

	/// <summary>
	/// Shifts each spawn point by the offset between the player area and the template terrain. It
	/// takes the height from the terrain plus 0.5, then resets the car control and the last gate.
	/// An error is logged when there are more vehicles than spawn points.
	/// </summary>
	private void SpawnVehicles()
	{
		if (vehicles.Count > spawnPoints.Count)
		{
			Debug.LogError("tú sok autaú!");
		}
		Vector3 offset = terrainManager.GetPlayerArea().transform.position - referenceTerrain.transform.position;
		for (int i = 0; i < vehicles.Count; i++)
		{
			float x = spawnPoints[i].position.x + offset.x;
			float z = spawnPoints[i].position.z + offset.z;
			float height = terrainManager.GetHeight(x, z) + 0.5f;
			vehicles[i].transform.position = new Vector3(x, height, z);
			vehicles[i].transform.rotation = Quaternion.Euler(spawnPoints[i].rotation.eulerAngles);
			vehicles[i].GetComponent<CarControl>().reset();
			vehicles[i].lastGate = null;
		}
	}

	/// <summary>
	/// Builds the mode from the current career event: gate or item counts from _CheckPointAmmount
	/// and laps from _Laps. Career Knockout passes vehicles.Count − 1 as the lap count, so 4 cars
	/// make 3 laps. The Starting event is raised after the mode has subscribed, so the mode
	/// receives it.
	/// </summary>
	private void CreateCarrierGameMode()
	{
		CareerSettings careerSettings = CareerSettings.Instance;
		CurrentCareerEvent = CareerSettings.Instance.Career[GameSettings.Instance.currentCareerEvent];
		switch (gameMode)
		{
		case GameMode.Freeride:
			CreateFreeRide();
			ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.freeride");
			break;
		case GameMode.Jam:
			CreateJam(CurrentCareerEvent._CheckPointAmmount);
			ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.jam");
			break;
		case GameMode.Collector:
			CreateCollector(CurrentCareerEvent._CheckPointAmmount);
			ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.collector");
			break;
		case GameMode.Race:
			CreateRace(CurrentCareerEvent._Laps);
			ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.race");
			break;
		case GameMode.Knockout:
			CreateKnockout(vehicles.Count - 1);
			ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.knockout");
			break;
		case GameMode.ABRace:
			CreateABRace();
			ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.ab");
			break;
		default:
			Debug.LogError("Invalid GameMode! (" + gameMode.ToString() + ")");
			break;
		}
		gameState = GameState.Starting;
		GameStateChanged();
	}

	/// <summary>
	/// Same as the career builder, but every count comes from GameSettings and the result score
	/// label is left unchanged.
	/// </summary>
	private void CreateGameMode()
	{
		switch (gameMode)
		{
		case GameMode.Freeride:
			CreateFreeRide();
			break;
		case GameMode.Jam:
			CreateJam(GameSettings.Instance.checkpointAmmount);
			break;
		case GameMode.Collector:
			CreateCollector(GameSettings.Instance.checkpointAmmount);
			break;
		case GameMode.Race:
			CreateRace(GameSettings.Instance.laps);
			break;
		case GameMode.Knockout:
			CreateKnockout(GameSettings.Instance.laps);
			break;
		case GameMode.ABRace:
			CreateABRace();
			break;
		default:
			Debug.LogError("Invalid GameMode! (" + gameMode.ToString() + ")");
			break;
		}
		gameState = GameState.Starting;
		GameStateChanged();
	}

	private void OnApplicationFocus(bool focus)
	{
	}

	/// <summary>
	/// Tells the YoYoPanel's parent to advance with SetNextYoyo, hides the panel, then restarts
	/// after a short real-time delay.
	/// </summary>
	private void RestartFunction()
	{
		YoYoPanel.transform.parent.SendMessage("SetNextYoyo");
		YoYoPanel.SetActive(false);
		StartCoroutine(restartCoroutine());
	}

	/// <summary>
	/// Only logs and arms the confirm popup; the restart happens when OnPopupYes runs
	/// RestartFunction.
	/// </summary>
	public void OnRestartFromPause()
	{
		startSource = "Paused Screen";
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			RALVENIXAnalyticsHelper.LogEvent("Replay Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1), "Paused Screen");
		}
		else if (GameSettings.Instance.GameMode == GameMode.Freeride)
		{
			RALVENIXAnalyticsHelper.LogEvent("Replay Level-FreeDrive-" + GameSettings.Instance.mapPath);
			RALVENIXAnalyticsHelper.LogEvent("End Level-FreeDrive-" + GameSettings.Instance.mapPath);
		}
		else
		{
			string leagueCode = string.Empty;
			switch (RALVENIXQuickRaceSelection.LeagueSelected)
			{
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
			{
				int bLStageUnlocked = RALVENIXQuickRaceSelection.BLStageUnlocked;
				leagueCode = "BL";
				break;
			}
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
			{
				int mLStageUnlocked = RALVENIXQuickRaceSelection.MLStageUnlocked;
				leagueCode = "ML";
				break;
			}
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
			{
				int pLStageUnlocked = RALVENIXQuickRaceSelection.PLStageUnlocked;
				leagueCode = "PL";
				break;
			}
			}
			RALVENIXAnalyticsHelper.LogEvent("Replay Level-QuickRace-" + leagueCode + ":" + (RALVENIXQuickRaceSelection.currentRace + 1), "Paused Screen");
		}
		popupConfirmAction = RestartFunction;
	}

	/// <summary>
	/// The interim screen restarts immediately without a popup.
	/// </summary>
	public void OnRestartFromInterim()
	{
		startSource = "Interim Screen";
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			RALVENIXAnalyticsHelper.LogEvent("Replay Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1), "Interim Screen");
		}
		else
		{
			string leagueCode = string.Empty;
			switch (RALVENIXQuickRaceSelection.LeagueSelected)
			{
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
			{
				int bLStageUnlocked = RALVENIXQuickRaceSelection.BLStageUnlocked;
				leagueCode = "BL";
				break;
			}
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
			{
				int mLStageUnlocked = RALVENIXQuickRaceSelection.MLStageUnlocked;
				leagueCode = "ML";
				break;
			}
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
			{
				int pLStageUnlocked = RALVENIXQuickRaceSelection.PLStageUnlocked;
				leagueCode = "PL";
				break;
			}
			}
			RALVENIXAnalyticsHelper.LogEvent("Replay Level-QuickRace-" + leagueCode + ":" + (RALVENIXQuickRaceSelection.currentRace + 1), "Interim Screen");
		}
		RestartFunction();
	}

	/// <summary>
	/// The analytics label reads "Lose Screen" when the player placed below third, otherwise "End
	/// Screen".
	/// </summary>
	public void OnRestartFromLE()
	{
		startSource = "End Screen";
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			if (Instance.PlayerVehicle.RacePosition > 3)
			{
				RALVENIXAnalyticsHelper.LogEvent("Replay Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1), "Lose Screen");
			}
			else
			{
				RALVENIXAnalyticsHelper.LogEvent("Replay Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1), "End Screen");
			}
		}
		else
		{
			string leagueCode = string.Empty;
			switch (RALVENIXQuickRaceSelection.LeagueSelected)
			{
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
			{
				int bLStageUnlocked = RALVENIXQuickRaceSelection.BLStageUnlocked;
				leagueCode = "BL";
				break;
			}
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
			{
				int mLStageUnlocked = RALVENIXQuickRaceSelection.MLStageUnlocked;
				leagueCode = "ML";
				break;
			}
			case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
			{
				int pLStageUnlocked = RALVENIXQuickRaceSelection.PLStageUnlocked;
				leagueCode = "PL";
				break;
			}
			}
			if (Instance.PlayerVehicle.RacePosition > 3)
			{
				RALVENIXAnalyticsHelper.LogEvent("Replay Level-QuickRace-" + leagueCode + ":" + (RALVENIXQuickRaceSelection.currentRace + 1), "Lose Screen");
			}
			else
			{
				RALVENIXAnalyticsHelper.LogEvent("Replay Level-QuickRace-" + leagueCode + ":" + (RALVENIXQuickRaceSelection.currentRace + 1), "End Screen");
			}
		}
		RestartFunction();
	}

	/// <summary>
	/// Only handles the offline case here; when the network is unreachable it shows the no-network
	/// message.
	/// </summary>
	public void OnDoubleReward()
	{
		RALVENIXAnalyticsHelper.LogEvent("Double Coins Tap");
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			RALVENIXHelper.NoNetwork();
			RALVENIXAnalyticsHelper.LogEvent("Double coins-No Internet");
		}
	}

	/// <summary>
	/// After one frame, a successful result adds CareerRewad again, saves, and shows twice the
	/// amount with the change animation. videoLoaded is cleared in either case.
	/// </summary>
	private IEnumerator DoubleReward(bool success)
	{
		yield return new WaitForEndOfFrame();
		if (success)
		{
			RALVENIXAnalyticsHelper.LogEvent("Double Coins-Video Watched");
			RALVENIXAnalyticsHelper.LogEvent("Double Coins", RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.GameType), CareerRewad);
			PlayerProfile.Instance.Coins += CareerRewad;
			RALVENIXHelper.EarnedCoins += CareerRewad;
			PlayerProfile.Instance.Save();
			RALVENIXAnalyticsHelper.LogEvent("Total Coins Earned", "Video", CareerRewad.ToString());
			RALVENIXAnalyticsHelper.LogEvent("Coins Earned levelWise", RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.GameType) + ":Video", CareerRewad.ToString());
			ResultsCareerRewardText.text = (2 * CareerRewad).ToString();
			if (ResultsCareerRewardTextAnimator != null)
			{
				ResultsCareerRewardTextAnimator.Play("Change", -1, 0f);
			}
		}
		videoLoaded = false;
	}

	/// <summary>
	/// Adds the race reward a second time and shows the doubled total.
	/// </summary>
	public void DoubleReward()
	{
		PlayerProfile.Instance.Coins += CareerRewad;
		RALVENIXHelper.EarnedCoins += CareerRewad;
		PlayerProfile.Instance.Save();
		ResultsCareerRewardText.text = (2 * CareerRewad).ToString();
	}

	/// <summary>
	/// Waits 0.5 s of real time, so it still advances when a pause has set timeScale to 0. It
	/// restores the time scale and input, hides the HUD, and restarts the race. The career entry
	/// fee is deducted only when useEntryFee is true, and it is false by default.
	/// </summary>
	private IEnumerator restartCoroutine(bool useEntryFee = false)
	{
		float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
		Time.timeScale = defaultTimeScale;
		InputManager.Instance.InputHolder.SetActive(true);
		CompassPanel.gameObject.SetActive(false);
		WorldArrow.gameObject.SetActive(false);
		PausePanel.gameObject.SetActive(false);
		TopInfoLabel.transform.parent.gameObject.SetActive(false);
		playerSpeedPanel.SetActive(false);
		if (GameSettings.Instance.GameType == GameType.Career && useEntryFee)
		{
			PlayerProfile.Instance.Coins -= CurrentCareerEvent.EventPrize;
			PlayerProfile.Instance.Save();
		}
		RestartGame();
		Input.multiTouchEnabled = true;
		if (!videoLoaded)
		{
			LoadRewardVideo();
		}
	}

	public void OnLSFromPause()
	{
		popupConfirmAction = LSFunction;
	}

	public void OnLSFromLE()
	{
		LSFunction();
	}

	/// <summary>
	/// The abandon event is logged only when this runs as the confirmed pause popup action.
	/// Freeride quick races log an end event instead, and the end-screen path logs neither.
	/// </summary>
	private void LSFunction()
	{
		RALVENIXAnalyticsHelper.LogEvent("Level Select");
		if (GameSettings.Instance.GameType == GameType.QUickRace && GameSettings.Instance.GameMode == GameMode.Freeride)
		{
			RALVENIXAnalyticsHelper.LogEvent("End Level-FreeDrive-" + GameSettings.Instance.mapPath);
		}
		else if (popupConfirmAction != null && popupConfirmAction == LSFunction)
		{
			if (GameSettings.Instance.GameType == GameType.Career)
			{
				RALVENIXAnalyticsHelper.LogEvent("Abandon Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1), "Pause Abandon", "level end");
			}
			else
			{
				string leagueCode = string.Empty;
				switch (RALVENIXQuickRaceSelection.LeagueSelected)
				{
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
				{
					int bLStageUnlocked = RALVENIXQuickRaceSelection.BLStageUnlocked;
					leagueCode = "BL";
					break;
				}
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
				{
					int mLStageUnlocked = RALVENIXQuickRaceSelection.MLStageUnlocked;
					leagueCode = "ML";
					break;
				}
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
				{
					int pLStageUnlocked = RALVENIXQuickRaceSelection.PLStageUnlocked;
					leagueCode = "PL";
					break;
				}
				}
				RALVENIXAnalyticsHelper.LogEvent("Abandon Level-QuickRace-" + leagueCode + ":" + (RALVENIXQuickRaceSelection.currentRace + 1), "Pause Abandon", "level end");
			}
		}
		StartCoroutine(menuCoroutine());
	}

	/// <summary>
	/// Same flow as LSFunction, but it loads the menu with lastEvent set to Menu.
	/// </summary>
	private void MenuFunction()
	{
		RALVENIXAnalyticsHelper.LogEvent("Home");
		if (GameSettings.Instance.GameType == GameType.QUickRace && GameSettings.Instance.GameMode == GameMode.Freeride)
		{
			RALVENIXAnalyticsHelper.LogEvent("End Level-FreeDrive-" + GameSettings.Instance.mapPath);
		}
		else if (popupConfirmAction != null && popupConfirmAction == MenuFunction)
		{
			if (GameSettings.Instance.GameType == GameType.Career)
			{
				RALVENIXAnalyticsHelper.LogEvent("Abandon Level-Career:" + (GameSettings.Instance.currentCareerEvent + 1), "Pause Abandon", "level end");
			}
			else
			{
				string leagueCode = string.Empty;
				switch (RALVENIXQuickRaceSelection.LeagueSelected)
				{
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.BeginnerLeague:
				{
					int bLStageUnlocked = RALVENIXQuickRaceSelection.BLStageUnlocked;
					leagueCode = "BL";
					break;
				}
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.MediumLeague:
				{
					int mLStageUnlocked = RALVENIXQuickRaceSelection.MLStageUnlocked;
					leagueCode = "ML";
					break;
				}
				case RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague:
				{
					int pLStageUnlocked = RALVENIXQuickRaceSelection.PLStageUnlocked;
					leagueCode = "PL";
					break;
				}
				}
				RALVENIXAnalyticsHelper.LogEvent("Abandon Level-QuickRace-" + leagueCode + ":" + (RALVENIXQuickRaceSelection.currentRace + 1), "Pause Abandon", "level end");
			}
		}
		StartCoroutine(menuCoroutine(goHome: true));
	}

	public void OnMenuFromPause()
	{
		popupConfirmAction = MenuFunction;
	}

	public void OnMenuFromLE()
	{
		MenuFunction();
	}

	/// <summary>
	/// Waits 0.5 s of real time, restores the time scale, and marks the menu for loading before
	/// loading LoadingScene. goHome additionally sets lastEvent to Menu.
	/// </summary>
	private IEnumerator menuCoroutine(bool goHome = false)
	{
		float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
		Time.timeScale = defaultTimeScale;
		if (waslast)
		{
			int rewardForCareerEvent = PlayerProfile.Instance.GetRewardForCareerEvent(GameSettings.Instance.currentCareerEvent);
		}
		if (goHome)
		{
			GameSettings.Instance.lastEvent = GameSettings.LastEvent.Menu;
		}
		GameSettings.Instance.loadmenu = true;
		Application.LoadLevel("LoadingScene");
	}

	public void PauseGA()
	{
	}

	public void SettingsGA()
	{
		RALVENIXAnalyticsHelper.LogEvent("Settings Button");
	}

	public void ResumeGA()
	{
		RALVENIXAnalyticsHelper.LogEvent("Resume Button");
	}

	/// <summary>
	/// Setting timeScale to 0 freezes scaled-time waits, which is why the resume and restart
	/// coroutines count real time. With sendGA false, the analytics event and the pause source are
	/// both skipped.
	/// </summary>
	public void OnPause(bool sendGA = true)
	{
		if (sendGA)
		{
			RALVENIXAnalyticsHelper.LogEvent("Pause Button");
		}
		Input.multiTouchEnabled = false;
		Rescue.gameObject.SetActive(false);
		gameState = GameState.Paused;
		Time.timeScale = 0f;
		if (InputManager.Instance)
		{
			InputManager.Instance.InputHolder.SetActive(false);
		}
		CompassPanel.gameObject.SetActive(false);
		WorldArrow.gameObject.SetActive(false);
		PausePanel.gameObject.SetActive(true);
		GameStateChanged();
		if (sendGA)
		{
			startSource = "Pause";
		}
	}

	public void OnResume()
	{
		if (!RALVENIXDynamicConstants.InGameBannerEnabled)
		{
			RALVENIXAdHelper.HideBanner();
		}
		StartCoroutine(resumeCoroutine());
	}

	private void OnResumeFromLoading()
	{
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(GameSettings.Instance.mapPath));
		SceneManager.LoadScene(GameSettings.Instance.mapPath);
		StartGA();
		if (!RALVENIXDynamicConstants.InGameBannerEnabled)
		{
			RALVENIXAdHelper.HideBanner();
		}
		StartCoroutine(resumeCoroutinefromLoading());
	}

	/// <summary>
	/// Waits 0.5 s of real time, then restores input, time scale and the Racing state. The compass
	/// and arrow return except in Freeride, and the state event is raised.
	/// </summary>
	private IEnumerator resumeCoroutine()
	{
		float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
		Input.multiTouchEnabled = true;
		Time.timeScale = defaultTimeScale;
		gameState = GameState.Racing;
		InputManager.Instance.InputHolder.SetActive(true);
		CompassPanel.gameObject.SetActive(!(GameMode.Freeride == gameMode));
		WorldArrow.gameObject.SetActive(!(GameMode.Freeride == gameMode));
		PausePanel.gameObject.SetActive(false);
		Rescue.gameObject.SetActive(true);
		GameStateChanged();
	}

	/// <summary>
	/// Resumes racing after a 0.01 s real-time wait, then runs a full restart. isFromLoading makes
	/// that restart's StartGame skip the second start event.
	/// </summary>
	private IEnumerator resumeCoroutinefromLoading()
	{
		isFromLoading = true;
		float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
		yield return new WaitForSecondsRealtime(0.01f);
		Input.multiTouchEnabled = true;
		Time.timeScale = defaultTimeScale;
		gameState = GameState.Racing;
		InputManager.Instance.InputHolder.SetActive(true);
		CompassPanel.gameObject.SetActive(!(GameMode.Freeride == gameMode));
		WorldArrow.gameObject.SetActive(!(GameMode.Freeride == gameMode));
		PausePanel.gameObject.SetActive(false);
		Rescue.gameObject.SetActive(true);
		GameStateChanged();
		StartCoroutine(restartCoroutine());
	}

	/// <summary>
	/// Entering Starting re-enables the car camera and starts the player's start-camera coroutine.
	/// Every state change is then forwarded to the subscribed mode components.
	/// </summary>
	private void GameStateChanged()
	{
		if (gameState == GameState.Starting)
		{
			carCamera.enabled = true;
			if (!RALVENIXDynamicConstants.InGameBannerEnabled)
			{
				RALVENIXAdHelper.HideBanner();
			}
		}
		if (gameState == GameState.Starting)
		{
			Debug.Log("Start Cam: " + isFromLoading);
			StartCoroutine(playerVehicle.StartCamera());
		}
		if (this.GameStateChangedHandler != null)
		{
			this.GameStateChangedHandler(gameState);
		}
	}

	/// <summary>
	/// Knockout reuses the Race layout for the current track. Spline, objects and checkpoint copies
	/// go under a new "PPP" root placed at the template terrain. Checkpoints are shifted by the x/z
	/// offset and keep their height. The list starts with capacity but Count 0, so each i takes the
	/// Add path.
	/// </summary>
	private void CreateKnockout(int laps = 3)
	{
		GameObject raceRoot = new GameObject("PPP");
		raceRoot.transform.position = referenceTerrain.transform.position;
		raceRoot.transform.rotation = referenceTerrain.transform.rotation;
		GameSettings.Instance.laps = laps;
		GameModeKnockout gameModeKnockout = base.gameObject.AddComponent<GameModeKnockout>();
		Vector3 offset = terrainManager.GetPlayerArea().transform.position - referenceTerrain.transform.position;
		Transform modeRoot = referenceTerrain.transform.Find(GameMode.Race.ToString());
		Transform checkpointRoot = modeRoot.Find(currentRaceTrack.ToString()).Find("Checkpoints");
		gameModeKnockout.Checkpoints = new List<CheckPoint>(checkpointRoot.childCount);
		trackLength = 0f;
		Transform spline = GetSpline(modeRoot.Find(currentRaceTrack.ToString()));
		spline.parent = raceRoot.transform;
		Transform objects = UnityEngine.Object.Instantiate(modeRoot.Find(currentRaceTrack.ToString()).Find("Objects"));
		objects.parent = raceRoot.transform;
		objects.position += new Vector3(offset.x, 0f, offset.z);
		for (int i = 0; i < checkpointRoot.childCount; i++)
		{
			Transform checkpoint = UnityEngine.Object.Instantiate(checkpointRoot.GetChild(i));
			checkpoint.parent = raceRoot.transform;
			checkpoint.position = new Vector3(checkpoint.position.x + offset.x, checkpoint.position.y, checkpoint.position.z + offset.z);
			CheckPoint component = checkpoint.GetComponent<CheckPoint>();
			if (i == gameModeKnockout.Checkpoints.Count)
			{
				gameModeKnockout.Checkpoints.Add(component);
			}
			else
			{
				gameModeKnockout.Checkpoints[i] = component;
			}
			if (i != 0)
			{
				trackLength += Vector3.Distance(gameModeKnockout.Checkpoints[i].transform.position, gameModeKnockout.Checkpoints[i - 1].transform.position);
			}
		}
		Instance.GameStateChangedHandler += gameModeKnockout.OnGameStateChanged;
	}

	/// <summary>
	/// Stores the gate count as targetScore for the HUD. The objects and checkpoints for the mode
	/// are copied, and each copied checkpoint is snapped to a terrain height before being stored in
	/// order.
	/// </summary>
	private void CreateJam(int gateAmmount, int gateScore = 1)
	{
		GameSettings.Instance.targetScore = gateAmmount;
		GameModeJam gameModeJam = base.gameObject.AddComponent<GameModeJam>();
		gameModeJam.gateAmmount = gateAmmount;
		gameModeJam.gateScore = gateScore;
		Vector3 offset = terrainManager.GetPlayerArea().transform.position - referenceTerrain.transform.position;
		Transform checkpointRoot = referenceTerrain.transform.Find(GameSettings.Instance.GameMode.ToString()).Find("Checkpoints");
		Transform objects = UnityEngine.Object.Instantiate(referenceTerrain.transform.Find(GameSettings.Instance.GameMode.ToString()).Find("Objects"));
		objects.position += new Vector3(offset.x, 0f, offset.z);
		gameModeJam.Checkpoints = new Transform[checkpointRoot.childCount];
		for (int i = 0; i < checkpointRoot.childCount; i++)
		{
			Transform checkpoint = UnityEngine.Object.Instantiate(checkpointRoot.GetChild(i));
			checkpoint.position = new Vector3(checkpoint.position.x + offset.x, terrainManager.GetHeight(checkpoint.position.x, checkpoint.position.z), checkpoint.position.z + offset.z);
			gameModeJam.Checkpoints[i] = checkpoint;
		}
		Instance.GameStateChangedHandler += gameModeJam.OnGameStateChanged;
	}

	/// <summary>
	/// Stores the item count as targetScore. Checkpoints always come from "Collector/Checkpoints",
	/// whatever mode name the objects were taken from.
	/// </summary>
	private void CreateCollector(int itemAmmount, int itemScore = 1)
	{
		GameSettings.Instance.targetScore = itemAmmount;
		GameModeCollector gameModeCollector = base.gameObject.AddComponent<GameModeCollector>();
		Vector3 offset = terrainManager.GetPlayerArea().transform.position - referenceTerrain.transform.position;
		Transform objects = UnityEngine.Object.Instantiate(referenceTerrain.transform.Find(GameSettings.Instance.GameMode.ToString()).Find("Objects"));
		objects.position += new Vector3(offset.x, 0f, offset.z);
		gameModeCollector.itemAmmount = itemAmmount;
		gameModeCollector.itemScore = itemScore;
		Transform checkpointRoot = referenceTerrain.transform.Find("Collector/Checkpoints");
		gameModeCollector.Checkpoints = new Transform[checkpointRoot.childCount];
		for (int i = 0; i < gameModeCollector.Checkpoints.Length; i++)
		{
			Transform checkpoint = UnityEngine.Object.Instantiate(checkpointRoot.GetChild(i));
			checkpoint.position = new Vector3(checkpoint.position.x + offset.x, terrainManager.GetHeight(checkpoint.position.x, checkpoint.position.z), checkpoint.position.z + offset.z);
			gameModeCollector.Checkpoints[i] = checkpoint;
		}
		Instance.GameStateChangedHandler += gameModeCollector.OnGameStateChanged;
	}

	/// <summary>
	/// Free ride copies the checkpoints and objects shifted by the x/z offset, keeping their
	/// original heights.
	/// </summary>
	private void CreateFreeRide()
	{
		GameModeFreeRide gameModeFreeRide = base.gameObject.AddComponent<GameModeFreeRide>();
		Vector3 offset = terrainManager.GetPlayerArea().transform.position - referenceTerrain.transform.position;
		Transform checkpointRoot = referenceTerrain.transform.Find(GameSettings.Instance.GameMode.ToString()).Find("Checkpoints");
		Transform objects = UnityEngine.Object.Instantiate(referenceTerrain.transform.Find(GameSettings.Instance.GameMode.ToString()).Find("Objects"));
		objects.position += new Vector3(offset.x, 0f, offset.z);
		gameModeFreeRide.Checkpoints = new Transform[checkpointRoot.childCount];
		for (int i = 0; i < checkpointRoot.childCount; i++)
		{
			Transform checkpoint = UnityEngine.Object.Instantiate(checkpointRoot.GetChild(i));
			checkpoint.position = new Vector3(checkpoint.position.x + offset.x, checkpoint.position.y, checkpoint.position.z + offset.z);
			gameModeFreeRide.Checkpoints[i] = checkpoint;
		}
		Instance.GameStateChangedHandler += gameModeFreeRide.OnGameStateChanged;
	}

	/// <summary>
	/// A-to-B race on one lap by default. Copies keep their source rotation, and the spline copy is
	/// left unparented.
	/// </summary>
	private void CreateABRace(int laps = 1)
	{
		GameSettings.Instance.laps = laps;
		GameModeABRace gameModeABRace = base.gameObject.AddComponent<GameModeABRace>();
		Vector3 offset = terrainManager.GetPlayerArea().transform.position - referenceTerrain.transform.position;
		Transform modeRoot = referenceTerrain.transform.Find(GameSettings.Instance.GameMode.ToString());
		Transform checkpointRoot = modeRoot.Find(currentRaceTrack.ToString()).Find("Checkpoints");
		GetSpline(modeRoot.Find(currentRaceTrack.ToString()));
		Transform objectsSource = modeRoot.Find(currentRaceTrack.ToString()).Find("Objects");
		Transform objects = UnityEngine.Object.Instantiate(objectsSource, objectsSource.position, objectsSource.rotation);
		objects.position += new Vector3(offset.x, 0f, offset.z);
		gameModeABRace.Checkpoints = new List<CheckPoint>(checkpointRoot.childCount);
		trackLength = 0f;
		for (int i = 0; i < checkpointRoot.childCount; i++)
		{
			Transform source = checkpointRoot.GetChild(i);
			Transform checkpoint = UnityEngine.Object.Instantiate(source, source.position, source.rotation);
			checkpoint.position = new Vector3(checkpoint.position.x + offset.x, checkpoint.position.y, checkpoint.position.z + offset.z);
			CheckPoint component = checkpoint.GetComponent<CheckPoint>();
			if (i == gameModeABRace.Checkpoints.Count)
			{
				gameModeABRace.Checkpoints.Add(component);
			}
			else
			{
				gameModeABRace.Checkpoints[i] = component;
			}
			if (i != 0)
			{
				trackLength += Vector3.Distance(gameModeABRace.Checkpoints[i].transform.position, gameModeABRace.Checkpoints[i - 1].transform.position);
			}
		}
		Instance.GameStateChangedHandler += gameModeABRace.OnGameStateChanged;
	}

	/// <summary>
	/// Clones the "Spline" child and shifts the clone by (−250, 0, −250). It immediately destroys
	/// each direct child of the clone that has a CurvySpline component, then activates it. It
	/// returns null when there is no "Spline" child.
	/// </summary>
	private Transform GetSpline(Transform parent)
	{
		Transform spline = parent.Find("Spline");
		if (spline)
		{
			Transform splineCopy = UnityEngine.Object.Instantiate(spline, spline.position, spline.rotation);
			if (splineCopy != null)
			{
				splineCopy.position -= new Vector3(250f, 0f, 250f);
				List<GameObject> list = new List<GameObject>();
				for (int i = 0; i < splineCopy.transform.childCount; i++)
				{
					if (splineCopy.transform.GetChild(i).GetComponent<CurvySpline>() != null)
					{
						list.Add(splineCopy.transform.GetChild(i).gameObject);
					}
				}
				for (int j = 0; j < list.Count; j++)
				{
					UnityEngine.Object.DestroyImmediate(list[j]);
				}
			}
			splineCopy.gameObject.SetActive(true);
			return splineCopy;
		}
		return null;
	}

	/// <summary>
	/// Circuit race built like Knockout, but from the current mode's own layout node, with
	/// checkpoints parented under the "PPP" root.
	/// </summary>
	private void CreateRace(int laps)
	{
		GameObject raceRoot = new GameObject("PPP");
		raceRoot.transform.position = referenceTerrain.transform.position;
		raceRoot.transform.rotation = referenceTerrain.transform.rotation;
		GameSettings.Instance.laps = laps;
		GameModeCircuitRace gameModeCircuitRace = base.gameObject.AddComponent<GameModeCircuitRace>();
		Vector3 offset = terrainManager.GetPlayerArea().transform.position - referenceTerrain.transform.position;
		Transform modeRoot = referenceTerrain.transform.Find(GameSettings.Instance.GameMode.ToString());
		Transform checkpointRoot = modeRoot.Find(currentRaceTrack.ToString()).Find("Checkpoints");
		Transform spline = GetSpline(modeRoot.Find(currentRaceTrack.ToString()));
		spline.parent = raceRoot.transform;
		Transform objects = UnityEngine.Object.Instantiate(modeRoot.Find(currentRaceTrack.ToString()).Find("Objects"));
		objects.parent = raceRoot.transform;
		objects.position += new Vector3(offset.x, 0f, offset.z);
		gameModeCircuitRace.Checkpoints = new List<CheckPoint>(checkpointRoot.childCount);
		trackLength = 0f;
		for (int i = 0; i < checkpointRoot.childCount; i++)
		{
			Transform checkpoint = UnityEngine.Object.Instantiate(checkpointRoot.GetChild(i));
			checkpoint.position = new Vector3(checkpoint.position.x + offset.x, checkpoint.position.y, checkpoint.position.z + offset.z);
			checkpoint.parent = raceRoot.transform;
			CheckPoint component = checkpoint.GetComponent<CheckPoint>();
			if (i == gameModeCircuitRace.Checkpoints.Count)
			{
				gameModeCircuitRace.Checkpoints.Add(component);
			}
			else
			{
				gameModeCircuitRace.Checkpoints[i] = component;
			}
			if (i != 0)
			{
				trackLength += Vector3.Distance(gameModeCircuitRace.Checkpoints[i].transform.position, gameModeCircuitRace.Checkpoints[i - 1].transform.position);
			}
		}
		Instance.GameStateChangedHandler += gameModeCircuitRace.OnGameStateChanged;
	}

	/// <summary>
	/// Called every frame while starting or racing, and at restart, game over and results.
	/// Race-type modes spend the first 6 s only advancing timeSinceStart.
	/// </summary>
	public void UpdatePositionsLabel()
	{
		if (!RALVENIXDynamicConstants.InGameBannerEnabled)
		{
			RALVENIXAdHelper.HideBanner();
		}
		playerPosiText.transform.parent.gameObject.SetActive(gameMode == GameMode.Race || gameMode == GameMode.Knockout || gameMode == GameMode.ABRace);
		if (Positions == null)
		{
			return;
		}
		if (gameMode == GameMode.Race || gameMode == GameMode.Knockout || gameMode == GameMode.ABRace)
		{
			if (timeSinceStart <= 6f)
			{
				timeSinceStart += Time.deltaTime;
			}
			else
			{
				// Sorts by progress value, highest first, then bubbles any driver on a higher lap
				// ahead. For example, A on lap 2 with 0.1 and B on lap 1 with 0.9 sort to B, A,
				// and the bubble pass swaps them to A, B.
				Positions.Sort((KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair) => nextPair.Value.CompareTo(firstPair.Value));
				for (int i = 0; i < Positions.Count; i++)
				{
					for (int j = 0; j < Positions.Count - 1; j++)
					{
						if (Positions[j].Key.currentLap < Positions[j + 1].Key.currentLap)
						{
							KeyValuePair<Driver, float> value = Positions[j];
							Positions[j] = Positions[j + 1];
							Positions[j + 1] = value;
						}
					}
				}
			}
		}
		else
		{
			// Score modes order by score, highest first, with ties broken by earlier
			// lastPickupTime using the same run-by-run grouping as UpdateResults. Positions is
			// then replaced by a new list.
			Positions.Sort((KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair) => nextPair.Value.CompareTo(firstPair.Value));
			Positions_temp.Clear();
			Positions_sublist.Clear();
			int rank = 1;
			for (int k = 0; k < Positions.Count; k = Positions_temp.Count)
			{
				int score = Positions[k].Key.Score;
				Positions_sublist.Clear();
				for (int l = k; l < Positions.Count; l++)
				{
					rank += l;
					if (Positions[l].Key.Score != score)
					{
						break;
					}
					Positions_sublist.Add(Positions[l]);
				}
				if (Positions_sublist.Count > 1)
				{
					Positions_sublist.Sort((KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair) => firstPair.Key.lastPickupTime.CompareTo(nextPair.Key.lastPickupTime));
				}
				Positions_temp.AddRange(Positions_sublist);
			}
			Positions = new List<KeyValuePair<Driver, float>>(Positions_temp);
		}
		for (int m = 0; m < Positions.Count; m++)
		{
			string race = string.Empty;
			switch (gameMode)
			{
			case GameMode.Race:
				// The gap is the leader's DistanceTraveled minus this driver's, times trackLength.
				// For example, a 0.30 gap on a 110 track gives 33. Drivers before lap 1, and the
				// leader, show "---".
				race = ((Positions[m].Key.currentLap < 1) ? "---" : ((m != 0) ? ("+" + PlayerProfile.Instance.GetDistance((Positions[0].Key.DistanceTraveled - Positions[m].Key.DistanceTraveled) * trackLength)) : "---"));
				break;
			case GameMode.Knockout:
				race = ((Positions[m].Key.currentLap < 1) ? "---" : ((m != 0) ? ((!Positions[m].Key.KnockedOut) ? ("+" + PlayerProfile.Instance.GetDistance((Positions[0].Key.DistanceTraveled - Positions[m].Key.DistanceTraveled) * trackLength)) : "KO") : "---"));
				break;
			case GameMode.ABRace:
				race = ((Positions[m].Key.currentLap < 1) ? "---" : ((m != 0) ? ("+" + PlayerProfile.Instance.GetDistance((Positions[0].Key.DistanceTraveled - Positions[m].Key.DistanceTraveled) * trackLength)) : "---"));
				break;
			default:
				race = Positions[m].Key.Score.ToString();
				break;
			}
			// Label m must exist for every entry, so positionLabels needs at least as many items
			// as Positions.
			positionLabels[m].SetValues(Positions[m].Key.identifier, race, Positions[m].Key.Equals(playerVehicle));
			if (!Positions[m].Key.Equals(playerVehicle))
			{
				continue;
			}
			if (gameMode != GameMode.Knockout)
			{
				playerPosiText.text = $"{m + 1}/{Positions.Count}";
				continue;
			}
			// In Knockout the total counts only drivers not knocked out.
			playerPosiText.text = $"{m + 1}/{Positions.Count((KeyValuePair<Driver, float> p) => !p.Key.KnockedOut)}";
		}
		if (TopInfoLabel != null)
		{
			if (gameMode == GameMode.Jam)
			{
				TopInfoLabel.text = "Gates: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
			}
			else if (gameMode == GameMode.Collector)
			{
				TopInfoLabel.text = "Score: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
			}
			else if (gameMode == GameMode.ABRace)
			{
				TopInfoLabel.text = Mathf.RoundToInt(Mathf.Max(0f, playerVehicle.DistanceTraveled) * 100f) + "%";
			}
			else if (gameMode == GameMode.Race || gameMode == GameMode.Knockout)
			{
				TopInfoLabel.text = "Laps: " + ((playerVehicle.currentLap <= GameSettings.Instance.laps) ? playerVehicle.currentLap : GameSettings.Instance.laps) + "/" + GameSettings.Instance.laps;
			}
		}
	}

	/// <summary>
	/// Destroys every vehicle, every terrain and the terrain manager, and waits end of frame
	/// between steps. It then tries to unload the vehicles' assets and loads LoadingScene.
	/// </summary>
	private IEnumerator LoadMenuScene()
	{
		for (int i = 0; i < vehicles.Count; i++)
		{
			UnityEngine.Object.Destroy(vehicles[i].gameObject);
		}
		Terrain[] terrains = UnityEngine.Object.FindObjectsOfType<Terrain>();
		for (int j = 0; j < terrains.Length; j++)
		{
			UnityEngine.Object.Destroy(terrains[j].gameObject);
		}
		UnityEngine.Object.Destroy(terrainManager);
		yield return new WaitForEndOfFrame();
		for (int k = 0; k < vehicles.Count; k++)
		{
			Resources.UnloadAsset(vehicles[k]);
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Application.LoadLevel("LoadingScene");
	}

	/// <summary>
	/// Cycles the camera type upward and wraps to Hood once the next value would pass 2.
	/// </summary>
	public void OnCameraChange()
	{
		RALVENIXAnalyticsHelper.LogEvent("Camera Button");
		if (carCamera != null)
		{
			carCamera.Type = (((int)carCamera.Type + 1 <= 2) ? (carCamera.Type + 1) : CarCamera.CameraType.Hood);
			RALVENIXAnalyticsHelper.LogEvent("Camera View Screen", carCamera.Type.ToString());
		}
	}

	private IEnumerator rewardhideCoroutine()
	{
		float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
		RewardPanel.gameObject.SetActive(false);
		ResultsPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Consumes the last queued reward. A "map" reward shows the matching map's name and InfoTop,
	/// with the name left empty when no map id matches. Any other kind hides the reward panel. With
	/// nothing queued, the panel hides after 0.5 s of real time and the results return.
	/// </summary>
	public void OnRewardNextButton()
	{
		if (rewards.Count == 0)
		{
			StartCoroutine(rewardhideCoroutine());
			return;
		}
		int index = rewards.Count - 1;
		switch (rewards[index].Key)
		{
		case "map":
		{
			RewardImage.gameObject.SetActive(false);
			RewardImage2.gameObject.SetActive(true);
			string mapName = string.Empty;
			for (int i = 0; i < GameSettings.Instance.AllMaps.Length; i++)
			{
				if (GameSettings.Instance.AllMaps[i].Id == rewards[index].Value)
				{
					mapName = GameSettings.Instance.AllMaps[i].Name;
					RewardText2.text = GameSettings.Instance.AllMaps[i].InfoTop;
					break;
				}
			}
			RewardText.text = mapName;
			break;
		}
		default:
			RewardPanel.gameObject.SetActive(false);
			break;
		}
		rewards.RemoveAt(index);
	}

	public void OnGC()
	{
		StartCoroutine(gcCoroutine());
	}

	private IEnumerator gcCoroutine()
	{
		float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
		SocialHelper.Instance.ShowAchievementsUI();
	}

	/// <summary>
	/// Must be started as a coroutine. The message stays for 2 s of scaled time, so a pause freezes
	/// it.
	/// </summary>
	public IEnumerator IngameTextShow(string msg)
	{
		IngameMessageText.text = msg;
		IngameMessage.gameObject.SetActive(true);
		yield return new WaitForSeconds(2f);
		IngameMessage.gameObject.SetActive(false);
	}

	public IEnumerator WrongcheckpointShow()
	{
		WrongCheckpoint.gameObject.SetActive(true);
		yield return new WaitForSeconds(2f);
		WrongCheckpoint.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only the career paths load CurrentCareerEvent; without one, this returns 12 instead of the
	/// event's catchupFactor.
	/// </summary>
	public float GetCatchupFactor()
	{
		if (CurrentCareerEvent == null)
		{
			return 12f;
		}
		return CurrentCareerEvent.catchupFactor;
	}

	public void NoNetworkAvailable()
	{
		RALVENIXHelper.NoNetwork();
	}

	public void OnFeedbackButton()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			RALVENIXHelper.NoNetwork();
		}
	}

	public void OnCollectRewardAndShowLevelEndScreen()
	{
	}

	private void ShowInterstit()
	{
		if (GameSettings.Instance.GameType == GameType.Career && GameSettings.Instance.currentCareerEvent == 0)
		{
			return;
		}
		if (GameSettings.Instance.GameType == GameType.QUickRace && RALVENIXQuickRaceSelection.currentRace == 0)
		{
			return;
		}
	}

	/// <summary>
	/// Positions 1 to 3 log as a win. It shows the banner, swaps the results view for the
	/// YoYoPanel, saves the profile, and sets the next start source to "Level End".
	/// </summary>
	public void OnShowLEScreen()
	{
		RALVENIXAnalyticsHelper.LogEvent("game_over_screen", "end_screen_" + ((posi <= 3) ? "win" : "lose"), RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.GameType));
		RALVENIXAdHelper.ShowBanner();
		ShowInterstit();
		ResultsPanel.transform.Find("Results").gameObject.SetActive(false);
		YoYoPanel.SetActive(true);
		PlayerProfile.Instance.Save();
		startSource = "Level End";
	}

	/// <summary>
	/// Highlights the left-hand images, resets the right-hand ones to white, and stores
	/// FlipControls false; OnRightHandSelect does the reverse.
	/// </summary>
	public void OnLeftHandSelect()
	{
		foreach (Image image in righthandimages)
		{
			image.color = Color.white;
		}
		foreach (Image image in lefthandimages)
		{
			image.color = activeColor;
		}
		PlayerProfile.Instance.FlipControls = false;
	}

	public void OnRightHandSelect()
	{
		foreach (Image image in righthandimages)
		{
			image.color = activeColor;
		}
		foreach (Image image in lefthandimages)
		{
			image.color = Color.white;
		}
		PlayerProfile.Instance.FlipControls = true;
	}

	/// <summary>
	/// Grace-play keys use the 1-based level number. On the last career event the player is sent to
	/// the menu instead. Otherwise GameSettings is filled from the next event: difficulty is
	/// _Difficulty × 3, drivers are opponents + 1, and laps or checkpoint count are set by mode.
	/// LoadingScene is then loaded.
	/// </summary>
	public void OnNextLevel()
	{
		if (GameSettings.Instance.GameType == GameType.Career)
		{
			if (RALVENIXHelper.HasExhaustedGracePlays("career-" + (GameSettings.Instance.currentCareerEvent + 1)))
			{
				return;
			}
			if (GameSettings.Instance.currentCareerEvent == CareerSettings.Instance.Career.Length - 1)
			{
				MenuFunction();
				return;
			}
			GameSettings.Instance.GameType = GameType.Career;
			GameSettings.Instance.lastEvent = GameSettings.LastEvent.Career;
			CareerSettings.sCareerEvent sCareerEvent = CareerSettings.Instance.Career[GameSettings.Instance.currentCareerEvent + 1];
			GameSettings.Instance.GameMode = sCareerEvent._GameMode;
			GameSettings.Instance.currentCareerEvent++;
			PlayerProfile.Instance.LastPlayedCareerLevel = GameSettings.Instance.currentCareerEvent;
			GameSettings.Instance.difficulty = sCareerEvent._Difficulty * 3f;
			GameSettings.Instance.opponents = OpponentsType.Random;
			GameSettings.Instance.NumberOfDrivers = sCareerEvent._Opponents.Length + 1;
			if (GameSettings.Instance.GameMode == GameMode.Race || GameSettings.Instance.GameMode == GameMode.Knockout || GameSettings.Instance.GameMode == GameMode.ABRace)
			{
				GameSettings.Instance.laps = sCareerEvent._Laps;
			}
			else
			{
				GameSettings.Instance.checkpointAmmount = sCareerEvent._CheckPointAmmount;
			}
			GameSettings.Instance.mapPath = CareerSettings.Instance.GetMap(GameSettings.Instance.currentCareerEvent);
			GameSettings.Instance.raceTrack = sCareerEvent._TrackNumber;
			PlayerProfile.Instance.Save();
			SceneManager.LoadScene("LoadingScene");
		}
		else
		{
			if (RALVENIXHelper.HasExhaustedGracePlays("qr-" + RALVENIXQuickRaceSelection.LeagueSelected + "-" + (RALVENIXQuickRaceSelection.currentRace + 1)))
			{
				return;
			}
			// When the quick race selection has no next level, the Pro league returns to the menu
			// and the other leagues to level select.
			if (!RALVENIXQuickRaceSelection.NextLevel())
			{
				if (RALVENIXQuickRaceSelection.LeagueSelected == RALVENIXQuickRaceSelection.RALVENIXQuickRaceLeague.ProLeague)
				{
					MenuFunction();
				}
				else
				{
					LSFunction();
				}
			}
		}
	}

	private void UpdateBlipStatus()
	{
	}

	public void OnShowDR()
	{
	}

	public void OnShowGarageDirectLE()
	{
		RALVENIXAnalyticsHelper.LogEvent("Open Garage", "Source", "Level End");
		RALVENIXHelper.IsDirectGarage = true;
		MenuFunction();
	}

	/// <summary>
	/// Returns to the results panel when settings were opened from the level end, clearing that
	/// flag; otherwise it returns to the pause panel.
	/// </summary>
	public void OnSettingsBack()
	{
		if (isOptionsFromLE)
		{
			ResultsPanel.gameObject.SetActive(true);
			isOptionsFromLE = false;
		}
		else
		{
			PausePanel.gameObject.SetActive(true);
		}
	}

	public void OnComboPurchase()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			RALVENIXAnalyticsHelper.LogEvent("Get IAP All Cars + No Ads", "Source", "End Screen");
			// The purchase callback hides the wait message before handing the response to
			// ComboPurchaseHandler.
			InAppManager.Instance.PurchaseProduct(RALVENIXAdHelper.UnlockEverythingIAP, false, delegate(PurchaseResponse r)
			{
				RALVENIXHelper.HideWaitMessage();
				ComboPurchaseHandler(r);
			});
		}
		else
		{
			RALVENIXHelper.NoNetwork();
		}
	}

	/// <summary>
	/// Success and already-owned are handled alike: ads are turned off, cars 0 to 5 are unlocked,
	/// the combo flag is set and the profile saved. A user cancel does nothing, and any other
	/// response shows an error alert.
	/// </summary>
	public void ComboPurchaseHandler(PurchaseResponse r)
	{
		switch (r)
		{
		case PurchaseResponse.RESULT_OK:
		case PurchaseResponse.RESULT_ITEM_ALREADY_OWNED:
			PlayerProfile.Instance.ShowAds = 0;
			RALVENIXAdHelper.DestroyAds();
			for (int i = 0; i < 6; i++)
			{
				PlayerProfile.Instance.UnlockCar(i, false, true);
			}
			PlayerProfile.Instance.ComboPurchased = true;
			PlayerProfile.Instance.Save();
			UpdatePurchaseUI();
			RALVENIXAnalyticsHelper.LogEvent("Buy IAP All Cars + No Ads", "Current level played", RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.GameType));
			RALVENIXAnalyticsHelper.LogEvent("Buy IAP All Cars + No Ads", "Source", "Level End");
			RALVENIXAnalyticsHelper.LogEvent("Buy IAP All Cars + No Ads", "Gameplays", RALVENIXHelper.LaunchCount.ToString());
			RALVENIXAnalyticsHelper.LogEvent("Buy IAP All Cars + No Ads", "Session", RALVENIXHelper.SessionCount.ToString());
			break;
		case PurchaseResponse.RESULT_USER_CANCEL:
			break;
		default:
			RALVENIXHelper.ShowAlert(Locale.Get("dialog.title.Purchaseerror"), Locale.Get("dialog.message.Purchaseerror"));
			break;
		}
	}

	public void OnRemoveAdsPurchase()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			RALVENIXAnalyticsHelper.LogEvent("Get IAP Remove Ads", "Source", "End Screen");
			InAppManager.Instance.PurchaseProduct(RALVENIXAdHelper.RemoveAdsIAP, false, delegate(PurchaseResponse r)
			{
				RALVENIXHelper.HideWaitMessage();
				RemoveAdsHandler(r);
			});
		}
		else
		{
			RALVENIXHelper.NoNetwork();
		}
	}

	/// <summary>
	/// Same response handling as the combo purchase, but it only turns ads off.
	/// </summary>
	private void RemoveAdsHandler(PurchaseResponse r)
	{
		switch (r)
		{
		case PurchaseResponse.RESULT_OK:
		case PurchaseResponse.RESULT_ITEM_ALREADY_OWNED:
			PlayerProfile.Instance.ShowAds = 0;
			RALVENIXAdHelper.DestroyAds();
			RALVENIXAnalyticsHelper.LogEvent("Buy IAP Remove Ads", "Current level played", RALVENIXHelper.GetChapterStringGA(GameSettings.Instance.GameType));
			RALVENIXAnalyticsHelper.LogEvent("Buy IAP Remove Ads", "Source", "End Screen");
			RALVENIXAnalyticsHelper.LogEvent("Buy IAP Remove Ads", "Gameplays", RALVENIXHelper.LaunchCount.ToString());
			RALVENIXAnalyticsHelper.LogEvent("Buy IAP Remove Ads", "Session", RALVENIXHelper.SessionCount.ToString());
			PlayerProfile.Instance.Save();
			break;
		case PurchaseResponse.RESULT_USER_CANCEL:
			break;
		default:
			RALVENIXHelper.ShowAlert(Locale.Get("dialog.title.Purchaseerror"), Locale.Get("dialog.message.Purchaseerror"));
			break;
		}
	}

	/// <summary>
	/// Runs the action armed by a pause button. It is not cleared here, so LSFunction and
	/// MenuFunction can still compare against it.
	/// </summary>
	public void OnPopupYes()
	{
		if (popupConfirmAction != null)
		{
			popupConfirmAction();
		}
	}

	public void OnPopupNo()
	{
		popupConfirmAction = null;
	}

	/// <summary>
	/// Sends the player to the menu with the shop flag set, through the loading scene.
	/// </summary>
	public void OnShop()
	{
		RALVENIXHelper.IsDirectShop = true;
		GameSettings.Instance.lastEvent = GameSettings.LastEvent.Menu;
		GameSettings.Instance.loadmenu = true;
		Application.LoadLevel("LoadingScene");
	}

	public void HideShop()
	{
		shop.SetActive(false);
	}

	/// <summary>
	/// Restarts the hide timer on each call, so the message stays 2 s after the latest knockout.
	/// The argument is not read.
	/// </summary>
	public void OpponentKnockedOut(int n)
	{
		lblOpponentEliminated.gameObject.SetActive(true);
		CancelInvoke("HideEliminatedMsg");
		Invoke("HideEliminatedMsg", 2f);
	}

	private void HideEliminatedMsg()
	{
		lblOpponentEliminated.gameObject.SetActive(false);
	}
}
