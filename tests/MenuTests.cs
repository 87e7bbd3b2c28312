// The splash, the main menu and its screens, quitting, and the in-game pause menu (J1-J5, J7, J17).
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact starts at the splash from the base constructor; a wait of 3.2 s reaches the main menu.
/// </summary>
public class MenuTests : GameTest {
	[Fact]
	public void SplashFadesInLoadsMainMenuThenFadesOutAndGoes () {
		// One second in, the title is at half alpha, still fading in.
		Assert.Contains("text SplashTitle \"Tail Gunner\" alpha 0.5", Run("wait 1", "show"));
		Run("wait 1.9");
		// At 2.9 s the BootStrap level is still loaded and by 3.1 s MainMenu is, which is why
		// other tests wait 3.2 s.
		Assert.Equal("BootStrap", Application.loadedLevelName);
		Run("wait 0.2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// The splash controller survives the level load, keeps its title up about 1.5 s more, and
		// is gone 0.6 s after that.
		Assert.NotNull(Find<BootStrapSceneController>());
		Assert.Contains("SplashTitle", Run("wait 1.5", "show"));
		Run("wait 0.6");
		Assert.Null(Find<BootStrapSceneController>());
	}

	[Fact]
	public void MainMenuFadesInAfterTheIntroAndPlayLoadsTheGame () {
		Run("wait 3.2");
		MainMenuController menu = Find<MainMenuController>();
		// The group stays at alpha 0 through introTime, is half visible halfway through
		// fadeInTime, and is full after it.
		Assert.Equal(0f, menu.mainGroup.alpha);
		Run("wait " + (menu.introTime + menu.fadeInTime / 2));
		Assert.InRange(menu.mainGroup.alpha, 0.4f, 0.6f);
		Run("wait " + menu.fadeInTime);
		Assert.Equal(1f, menu.mainGroup.alpha);
		Run("click Play", "wait 0.1");
		Assert.Equal("Game", Application.loadedLevelName);
	}

	[Fact]
	public void MenuCameraFollowsTheFlybyWhoseSoundStartsPastItsTriggerOverRandomlySeekedMusic () {
		string shown = Run("wait 3.2", "show");
		Assert.Contains("sounds Music", shown);
		AudioSource music = Find<RandomSeekOnStart>().GetComponent<AudioSource>();
		// The music starts at a random point after 0 and within the clip's length.
		Assert.InRange(music.time, 0.001f, music.clip.length);
		PlayAudioOnPosition flyby = Find<PlayAudioOnPosition>();
		Assert.True(flyby.transform.position.z < flyby.zValueToTrigger);
		Assert.DoesNotContain("FlybyPlane", Run("wait 1", "show"));
		Run("wait 4");
		// The flyby stays silent below zValueToTrigger; once past it, the sound plays and the
		// camera aims within 1 degree of the plane.
		Assert.True(flyby.transform.position.z > flyby.zValueToTrigger);
		Assert.Contains("sounds FlybyPlane", Run("show"));
		Transform cam = Find<MainMenuCamera>().transform;
		Assert.InRange(Vector3.Angle(cam.forward, flyby.transform.position - cam.position), 0f, 1f);
	}

	[Fact]
	public void AchievementsScreenShowsEarnedAchievementsAndStatisticsAndHidesWithoutBlocking () {
		Run("wait 1");
		AchievementSystem.Instance.achievements["hostage"].earned = true;
		// Set before the menu appears; the achievements stay hidden until their button is clicked.
		AchievementSystem.Instance.lifetimeShots = 4;
		AchievementSystem.Instance.lifetimeKills = 1;
		Run("wait 2.2");
		Assert.DoesNotContain("Shoot the Hostage", Run("show"));
		string shown = Run("click Achievements", "show");
		Assert.Contains("text Name \"Shoot the Hostage\" alpha 1", shown);
		Assert.Contains("text Name \"The McClane\" alpha 0.5", shown);
		Assert.Equal(8, Find<VerticalLayoutGroup>().transform.childCount);
		Assert.Contains("text Shots \"4\" alpha 1", shown);
		// One kill from four shots gives 25%.
		Assert.Contains("text Accuracy \"25%\" alpha 1", shown);
		// While the screen is open, Play cannot be clicked; after Back, the click prints nothing.
		Assert.Contains("no button Play can be clicked", Run("click Play"));
		Assert.DoesNotContain("Shoot the Hostage", Run("click Back", "show"));
		Assert.Equal("", Run("click Play"));
		// Before any shot the accuracy is 0%.
		AchievementSystem.Instance.lifetimeShots = 0;
		AchievementSystem.Instance.lifetimeKills = 0;
		// Reloading the menu makes the screen show the zeroed statistics.
		Application.LoadLevel("MainMenu");
		Assert.Contains("text Accuracy \"0%\" alpha 1", Run("wait 0.1", "click Achievements", "show"));
	}

	[Fact]
	public void SensitivityIsSavedUsedByTheGunAndRestoredOnTheNextRun () {
		Run("wait 3.2", "slide Sensitivity 80");
		Assert.Equal(80f, Aim.sensitivity);
		// The slider sets Aim.sensitivity and writes a float entry to the prefs file at once.
		Assert.Contains("sensitivity\tf\t80", File.ReadAllText(prefsPath));
		// A new run that reads the same prefs file.
		Engine.Start(0);
		Assert.Contains("slider Sensitivity 80", Run("wait 3.2", "show"));
		Run("click Play", "wait 0.1", "axis Mouse X 1", "wait 0.5");
		// Half a second at full Mouse X with sensitivity 80 gives 180 + 40 = 220.
		Assert.Equal(220f, Find<Aim>().transform.localEulerAngles.y, 0);
	}

	[Fact]
	public void QuitEndsTheRunSavingPlayerPrefsAfterQuitMessages () {
		Run("wait 3.2");
		AchievementSystem.Instance.lifetimeKills = 7;
		Run("click Quit", "wait 0.1");
		Assert.True(Engine.HasQuit);
		Assert.Null(Find<AchievementSystem>());
		// Quitting destroys the AchievementSystem, writes its statistics to the prefs file, and
		// stops the clock, so a later wait leaves Time.time unchanged.
		Assert.Contains("lifetimeKills\ti\t7", File.ReadAllText(prefsPath));
		float time = Time.time;
		Run("wait 1");
		Assert.Equal(time, Time.time);
	}

	[Fact]
	public void PauseStopsTimeAndResumeRestartAndMainMenuGoOn () {
		StartGame();
		Transform player = Find<FlightController>().transform;
		Assert.True(Screen.lockCursor);
		string shown = Run("press Escape", "wait 0.1", "show");
		Assert.Contains("text Title \"Paused\" alpha 1", shown);
		Assert.Equal(0f, Time.timeScale);
		// Pausing sets timeScale to 0 and frees the cursor, so the player does not move during the
		// wait.
		Assert.False(Screen.lockCursor);
		Vector3 paused = player.position;
		Run("release Escape", "wait 1");
		Assert.Equal(paused, player.position);

		Run("click Resume", "wait 1");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Screen.lockCursor);
		Assert.NotEqual(paused, player.position);
		Assert.DoesNotContain("Paused", Run("show"));

		// Bullets in flight when the game restarts die with it and count nothing in the new game.
		Run("press Fire", "wait 0.5", "release Fire");
		Run("press Escape", "wait 0.1", "release Escape", "click Restart", "wait 0.1");
		Assert.Equal("Game", Application.loadedLevelName);
		// The old player is destroyed by the restart; Unity's == makes it compare equal to null.
		Assert.True(player == null);
		Assert.Equal(1f, Time.timeScale);
		// Three seconds give the old bullets time to expire.
		Run("wait 3");
		Assert.Equal(0, AchievementSystem.Instance.gameShots);

		Run("press Escape", "wait 0.1", "click MainMenu", "wait 0.1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// Leaving for the main menu from the pause screen also restores timeScale to 1.
		Assert.Equal(1f, Time.timeScale);
	}
}
