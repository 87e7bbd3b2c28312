// Flying, gunner, shooting, waves, enemy AI, damage, wingmen, radar, wrap, game over and achievements
// (J8-J16, J18, J19) in the example's Game scene, then the rules they rest on.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every fact gets a fresh run from the base constructor, reaches the Game scene through StartGame,
/// then poses planes by setting transforms directly and advances time with wait commands before it
/// asserts.
/// </summary>
public class CombatTests : GameTest {
	/// <summary>
	/// Counts turret onShoot events; the listeners added in J14 and the turret test increment it,
	/// and ShotsAt zeroes it before each probe.
	/// </summary>
	int shots;

	/// <summary>
	/// Found again on every use, so after a restart it gives the new player rather than the
	/// destroyed one.
	/// </summary>
	static Transform Player { get { return Find<FlightController>().transform; } }

	/// <summary>
	/// Builds a fresh snapshot on each call, so indices shift once a plane dies; tests that need to
	/// name the same planes later keep one list and index into it.
	/// </summary>
	static List<Enemy> Live () {
		return new List<Enemy>(Object.FindObjectsOfType<Enemy>()).FindAll(e => !e.isDead);
	}

	// Untracked pooled bullets (as enemies and turrets fire) from 20 units ahead of each plane at it.
	static void Hit (int bullets, params Component[] planes) {
		// Each bullet starts 20 units along the plane's forward and flies back along -forward, so
		// it meets the plane head on.
		foreach (Component plane in planes)
			for (int i = 0; i < bullets; i++)
				BulletPool.FireBullet(plane.transform.position + plane.transform.forward * 20f, -plane.transform.forward, Vector3.zero, false);
		// The 0.1 s wait lets the bullets cover those 20 units and register their hits before the
		// caller asserts.
		Run("wait 0.1");
	}

	// On the tail gun's line of fire, some units past the bullet spawn point, flying as the player.
	static void InLine (Component plane, float distance) {
		Shoot gun = Find<Shoot>();
		// Placed along the gun's forward from the spawn point, so a bullet from the gun at its
		// rest aim meets the plane about distance units out.
		plane.transform.position = gun.bulletSpawnPoint.position + gun.transform.forward * distance;
		plane.transform.rotation = Player.rotation;
	}

	/// <summary>
	/// Returns the position so that a call can sit inside a Fire argument, as in the shot
	/// achievement test, which aims a bullet a few units behind the plane it has just staged.
	/// </summary>
	static Vector3 Stage (Component plane, Vector3 at, Vector3 heading) {
		plane.transform.position = at;
		plane.transform.rotation = Quaternion.LookRotation(heading);
		return at;
	}

	// Stops the wingmen's turrets, as the scene does when a wingman goes down, for duels staged near them.
	static void HoldTurrets () {
		// Without this, turret bullets would add kills and bullet reports to the counts that these
		// tests assert.
		foreach (AITurret turret in Object.FindObjectsOfType<AITurret>())
			turret.StopAllCoroutines();
	}

	/// <summary>
	/// Maps Unity's 0..360 Euler angles to -180..180; for example, 350 becomes -10, so small tilts
	/// either way can be checked against symmetric ranges.
	/// </summary>
	static float Signed (float angle) { return angle > 180f ? angle - 360f : angle; }

