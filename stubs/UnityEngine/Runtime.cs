// Stand-in for Unity's runtime services (Time, Input, PlayerPrefs, Application, Screen, SystemInfo,
// AudioListener, Debug, Gizmos): plain implementations; the host sets input, network and the prefs file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale = 1;
		public static int frameCount { get; private set; }

		internal static void Advance(float seconds) {
			frameCount++;
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			time += deltaTime;
		}

		internal static void Reset() {
			time = deltaTime = unscaledDeltaTime = 0;
			timeScale = 1;
			frameCount = 0;
		}
	}

	public enum KeyCode { None = 0, Escape = 27, LeftShift = 304 }

	public static class Input {
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();

		/// <summary>
		/// The device's acceleration; the host sets it.
		/// </summary>
		public static Vector3 acceleration { get; set; }

		public static float GetAxis(string axisName) {
			float value;
			axes.TryGetValue(axisName, out value);
			return value;
		}
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		/// <summary>
		/// True on the first frame after the key went down.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetKey(KeyCode key, bool hold) {
			if (!hold) held.Remove(key);
			else if (held.Add(key)) pressed.Add(key);
		}

		internal static void BeginFrame() {
			down = pressed;
			pressed = new HashSet<KeyCode>();
		}

		internal static void Reset() {
			axes.Clear();
			held.Clear();
			down.Clear();
			pressed.Clear();
			acceleration = Vector3.zero;
		}
	}

	/// <summary>
	/// Kept in a plain text file, one key=value a line, written on every change.
	/// </summary>
	public static class PlayerPrefs {
		static Dictionary<string, string> prefs = new Dictionary<string, string>();
		static string _file;

		/// <summary>
		/// The host sets the file; setting it reloads the prefs from it (null: in memory only).
		/// </summary>
		public static string file {
			get { return _file; }
			set {
				_file = value;
				prefs.Clear();
				if (value == null || !File.Exists(value)) return;
				foreach (string line in File.ReadAllLines(value)) {
					int i = line.IndexOf('=');
					if (i > 0) prefs[line.Substring(0, i)] = line.Substring(i + 1);
				}
			}
		}

		static void Write() {
			if (_file == null) return;
			var lines = new List<string>();
			foreach (var p in prefs) lines.Add(p.Key + "=" + p.Value);
			File.WriteAllLines(_file, lines);
		}

		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) {
			string s;
			int value;
			return prefs.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "") {
			string s;
			return prefs.TryGetValue(key, out s) ? s : defaultValue;
		}
		public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) {
			prefs[key] = value;
			Write();
		}
		public static void DeleteKey(string key) {
			prefs.Remove(key);
			Write();
		}
		public static void DeleteAll() {
			prefs.Clear();
			Write();
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		/// <summary>
		/// The device's network; the host sets it.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Set by Quit; the host's loop ends.
		/// </summary>
		public static bool quitRequested { get; internal set; }

		public static void Quit() {
			quitRequested = true;
			Console.WriteLine("[app] quit");
		}
		public static void OpenURL(string url) { Console.WriteLine("[app] open " + url); }
	}

	public static class Screen {
		public static int width = 1280, height = 720;

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			Console.WriteLine("[screen] " + width + "x" + height);
		}
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
	}

	public class AudioListener : Behaviour {
		public static float volume = 1;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Gizmos {
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
