/*
 * Hides the quit button in the editor; in the web player it becomes a fullscreen toggle instead of
 * quitting.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitButton : MonoBehaviour {

    void Awake() {
        if (Application.isEditor) {
            gameObject.SetActive(false);
        }

        if(Application.isWebPlayer) {
            Text text = GetComponentInChildren<Text>();
            text.text = "Fullscreen";
        }
    }

    public void QuitGameOnPress() {
        if(Application.isWebPlayer) {
            Screen.fullScreen = !Screen.fullScreen;
        } else {
            Application.Quit();
        }
    }
}