	[Fact]
	public void J8_StickTurnsAndBanksTurbulenceDriftsTheBoundaryTurnsBack () {
		StartGame();
		FlightController flight = Find<FlightController>();
		Transform plane = flight.transform, model = flight.modelTrans, view = Find<HeadLean>().transform;
		// Twenty samples taken 0.2 s apart, four seconds in all with no input.
		float[] bank = new float[20], pitch = new float[20];
		for (int i = 0; i < 20; i++) {
			Run("wait 0.2");
			bank[i] = Signed(model.localEulerAngles.z) / 2f; // drifts within 2 degrees, pitch within 1
			pitch[i] = Signed(model.localEulerAngles.x);
		}
		// Turbulence tilts only the model, so the plane's own heading stays at exactly 0 while
		// there is no stick input.
		Assert.Equal(0f, plane.eulerAngles.y);
		// Each series must stay within plus or minus 1 (bank within 2 before halving) yet move by
		// more than 0.2, so the drift is present but bounded.
		foreach (float[] drift in new[] { bank, pitch })
			Assert.True(Mathf.Min(drift) >= -1f && Mathf.Max(drift) <= 1f && Mathf.Max(drift) - Mathf.Min(drift) > 0.2f);
		// Right stick yaws the plane left, which is right for the gunner facing back.
		Run("axis Horizontal 1", "wait 1");
		// One second of full stick takes the heading from 0 to about 315, a 45 degree yaw to the
		// left in that second.
		Assert.InRange(plane.eulerAngles.y, 314f, 316f);
		Assert.InRange(Signed(model.localEulerAngles.z), flight.maxBank - 2f, flight.maxBank + 2f);
		Assert.InRange(Signed(view.localEulerAngles.z), 9.9f, 10.1f);
		// Past boundarySize it turns home against the stick and, back inside, rolls out on the centre's side.
		plane.position = new Vector3(flight.boundarySize + 60f, plane.position.y, 0f);
		plane.rotation = Quaternion.identity;
		Run("axis Horizontal -1", "wait 1");
		Assert.InRange(Signed(model.localEulerAngles.z), 28f, 32f);
		// A left stick alone would raise the heading, but it falls from 360 to 330-345: a left
		// turn toward x = 0, against the stick.
		Assert.InRange(plane.eulerAngles.y, 330f, 345f);
		Run("wait 1");
		Assert.True(plane.position.x < flight.boundarySize);
		Assert.InRange(Signed(model.localEulerAngles.z), 15f, 30f);
	}

	[Fact]
	public void J9_MouseAimsWithinClampsRightButtonZoomsFireShakes () {
		StartGame();
		Transform gun = Find<Aim>().transform, shake = Find<CameraShake>().transform;
		Camera cam = Camera.main;
		Zoom zoom = cam.GetComponent<Zoom>();
		// Half a second at full Mouse X turns the gun by sensitivity/2 from its rest yaw of 180,
		// so sensitivity is in degrees per second of full input.
		Run("axis Mouse X 1", "wait 0.5");
		Assert.Equal(180f + Aim.sensitivity / 2f, gun.localEulerAngles.y, 0);
		Run("wait 1");
		// Yaw stops at 230, 50 degrees past rest, and three seconds at -1 stop it at 130, 50
		// degrees the other way.
		Assert.Equal(230f, gun.localEulerAngles.y, 2);
		Run("axis Mouse X -1", "wait 3");
		Assert.Equal(130f, gun.localEulerAngles.y, 2);
		Run("axis Mouse X 0", "axis Mouse Y 1", "wait 1");
		// A local x of 330 is -30, so the gun pitches at most 30 degrees up and 10 degrees down.
		Assert.Equal(330f, gun.localEulerAngles.x, 2);
		Run("axis Mouse Y -1", "wait 1");
		Assert.Equal(10f, gun.localEulerAngles.x, 2);
		Run("axis Mouse Y 0", "press Mouse1", "wait " + zoom.transitionTime / 2f);
		// Half a transitionTime after the press, the field of view lies partway from 60 toward
		// zoomedFOV; two transition times after the release it is back to 60.
		Assert.InRange(cam.fieldOfView, 40f, 45f);
		Run("wait " + zoom.transitionTime);
		Assert.Equal(zoom.zoomedFOV, cam.fieldOfView);
		Run("release Mouse1", "wait " + zoom.transitionTime * 2f);
		Assert.Equal(60f, cam.fieldOfView);
		Run("press Fire", "wait 0.1");
		Vector3 first = shake.localPosition;
		Run("wait 0.1");
		// The shake offset has a radius of 0.05, changes from frame to frame while fire is held,
		// and returns to zero on release.
		Assert.Equal(0.05f, first.magnitude, 3);
		Assert.True(shake.localPosition != first && shake.localPosition.magnitude > 0.049f);
		Run("release Fire", "wait 0.1");
		Assert.Equal(Vector3.zero, shake.localPosition);
	}

