/*
 * Spawns waves of enemy planes in three-plane formations behind the player and counts them down
 * through Enemy.OnCrash. When the live count reaches zero it adds one group and schedules the next
 * wave after timeBetweenWaves seconds. Each wave is announced through OnSpawnNewEnemies and
 * OnNewWave.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public delegate void SpawnEvent(GameObject[] newEnemies);
    public delegate void NewWave(int waveNumber, bool multipleWaves);

    public static event SpawnEvent OnSpawnNewEnemies;
    public static event NewWave OnNewWave;

    public GameObject[] friendlies;
    public GameObject enemyPrefab;

    public int currentWave;
    public int numGroupsToSpawn = 2;
    public bool multipleWaves = true;
    public float timeBetweenWaves = 10f;
    public float minSpawnAltitude;
    public float maxSpawnAltitude;

    private GameObject[] currentEnemies;
    private int liveEnemies;
    private Transform player;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        // Set before the first wave, because enemies choose targets from this array as soon as
        // they start.
        Enemy.targets = friendlies;

        SpawnNewWave();
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled spawner neither counts crashes nor
        // schedules waves.
        Enemy.OnCrash += EnemyCrashed;
    }

    private void OnDisable()
    {
        Enemy.OnCrash -= EnemyCrashed;
    }

    private void EnemyCrashed()
    {
        liveEnemies--;

        // With multipleWaves false only the first wave appears. Otherwise, e.g., after all 6
        // planes of a 2-group wave crash, numGroupsToSpawn becomes 3 and the next wave holds 9.
        if (liveEnemies <= 0 && multipleWaves)
        {
            numGroupsToSpawn++;
            Invoke("SpawnNewWave", timeBetweenWaves);
        }
    }

    private void SpawnNewWave()
    {
        // The first formation sits 1000 units behind the player at a random altitude, yawed 5
        // degrees off the player's heading.
        Vector3 spawnPosition = player.position - player.forward * 1000f;
        spawnPosition.y = Random.Range(minSpawnAltitude, maxSpawnAltitude);

        Vector3 spawnRotation = new Vector3(0f, player.eulerAngles.y + 5f, 0f);

        int numEnemies = numGroupsToSpawn * 3;

        liveEnemies = numEnemies;

        currentEnemies = new GameObject[numEnemies];

        // The loop steps by three, one formation per pass; with 2 groups i takes 0 and 3.
        for (int i = 0; i < numEnemies; i += 3)
        {
            // create the enemies in a formation of three
            currentEnemies[i] = Instantiate(enemyPrefab) as GameObject;
            currentEnemies[i].transform.position = spawnPosition;
            currentEnemies[i].transform.eulerAngles = spawnRotation;

            currentEnemies[i + 1] = Instantiate(enemyPrefab) as GameObject;
            // Wingmen sit 40 units to either side and 40 further back, in the player's axes.
            currentEnemies[i + 1].transform.position = spawnPosition + player.right * 40f - player.forward * 40f;
            currentEnemies[i + 1].transform.eulerAngles = spawnRotation;

            currentEnemies[i + 2] = Instantiate(enemyPrefab) as GameObject;
            currentEnemies[i + 2].transform.position = spawnPosition - player.right * 40f - player.forward * 40f;
            currentEnemies[i + 2].transform.eulerAngles = spawnRotation;

            // Each next formation lies 400 to 1000 further behind and up to 500 sideways, at a new
            // random altitude.
            spawnPosition -= player.forward * Random.Range(400f, 1000f) + player.right * Random.Range(-500, 500f);
            spawnPosition.y = Random.Range(minSpawnAltitude, maxSpawnAltitude);
        }

        if (OnSpawnNewEnemies != null)
            OnSpawnNewEnemies(currentEnemies);

        // Raised after the spawn event, so OnNewWave receives the 1-based number of the wave just
        // spawned.
        currentWave++;

        if (OnNewWave != null)
            OnNewWave(currentWave, multipleWaves);
    }
}
