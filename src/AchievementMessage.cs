/*
 * Shows a toast for each unlocked achievement: it instantiates the message prefab under this
 * object, fills it through AchievementUIPanel, plays the sound, and destroys the toast after 10
 * seconds of scaled time.
 */
using UnityEngine;
using System.Collections;

public class AchievementMessage : MonoBehaviour {

	public RectTransform messagePrefab;
	public AudioSource source;

	void OnEnable () {
		AchievementSystem.OnAchievementUnlocked += ShowMessage;
	}

	void OnDisable () {
		AchievementSystem.OnAchievementUnlocked -= ShowMessage;
	}

	void ShowMessage (Achievement a) {
		RectTransform rt = Instantiate(messagePrefab) as RectTransform;
		rt.SetParent(transform);
		AchievementUIPanel panel = rt.GetComponent<AchievementUIPanel>();
		panel.UpdateTextBoxes(a);
		source.Play();
		StartCoroutine(DestroyAfterDelay(rt.gameObject));
	}

	IEnumerator DestroyAfterDelay (GameObject go) {
		float t = 0.0f;
		while(t < 10.0f) {
			t += Time.deltaTime;
			yield return null;
		}
		Destroy(go);
	}
}
