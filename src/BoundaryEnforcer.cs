/*
 * Wraps the play area. When the player crosses an X or Z limit, it moves to the opposite edge, and
 * every friendly and enemy is shifted by the same offset so relative positions stay unchanged.
 * Friendlies are found once by tag in Awake; enemies are replaced each time EnemySpawner announces
 * a new set.
 */
using UnityEngine;

public class BoundaryEnforcer : MonoBehaviour {

	public float minX;
	public float minZ;

	public float maxX;
	public float maxZ;

	private Transform player;
	private Transform[] friendlies;
	private Transform[] enemies;


	void Awake () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Friendly");
		friendlies = new Transform[gameObjects.Length];
		for (int i = 0; i < gameObjects.Length; i++) {
			friendlies[i] = gameObjects[i].transform;
		}
	}

	void OnEnable () {
		EnemySpawner.OnSpawnNewEnemies += UpdateEnemies;
	}

	void OnDisable () {
		EnemySpawner.OnSpawnNewEnemies -= UpdateEnemies;
	}

	void UpdateEnemies (GameObject[] enemyGOs) {
		enemies = new Transform[enemyGOs.Length];
		for (int i = 0; i < enemyGOs.Length; i++) {
			enemies[i] = enemyGOs[i].transform;
		}
	}

	/// <summary>
	/// Runs in LateUpdate so the check sees this frame's final positions.
	/// </summary>
	void LateUpdate () {
		bool  outOfBounds = false;
		Vector3 playerPosition = player.position;
		Vector3 reposition  = player.position;
		// Check if has passed boundary
		if (playerPosition.x > maxX) {
			outOfBounds = true;
			// For example, with limits of -1000 and 1000, x of 1005 becomes -1000, a shift of
			// -2005 that is applied to everyone.
			reposition.x = minX;
		} else if (playerPosition.x < minX) {
			outOfBounds  = true;
			reposition.x = maxX;
		}
		if (playerPosition.z > maxZ) {
			outOfBounds = true;
			reposition.z = minZ;
		} else if (playerPosition.z < minZ) {
			outOfBounds  = true;
			reposition.z = maxZ;
		}
		if (outOfBounds) {
			player.position = reposition;
			Vector3 diff = reposition - playerPosition;
			for (int i = 0; i < friendlies.Length; i++) {
				friendlies[i].position += diff;
			}
			for (int i = 0; i < enemies.Length; i++) {
				enemies[i].position += diff;
			}
		}
	}

}