	[Fact]
	public void J10_FireShootsPooledBulletsThatExpireAndReportHits () {
		StartGame();
		HoldTurrets();
		Shoot gun = Find<Shoot>();
		// The first enemy is set 60 units down the line of fire so that only the first bullet hits
		// it.
		InLine(Live()[0], 60f);
		string log = "";
		// Player, friendly and enemy hits, and the hit's distance.
		Bullet.BulletComplete report = (p, f, e, d) => log += p + "" + f + e + (e > 0 ? " " + (int)Mathf.Sqrt(d) : "") + ";";
		Bullet.OnBulletComplete += report;
		try {
			Run("press Fire", "wait 0.0167");
			Bullet first = Find<Bullet>();
			Assert.Equal(Find<BulletPool>().transform, first.transform.parent);
			Assert.Equal(gun.bulletSpawnPoint.position, first.transform.position);
			// The bullet's velocity is its own speed along the gun plus the plane's airSpeed along
			// its forward, so bullets carry the plane's motion.
			Assert.Equal(gun.transform.forward * first.speed + Player.forward * gun.flightCont.airSpeed, first.rigidbody.velocity);
			// Fire held for about half a second gives five bullets.
			Assert.Contains("Gun x5", Run("wait 0.48", "release Fire", "show"));
			Run("wait 2.05");
			Assert.False(first.gameObject.activeSelf);
			// About 2.07 s after it was fired, the first bullet is back in the pool, inactive; so
			// far only its hit has been reported.
			Assert.Equal("001 43;", log);
			Run("wait 0.5");
			// The other four expire without hitting anything and each reports 000, in the order
			// they were fired.
			Assert.Equal("001 43;000;000;000;000;", log);
			// All five bullets count as lifetime shots, hit or not.
			Assert.Equal(5, AchievementSystem.Instance.lifetimeShots);
		} finally {
			Bullet.OnBulletComplete -= report;
		}
	}

	[Fact]
	public void J11_WavesFormBehindAndGrowAGroupAfterTheLastCrash () {
		Vector3 lead = Vector3.zero;
		int count = 0;
		// Subscribed before StartGame, so the first wave's spawn event is caught.
		EnemySpawner.SpawnEvent spawned = enemies => {
			count = enemies.Length;
			lead = Player.InverseTransformPoint(enemies[0].transform.position);
		};
		EnemySpawner.OnSpawnNewEnemies += spawned;
		try {
			StartGame();
			EnemySpawner spawner = Find<EnemySpawner>();
			Assert.Equal(6, count);
			// The first wave has six planes, its lead 1000 units behind the player in the player's
			// local frame.
			Assert.Equal(-1000f, lead.z, 0);
			List<Enemy> wave = Live();
			// A single bullet is enough to down an enemy.
			Hit(1, wave[0]);
			// Flying into the wreck downs a plane too; the wreck, hit fatally again, is not counted twice.
			wave[1].transform.position = wave[0].transform.position;
			Run("wait 0.05");
			Assert.True(wave[1].isDead);
			for (int i = 2; i < 5; i++)
				Hit(2, wave[i]);
			// With one of the six still flying, 11 seconds pass and no new wave starts.
			Run("wait 11");
			Assert.Equal(1, spawner.currentWave);
			Hit(1, wave[5]);
			// The last kill starts the timer: timeBetweenWaves minus 0.2 s later it is still wave
			// 1, and 0.2 s after that wave 2 begins.
			Run("wait " + (spawner.timeBetweenWaves - 0.2f));
			Assert.Equal(1, spawner.currentWave);
			Run("wait 0.2");
			Assert.Equal(2, spawner.currentWave);
			// The second wave has nine planes, three more than the first.
			Assert.Equal(9, count);
			Assert.Equal(9, Live().Count);
			Assert.Equal(2, AchievementSystem.Instance.gameWaves);
		} finally {
			EnemySpawner.OnSpawnNewEnemies -= spawned;
		}
	}

