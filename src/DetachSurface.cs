/*
 * Breaks a part off a plane: it tags the part Dead so bullets stop counting hits on it, unparents
 * it, gives it physics and forward velocity, and destroys it 20 seconds later.
 */
using UnityEngine;
using System.Collections;

public class DetachSurface : MonoBehaviour {

   public float detachSpeed   = 75.0f;

	public void Detach () {
		this.tag             = "Dead";
		transform.parent     = null;
		rigidbody.isKinematic  = false;
		rigidbody.velocity     = transform.forward * this.detachSpeed;
		rigidbody.AddForceAtPosition(Vector3.up, Random.insideUnitSphere);
		StartCoroutine(WaitAndDestroy());
	}

	IEnumerator WaitAndDestroy () {
		yield return new WaitForEndOfFrame();
		this.tag             = "Dead";
		float t = 0.0f;
		while (t < 20.0f) {
			t += Time.deltaTime;
			yield return null;
		}
		Destroy(gameObject);
	}
}
