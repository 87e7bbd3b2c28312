/*
 * Runs a coroutine that fires bullets for as long as the fire input is held. Each shot waits
 * timeBetweenShots before the next.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class Shoot : MonoBehaviour {
    public float timeBetweenShots;
    public Transform bulletSpawnPoint;
    public FlightController flightCont;
    public UnityEvent onShoot;

    void Start() {
        StartCoroutine(ShootCoroutine());
    }

    IEnumerator ShootCoroutine() {
        float t;
        while (true) {
            // While paused, the coroutine waits here before it reads input; a burst that is
            // already running does not check the pause again.
            while (Time.timeScale == 0) {
                yield return null;
            }
            if (Input.GetMouseButtonDown(0) || Input.GetButtonDown("Fire")) {
                // A shot fires only after a fresh press is detected, then repeats while the button
                // stays held.
                while (Input.GetMouseButton(0) || Input.GetButton("Fire")) {
                    // The bullet also gets the aircraft's current forward velocity, airSpeed along
                    // its forward axis.
                    BulletPool.FireBullet(bulletSpawnPoint.position, transform.forward, flightCont.transform.forward * flightCont.airSpeed, true);
                    onShoot.Invoke();
                    t = 0;
                    while (t < timeBetweenShots) {
                        t += Time.deltaTime;
                        yield return null;
                    }
                }
            }
            yield return null;
        }
    }
}
