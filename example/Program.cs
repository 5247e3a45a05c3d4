// The start: loads the scene, steps frames of 1/30 s and reads a player's commands from standard input.
// Usage: dotnet run --project example [prefs-file]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Invariant culture on every thread, so numbers in commands parse and numbers in printed reports
/// format with a dot, whatever the machine's locale; Run and Look also pass the invariant culture
/// explicitly.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// With no argument the prefs are read from and kept in playerprefs.txt in the working
		// directory.
		Scene.Start(args.Length > 0 ? args[0] : "playerprefs.txt");
		// Frame / Frame rounds to 1, so exactly one frame is stepped before the first command is
		// read.
		Host.Wait(Host.Frame);
		string line;
		// Input ends on a "quit" line, at the end of standard input, or once the game asks to
		// quit. The quit request is checked again between the frames of every wait.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
			Console.Write(Host.Run(line));
	}
}

/// <summary>
/// Unity's part at run time: the frame loop, the input and the screen the player reads.
/// </summary>
public static class Host {
	/// <summary>
	/// Fixed step of 1/30 s (about 0.0333 s). Every simulated frame uses it, so the same commands
	/// always give the same run.
	/// </summary>
	public const float Frame = 1 / 30f;
	static readonly CultureInfo en = CultureInfo.InvariantCulture;

	public static void Wait(float seconds) {
		// Seconds are rounded to whole frames. For example, 0.1 s gives round(3.0) = 3 steps, 0.01
		// s gives round(0.3) = 0 steps, and any negative time gives none.
		for (int i = (int)Math.Round(seconds / Frame); i > 0 && !Application.quitRequested; i--) Engine.Step(Frame);
	}

	/// <summary>
	/// Runs one command line and returns what it prints.
	/// </summary>
	public static string Run(string line) {
		// Words are split on spaces and empty entries are dropped, so "key  W" equals "key W".
		// Arguments are positional from w[1] on and must be present.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return "";
		switch (w[0]) {
			case "wait":
				Wait(float.Parse(w[1], en));
				return "";
			case "axis":
				Input.SetAxis(w[1], float.Parse(w[2], en));
				return "";
			case "key":
			case "release":
				// Enum.Parse is case-sensitive, so the word must match a KeyCode name exactly.
				// "key" holds the key down and "release" lets it go.
				Input.SetKey(Enum.Parse<KeyCode>(w[1]), w[0] == "key");
				return "";
			case "tilt":
				Input.acceleration = new Vector3(float.Parse(w[1], en), float.Parse(w[2], en), float.Parse(w[3], en));
				return "";
			case "touch":
				// Touch steering and throttle are written straight into Inputs' static fields and
				// stay until the next touch command.
				Inputs.touchSteer = new Vector2(float.Parse(w[1], en), float.Parse(w[2], en));
				Inputs.touchThrottle = float.Parse(w[3], en);
				return "";
			case "net":
				// Only the word "on" means reachable; any other word cuts the network. check()
				// runs before the reply is built, so the printed HasInternet reflects the new
				// state.
				Application.internetReachability = w[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
				ConnectionMGR.check();
				return "network " + w[1] + ", ConnectionMGR.HasInternet " + ConnectionMGR.HasInternet + "\n";
			case "click":
				// The name is every word after the command, so buttons with spaces such as "Fuel
				// Banner On" work.
				return Click(Name(w));
			case "press":
			case "lift":
				// Press and lift call the pointer handler on every component of the first object
				// found with that name, each with a fresh, empty PointerEventData.
				GameObject target = Find(Name(w));
				if (target == null) return Name(w) + " is not shown\n";
				foreach (Component c in target.GetComponents<Component>()) {
					if (w[0] == "press" && c is IPointerDownHandler down) down.OnPointerDown(new PointerEventData());
					if (w[0] == "lift" && c is IPointerUpHandler up) up.OnPointerUp(new PointerEventData());
				}
				return "";
			case "look":
				return Look();
			default:
				return "unknown command: " + w[0] + "\n";
		}
	}

	/// <summary>
	/// For "click Banner On" the words are [click, Banner, On], which gives "Banner On". A command
	/// with no name gives "".
	/// </summary>
	static string Name(string[] words) { return string.Join(" ", words, 1, words.Length - 1); }

	/// <summary>
	/// The active object of that name in the running scene, or null.
	/// </summary>
	public static GameObject Find(string name) {
		// The first match wins. With duplicate names, such as the two "Resume" buttons, the result
		// is whichever object the search yields first.
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) if (go.name == name) return go;
		return null;
	}

