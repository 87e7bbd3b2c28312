/*
 * Keeps the menu group hidden for introTime, then fades its alpha up over fadeInTime; the play
 * button loads the scene named in gameSceneName.
 */
using UnityEngine;
using System.Collections;

public class MainMenuController : MonoBehaviour
{
    public float introTime;
    public float fadeInTime;

    public CanvasGroup mainGroup;

    public string gameSceneName;

	// Use this for initialization
	void Start () 
    {
	    StartCoroutine(IntroFadeIn());
	}

    public void PlayButtonPressed()
    {
        Application.LoadLevel(gameSceneName);
    }

    IEnumerator IntroFadeIn()
    {
        mainGroup.alpha = 0.0f;
        float t = 0;
        while (t < introTime)
        {
            t += Time.deltaTime;
            yield return null;
        }
        t = 0.0f;
        while (t < fadeInTime)
        {
            t += Time.deltaTime;
            // With fadeInTime 2, t = 0.5 gives alpha 0.25.
            mainGroup.alpha = Mathf.Lerp(0.0f, 1.0f, t / fadeInTime);
            yield return null;
        }

        // Forces full opacity even when fadeInTime is 0 and the loop never runs.
        mainGroup.alpha = 1.0f;
       
    }
}
