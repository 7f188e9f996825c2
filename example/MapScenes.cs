/*
 * Registers four map scene names that all build the same scene, plus asset factories for the Gate
 * and Collectible triggers. MapScene adds the camera, event system and sound objects, and a
 * SceneMgr whose prefab is the reference terrain, then builds the HUD. ReferenceTerrain makes a
 * flat terrain and, through Mode, a child hierarchy per game mode holding spawn points,
 * checkpoints and an optional spline. Hud wires the GameLogic canvas, its result rows and the
 * InputManager's control schemes.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	// The flat 500 m reference terrain every map is built on (the play area wraps around at its
	// edges): each mode's checkpoints, gates and pickups lie along +z and span the map's width, so
	// driving ahead passes them all. Spawn points stand in a column, the last (the player's) in front.
	const float Size = 500f, Lane = 250f;

	static partial void RegisterMaps()
	{
		foreach (string map in new[] { "GreenFields", "Hawaii", "SandDunes", "RedRock3" })
			Engine.Scenes[map] = MapScene;
		// Each call makes a fresh trigger 500 wide, 8 high and 4 deep, centred half its height up
		// so the box rests on the object's origin.
		Resources.Assets["Gate"] = () => Engine.Asset(Trigger<Gate>("Gate", null, new Vector3(Size, 8f, 4f))).gameObject;
		Resources.Assets["Collectible"] = () =>
		{
			// A collectible box spans the full width, 4 high and 6 deep, and has an empty Token
			// child.
			Collectible item = Trigger<Collectible>("Collectible", null, new Vector3(Size, 4f, 6f));
			item.token = new GameObject("Token");
			item.token.transform.SetParent(item.transform, false);
			return Engine.Asset(item).gameObject;
		};
	}

	static void MapScene()
	{
		// The object initializer sets the tag after construction. "MainCamera" is a built-in Unity
		// tag, while "world_arrow" below must be defined in the project's tag list.
		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(Bloom), typeof(FMODUnity.StudioListener)) { tag = "MainCamera" };
		foreach (string effect in new[] { "Rain", "Rain_coll", "Camera_Effects" })
			Child(cam, effect);
		new GameObject("EventSystem", typeof(EventSystem));
		new GameObject("world_arrow") { tag = "world_arrow" };
		SoundManager sound = new GameObject("soundmanager").AddComponent<SoundManager>();
		sound.musicPool = new[] { "event:/Music/Race" };
		AmbientSondEmitter ambience = sound.gameObject.AddComponent<AmbientSondEmitter>();
		ambience.FMOD_event = "event:/Ambience/Wind";
		ambience.FMOD_event_parameter = "Intensity";
		SceneMgr mgr = new GameObject("SceneMgr").AddComponent<SceneMgr>();
		mgr.prefab = ReferenceTerrain();
		Hud();
	}

	static GameObject ReferenceTerrain()
	{
		// heightmapResolution is set before size because changing the resolution afterwards
		// rescales TerrainData.size.
		TerrainData data = new TerrainData { heightmapResolution = 65 };
		data.size = new Vector3(Size, 10f, Size);
		float[,] heights = new float[65, 65];
		for (int y = 0; y < 65; y++)
			for (int x = 0; x < 65; x++)
				heights[y, x] = 0.1f;
		data.SetHeights(0, 0, heights);
		GameObject terrain = Terrain.CreateTerrainGameObject(data);
		// Race and ABRace each get tracks "0" and "1" with identical layouts. The Race checkpoints
		// run in the order 260, 420, 110. From the spawns at z 170 to 200, a car passes 260 and
		// 420, wraps past the far edge and reaches 110.
		foreach (string track in new[] { "0", "1" })
		{
			Mode(terrain, "Race/" + track, new[] { 260f, 420f, 110f }, 60f, 470f, true);
			Mode(terrain, "ABRace/" + track, new[] { 220f, 280f, 340f }, 190f, 350f);
		}
		// Stops run 10, 26, 42 and on up to 10 + 16 × 29 = 474. The equal spline bounds of 0 mean
		// these three modes get no spline.
		float[] stops = new float[30];
		for (int k = 0; k < stops.Length; k++)
			stops[k] = 10f + 16f * k;
		Mode(terrain, "Jam", stops, 0f, 0f);
		Mode(terrain, "Collector", stops, 0f, 0f);
		Mode(terrain, "Freeride", stops, 0f, 0f);
		return terrain;
	}

	/// <summary>A mode's children: a spawn column, checkpoints at the given z along the lane, objects and (for tracks) the spline, up the lane
	/// and, for a circuit, back down beside it as a closed loop.</summary>
	static void Mode(GameObject terrain, string path, float[] stops, float splineFrom, float splineTo, bool loop = false)
	{
		GameObject mode = terrain;
		foreach (string part in path.Split('/'))
			mode = mode.transform.Find(part) ? mode.transform.Find(part).gameObject : Child(mode, part);
		GameObject spawns = Child(Child(mode, "SpawnPoints"), "0");
		for (int i = 0; i < 6; i++)
			Child(spawns, i.ToString()).transform.position = new Vector3(Lane, 1f, 170f + 6f * i);
		GameObject checkpoints = Child(mode, "Checkpoints");
		for (int k = 0; k < stops.Length; k++)
			Trigger<CheckPoint>(k.ToString(), checkpoints, new Vector3(Size, 8f, 4f)).transform.position = new Vector3(Lane - 1f + 0.1f * k, 1f, stops[k]);
		Child(mode, "Objects");
		if (splineTo > splineFrom)
		{
			GameObject spline = Child(mode, "Spline");
			spline.AddComponent<CurvySpline>().Closed = loop;
			// A closed loop gets ten points and an open track five. Points 0 to 4 go up at x 250
			// with z at lerp(from, to, k/4); points 5 to 9 come back down at x 350 with (9-k)/4.
			// Race gives 60, 162.5, 265, 367.5, 470 going up and 470 back to 60 coming down;
			// ABRace gives 190, 230, 270, 310, 350.
			for (int k = 0; k <= (loop ? 9 : 4); k++)
				Child(spline, k.ToString()).transform.position = new Vector3(k < 5 ? Lane : Lane + 100f, 1f, Mathf.Lerp(splineFrom, splineTo, k < 5 ? k / 4f : (9 - k) / 4f));
		}
	}

	static T Trigger<T>(string name, GameObject parent, Vector3 size) where T : Component
	{
		// A null parent makes a root object. Either way, the box is a trigger with its bottom face
		// on the object's origin.
		GameObject go = parent == null ? new GameObject(name) : Child(parent, name);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.center = new Vector3(0f, size.y * 0.5f, 0f);
		box.isTrigger = true;
		return go.AddComponent<T>();
	}

	static GameObject Child(GameObject parent, string name, params System.Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Ui<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name, typeof(RectTransform)).AddComponent<T>();
	}

	static void Hud()
	{
		GameObject hud = new GameObject("GameLogic", typeof(RectTransform), typeof(Canvas));
		GameLogic logic = hud.AddComponent<GameLogic>();
		logic.GUISounds = hud.AddComponent<MenuSound>();
		logic.Voices = hud.AddComponent<VoiceEmitter>();
		logic.playerSpeed = Ui<Text>(Ui<Image>(hud, "SpeedPanel").gameObject, "Speed");
		// Speed2 goes under Speed's parent, so both speed texts share SpeedPanel.
		logic.playerSpeed2 = Ui<Text>(logic.playerSpeed.transform.parent.gameObject, "Speed2");
		logic.playerPosiText = Ui<Text>(Ui<Image>(hud, "PositionPanel").gameObject, "Position");
		logic.TopInfoLabel = Ui<Text>(Ui<Image>(hud, "TopInfo").gameObject, "TopInfoLabel");
		logic.CountDownPanel = Ui<Image>(hud, "CountDownPanel");
		logic.CountDownPanel.gameObject.AddComponent<Animator>();
		logic.CountDownLabel = Ui<Text>(logic.CountDownPanel.gameObject, "CountDownLabel");
		logic.CountDownLabel.gameObject.AddComponent<Animator>();
		logic.PreResultsPanel = Ui<Image>(hud, "PreResultsPanel");
		logic.PreResultsPanelStateLabel = Ui<Text>(Ui<Image>(logic.PreResultsPanel.gameObject, "State").gameObject, "StateLabel");
		logic.stLabel = Ui<Text>(logic.PreResultsPanel.gameObject, "st");
		logic.placeLabel = Ui<Text>(logic.PreResultsPanel.gameObject, "place");
		logic.RewardPanel = Ui<Image>(hud, "RewardPanel");
		logic.RewardText = Ui<Text>(logic.RewardPanel.gameObject, "RewardText");
		logic.RewardText2 = Ui<Text>(logic.RewardPanel.gameObject, "RewardText2");
		logic.ResultsPanel = Ui<Image>(hud, "ResultsPanel");
		GameObject results = Child(logic.ResultsPanel.gameObject, "Results", typeof(RectTransform));
		logic.ResultsPosition = Ui<Text>(results, "ResultsPosition");
		logic.ResultsPosition2 = Ui<Text>(results, "ResultsPosition2");
		logic.ResultsPosition3 = Ui<Text>(results, "ResultsPosition3");
		logic.ResultsPosition4 = Ui<Text>(results, "ResultsPosition4");
		logic.ResultsScoreLabel = Ui<Text>(results, "ScoreLabel");
		logic.ResultTitle = Ui<Text>(results, "Title");
		logic.ResultLabel = Ui<Text>(results, "Label");
		logic.ResultsCareerRewardText = Ui<Text>(results, "Reward");
		logic.resultsPositionLabels = new ResultsPositionLabel[6];
		logic.positionLabels = new PositionLabel[6];
		// Results row i and HUD label i are built together, so resultsPositionLabels and
		// positionLabels each hold six entries, indexed 0 to 5.
		for (int i = 0; i < 6; i++)
		{
			ResultsPositionLabel row = Ui<ResultsPositionLabel>(results, "Row" + i);
			row.gameObject.AddComponent<Image>();
			row.PositionLabel = Ui<Text>(row.gameObject, "Place");
			row.nameLabel = Ui<Text>(row.gameObject, "Name");
			row.scoreLabel = Ui<Text>(row.gameObject, "Score");
			row.carLabel = Ui<Text>(row.gameObject, "Car");
			row.stars = new[] { Ui<Image>(row.gameObject, "Star1"), Ui<Image>(row.gameObject, "Star2"), Ui<Image>(row.gameObject, "Star3") };
			logic.resultsPositionLabels[i] = row;
			PositionLabel label = Ui<PositionLabel>(hud, "Pos" + i);
			label.nameLabel = Ui<Text>(label.gameObject, "Name");
			label.scoreLabel = Ui<Text>(label.gameObject, "Score");
			logic.positionLabels[i] = label;
		}
		logic.ResultsStars = new[] { Ui<Image>(results, "Star1"), Ui<Image>(results, "Star2"), Ui<Image>(results, "Star3") };
		logic.ResultsPanel.gameObject.SetActive(false);
		// YoYoPanel hangs under a LevelEnd object that carries YoyoCaching, and it starts hidden.
		logic.YoYoPanel = Child(Ui<YoyoCaching>(hud, "LevelEnd").gameObject, "YoYoPanel", typeof(RectTransform));
		logic.YoYoPanel.SetActive(false);
		logic.GUIArrowTarget = Child(hud, "GUIArrowTarget", typeof(SpriteRenderer));
		logic.WrongCheckpoint = Ui<Image>(hud, "WrongCheckpoint");
		Ui<Text>(logic.WrongCheckpoint.gameObject, "ig.wrongcheckpoint");
		logic.IngameMessage = Ui<Image>(hud, "IngameMessage");
		logic.IngameMessageText = Ui<Text>(logic.IngameMessage.gameObject, "Label");
		logic.lblOpponentEliminated = Ui<Text>(hud, "ig.opponenteliminated");
		logic.lblOpponentEliminated.gameObject.SetActive(false);
		PausePanel pause = Ui<PausePanel>(hud, "PausePanel");
		logic.PausePanel = pause.gameObject.AddComponent<Image>();
		pause.sfxSlider = Ui<Slider>(pause.gameObject, "SFX");
		pause.MusicSlider = Ui<Slider>(pause.gameObject, "Music");
		pause.steeringBrake = Ui<Slider>(pause.gameObject, "BrakeAssist");
		pause.sfxSlider.onValueChanged.AddListener(v => pause.OnSoundVolume(true));
		pause.MusicSlider.onValueChanged.AddListener(v => pause.OnMusicVolume(true));
		pause.steeringBrake.onValueChanged.AddListener(v => pause.OnBrakeAssist(true));
		Ui<Text>(pause.gameObject, "ig.pause.title");
		pause.gameObject.SetActive(false);
		// Child returns the innermost Camera object, so transform.root climbs back to StartCamera,
		// and that root object is what becomes the asset.
		GameObject start = Child(Child(new GameObject("StartCamera", typeof(Animator)), "CamRotCenter"), "Camera").transform.root.gameObject;
		logic.StartCamera = Engine.Asset(start);
		logic.navMeshAgentPrefab = Engine.Asset(new GameObject("NavMeshAgent", typeof(NavMeshAgent)));
		InputManager input = new GameObject("InputManager").AddComponent<InputManager>();
		input.InputHolder = Child(input.gameObject, "InputHolder");
		input.WideScreen = Child(input.InputHolder, "WideScreen");
		foreach (string control in new[] { "ManualTouch", "AutoTouch", "ManualAccelero", "AutoAccelero", "ManualWheel", "AutoWheel" })
		{
			GameObject scheme = Child(input.WideScreen, control);
			// Only the two schemes whose names end in "Wheel" get children: Wheel and
			// Wheel_Flipped, each with a Steering component. The other four schemes stay empty.
			foreach (string wheel in control.EndsWith("Wheel") ? new[] { "Wheel", "Wheel_Flipped" } : new string[0])
				Child(scheme, wheel, typeof(RectTransform)).AddComponent<Steering>();
		}
	}
}