	[Fact]
	public void J12_EnemiesChaseFireAlternateGunsHoldForEnemiesBreakOff () {
		StartGame();
		Enemy enemy = Live()[0], other = Live()[1];
		string guns = "";
		int breakOffs = 0;
		// Logs L when a bullet sits exactly at bulletSpawn1 as onShoot fires and R otherwise, so
		// the log shows which gun fired.
		enemy.onShoot.AddListener(() => guns += System.Array.Exists(Object.FindObjectsOfType<Bullet>(), b => b.transform.position == enemy.bulletSpawn1.position) ? "L" : "R");
		enemy.onBreakOff.AddListener(() => breakOffs++);
		Run("wait 3");
		HoldTurrets();
		Transform target = null;
		foreach (GameObject f in Find<EnemySpawner>().friendlies)
			if (Vector3.Angle(enemy.transform.forward, f.transform.position - enemy.transform.position) < 1f)
				target = f.transform;
		// After 3 s the enemy points within 1 degree of a friendly but has not fired.
		Assert.NotNull(target);
		Assert.Equal("", guns);
		Stage(enemy, target.position - target.forward * 250f, target.forward);
		Run("wait 0.5");
		// Staged 250 units behind the target on its heading, it fires four times in 0.5 s,
		// alternating guns and starting with the right.
		Assert.Equal("RLRL", guns);
		for (int i = 0; i < 30; i++) {
			// For 30 frames, about half a second, another enemy sits 40 units ahead on the same
			// heading, and no shots follow.
			Stage(other, enemy.transform.position + enemy.transform.forward * 40f, enemy.transform.forward);
			Run("wait 0.0167");
		}
		Assert.Equal("RLRL", guns);
		enemy.transform.position = target.position - target.forward * 55f;
		Run("wait 0.5");
		// Fifty-five units behind the target it breaks off once, and two seconds later it is over
		// 150 units to the side and over 25 above in the target's frame.
		Assert.Equal(1, breakOffs);
		Run("wait 2");
		Vector3 away = target.InverseTransformPoint(enemy.transform.position);
		Assert.True(Mathf.Abs(away.x) > 150f && away.y > 25f);
	}

	[Fact]
	public void J13_HitsColourTheHealthBarFatalOnesCrashEnemies () {
		StartGame();
		LerpColor bar = Find<LerpColor>();
		Image image = bar.GetComponent<Image>();
		Assert.Equal(bar.gradient.Evaluate(1f), image.color);
		Hit(5, Player);
		// The bar shows the gradient at the health fraction; five bullets bring it from 1 to 0.75.
		Assert.Equal(bar.gradient.Evaluate(0.75f), image.color);
		Enemy enemy = Live()[0];
		Transform wing = enemy.GetComponentInChildren<DetachSurface>().transform;
		float height = enemy.transform.position.y;
		Hit(1, enemy);
		// One hit kills the enemy, tags the plane and its detached wing Dead, and unparents the
		// wing.
		Assert.True(enemy.isDead && enemy.tag == "Dead" && wing.parent == null && wing.tag == "Dead");
		Run("wait 5");
		// After 5 s the wreck has fallen over 150 units with its nose more than 30 degrees down
		// (forward.y below -0.5).
		Assert.True(enemy.transform.position.y < height - 150f && enemy.transform.forward.y < -0.5f);
		Assert.True(wing.position.y < height - 100f);
		Run("wait 15");
		// Twenty seconds after the hit, both objects are destroyed; Unity's overloaded == makes
		// destroyed objects compare equal to null.
		Assert.True(enemy == null && wing == null);
	}

