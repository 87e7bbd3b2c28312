/*
 * Runs the pause menu and the game-over screen by toggling CanvasGroups, Time.timeScale and cursor
 * lock. A coroutine started in Awake opens the pause menu on Escape until ShowGameOverMenu sets
 * gameOver. The game-over coroutine waits, fills in stats from AchievementSystem, fades in the
 * blackout, then freezes time and raises OnGameOver.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class InGameMenuController : MonoBehaviour {
    public delegate void GameOver();
    public static event GameOver OnGameOver;

    public CanvasGroup blackout;
    public CanvasGroup inGameMenu;
    public CanvasGroup gameOverMenu;
    public float gameOverMenuDelay;
    public float gameOverMenuFadeTime;
    public Text scoreText;

    float gameTimeScale;
    bool gameOver;

    void Awake() {
        // The starting time scale, restored when leaving the pause menu or loading a scene, since
        // pausing sets it to 0.
        gameTimeScale = Time.timeScale;
        StartCoroutine(Listener());
        Screen.lockCursor = true;
    }

    IEnumerator Listener() {
        while (!gameOver) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                ShowInGameMenu();
            }
            yield return null;
        }
    }

    void ShowInGameMenu() {
        // If the menu is already open, returns without changing the time scale again.
        if (inGameMenu.alpha == 1)
            return;

        Screen.lockCursor = false;
        Time.timeScale = 0;

        inGameMenu.interactable = true;
        inGameMenu.blocksRaycasts = true;
        inGameMenu.alpha = 1;
    }

    public void BackToGame() {
        Screen.lockCursor = true;
        Time.timeScale = gameTimeScale;

        inGameMenu.alpha = 0;
        inGameMenu.interactable = false;
        inGameMenu.blocksRaycasts = false;
    }

    public void Restart() {
        Time.timeScale = gameTimeScale;
        Application.LoadLevel(Application.loadedLevel);
    }

    public void MainMenu() {
        Time.timeScale = gameTimeScale;
        Application.LoadLevel("MainMenu");
    }

    public void ShowGameOverMenu() {
        gameOver = true;
        StartCoroutine(FadeInGameOverMenu());
    }

    IEnumerator FadeInGameOverMenu() {
        AchievementSystem system = AchievementSystem.Instance;
        float t = 0;
        while (t < gameOverMenuDelay) {
            t += Time.deltaTime;
            yield return null;
        }
        string accuracyString;
        // Accuracy is shown as 0% when there are no kills.
        if (system.gameKills > 0)
            accuracyString = (system.gameAccuracy * 100).ToString("0.##") + "%";
        else
            accuracyString = "0%";
        scoreText.text = "Waves: " + system.gameWaves + "\nKills: " + system.gameKills + "\nAccuracy: " + accuracyString;

        t = 0;
        while (t < gameOverMenuFadeTime) {
            t += Time.deltaTime;
            blackout.alpha = Mathf.Lerp(0, 1, t / gameOverMenuFadeTime);
            yield return null;
        }
        // Time is frozen only after both waits, because they advance by Time.deltaTime, which
        // Time.timeScale scales; at 0 they would never finish.
        Time.timeScale = 0;
        if (OnGameOver != null) {
            OnGameOver.Invoke();
        }

        Screen.lockCursor = false;
        blackout.alpha = 1;
        gameOverMenu.alpha = 1;
        gameOverMenu.interactable = true;
        gameOverMenu.blocksRaycasts = true;
    }
}