	/// <summary>
	/// Taps the shown button of that name, as a finger would.
	/// </summary>
	public static string Click(string name) {
		// Unlike Find, an object of that name is skipped unless it has an enabled Button. This
		// lets a disabled button, such as Continue, stay untappable while a later object of the
		// same name still gets the tap. Only one button is invoked.
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
			Button button = go.name == name ? go.GetComponent<Button>() : null;
			if (button == null || !button.enabled) continue;
			button.onClick.Invoke();
			return "";
		}
		return name + " is not shown\n";
	}

	/// <summary>
	/// The report has one status line, then every shown UI object, then each body with Health, then
	/// the arrow and the map cameras.
	/// </summary>
	public static string Look() {
		var s = new StringBuilder();
		PlayerController car = PlayerController.instance;
		// Without a player car, health prints "-" and flight prints False.
		Health health = car != null ? car.GetComponent<Health>() : null;
		s.AppendFormat(en, "state {0}, time scale {1:0.##}, fuel {2:0.00}/3, stars {3}/{4}, health {5}, flight {6}, volume {7:0.##}\n",
			Game.state, Time.timeScale, Game.fuel, Collectable.GetCollected(), Collectable.GetTotal(),
			health != null ? health.current + "/" + health.max : "-", car != null && car.flight, AudioListener.volume);
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			if (go.transform.parent == null) ShowUi(go.transform, go.name, s);
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) {
			var body = go.GetComponent<Rigidbody>();
			var hp = go.GetComponent<Health>();
			var npc = go.GetComponent<HoverNPC>();
			// Both a Rigidbody and a Health are needed, so pooled projectiles and the ground are
			// left out. Cars and police are listed.
			if (body == null || hp == null) continue;
			// Police report their own isDead flag; any other body counts as dead only at exactly
			// zero health.
			bool dead = npc != null ? npc.isDead : hp.current == 0;
			s.AppendFormat(en, "{0} {1} at {2}, speed {3:0.0}, health {4}{5}\n", npc != null ? "police" : "car",
				go.name, go.transform.position, body.velocity.magnitude, hp.current, dead ? ", dead" : "");
		}
		Arrow[] arrows = UnityEngine.Object.FindObjectsOfType<Arrow>();
		// Only the first Arrow found is reported.
		Arrow arrow = arrows.Length > 0 ? arrows[0] : null;
		if (arrow != null)
			s.AppendFormat(en, "arrow heading {0:0}, colour {1}, checkpoint {2}\n", arrow.transform.eulerAngles.y,
				arrow.GetComponent<Renderer>().material.color, Checkpoint.current != null ? Checkpoint.current.name : "none");
		foreach (MapCamera map in UnityEngine.Object.FindObjectsOfType<MapCamera>()) s.AppendFormat(en, "map camera at {0}\n", map.transform.position);
		return s.ToString();
	}

	/// <summary>
	/// Prints the active UI objects under a root with their text, fill or alpha.
	/// </summary>
	static void ShowUi(Transform t, string path, StringBuilder s) {
		var parts = new List<string>();
		foreach (Component c in t.GetComponents<Component>()) {
			// The checks run in order and stop at the first match, so each component adds at most
			// one part. A disabled Image gives "(image hidden)". An Image at fill 0.5 and alpha 1
			// gives "fill 0.50 alpha 1.00". A full, opaque Image gives "image".
			if (c is Text text) parts.Add(text.enabled ? "\"" + text.text + "\"" : "(text hidden)");
			else if (c is Image image && !image.enabled) parts.Add("(image hidden)");
			else if (c is Image fill && (fill.fillAmount < 1 || fill.color.a < 1)) parts.Add(string.Format(en, "fill {0:0.00} alpha {1:0.00}", fill.fillAmount, fill.color.a));
			else if (c is Image) parts.Add("image");
			else if (c is CanvasGroup group) parts.Add(string.Format(en, "alpha {0:0.00}", group.alpha));
			else if (c is Button button) parts.Add(button.enabled ? "[button]" : "[button off]");
		}
		// An object with none of these components prints no line, but its children are still
		// walked.
		if (parts.Count > 0) s.Append("  ").Append(path).Append(' ').Append(string.Join(" ", parts)).Append('\n');
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) ShowUi(child, path + "/" + child.name, s);
	}
}