	[Fact]
	public void J14_WingmenHoldOffsetAndTheirTurretsClearAWave () {
		StartGame();
		EnemySpawner spawner = Find<EnemySpawner>();
		foreach (AITurret turret in Object.FindObjectsOfType<AITurret>())
			turret.onShoot.AddListener(() => shots++);
		// Up to 60 one-second waits, ending as soon as wave 2 begins.
		for (int i = 0; i < 60 && spawner.currentWave < 2; i++)
			Run("wait 1");
		Assert.Equal(2, spawner.currentWave);
		Assert.True(shots > 6);
		// The turrets alone cleared the wave, firing more than six shots, and none of those
		// counted as player shots.
		Assert.Equal(0, AchievementSystem.Instance.lifetimeShots);
		Assert.Equal(2, Object.FindObjectsOfType<Wingman>().Length);
		foreach (Wingman w in Object.FindObjectsOfType<Wingman>()) {
			Vector3 offset = Player.InverseTransformPoint(w.transform.position);
			// Each wingman is 40 units, plus or minus 1, to one side and 57 to 61 units behind the
			// player.
			Assert.True(Mathf.Abs(Mathf.Abs(offset.x) - 40f) < 1f && offset.z > -61f && offset.z < -57f);
		}
		// Off its slot, a wingman turns back at no more than turnRate degrees a second and banks at most 90.
		Wingman wingman = Find<Wingman>();
		Vector3 away = -Player.right;
		// Moved 100 units to the player's left and pointed further left.
		Stage(wingman, wingman.transform.position + away * 100f, away);
		Run("wait 1");
		// After one second it has turned back by at least 10 degrees and by no more than turnRate.
		Assert.InRange(Vector3.Angle(away, wingman.transform.forward), 10f, wingman.turnRate);
		Assert.InRange(wingman.model.localEulerAngles.z, 90f, 270f);
	}

	[Fact]
	public void J15_RadarBlipsFollowLiveEnemiesPinnedAtTheEdge () {
		StartGame();
		Camera cam = Camera.main;
		RadarBlipController blips = Find<RadarBlipController>();
		Transform radar = blips.transform, view = cam.transform;
		List<Enemy> enemies = Live();
		for (int i = 0; i < radar.childCount; i++)
			Assert.Equal(i < enemies.Count, radar.GetChild(i).gameObject.activeSelf);
		Vector3 point = cam.WorldToScreenPoint(enemies[3].transform.position);
		// A blip sits within 3 pixels of its enemy's screen point plus offset, with depth dropped.
		Assert.InRange(Vector3.Distance(new Vector3(point.x, point.y, 0f) + blips.offset, radar.GetChild(3).position), 0f, 3f);
		// Six hundred units to the left of and above the camera, only 100 ahead, both enemies fall
		// outside the view.
		enemies[0].transform.position = view.position - view.right * 600f + view.forward * 100f;
		enemies[1].transform.position = view.position + view.up * 600f + view.forward * 100f;
		Run("wait 0.0167");
		Transform left = radar.GetChild(0), top = radar.GetChild(1);
		// The left blip is pinned at screen x 0 and rotated 270; the top one is pinned at
		// pixelHeight and rotated 180.
		Assert.Equal(new Vector2(0f, 270f), new Vector2(left.position.x, left.eulerAngles.z));
		Assert.Equal(new Vector2(cam.pixelHeight, 180f), new Vector2(top.position.y, top.eulerAngles.z));
		Hit(1, enemies[0]);
		// Killing enemy 0 hides its blip within Hit's 0.1 s, while the other blip stays.
		Assert.False(left.gameObject.activeSelf);
		Assert.True(top.gameObject.activeSelf);
	}

