/*
 * Keeps a pool of screen-space blips, one per enemy slot, and places each blip over its enemy's
 * screen position. When an enemy is off screen, its blip is pinned to the screen edge and rotated
 * to point that way. EnemySpawner's spawn event replaces the enemy list and hides unused blips.
 * Update then shows or hides each blip according to whether its enemy is alive and active.
 */
using UnityEngine;

public class RadarBlipController : MonoBehaviour {

    public GameObject blipPrefab;
    public Vector3 offset;
    public int numToSpawn = 50;

    Camera cam;
    Enemy[] enemies;
    RectTransform[] blips;

    void Awake() {
        cam = Camera.main;
        enemies = new Enemy[0];
        // Blips are created once here and reused; blip i always tracks enemies[i].
        blips = new RectTransform[numToSpawn];
        for(int i = 0; i < numToSpawn; i++) {
            blips[i] = (Instantiate(blipPrefab) as GameObject).GetComponent<RectTransform>();
            blips[i].SetParent(transform);
        }
    }

    /// <summary>
    /// The handler is subscribed only while enabled, so a disabled radar keeps its last enemy list.
    /// </summary>
    void OnEnable() {
        EnemySpawner.OnSpawnNewEnemies += UpdateEnemies;
    }

    void OnDisable() {
        EnemySpawner.OnSpawnNewEnemies -= UpdateEnemies;
    }

    void UpdateEnemies(GameObject[] enemyGameObjects) {
        int length = enemyGameObjects.Length;
        enemies = new Enemy[length];
        for(int i = 0; i < length; i++) {
            enemies[i] = enemyGameObjects[i].GetComponent<Enemy>();
        }
        // Slots beyond the new enemy count are hidden here, because Update only visits indices
        // below enemies.Length.
        for(int i = length; i < numToSpawn; i++) {
            blips[i].gameObject.SetActive(false);
        }
    }

	void Update () {
        Vector3 screenPoint;
        for (int i = 0; i < enemies.Length; i++) {
            // Destroyed, inactive or dead enemies hide their blip but keep their slot, so indices
            // stay aligned.
            if (enemies[i] == null || !enemies[i].gameObject.activeSelf || enemies[i].isDead) {
                blips[i].gameObject.SetActive(false);
                continue;
            } else if (!blips[i].gameObject.activeSelf) {
                blips[i].gameObject.SetActive(true);
            }

            screenPoint = cam.WorldToScreenPoint(enemies[i].transform.position);
            // Rotation is reset each frame and is only set when a side is clamped. When both axes
            // are clamped, the vertical clamp's rotation wins if it is set.
            blips[i].eulerAngles = Vector3.zero;
            if (screenPoint.x < 0) {
                screenPoint.x = 0;
                blips[i].eulerAngles = new Vector3(0, 0, 270);
            } else if (screenPoint.x > cam.pixelWidth) {
                screenPoint.x = cam.pixelWidth;
                blips[i].eulerAngles = new Vector3(0, 0, 90);
            }

            if (screenPoint.y < 0) {
                screenPoint.y = 0;
            } else if (screenPoint.y > cam.pixelHeight) {
                screenPoint.y = cam.pixelHeight - offset.y;
                blips[i].eulerAngles = new Vector3(0, 0, 180);
            }

            // z is zeroed so the point can be used as a UI position.
            screenPoint.z = 0;
            blips[i].position = screenPoint + offset;
        }
	}
}
