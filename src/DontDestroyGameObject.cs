/*
 * Keeps its GameObject alive across scene loads from Awake on.
 */
using UnityEngine;

public class DontDestroyGameObject : MonoBehaviour {

	void Awake () {
		DontDestroyOnLoad(this.gameObject);
	}
}