	[Fact]
	public void J16_CrossingALimitShiftsEveryoneToTheOppositeEdge () {
		StartGame();
		BoundaryEnforcer bounds = Find<BoundaryEnforcer>();
		Transform player = Player;
		List<Transform> others = new List<Component>(Object.FindObjectsOfType<Wingman>()).ConvertAll(c => c.transform);
		others.AddRange(Live().ConvertAll(e => e.transform));
		Vector3[] at = { new Vector3(bounds.maxX - 0.5f, 150f, 0f), new Vector3(0f, 150f, bounds.minZ + 0.5f) };
		// Two cases: half a unit inside maxX heading +x, and half a unit inside minZ heading -z.
		// Within one frame, everything moves by the box's span plus 0.75, for example minX - maxX
		// - 0.75 on x; the tolerances of 1.5 and 2.5 allow for each plane's own motion in that
		// frame.
		Vector3[] shift = { new Vector3(bounds.minX - bounds.maxX - 0.75f, 0f, 0f), new Vector3(0f, 0f, bounds.maxZ - bounds.minZ + 0.75f) };
		for (int c = 0; c < 2; c++) {
			Stage(player, at[c], c == 0 ? Vector3.right : Vector3.back);
			Vector3[] before = others.ConvertAll(t => t.position).ToArray();
			Run("wait 0.0167");
			Assert.InRange(Vector3.Distance(player.position, at[c] + shift[c]), 0f, 1.5f);
			for (int i = 0; i < others.Count; i++)
				Assert.InRange(Vector3.Distance(others[i].position - before[i], shift[c]), 0f, 2.5f);
		}
	}

	[Fact]
	public void J18_GameOverShowsTheScoreStopsTimeKeepsRecordsRestarts () {
		StartGame();
		HoldTurrets();
		List<Enemy> enemies = Live();
		InLine(enemies[0], 50f);
		// A quarter second of fire gives three shots, one killing the enemy 50 units out; 2.5 s
		// lets the bullets finish.
		Run("press Fire", "wait 0.25", "release Fire", "wait 2.5");
		// Putting the second enemy on the player leads to the game-over sequence below.
		enemies[1].transform.position = Player.position;
		InGameMenuController menu = Find<InGameMenuController>();
		Run("wait " + (menu.gameOverMenuDelay + menu.gameOverMenuFadeTime / 2f));
		// Halfway through the fade after gameOverMenuDelay, the blackout is about half opaque and
		// time still runs.
		Assert.True(menu.blackout.alpha > 0.4f && menu.blackout.alpha < 0.6f && Time.timeScale == 1f);
		Run("wait " + (menu.gameOverMenuFadeTime / 2f + 0.1f));
		// One kill from three shots shows as 33.33% accuracy; once the menu is up, timeScale is 0.
		Assert.Contains("text Score \"Waves: 1\\nKills: 1\\nAccuracy: 33.33%\" alpha 1", Run("show"));
		Assert.Equal(0f, Time.timeScale);
		AchievementSystem stats = AchievementSystem.Instance;
		Assert.Equal(1, stats.gameKillsRecord);
		Assert.Equal(1, stats.gameWavesRecord);
		Assert.Equal(1f / 3f, stats.gameAccuracyRecord, 4);
		// The kill record is already written to PlayerPrefs, not only held in memory.
		Assert.Equal(1, PlayerPrefs.GetInt("gameKillsRecord", 0));
		Assert.DoesNotContain("Score", Run("click Restart", "wait 0.1", "show"));
		// Restart hides the score, restores time, brings back a six-plane wave and zeroes the game
		// kills.
		Assert.True(Time.timeScale == 1f && Live().Count == 6 && stats.gameKills == 0);
	}

