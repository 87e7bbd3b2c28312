/*
 * Keeps per-game and lifetime shooting statistics and the achievement table, loads them from
 * PlayerPrefs in Awake, and survives scene loads. Bullet.OnBulletComplete reports each tracked
 * shot's hit counts and EnemySpawner.OnNewWave reports each wave; both update the counters and
 * unlock achievements, raising OnAchievementUnlocked once per achievement. Per-game records are
 * written to PlayerPrefs when beaten, on game over or level load, while achievements and lifetime
 * counters are saved only in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievement {
	public string name;
	public string description;
	/// <summary>
	/// Loaded from PlayerPrefs in Awake and set to true at most once by AchievementSystem; only the
	/// constructor sets it to false.
	/// </summary>
	public bool earned;

	public Achievement (string displayName, string verboseDescription) {
		name        = displayName;
		description = verboseDescription;
		earned      = false;
	}
}

public class AchievementSystem : MonoBehaviour {

	/// <summary>
	/// Keyed by the same strings used as PlayerPrefs keys, so renaming a key orphans its saved
	/// earned flag.
	/// </summary>
	public Dictionary<string, Achievement> achievements;

	public int lifetimeKills;
	public int lifetimeShots;
	public int gameKills;
	public int gameShots;
	public int gameWaves;

	public int gameKillsRecord;
	public int gameWavesRecord;
	public float gameAccuracyRecord;
	public int lifetimeGames;
	public int lifetimeWaves;

	public float lifetimeAccuracy {
		// A ratio of enemies downed to tracked shots; because one bullet can down two planes, it
		// can exceed 1.
		get { return (float)this.lifetimeKills / this.lifetimeShots; }
	}
	public float gameAccuracy {
		get { return (float)this.gameKills / this.gameShots; }
	}


	public static AchievementSystem Instance;
	public delegate void AchievementUnlocked (Achievement achievement);
	public static event AchievementUnlocked OnAchievementUnlocked;
	private bool hasZoomed;


	/// <summary>
	/// The table is built in the constructor so it already exists when Awake loads each earned
	/// flag.
	/// </summary>
	public AchievementSystem () {
		achievements = new Dictionary<string, Achievement>();
		achievements.Add("hostage",     new Achievement("Shoot the Hostage",        "Kill an enemy with a bullet that passes through your wingman."));
		achievements.Add("mcclane",     new Achievement("The McClane",              "Kill an enemy with a bullet that passes through your own plane."));
		achievements.Add("hotStart",    new Achievement("Hot Start",                "Kill an enemy on your first shot of a game."));
		achievements.Add("teamGame",    new Achievement("It's a Team Game",         "Survive through the 5th wave without killing an enemy."));
		achievements.Add("sprayAndPray",new Achievement("Spray and Pray",           "Survive through the 5th wave without zooming."));
		achievements.Add("twoBirds",    new Achievement("Two Birds, One Stone",     "Shoot down two enemy planes with the same shot."));
		achievements.Add("berenger",    new Achievement("The Berenger",             "Shoot down an enemy at least 700 meters away."));
		achievements.Add("whites",      new Achievement("The Whites of Their Eyes", "Shoot down an enemy that is less than 10 meters away."));
	}

	void Awake () {
		DontDestroyOnLoad(gameObject);
		Instance = this;
		foreach (string key in achievements.Keys) {
			achievements[key].earned = PlayerPrefs.GetInt(key, 0) > 0;
		}
		lifetimeKills       = PlayerPrefs.GetInt("lifetimeKills", 0);
		lifetimeShots       = PlayerPrefs.GetInt("lifetimeShots", 0);
		lifetimeGames       = PlayerPrefs.GetInt("lifetimeGames", 0);
		lifetimeWaves       = PlayerPrefs.GetInt("lifetimeWaves", 0);
		gameKillsRecord     = PlayerPrefs.GetInt("gameKillsRecord", 0);
		gameAccuracyRecord  = PlayerPrefs.GetFloat("gameAccuracyRecord", 0.0f);
		gameWavesRecord     = PlayerPrefs.GetInt("gameWavesRecord", 0);
	}

	/// <summary>
	/// Records are checked before the per-game counters are cleared, so the finished game's numbers
	/// still count; the zoom flag is reset for the new game.
	/// </summary>
	void OnLevelWasLoaded () {
		EvaluateHighScores();
		this.gameWaves = 0;
		this.gameKills = 0;
		this.gameShots = 0;
		hasZoomed = false;
	}

	void OnEnable () {
		Bullet.OnBulletComplete += this.EvaluateBulletHits;
		EnemySpawner.OnNewWave  += this.EvaluateWave;
		InGameMenuController.OnGameOver += EvaluateHighScores;
	}

	void OnDisable () {
		Bullet.OnBulletComplete -= this.EvaluateBulletHits;
		EnemySpawner.OnNewWave  -= this.EvaluateWave;
		InGameMenuController.OnGameOver -= EvaluateHighScores;
		// Save progress
		foreach (string key in achievements.Keys) {
			PlayerPrefs.SetInt(key, achievements[key].earned ? 1 : 0);
		}
		PlayerPrefs.SetInt("lifetimeKills", this.lifetimeKills);
		PlayerPrefs.SetInt("lifetimeShots", this.lifetimeShots);
		PlayerPrefs.SetInt("lifetimeGames", this.lifetimeGames);
		PlayerPrefs.SetInt("lifetimeWaves", this.lifetimeWaves);
		PlayerPrefs.Save();
	}

	void Update () {
		// A right mouse press counts as zooming, and any press during a game rules out Spray and
		// Pray for that game.
		if (Input.GetMouseButtonDown(1)) {
			hasZoomed = true;
		}
	}

	/// <summary>
	/// The accuracy record compares kills per shot; for example, 12 kills from 40 shots gives 0.3.
	/// </summary>
	void EvaluateHighScores () {
		if (this.gameKills > this.gameKillsRecord) {
			this.gameKillsRecord = this.gameKills;
			PlayerPrefs.SetInt("gameKillsRecord", this.gameKills);
		}
		if (this.gameAccuracy > this.gameAccuracyRecord) {
			this.gameAccuracyRecord = this.gameAccuracy;
			PlayerPrefs.SetFloat("gameAccuracyRecord", this.gameAccuracy);
		}
		if (this.gameWaves > this.gameWavesRecord) {
			this.gameWavesRecord    = this.gameWaves;
			PlayerPrefs.SetInt("gameWavesRecord", this.gameWaves);
		}
	}

	void EvaluateBulletHits (
		int   numPlayer,
		int   numFriendly,
		int   numEnemy,
		float killSqrMagnitude
	) {
		// Lifetime stats
		this.lifetimeShots  += 1;
		this.lifetimeKills  += numEnemy;

		// Achievements
		if (!achievements["hostage"].earned && numFriendly > 0 && numEnemy > 0) {
			achievements["hostage"].earned = true;
			if (OnAchievementUnlocked != null) {
				OnAchievementUnlocked(achievements["hostage"]);
			}
		}
		if (!achievements["mcclane"].earned && numPlayer > 0 && numEnemy > 0) {
			achievements["mcclane"].earned = true;
			if (OnAchievementUnlocked != null) {
				OnAchievementUnlocked(achievements["mcclane"]);
			}
		}
		// gameShots is incremented only at the end of this method, so zero here means this bullet
		// was the game's first tracked shot.
		if (!achievements["hotStart"].earned && numEnemy > 0 && gameShots == 0) {
			achievements["hotStart"].earned = true;
			if (OnAchievementUnlocked != null) {
				OnAchievementUnlocked(achievements["hotStart"]);
			}
		}
		// numEnemy above 1 means one bullet passed through two different enemy planes.
		if (!achievements["twoBirds"].earned && numEnemy > 1) {
			achievements["twoBirds"].earned = true;
			if (OnAchievementUnlocked != null) {
				OnAchievementUnlocked(achievements["twoBirds"]);
			}
		}
		// 490000 is 700 squared and is compared with the squared distance from the firing point to
		// the last counted hit; the whites check below uses 100, which is 10 squared.
		if (!achievements["berenger"].earned && numEnemy > 0 && killSqrMagnitude >= 490000.0f) {
			achievements["berenger"].earned = true;
			if (OnAchievementUnlocked != null) {
				OnAchievementUnlocked(achievements["berenger"]);
			}
		}
		if (!achievements["whites"].earned && numEnemy > 0 && killSqrMagnitude < 100.0f) {
			achievements["whites"].earned = true;
			if (OnAchievementUnlocked != null) {
				OnAchievementUnlocked(achievements["whites"]);
			}
		}

		// Per Game Stats
		this.gameShots += 1;
		this.gameKills += numEnemy;
	}

	void EvaluateWave (int currentWave, bool isGameScene) {
		// Waves reported outside the game scene are ignored entirely and count toward no stats.
		if (!isGameScene)
			return;

		// currentWave above 5 means the 6th wave has begun, so waves 1 to 5 were survived;
		// gameKills of zero means no enemy was shot down this game.
		if (!achievements["teamGame"].earned && currentWave > 5 && gameKills == 0) {
			achievements["teamGame"].earned = true;
			if (OnAchievementUnlocked != null) {
				OnAchievementUnlocked(achievements["teamGame"]);
			}
		}
		if (!achievements["sprayAndPray"].earned && currentWave > 5 && !hasZoomed) {
			achievements["sprayAndPray"].earned = true;
			if (OnAchievementUnlocked != null) {
				OnAchievementUnlocked(achievements["sprayAndPray"]);
			}
		}
		this.gameWaves += 1;
		this.lifetimeWaves += 1;
		// Wave 1 marks a new game, so lifetimeGames rises once for each game that reaches its
		// first wave.
		if (currentWave == 1) {
			this.lifetimeGames += 1;
		}
	}

}
