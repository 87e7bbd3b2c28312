/*
 * Turns the gun view with the mouse each physics step, pitching about its own right axis and
 * yawing about the parent's up axis, then clamps the local angles.
 */
using UnityEngine;

public class Aim : MonoBehaviour {

	private Transform trans;
	private Transform parent;

	public static float sensitivity;

	void Awake () {
		sensitivity = PlayerPrefs.GetFloat("sensitivity", 50.0f);
		trans  = transform;
		parent = trans.parent;
	}

	void FixedUpdate () {
		trans.Rotate(
			trans.right,
			-Input.GetAxis("Mouse Y") * Time.deltaTime * sensitivity,
			Space.World
		);
		trans.Rotate(
			parent.up,
			Input.GetAxis("Mouse X") * Time.deltaTime * sensitivity,
			Space.World
		);
		Vector3 euler = trans.localEulerAngles;
		euler.y = Mathf.Clamp(euler.y,     130.0f, 230.0f);
		// Euler x wraps into 0 to 360, so pitch between 180 and 330 is held at 330 and pitch
		// between 10 and 180 is held at 10.
		if (euler.x < 330.0f && euler.x > 180.0f) {
			euler.x = 330.0f;
		} else if (euler.x > 10.0f && euler.x < 180.0f) {
			euler.x = 10.0f;
		}
		euler.z = 0.0f;
		trans.localEulerAngles = euler;
	}
}
