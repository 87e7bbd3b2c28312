/*
 * Aims and fires an automatic turret at enemies from the array that EnemySpawner.OnSpawnNewEnemies
 * last sent. A single coroutine, started in Start, loops forever: it scans targets until
 * IsValidTarget accepts one, then turns the gun toward a led position and fires pooled bullets
 * until the target stops being valid. The shots pass false for fireEvents, so they never reach
 * achievement stats. Every wait loop stalls while Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class AITurret : MonoBehaviour {
	public Transform gun;
	public Transform bulletSpawnPoint;
	public LayerMask dontShootAt;
   public UnityEvent onShoot;
	public float maxShootDistance  = 200.0f;
 	public float timeBetweenShots  = 0.2f;

	private GameObject[] targets;
	private float sqrShootDistance;
	private Transform trans;

	void Start () {
		// The limit is cached squared so IsValidTarget can compare SqrMagnitude without a square
		// root; the default of 200 gives 40000.
		sqrShootDistance = maxShootDistance * maxShootDistance;
		trans = transform;
		StartCoroutine(AimAndShoot());
	}

	void OnEnable () {
		EnemySpawner.OnSpawnNewEnemies += UpdateTargets;
	}

	void OnDisable () {
		EnemySpawner.OnSpawnNewEnemies -= UpdateTargets;
	}
 
	void UpdateTargets (GameObject[] newTargets) {
		targets = newTargets;
	}

	IEnumerator AimAndShoot () {
		Transform target = null;
		Vector3 targetPosition = Vector3.zero;
		Ray ray = new Ray();
		Vector3 direction;
		while (enabled) {
			while (Time.timeScale == 0) {
				yield return null;
			}
			int i = 0;
			while (target == null) {
				while (Time.timeScale == 0) {
					yield return null;
				}
				// Tests one entry per frame and wraps i back to 0 after the last, so a search over
				// N enemies can take up to N frames.
				if (targets != null) {
            if (i < targets.Length && targets[i] != null) {
               if (IsValidTarget(targets[i].transform)) {
                  target = targets[i].transform;
               }
            }
            i = i < targets.Length - 1 ? i + 1 : 0;
				}
				yield return null;
			}
			do {
				while (Time.timeScale == 0) {
					yield return null;
				}
				// Leads the target along its forward axis by 300 units per second of frame time.
				targetPosition = target.position + target.forward * 300.0f * Time.deltaTime;
				direction = (targetPosition - trans.position).normalized;
				gun.rotation = Quaternion.RotateTowards(gun.rotation, Quaternion.LookRotation(direction, trans.up), 120.0f * Time.deltaTime);
				ray.origin = bulletSpawnPoint.position;
				ray.direction = gun.forward;

            // Only fire if on target
				if (Vector3.Dot(direction, gun.forward) > 0.90f && !Physics.Raycast(ray, 100.0f, dontShootAt)) {
                // A dot above 0.9 means the gun points within about 26 degrees of the aim
                // direction; the raycast holds fire while anything on the dontShootAt layers lies
                // within 100 units ahead of the muzzle.
                BulletPool.FireBullet(bulletSpawnPoint.position, gun.forward, trans.forward * 75.0f, false);
                onShoot.Invoke();
                float t = 0.0f;
                while (t < timeBetweenShots) {
                    t += Time.deltaTime;
                    yield return null;
                }
				}
				yield return null;
			} while (IsValidTarget(target));
			target = null;
			yield return null;
		}
	}

	bool IsValidTarget (Transform target) {
		bool value = true;
		if (target == null || !target.gameObject.activeSelf) {
			return false;
		}
		// A target is valid only if it is active, not below the plane of the turret's up axis,
		// within 60 degrees of its backward axis and inside maxShootDistance.
		Vector3 direction = (target.position - trans.position).normalized;
		if (Vector3.Dot(direction, trans.up) < 0.0f) {
			value = false;
		} else if (Vector3.Dot(direction, -trans.forward) < 0.5f) {
			value = false;
		} else if (Vector3.SqrMagnitude(target.position - trans.position) > sqrShootDistance) {
			value = false;
		}
		return value;
	}
}
