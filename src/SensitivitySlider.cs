/*
 * Loads the saved aim sensitivity into the slider, and saves and applies each new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SensitivitySlider : MonoBehaviour {

    Slider slider;

	// Use this for initialization
	void Awake () {
        slider = GetComponent<Slider>();
        // 50 is used when no sensitivity has been saved yet.
        slider.value = PlayerPrefs.GetFloat("sensitivity", 50);
	}
	
   public void SetSensitivity() {
        PlayerPrefs.SetFloat("sensitivity", slider.value);
        Aim.sensitivity = slider.value;
        PlayerPrefs.Save();
   }
}
