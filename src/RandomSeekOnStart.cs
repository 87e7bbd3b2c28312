/*
 * Starts this object's audio clip at a random point in its length.
 */
using UnityEngine;

public class RandomSeekOnStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
        AudioSource s = GetComponent<AudioSource>();
        if (s == null) {
            return;
        } else {
            s.time = Random.Range(0, s.clip.length);
        }
	}
}
