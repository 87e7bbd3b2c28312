// The three scenes that Unity would load from scene files (BootStrap, MainMenu, Game), composed in code
// from the project's classes and wired as the inspector would wire them. Art is left blank: empty
// objects, tiny placeholder meshes and silent sound clips.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes {

	/// <summary>
	/// Program starts index 0, so BootStrap comes first. Application.LoadLevel, by name or by
	/// number, finds its builder through these entries.
	/// </summary>
	public static void Register () {
		Engine.RegisterScene("BootStrap", 0, BuildBootStrap);
		Engine.RegisterScene("MainMenu", 1, BuildMainMenu);
		Engine.RegisterScene("Game", 2, BuildGame);
	}

	// ---------------------------------------------------------------- scenes

	static void BuildBootStrap () {
		// Prefabs are assets in Unity and outlive the scene; the toast prefab is used in every scene.
		Transform prefabs = PrefabRoot();
		// Only this prefab root is kept across loads. The roots that MainMenu and Game make are
		// not marked this way, so they go with their scene.
		Object.DontDestroyOnLoad(prefabs.gameObject);

		GameObject splash = UI("SplashCanvas", null);
		splash.AddComponent<BootStrapSceneController>();
		// The splash screen is made shown (alpha 1, clickable), so Program.Show prints its title
		// from the first frame.
		CanvasGroup splashGroup = MakeScreen(splash.transform, "Splash", true);
		Label(splashGroup.transform, "SplashTitle", "Tail Gunner");

		new GameObject("AchievementSystem").AddComponent<AchievementSystem>();

		GameObject toasts = UI("AchievementCanvas", null);
		AchievementMessage message = toasts.AddComponent<AchievementMessage>();
		message.messagePrefab = AchievementPanel(prefabs, "AchievementToast");
		// playOnAwake is false, and the engine starts a source on waking only when that flag is
		// set. So the chime stays silent until Play is called, and each Play is recorded under
		// this object's name, AchievementCanvas.
		message.source = Sound(toasts, "AchievementChime", 1.5f, false);
		toasts.AddComponent<DontDestroyGameObject>();
	}

	static void BuildMainMenu () {
		Transform prefabs = PrefabRoot();

		// The menu terrain has one chunk, against two in the game. The quality controller sits on
		// the terrain object itself.
		LPPTerrain terrain = Terrain(prefabs, 1);
		terrain.gameObject.AddComponent<TerrainQualityController>();

		// A plane flies past the camera; its engine is heard once it passes z = -100.
		GameObject plane = Make("FlybyPlane", null, new Vector3(40f, 140f, -400f));
		Wingman leader = plane.AddComponent<Wingman>();
		// Being marked as flight leader makes Program.Show leave this plane out of the wingman
		// lines. No target is set.
		leader.flightLeader = true;
		leader.airSpeed = 75f;
		leader.rollRate = 0.02f;
		leader.turnRate = 1f;
		leader.model = Make("Model", plane.transform, Vector3.zero).transform;
		// Not played on awake, so the engine leaves it silent when the scene wakes.
		Sound(plane, "EngineFlyby", 6f, false);
		plane.AddComponent<PlayAudioOnPosition>().zValueToTrigger = -100f;

		GameObject cam = Make("Main Camera", null, new Vector3(0f, 150f, 0f));
		// Camera.main looks for this tag, so this is the camera whose field of view Program.Show
		// prints.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<MainMenuCamera>().targetTrans = plane.transform;

		GameObject music = new GameObject("Music");
		// Played on awake, so the engine starts it when the scene wakes and records it as Music.
		Sound(music, "MenuMusic", 30f, true);
		music.AddComponent<RandomSeekOnStart>();

		GameObject canvas = UI("Canvas", null);
		MainMenuController menu = canvas.AddComponent<MainMenuController>();
		menu.introTime = 2f;
		menu.fadeInTime = 2f;
		// Loaded by name through the index set in Register.
		menu.gameSceneName = "Game";
		CanvasGroup main = MakeScreen(canvas.transform, "MainScreen", true);
		menu.mainGroup = main;

		// The achievements screen lies over the main screen (a later sibling).
		CanvasGroup achScreen = MakeScreen(canvas.transform, "AchievementsScreen", false);
		// The menu component lives on its own screen object. The Back button below and the main
		// screen's Achievements button call into it.
		AchievementsMenu achievements = achScreen.gameObject.AddComponent<AchievementsMenu>();
		achievements.achievementLayoutGroup = UI("AchievementList", achScreen.transform).AddComponent<VerticalLayoutGroup>();
		achievements.achievementUIPrefab = AchievementPanel(prefabs, "AchievementPanel");
		Transform s = achScreen.transform;
		achievements.highKillsText = Label(s, "HighKills", "0");
		achievements.highWavesText = Label(s, "HighWaves", "0");
		achievements.highAccuracyText = Label(s, "HighAccuracy", "0%");
		achievements.gamesPlayedText = Label(s, "GamesPlayed", "0");
		achievements.killsText = Label(s, "Kills", "0");
		achievements.shotsText = Label(s, "Shots", "0");
		achievements.wavesText = Label(s, "Waves", "0");
		achievements.accuracyText = Label(s, "Accuracy", "0%");
		// The Back button sits inside the achievements screen, so it is reachable only while that
		// screen is shown and interactable.
		MakeButton(s, "Back", "Back", achievements.HideMenu);

		Label(main.transform, "Title", "Tail Gunner");
		MakeButton(main.transform, "Play", "Play", menu.PlayButtonPressed);
		MakeButton(main.transform, "Achievements", "Achievements", achievements.ShowMenu);
		// Made without a listener, because the QuitButton it calls must first be added to the
		// button's own object.
		Button quit = MakeButton(main.transform, "Quit", "Quit", null);
		quit.onClick.AddListener(quit.gameObject.AddComponent<QuitButton>().QuitGameOnPress);

		GameObject sensitivity = UI("Sensitivity", main.transform);
		Slider slider = sensitivity.AddComponent<Slider>();
		slider.minValue = 1f;
		slider.maxValue = 100f;
		// Added as a void persistent listener, so SetSensitivity runs on every slider change but
		// gets no value from the event. The range is 1 to 100.
		UnityEventTools.AddVoidPersistentListener(slider.onValueChanged, sensitivity.AddComponent<SensitivitySlider>().SetSensitivity);
		Label(sensitivity.transform, "Label", "Mouse Sensitivity");

		GameObject quality = UI("Quality", main.transform);
		string[] levels = { "Fast", "Good", "Fantastic" };
		int[] details = { 20, 35, 50 };
		for (int i = 0; i < levels.Length; i++) {
			// Each toggle is its own object under Quality, so Program's toggle command, which
			// switches off every other toggle under the parent, makes these three act as one
			// group.
			GameObject go = UI(levels[i], quality.transform);
			Toggle toggle = go.AddComponent<Toggle>();
			QualityToggle q = go.AddComponent<QualityToggle>();
			q.levelName = levels[i];
			q.terrainDetail = details[i];
			// Unlike the slider's listener, this one passes the toggle's bool to ChangeQuality.
			// Detail levels pair with names by index: Fast 20, Good 35, Fantastic 50.
			toggle.onValueChanged.AddListener(q.ChangeQuality);
			Label(go.transform, "Label", levels[i]);
		}
	}

	static void BuildGame () {
		Transform prefabs = PrefabRoot();
		int playerLayer = LayerMask.NameToLayer("Player");
		int friendlyLayer = LayerMask.NameToLayer("Friendly");

		// Two chunks here, against one in the main menu.
		Terrain(prefabs, 2);

		CloudScatter clouds = new GameObject("Clouds").AddComponent<CloudScatter>();
		// Both cloud prefabs share the same box shape, stretched to different sizes.
		clouds.cloudPrefabs = new Transform[] {
			Cloud(prefabs, "CloudA", new Vector3(80f, 20f, 50f)),
			Cloud(prefabs, "CloudB", new Vector3(50f, 15f, 35f))
		};
		clouds.areaWidth = 2000f;
		clouds.minHeight = 250f;
		clouds.maxHeight = 350f;
		clouds.numToSpawn = 40;

		// Made before the planes, so the pool is filled (Start) before anyone can fire.
		GameObject bullet = Make("Bullet", prefabs, Vector3.zero);
		// The body is not kinematic and has no gravity, and its collider is a 0.5 trigger sphere,
		// so a bullet reports overlaps through trigger messages instead of bouncing off what it
		// meets.
		bullet.layer = LayerMask.NameToLayer("Bullet");
		Bullet b = bullet.AddComponent<Bullet>();
		b.speed = 400f;
		b.lifeTime = 2.5f;
		bullet.AddComponent<Rigidbody>().useGravity = false;
		SphereCollider bulletSphere = bullet.AddComponent<SphereCollider>();
		bulletSphere.isTrigger = true;
		bulletSphere.radius = 0.5f;
		BulletPool pool = new GameObject("BulletPool").AddComponent<BulletPool>();
		pool.bulletPrefab = bullet;
		pool.numToSpawn = 150;

		// The player's plane, with the tail gunner: Gun (Aim, Shoot) > HeadLean > CameraShake > camera (Zoom).
		GameObject player = Make("Player", null, new Vector3(0f, 150f, 0f));
		player.tag = "Player";
		player.layer = playerLayer;
		Body(player, 5f);
		FlightController flight = player.AddComponent<FlightController>();
		flight.airSpeed = 75f;
		flight.turnRate = 45f;
		flight.rollRate = 1f;
		flight.maxBank = 45f;
		flight.boundarySize = 900f;
		flight.modelTrans = Make("Model", player.transform, Vector3.zero).transform;
		HitBox playerHit = player.AddComponent<HitBox>();
		// Twenty hits kill the player, against ten for a wingman and one for an enemy.
		playerHit.numHitsToKill = 20;

		GameObject gun = Make("Gun", player.transform, new Vector3(0f, 1.5f, -3f));
		// Turned 180 degrees about y, so the gun and everything under it face the plane's rear.
		gun.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		gun.AddComponent<Aim>();
		HeadLean lean = Make("HeadLean", gun.transform, Vector3.zero).AddComponent<HeadLean>();
		lean.maxLean = 10f;
		CameraShake shake = Make("CameraShake", lean.transform, Vector3.zero).AddComponent<CameraShake>();
		shake.amplitude = 0.05f;
		shake.interval = 0.05f;
		// Half a unit up and 1.5 behind the shake pivot. The zoomed position keeps the height and
		// drops the 1.5 offset, which brings the camera forward.
		GameObject cam = Make("Main Camera", shake.transform, new Vector3(0f, 0.5f, -1.5f));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Zoom zoom = cam.AddComponent<Zoom>();
		zoom.zoomedFOV = 25f;
		zoom.zoomedPosition = new Vector3(0f, 0.5f, 0f);
		zoom.transitionTime = 0.25f;
		Shoot shoot = gun.AddComponent<Shoot>();
		shoot.timeBetweenShots = 0.1f;
		// 12 units along the gun's forward axis, which the 180-degree turn points to the plane's
		// rear.
		shoot.bulletSpawnPoint = Make("BulletSpawnPoint", gun.transform, new Vector3(0f, 0f, 12f)).transform;
		shoot.flightCont = flight;
		// Sound returns the new AudioSource, and its Play becomes the shot listener, so each shot
		// is recorded as Gun.
		shoot.onShoot.AddListener(Sound(gun, "Gunfire", 0.2f, false).Play);

		// With no parent these are world positions: 40 to either side of the player and 30 behind
		// it, at its altitude. The player's transform becomes each wingman's target.
		GameObject wingLeft = MakeWingman("WingmanLeft", player.transform, new Vector3(-40f, 150f, -30f));
		GameObject wingRight = MakeWingman("WingmanRight", player.transform, new Vector3(40f, 150f, -30f));

		// The enemy prefab: a crash tips it into a dive, rolling, and tears off a wing.
		GameObject enemy = Make("Enemy", prefabs, Vector3.zero);
		enemy.layer = LayerMask.NameToLayer("Enemy");
		Body(enemy, 5f);
		Enemy e = enemy.AddComponent<Enemy>();
		e.airSpeed = 120f;
		e.rollRate = 0.02f;
		e.turnRate = 60f;
		e.shootInterval = 0.15f;
		e.breakOffDistance = 50f;
		e.maxShootDistance = 300f;
		e.model = Make("Model", enemy.transform, Vector3.zero).transform;
		e.bulletSpawn1 = Make("GunLeft", enemy.transform, new Vector3(-2.5f, 0f, 8f)).transform;
		e.bulletSpawn2 = Make("GunRight", enemy.transform, new Vector3(2.5f, 0f, 8f)).transform;
		// A mask holding only the enemy's own layer bit: for layer n its value is 1 << n.
		e.dontFireAt = 1 << enemy.layer;
		e.onShoot.AddListener(Sound(enemy, "EnemyGunfire", 0.2f, false).Play);
		// A child of the model, 4 units to its left, with a kinematic body so physics leaves it in
		// place.
		GameObject wing = Make("Wing", e.model, new Vector3(-4f, 0f, 0f));
		wing.AddComponent<Rigidbody>().isKinematic = true;
		DetachSurface detach = wing.AddComponent<DetachSurface>();
		CrashAnimation crash = enemy.AddComponent<CrashAnimation>();
		crash.airSpeed = 100f;
		HitBox enemyHit = enemy.AddComponent<HitBox>();
		// A single hit is fatal. That hit calls Crash, BeginCrashing and Detach. BeginCrashing
		// gets the fixed argument 30, stored in the persistent listener rather than taken from the
		// event.
		enemyHit.numHitsToKill = 1;
		enemyHit.onFatalHit.AddListener(e.Crash);
		UnityEventTools.AddFloatPersistentListener(enemyHit.onFatalHit, crash.BeginCrashing, 30f);
		enemyHit.onFatalHit.AddListener(detach.Detach);

		EnemySpawner spawner = new GameObject("EnemySpawner").AddComponent<EnemySpawner>();
		spawner.friendlies = new GameObject[] { player, wingLeft, wingRight };
		spawner.enemyPrefab = enemy;
		spawner.numGroupsToSpawn = 2;
		spawner.multipleWaves = true;
		spawner.timeBetweenWaves = 10f;
		spawner.minSpawnAltitude = 100f;
		spawner.maxSpawnAltitude = 200f;

		// Limits of plus or minus 1000 on x and z, which matches the terrain's size of 2000.
		BoundaryEnforcer boundary = new GameObject("BoundaryEnforcer").AddComponent<BoundaryEnforcer>();
		boundary.minX = -1000f;
		boundary.maxX = 1000f;
		boundary.minZ = -1000f;
		boundary.maxZ = 1000f;

		// HUD and in-game menus on one canvas; later screens lie over earlier ones.
		GameObject canvas = UI("Canvas", null);
		InGameMenuController menu = canvas.AddComponent<InGameMenuController>();
		menu.gameOverMenuDelay = 2f;
		menu.gameOverMenuFadeTime = 1.5f;
		GameObject hud = UI("HUD", canvas.transform);
		// The radar object has no Image of its own. Program.Show lists only its active children as
		// blips.
		RadarBlipController radar = UI("Radar", hud.transform).AddComponent<RadarBlipController>();
		// Made under the inactive prefab root, so this red blip template never wakes or shows.
		GameObject blip = UI("Blip", prefabs);
		blip.AddComponent<Image>().color = Color.red;
		radar.blipPrefab = blip;
		radar.offset = new Vector3(0f, 20f, 0f);
		radar.numToSpawn = 50;
		GameObject health = UI("Health", hud.transform);
		// Program.Show reads the health color from an Image on the same object as LerpColor.
		health.AddComponent<Image>();
		LerpColor lerp = health.AddComponent<LerpColor>();
		// Colors run from red at 0, through orange-yellow at 0.5, to green at 1.
		lerp.gradient = MakeGradient(Color.red, new Color(1f, 0.8f, 0f), Color.green);

		// Three hidden screens follow HUD in this order, so for Program.Reachable GameOverMenu
		// lies over PauseMenu, and both lie over Blackout and HUD. Blackout is a black Image that
		// starts at alpha 0.
		menu.blackout = MakeScreen(canvas.transform, "Blackout", false);
		menu.blackout.gameObject.AddComponent<Image>().color = Color.black;
		CanvasGroup pause = MakeScreen(canvas.transform, "PauseMenu", false);
		menu.inGameMenu = pause;
		Label(pause.transform, "Title", "Paused");
		MakeButton(pause.transform, "Resume", "Resume", menu.BackToGame);
		MakeButton(pause.transform, "Restart", "Restart", menu.Restart);
		MakeButton(pause.transform, "MainMenu", "Main Menu", menu.MainMenu);
		CanvasGroup over = MakeScreen(canvas.transform, "GameOverMenu", false);
		menu.gameOverMenu = over;
		Label(over.transform, "Title", "Game Over");
		// Starts empty. While GameOverMenu is hidden, its alpha of 0 keeps this text out of Show.
		menu.scoreText = Label(over.transform, "Score", "");
		MakeButton(over.transform, "Restart", "Restart", menu.Restart);
		MakeButton(over.transform, "MainMenu", "Main Menu", menu.MainMenu);

		// Wired once both the health gradient and the menu exist. Each non-fatal hit calls
		// UpdateColor, and the fatal one calls ShowGameOverMenu.
		playerHit.onNonFatalHit.AddListener(lerp.UpdateColor);
		playerHit.onFatalHit.AddListener(menu.ShowGameOverMenu);
	}

	// ---------------------------------------------------------------- parts

	static GameObject MakeWingman (string name, Transform leader, Vector3 position) {
		// Builds a friendly plane whose Wingman target is leader, with a rear turret, and returns
		// its root. The spawner gets the result as one of its friendlies.
		GameObject go = Make(name, null, position);
		go.tag = "Friendly";
		go.layer = LayerMask.NameToLayer("Friendly");
		Body(go, 5f);
		Wingman w = go.AddComponent<Wingman>();
		w.airSpeed = 75f;
		w.rollRate = 0.02f;
		w.turnRate = 60f;
		w.target = leader;
		w.model = Make("Model", go.transform, Vector3.zero).transform;

		GameObject turret = Make("Turret", go.transform, new Vector3(0f, 1.5f, -4f));
		turret.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		// AITurret sits on the plane root and aims through the turret transform given as gun.
		AITurret ai = go.AddComponent<AITurret>();
		ai.gun = turret.transform;
		ai.bulletSpawnPoint = Make("BulletSpawnPoint", turret.transform, new Vector3(0f, 0f, 8f)).transform;
		// The Player and Friendly layer bits OR-ed into one mask.
		ai.dontShootAt = (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Friendly"));
		ai.maxShootDistance = 300f;
		ai.timeBetweenShots = 0.2f;
		ai.onShoot.AddListener(Sound(turret, "TurretFire", 0.2f, false).Play);

		// Shot down: it stops flying in formation and shooting, and goes into a dive.
		CrashAnimation crash = go.AddComponent<CrashAnimation>();
		crash.airSpeed = 75f;
		HitBox hit = go.AddComponent<HitBox>();
		hit.numHitsToKill = 10;
		// On the fatal hit, StopAllCoroutines halts the coroutines that the Wingman and the
		// AITurret each started.
		hit.onFatalHit.AddListener(w.StopAllCoroutines);
		hit.onFatalHit.AddListener(ai.StopAllCoroutines);
		// Here BeginCrashing gets the fixed argument -20, against 30 for enemies.
		UnityEventTools.AddFloatPersistentListener(hit.onFatalHit, crash.BeginCrashing, -20f);
		return go;
	}

	/// <summary>
	/// Builds the terrain object with its height map. The water and tree templates go under
	/// prefabs, where they stay inactive. chunks is the only setting that differs between scenes.
	/// </summary>
	static LPPTerrain Terrain (Transform prefabs, int chunks) {
		GameObject go = new GameObject("Terrain");
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<MeshCollider>();
		HeightMap map = go.AddComponent<HeightMap>();
		map.generateOnAwake = true;
		map.seed = 1944;
		map.mapWidth = 129;
		map.height = 0.7f;
		map.prominence = 0.1f;
		map.smoothing = 0.5f;
		map.erosion = 1f;

		Water water = MeshObject("Water", prefabs, null).AddComponent<Water>();
		water.waveScale = new Vector3(40f, 2f, 40f);
		water.scrollVector = new Vector2(0.05f, 0.05f);
		// A square pyramid of height 1 on a unit base: four base corners and an apex, with 4 side
		// triangles and 2 for the base (18 indices).
		GameObject tree = MeshObject("Tree", prefabs, MakeMesh("Tree",
			new Vector3[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, 0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0f, 1f, 0f) },
			new int[] { 0, 4, 1, 1, 4, 2, 2, 4, 3, 3, 4, 0, 0, 1, 2, 0, 2, 3 }));

		LPPTerrain terrain = go.AddComponent<LPPTerrain>();
		terrain.generateOnStart = true;
		terrain.heightMap = map;
		// A rect from 0 to 1 on both axes, handed to the terrain as the part of the height map to
		// use.
		terrain.heightMapRect = new Rect(0f, 0f, 1f, 1f);
		terrain.size = 2000f;
		terrain.chunks = chunks;
		terrain.groundScatter = true;
		terrain.scatterSeed = 7;
		ScatterObject trees = new ScatterObject();
		trees.scatterObjectPrefab = tree.transform;
		trees.angleCutoff = 0.85f;
		trees.density = 0.1f;
		trees.minAltitudeCutoff = 0.2f;
		trees.maxAltitudeCutoff = 0.5f;
		trees.minScale = new Vector3(4f, 6f, 4f);
		trees.maxScale = new Vector3(7f, 12f, 7f);
		trees.scaleUniformlyXZ = true;
		trees.randomYRotation = true;
		terrain.scatterObjects = new ScatterObject[] { trees };

		LPPTerrainAttributes a = new LPPTerrainAttributes();
		a.irregularity = 0.3f;
		a.amplitude = 120f;
		a.colorGradient = MakeGradient(new Color(0.76f, 0.7f, 0.5f), new Color(0.3f, 0.55f, 0.2f), new Color(0.9f, 0.9f, 0.9f));
		a.randomColorOffset = 0.02f;
		a.cliffColor = new Color(0.45f, 0.4f, 0.35f);
		a.cliffAngleCutoff = 0.95f;
		a.seaLevel = 0.15f;
		a.waterPrefab = water.transform;
		a.generateWater = true;
		a.waterColor = new Color(0.1f, 0.3f, 0.6f, 0.8f);
		terrain.attributes = a;
		return terrain;
	}

	static Transform Cloud (Transform prefabs, string name, Vector3 scale) {
		// A unit cube centred on its origin (8 corners, 12 triangles), scaled per cloud, for
		// example to 80 by 20 by 50 for CloudA.
		GameObject cloud = MeshObject(name, prefabs, MakeMesh("Cloud",
			new Vector3[] {
				new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f),
				new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f)
			},
			new int[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 }));
		cloud.transform.localScale = scale;
		return cloud.transform;
	}

	/// <summary>
	/// One template shape serves both the toast and the rows of the achievements list. It returns
	/// the RectTransform, because both prefab fields take that type.
	/// </summary>
	static RectTransform AchievementPanel (Transform prefabs, string name) {
		GameObject go = UI(name, prefabs);
		go.AddComponent<CanvasGroup>();
		AchievementUIPanel panel = go.AddComponent<AchievementUIPanel>();
		panel.nameText = Label(go.transform, "Name", "");
		panel.descriptionText = Label(go.transform, "Description", "");
		return go.GetComponent<RectTransform>();
	}

	// ---------------------------------------------------------------- helpers

	static Transform PrefabRoot () {
		// Inactive, so the engine's LoadScene wakes nothing under it. A clone of a child gets no
		// parent and keeps the child's own active flag, so the clone does wake.
		GameObject root = new GameObject("Prefabs");
		root.SetActive(false);
		return root.transform;
	}

	static GameObject Make (string name, Transform parent, Vector3 localPosition) {
		GameObject go = new GameObject(name);
		Place(go, parent, localPosition);
		return go;
	}

	static GameObject UI (string name, Transform parent) {
		// Given a RectTransform at creation, in place of a plain Transform.
		GameObject go = new GameObject(name, typeof(RectTransform));
		Place(go, parent, Vector3.zero);
		return go;
	}

	/// <summary>
	/// Local rotation and scale are reset too. With no parent, the local position is the world
	/// position.
	/// </summary>
	static void Place (GameObject go, Transform parent, Vector3 localPosition) {
		if (parent != null)
			go.transform.SetParent(parent);
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	static GameObject MeshObject (string name, Transform parent, Mesh mesh) {
		GameObject go = Make(name, parent, Vector3.zero);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static Mesh MakeMesh (string name, Vector3[] vertices, int[] triangles) {
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		// Normals and bounds are recomputed after the triangles are set, since both derive from
		// them.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	// A plane's body: a kinematic rigidbody and a trigger sphere, so bullets and other planes touch it.
	static void Body (GameObject go, float radius) {
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = radius;
	}

	static AudioSource Sound (GameObject go, string clipName, float seconds, bool playOnAwake) {
		AudioSource source = go.AddComponent<AudioSource>();
		// Mono at 44100 Hz: 0.2 s gives 8820 samples, and the clip's length reads back as 0.2. No
		// sample data is written, so the clip is silent.
		source.clip = AudioClip.Create(clipName, (int)(seconds * 44100), 1, 44100, false);
		source.playOnAwake = playOnAwake;
		return source;
	}

	static Gradient MakeGradient (Color low, Color mid, Color high) {
		Gradient g = new Gradient();
		g.SetKeys(
			new GradientColorKey[] { new GradientColorKey(low, 0f), new GradientColorKey(mid, 0.5f), new GradientColorKey(high, 1f) },
			new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
		return g;
	}

	/// <summary>
	/// A hidden screen gets alpha 0, no interaction and no raycast blocking together. So
	/// Program.Show skips its text, and Program.Reachable neither clicks its buttons nor lets it
	/// cover earlier screens.
	/// </summary>
	static CanvasGroup MakeScreen (Transform parent, string name, bool shown) {
		CanvasGroup group = UI(name, parent).AddComponent<CanvasGroup>();
		if (!shown) {
			group.alpha = 0f;
			group.interactable = false;
			group.blocksRaycasts = false;
		}
		return group;
	}

	static Text Label (Transform parent, string name, string text) {
		Text label = UI(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Each button gets an Image, the Button and a Label child holding the caption. onClick may be
	/// null when the listener can only be added afterwards, as for Quit.
	/// </summary>
	static Button MakeButton (Transform parent, string name, string caption, UnityAction onClick) {
		GameObject go = UI(name, parent);
		go.AddComponent<Image>();
		Button button = go.AddComponent<Button>();
		if (onClick != null)
			button.onClick.AddListener(onClick);
		Label(go.transform, "Label", caption);
		return button;
	}
}