	[Fact]
	public void J19_AchievementsToastOnceAndOutliveTheRunWithStatistics () {
		StartGame();
		HoldTurrets();
		List<Enemy> enemies = Live();
		Wingman wingman = Find<Wingman>();
		string[] feats = new string[2];
		for (int i = 0; i < 2; i++) {
			InLine(wingman, 20f);
			InLine(enemies[2 * i], 45f);
			InLine(enemies[2 * i + 1], 70f);
			// A 0.05 s burst is one shot, so the two rounds fire two shots in all, which the
			// statistics below confirm.
			feats[i] = Run("press Fire", "wait 0.05", "release Fire", "wait 2.5", "show");
		}
		string shown = feats[0];
		Assert.Contains("text Name \"Shoot the Hostage\" alpha 1", shown);
		Assert.Contains("text Description \"Kill an enemy on your first shot of a game.\" alpha 1", shown);
		Assert.Contains("text Name \"Two Birds, One Stone\" alpha 1", shown);
		// After the first round there are three achievement toasts; the second round earns nothing
		// new, since each achievement shows once.
		Assert.Contains("AchievementCanvas x3", shown);
		Assert.DoesNotContain("AchievementCanvas", feats[1]);
		// The Hot Start toast is still up 7.3 s later and gone 0.2 s after that.
		Assert.Contains("Hot Start", Run("wait 7.3", "show"));
		Assert.DoesNotContain("Hot Start", Run("wait 0.2", "show"));
		// Records are kept as the level is left, earned flags and statistics as the game quits.
		Run("press Escape", "wait 0.1", "release Escape", "click MainMenu", "wait 0.1", "click Quit", "wait 0.1");
		Assert.True(Engine.HasQuit);
		// A new run that reads the same PlayerPrefs file, since the constructor set its path in
		// the environment.
		Engine.Start(0);
		shown = Run("wait 3.2", "click Achievements", "show");
		Assert.Contains("text Name \"Shoot the Hostage\" alpha 1", shown);
		Assert.Contains("text Name \"The McClane\" alpha 0.5", shown);
		// Accuracy is kills over shots, so four kills from two shots shows 200%.
		foreach (string stat in new[] { "HighKills \"4", "HighWaves \"1", "HighAccuracy \"200%", "GamesPlayed \"1", "Kills \"4", "Shots \"2", "Waves \"1", "Accuracy \"200%" })
			Assert.Contains("text " + stat + "\" alpha 1", shown);
	}

	static void Fire (Vector3 from, Vector3 direction) {
		BulletPool.FireBullet(from, direction, Vector3.zero, true);
	}

	[Fact]
	public void ShotAchievementsNeedTheirHitOrDistanceAndSkipWrecks () {
		StartGame();
		HoldTurrets();
		string log = "";
		AchievementSystem.AchievementUnlocked unlocked = a => log += a.name;
		Bullet.BulletComplete done = (p, f, e, d) => log += "|";
		AchievementSystem.OnAchievementUnlocked += unlocked;
		Bullet.OnBulletComplete += done;
		try {
			List<Enemy> e = Live();
			// Downs e[5] first, so it is already a wreck when it is staged later.
			Hit(1, e[5]);
			Vector3 sky = new Vector3(0f, 1500f, 0f), x = Vector3.right, z = Vector3.forward;
			// A unit vector halfway between up and the player's backward direction.
			Vector3 back = (Vector3.up - Player.forward).normalized;
			// A miss first, so no hit below is the game's first shot.
			Fire(sky + z * 300f, Vector3.up);
			// Straight along x at 1500 units up; e[0] is restaged 720 units down this line on
			// every frame until the bullet reaches it.
			Fire(sky, x);
			Fire(Stage(e[1], sky + z * 100f, x) - x * 4f, x);
			Fire(Stage(e[2], sky + z * 200f, x) - x * 12f, x);
			// Fired from 20 units behind the player, along back, so it passes through the player
			// before reaching e[3] 25 units beyond.
			Fire(Player.position - back * 20f, back);
			Stage(e[3], Player.position + back * 25f, back);
			Stage(e[5], sky - z * 100f, x);
			// This bullet starts 40 units behind e[4] and passes the wreck e[5], 20 units before
			// e[4], on its way.
			Fire(Stage(e[4], sky - z * 100f + x * 20f, x) - x * 40f, x);
			for (int i = 0; i < 150; i++) {
				// Restaged for 150 frames, about 2.5 s, so the plane waits 720 units out for the
				// bullet instead of flying off.
				Stage(e[0], sky + x * 720f, x);
				Run("wait 0.0167");
			}
			// Berenger from 720, Whites from 6.7, none from 13.3, McClane through the player, a wreck not counted.
			Assert.Equal("|The Berenger|The Whites of Their Eyes||The McClane||", log);
		} finally {
			AchievementSystem.OnAchievementUnlocked -= unlocked;
			Bullet.OnBulletComplete -= done;
		}
	}

