/*
 * Waits until the object's z reaches zValueToTrigger, checking once per frame, then plays its
 * AudioSource once.
 */
using System.Collections;
using UnityEngine;

public class PlayAudioOnPosition : MonoBehaviour
{
    private AudioSource source;

    public float zValueToTrigger = -100.0f;

    void Awake()
    {
		source = GetComponent<AudioSource>();
		// If z already meets the trigger, the coroutine plays the sound right away, during Awake.
		StartCoroutine(WaitThenPlay());
    }

	IEnumerator WaitThenPlay()
	{
		while(transform.position.z < zValueToTrigger)
		{
			yield return null;
		}
		source.Play();
	}
}
