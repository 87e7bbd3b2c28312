/*
 * Fills the name and description texts from an Achievement and draws unearned ones at half opacity
 * through the object's CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUIPanel : MonoBehaviour {

	public Text nameText;
	public Text descriptionText;


	public void UpdateTextBoxes (Achievement a) {
		CanvasGroup group = GetComponent<CanvasGroup>();
		group.alpha = a.earned ? 1.0f : 0.5f;
		nameText.text = a.name;
		descriptionText.text = a.description;
	}

}
