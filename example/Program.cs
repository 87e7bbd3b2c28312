// The host: registers the scenes, starts the BootStrap scene and drives the frame loop with the
// commands read from standard input, one a line (see design.md, "The example's commands").
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// Scenes are registered first because Engine.Start(0) builds whatever scene is registered
	/// under index 0. Commands run until the game quits or input ends. When input ends first, Quit
	/// only sets a request, so one more Frame is needed for the engine to send OnApplicationQuit,
	/// destroy the objects and save PlayerPrefs.
	/// </summary>
	public static void Main (string[] args) {
		Scenes.Register();
		Engine.Start(0);
		string line;
		while (!Engine.HasQuit && (line = System.Console.In.ReadLine()) != null)
			Execute(line, System.Console.Out);
		if (!Engine.HasQuit) {
			Application.Quit();
			Engine.Frame();
		}
	}

	public static void Execute (string line, TextWriter output) {
		// Splitting on a null separator breaks on any whitespace and drops empty entries, so blank
		// lines and lines whose first word starts with # do nothing.
		string[] words = line.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return;
		// Names may hold spaces ("Mouse X"): the name is everything after the command, or up to the
		// last word for commands that take a value.
		string all = string.Join(" ", words, 1, words.Length - 1);
		string name = words.Length > 2 ? string.Join(" ", words, 1, words.Length - 2) : all;
		float value = 0f;
		// Example: "axis Mouse X 0.5" gives the words axis, Mouse, X and 0.5, so name is "Mouse X"
		// and value is 0.5. "axis 0.5" has only two words, so hasValue stays false and the command
		// is refused.
		bool hasValue = words.Length > 2 && float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);

		switch (words[0]) {
		case "wait":
			// wait reads its number from everything after the command, and Engine.Run turns
			// seconds into frames at 60 a second, so "wait 1.5" runs 90 frames.
			if (!float.TryParse(all, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				output.WriteLine("wait needs seconds: " + line);
			else
				Engine.Run(value);
			break;
		case "press":
		case "release":
			if (all.Length == 0)
				output.WriteLine(words[0] + " needs a name: " + line);
			else
				Engine.SetHeld(all, words[0] == "press");
			break;
		case "axis":
			if (!hasValue)
				output.WriteLine("axis needs a name and a value: " + line);
			else
				Engine.SetAxis(name, value);
			break;
		case "click":
			Click(all, output);
			break;
		case "slide":
			if (!hasValue)
				output.WriteLine("slide needs a name and a value: " + line);
			else
				Slide(name, value, output);
			break;
		case "toggle":
			SwitchOn(all, output);
			break;
		case "show":
			Show(output);
			break;
		default:
			output.WriteLine("unknown command: " + line);
			break;
		}
	}

	// Presses the named button if the pointer could reach it: every CanvasGroup above it lets it take
	// clicks, and no later top-level screen of its canvas blocks raycasts over it.
	static void Click (string name, TextWriter output) {
		Button target = null;
		// There is no break, so when several reachable buttons share the name, the last one
		// FindObjectsOfType returns is pressed.
		foreach (Button button in Object.FindObjectsOfType<Button>()) {
			if (button.gameObject.name == name && button.enabled && button.gameObject.activeInHierarchy && Reachable(button.transform))
				target = button;
		}
		if (target == null) {
			output.WriteLine("no button " + name + " can be clicked");
			return;
		}
		target.onClick.Invoke();
	}

	/// <summary>
	/// Two tests decide. First, a CanvasGroup on the button or on any ancestor that is not
	/// interactable, or does not block raycasts, makes the button unreachable. Then the root's
	/// child that holds the button (its screen) is compared with the root's later children, and any
	/// active one whose CanvasGroup blocks raycasts covers it. Example: in the Game scene, a
	/// Restart button on PauseMenu can't be clicked while GameOverMenu, a later sibling, is shown.
	/// </summary>
	static bool Reachable (Transform t) {
		for (Transform p = t; p != null; p = p.parent) {
			CanvasGroup group = p.GetComponent<CanvasGroup>();
			if (group != null && (!group.interactable || !group.blocksRaycasts))
				return false;
		}
		Transform root = t.root;
		if (root == t)
			return true;
		Transform screen = t;
		while (screen.parent != root)
			screen = screen.parent;
		bool above = false;
		for (int i = 0; i < root.childCount; i++) {
			Transform other = root.GetChild(i);
			if (other == screen) {
				above = true;
				continue;
			}
			// Earlier siblings lie under the screen and never block. Inactive siblings, and
			// siblings without a CanvasGroup, don't block either.
			if (!above || !other.gameObject.activeSelf)
				continue;
			CanvasGroup group = other.GetComponent<CanvasGroup>();
			if (group != null && group.blocksRaycasts)
				return false;
		}
		return true;
	}

	static void Slide (string name, float value, TextWriter output) {
		foreach (Slider slider in Object.FindObjectsOfType<Slider>()) {
			if (slider.gameObject.name == name) {
				slider.value = value;
				return;
			}
		}
		output.WriteLine("no slider " + name);
	}

	// Switches the named toggle on after switching its siblings off, as a ToggleGroup would.
	static void SwitchOn (string name, TextWriter output) {
		foreach (Toggle toggle in Object.FindObjectsOfType<Toggle>()) {
			if (toggle.gameObject.name != name)
				continue;
			Transform parent = toggle.transform.parent;
			if (parent != null) {
				// GetComponentsInChildren covers every descendant of the parent, not only direct
				// siblings, and returns the toggle itself too, hence the check. In the main menu,
				// switching on Good turns Fast and Fantastic off first.
				foreach (Toggle other in parent.GetComponentsInChildren<Toggle>()) {
					if (other != toggle)
						other.isOn = false;
				}
			}
			toggle.isOn = true;
			return;
		}
		output.WriteLine("no toggle " + name);
	}

	static void Show (TextWriter o) {
		o.WriteLine("scene " + Application.loadedLevelName);

		foreach (Text text in Object.FindObjectsOfType<Text>()) {
			float alpha = Alpha(text.transform);
			// Texts under a hidden screen (alpha 0) are left out. Newlines are written as
			// backslash-n, so each text stays on one output line.
			if (alpha > 0f)
				o.WriteLine("text " + text.gameObject.name + " \"" + (text.text ?? "").Replace("\n", "\\n") + "\" alpha " + F(alpha));
		}
		foreach (Slider slider in Object.FindObjectsOfType<Slider>())
			o.WriteLine("slider " + slider.gameObject.name + " " + F(slider.value));
		foreach (Toggle toggle in Object.FindObjectsOfType<Toggle>()) {
			if (toggle.isOn)
				o.WriteLine("toggle " + toggle.gameObject.name + " on");
		}
		foreach (LerpColor bar in Object.FindObjectsOfType<LerpColor>()) {
			Color c = bar.GetComponent<Image>().color;
			o.WriteLine("health (" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")");
		}
		foreach (RadarBlipController radar in Object.FindObjectsOfType<RadarBlipController>()) {
			StringBuilder blips = new StringBuilder("radar");
			int count = 0;
			for (int i = 0; i < radar.transform.childCount; i++) {
				Transform blip = radar.transform.GetChild(i);
				if (!blip.gameObject.activeSelf)
					continue;
				blips.Append(" (" + F(blip.position.x) + ", " + F(blip.position.y) + ")");
				count++;
			}
			o.WriteLine(count == 0 ? "radar none" : blips.ToString());
		}

		Camera cam = Camera.main;
		if (cam != null)
			o.WriteLine("camera fov " + F(cam.fieldOfView));
		foreach (Aim gun in Object.FindObjectsOfType<Aim>())
			o.WriteLine("gun " + V(gun.transform.localEulerAngles));

		foreach (FlightController player in Object.FindObjectsOfType<FlightController>())
			o.WriteLine("player " + Pose(player.transform));
		foreach (Wingman wingman in Object.FindObjectsOfType<Wingman>()) {
			// The flight leader, the menu's flyby plane, is skipped.
			if (!wingman.flightLeader)
				o.WriteLine("wingman " + wingman.gameObject.name + " " + Pose(wingman.transform) + (wingman.gameObject.tag == "Dead" ? " down" : ""));
		}
		foreach (Enemy enemy in Object.FindObjectsOfType<Enemy>()) {
			if (!enemy.isDead)
				o.WriteLine("enemy " + Pose(enemy.transform));
		}
		foreach (EnemySpawner spawner in Object.FindObjectsOfType<EnemySpawner>())
			o.WriteLine("wave " + spawner.currentWave);

		// The engine records the name of the GameObject whose AudioSource played, not the clip
		// name, so the player's shots show up as Gun.
		List<string> sounds = Engine.SoundsStarted;
		if (sounds.Count > 0) {
			// In order of first start, with a count when a sound started more than once.
			List<string> names = new List<string>();
			Dictionary<string, int> counts = new Dictionary<string, int>();
			foreach (string s in sounds) {
				if (!counts.ContainsKey(s)) {
					names.Add(s);
					counts[s] = 0;
				}
				counts[s]++;
			}
			StringBuilder line = new StringBuilder("sounds");
			foreach (string s in names)
				line.Append(" " + s + (counts[s] > 1 ? " x" + counts[s] : ""));
			o.WriteLine(line.ToString());
			// The list is emptied after printing, so the next show lists only the sounds started
			// since this one.
			sounds.Clear();
		}

		LPPTerrain[] terrains = Object.FindObjectsOfType<LPPTerrain>();
		if (terrains.Length > 0) {
			int terrainVerts = 0, waterVerts = 0;
			foreach (LPPTerrain t in terrains)
				terrainVerts += VertexCount(t.GetComponent<MeshFilter>());
			foreach (Water w in Object.FindObjectsOfType<Water>())
				waterVerts += VertexCount(w.GetComponent<MeshFilter>());
			o.WriteLine("terrain vertices " + terrainVerts + ", water vertices " + waterVerts);
		}
	}

	// The alpha the text is drawn with: the product of the CanvasGroups above it.
	static float Alpha (Transform t) {
		// Example: a text in a screen at alpha 0.5, under a group at alpha 0.8, gives 0.4. Any
		// group at 0 gives 0, and Show then hides the text.
		float alpha = 1f;
		for (; t != null; t = t.parent) {
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null)
				alpha *= group.alpha;
		}
		return alpha;
	}

	static int VertexCount (MeshFilter filter) {
		return filter != null && filter.sharedMesh != null ? filter.sharedMesh.vertexCount : 0;
	}

	static string Pose (Transform t) {
		return V(t.position) + " heading " + F(t.eulerAngles.y);
	}

	static string V (Vector3 v) {
		return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
	}

	static string F (float f) {
		// Prints at most two decimals, with no trailing zeros and a dot in every culture: 1.234
		// prints as 1.23 and 3 as 3.
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
