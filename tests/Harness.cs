// Shared by the tests: each test starts the example's BootStrap scene afresh, with its own PlayerPrefs
// file, and drives it with the example's own commands.
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest {
	protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N") + ".txt");

	protected GameTest () {
		System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsPath);
		Scenes.Register();
		Engine.Start(0);
	}

	// Runs the example's commands and returns what they printed.
	protected static string Run (params string[] lines) {
		StringWriter output = new StringWriter();
		foreach (string line in lines)
			Program.Execute(line, output);
		return output.ToString();
	}

	// From the splash through the main menu into the game.
	protected static void StartGame () {
		Run("wait 3.2", "click Play", "wait 0.1");
		Assert.Equal("Game", Application.loadedLevelName);
	}

	protected static T Find<T> () where T : Object {
		T[] found = Object.FindObjectsOfType<T>();
		return found.Length > 0 ? found[0] : null;
	}
}
