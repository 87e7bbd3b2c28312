/*
 * While the left mouse button or Fire is held, it moves the camera once per interval to a random
 * point on a sphere of radius amplitude around its starting local position. It snaps back on
 * release and holds still while paused.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour {

	public float amplitude;
	public float interval;

	private Transform trans;
	private Vector3   startPosition;

	void Start () {
		this.trans = transform;
		startPosition = this.trans.localPosition;
		StartCoroutine(ShakeCoroutine());
	}

	IEnumerator ShakeCoroutine () {
		while (enabled) {
			while (Time.timeScale == 0)
				yield return null;
			while (Input.GetMouseButton(0) || Input.GetButton("Fire")) {
				this.trans.localPosition = startPosition + Random.onUnitSphere * amplitude;
				float t = 0.0f;
				while (t < interval) {
					t += Time.deltaTime;
					yield return null;
				}
			}
			this.trans.localPosition = startPosition;
			yield return null;
		}
	}
}