	/// <summary>
	/// With waves 0.1 s apart, each pass downs every live plane and Hit's wait lets the next wave
	/// start, until wave 6, after five waves.
	/// </summary>
	static void FiveWaves () {
		EnemySpawner spawner = Find<EnemySpawner>();
		spawner.timeBetweenWaves = 0.1f;
		while (spawner.currentWave < 6)
			Hit(1, Live().ToArray());
	}

	[Fact]
	public void FiveWavesGiveTeamGameWithoutKillsSprayAndPrayWithoutZoom () {
		StartGame();
		string log = "";
		AchievementSystem.AchievementUnlocked unlocked = a => log += a.name + ";";
		AchievementSystem.OnAchievementUnlocked += unlocked;
		try {
			InLine(Live()[0], 50f);
			Run("press Mouse1", "press Fire", "wait 0.05", "release Mouse1", "release Fire", "wait 2.6");
			FiveWaves();
			// The first game had a kill and a zoomed shot, so it earns only Hot Start.
			Assert.Equal("Hot Start;", log);
			Run("press Escape", "wait 0.05", "release Escape", "click Restart", "wait 0.1");
			FiveWaves();
			// The restarted game has no player kills or zoom, so five waves earn both remaining
			// achievements.
			Assert.Equal("Hot Start;It's a Team Game;Spray and Pray;", log);
		} finally {
			AchievementSystem.OnAchievementUnlocked -= unlocked;
		}
	}

	/// <summary>
	/// Holds the enemy at an offset in the turret's frame, facing against the turret's forward, for
	/// 60 frames (about one second) and returns the turret's shots in that time.
	/// </summary>
	int ShotsAt (AITurret turret, Enemy enemy, Vector3 offset) {
		shots = 0;
		for (int i = 0; i < 60; i++) {
			Stage(enemy, turret.transform.TransformPoint(offset), -turret.transform.forward);
			Run("wait 0.0167");
		}
		return shots;
	}

	[Fact]
	public void TurretsShootOnlyAtEnemiesBehindAboveAndInRange () {
		StartGame();
		AITurret turret = Find<AITurret>();
		// A wave of no planes, then a smaller one, while the turret scans: it takes up the new planes.
		EnemySpawner spawner = Find<EnemySpawner>();
		spawner.numGroupsToSpawn = 0;
		spawner.Invoke("SpawnNewWave", 0f);
		Run("wait 0.1");
		spawner.numGroupsToSpawn = 1;
		spawner.Invoke("SpawnNewWave", 0f);
		Run("wait 0.1");
		// Index 6 is taken to be the plane of the one-group wave, after the six of the first wave.
		Enemy enemy = Live()[6];
		turret.onShoot.AddListener(() => shots++);
		// Below the turret, 200 units to its side, or 320 behind, the enemy draws no shots; 10
		// above and 150 behind, it does.
		Assert.Equal(0, ShotsAt(turret, enemy, new Vector3(0f, -30f, -150f)));
		Assert.Equal(0, ShotsAt(turret, enemy, new Vector3(200f, 10f, -100f)));
		Assert.Equal(0, ShotsAt(turret, enemy, new Vector3(0f, 10f, -320f)));
		Assert.True(ShotsAt(turret, enemy, new Vector3(0f, 10f, -150f)) > 0);
	}
}
