/*
 * Turns toward the target every frame in LateUpdate, after all Update calls have moved things.
 */
using UnityEngine;

public class MainMenuCamera : MonoBehaviour
{
	public Transform targetTrans;

	void LateUpdate()
	{
		transform.LookAt(targetTrans);
	}
}
