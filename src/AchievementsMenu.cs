/*
 * Builds the achievements and statistics screen once in Awake from AchievementSystem.Instance. It
 * adds one AchievementUIPanel per achievement under the layout group and writes every record and
 * lifetime counter as text. ShowMenu and HideMenu toggle the screen through the CanvasGroup rather
 * than deactivating the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsMenu : MonoBehaviour {

	public VerticalLayoutGroup achievementLayoutGroup;
	public RectTransform achievementUIPrefab;

	// Stat UI Text fields
	public Text highKillsText;
	public Text highWavesText;
	public Text highAccuracyText;
	public Text gamesPlayedText;
	public Text killsText;
	public Text shotsText;
	public Text wavesText;
	public Text accuracyText;

	private CanvasGroup group;

	void Awake () {
		if (AchievementSystem.Instance == null) {
			return;
		}
		AchievementSystem ASI = AchievementSystem.Instance;
		group = GetComponent<CanvasGroup>();
		// Panels are added in the order the dictionary enumerates its keys, and the layout group
		// stacks them.
		foreach (string key in ASI.achievements.Keys) {
			RectTransform rt = Instantiate(achievementUIPrefab) as RectTransform;
			rt.SetParent(achievementLayoutGroup.transform);
			AchievementUIPanel panel = rt.GetComponent<AchievementUIPanel>();
			panel.UpdateTextBoxes(ASI.achievements[key]);
		}
		highKillsText.text  = ASI.gameKillsRecord.ToString();
		highWavesText.text  = ASI.gameWavesRecord.ToString();
		highAccuracyText.text = (ASI.gameAccuracyRecord * 100.0f).ToString("0.##") + "%";
		gamesPlayedText.text  = ASI.lifetimeGames.ToString();
		killsText.text        = ASI.lifetimeKills.ToString();
		shotsText.text        = ASI.lifetimeShots.ToString();
		wavesText.text        = ASI.lifetimeWaves.ToString();
		accuracyText.text     = ASI.lifetimeShots > 0 ? (ASI.lifetimeAccuracy * 100.0f).ToString("0.##") + "%" : "0%";
	}

	/// <summary>
	/// Alpha, interactable and blocksRaycasts change together, so a hidden menu neither shows nor
	/// swallows clicks.
	/// </summary>
	public void ShowMenu () {
		group.alpha = 1.0f;
		group.interactable   = true;
		group.blocksRaycasts = true;
	}

	public void HideMenu () {
		group.alpha = 0.0f;
		group.interactable   = false;
		group.blocksRaycasts = false;
	}
}
