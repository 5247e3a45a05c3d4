// Stand-in for Unity's UnityEngine colour and curve types (Color/Gradient/AnimationCurve): plain implementation so the game's scripts run without Unity.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1f, 1f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f);
		public static Color green => new Color(0f, 1f, 0f);
		public static Color red => new Color(1f, 0f, 0f);
		public static Color blue => new Color(0f, 0f, 1f);
		public static Color cyan => new Color(0f, 1f, 1f);
		public static Color magenta => new Color(1f, 0f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);
		public static Color Lerp(Color a, Color b, float t) {
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public struct GradientColorKey {
		public Color color;
		public float time;
		public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
	}

	public struct GradientAlphaKey {
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public class Gradient {
		public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];
		public GradientAlphaKey[] alphaKeys { get; set; } = new GradientAlphaKey[0];
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
		public Color Evaluate(float t) {
			Color c = Color.white;
			var ck = colorKeys; var ak = alphaKeys;
			if (ck != null && ck.Length > 0) { float f = Seg(ck.Length, i => ck[i].time, t, out int i); c = Color.Lerp(ck[i].color, ck[Math.Min(i + 1, ck.Length - 1)].color, f); }
			c.a = 1f;
			if (ak != null && ak.Length > 0) { float f = Seg(ak.Length, i => ak[i].time, t, out int i); c.a = Mathf.Lerp(ak[i].alpha, ak[Math.Min(i + 1, ak.Length - 1)].alpha, f); }
			return c;
		}
		// Key i and fraction towards key i+1 at t (keys sorted by time).
		internal static float Seg(int n, Func<int, float> time, float t, out int i) {
			for (i = 0; i < n - 1; i++)
				if (t < time(i + 1)) { float d = time(i + 1) - time(i); return d > 0f ? (t - time(i)) / d : 0f; }
			return 0f;
		}
	}

	public struct Keyframe {
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve {
		public Keyframe[] keys { get; set; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public float Evaluate(float t) {
			var k = keys;
			if (k == null || k.Length == 0) return 0f;
			// Keys are joined by straight lines here, whereas Unity follows each key's tangents
			// (flat ones for keys made from time and value alone), so values between keys differ
			// from Unity's.
			float f = Gradient.Seg(k.Length, i => k[i].time, t, out int i);
			return Mathf.Lerp(k[i].value, k[Math.Min(i + 1, k.Length - 1)].value, f);
		}
	}
}
