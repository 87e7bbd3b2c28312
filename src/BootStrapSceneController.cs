/*
 * Fades its CanvasGroup in over 2 seconds, holds for 1 second, loads MainMenu and fades out over 2
 * more seconds before destroying itself; DontDestroyOnLoad keeps it alive through the load.
 */
using UnityEngine;
using System.Collections;

public class BootStrapSceneController : MonoBehaviour {

	private CanvasGroup group;

	void Awake () {
		DontDestroyOnLoad(gameObject);
		group = GetComponentInChildren<CanvasGroup>();
		group.alpha = 0.0f;
		StartCoroutine(LoadSceneThenFadeOut());
	}

	IEnumerator LoadSceneThenFadeOut () {
		float t = 0.0f;
		while (t < 2.0f) {
			t += Time.deltaTime;
			group.alpha = Mathf.Lerp(0.0f, 1.0f, t / 2.0f);
			yield return null;
		}

		t = 0.0f;
		while (t < 1.0f) {
			t += Time.deltaTime;
			yield return null;
		}

		Application.LoadLevel("MainMenu");
		t = 0.0f;
		while (t < 2.0f) {
			t += Time.deltaTime;
			group.alpha = Mathf.Lerp(1.0f, 0.0f, t / 2.0f);
			yield return null;
		}

		Destroy(gameObject);
	}

}
