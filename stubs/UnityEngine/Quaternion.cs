// Stand-in for Unity's UnityEngine maths types (Quaternion/Matrix4x4): plain implementation so the game's scripts run without Unity.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine {
	/// <summary>
	/// Quaternion and matrix maths in plain C#: Euler, RotateTowards and Slerp build on AngleAxis,
	/// Angle, Dot and the Hamilton product, and Slerp renormalises its blend by calling Inverse
	/// twice. Matrix4x4 wraps a System.Numerics matrix in row-vector form, which is why TRS
	/// multiplies scale, then rotation, then translation.
	/// </summary>
	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			double a = angle * Math.PI / 360.0;
			Vector3 n = axis.normalized * (float)Math.Sin(a);
			return new Quaternion(n.x, n.y, n.z, (float)Math.Cos(a));
		}
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
			// A zero forward vector gives identity here with no message, while Unity also returns
			// identity but logs that the viewing vector is zero.
			if (forward.sqrMagnitude < 1e-10f) return identity;
			Vector3 c2 = forward.normalized, c0 = Vector3.Cross(up, c2);
			if (c0.sqrMagnitude < 1e-10f) c0 = Vector3.Cross(Math.Abs(c2.x) < 0.9f ? Vector3.right : Vector3.forward, c2);
			c0 = c0.normalized;
			Vector3 c1 = Vector3.Cross(c2, c0);
			double m00 = c0.x, m10 = c0.y, m20 = c0.z, m01 = c1.x, m11 = c1.y, m21 = c1.z, m02 = c2.x, m12 = c2.y, m22 = c2.z, tr = m00 + m11 + m22, s;
			if (tr > 0) { s = Math.Sqrt(tr + 1) * 2; return Q((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4); }
			if (m00 > m11 && m00 > m22) { s = Math.Sqrt(1 + m00 - m11 - m22) * 2; return Q(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
			if (m11 > m22) { s = Math.Sqrt(1 + m11 - m00 - m22) * 2; return Q((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s); }
			s = Math.Sqrt(1 + m22 - m00 - m11) * 2;
			return Q((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s);
		}
		static Quaternion Q(double x, double y, double z, double w) => new Quaternion((float)x, (float)y, (float)z, (float)w);
		public static Quaternion Inverse(Quaternion q) {
			float n = (float)Math.Sqrt(Dot(q, q));
			return n < 1e-10f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}
		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static float Angle(Quaternion a, Quaternion b) {
			float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
			return d > 1f - 1e-6f ? 0f : (float)(Math.Acos(d) * 360.0 / Math.PI);
		}
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
			float a = Angle(from, to);
			return a == 0f ? to : Slerp(from, to, Math.Min(1f, maxDegreesDelta / a));
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			double c = Dot(a, b), wa, wb;
			if (c < 0) { c = -c; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
			if (c > 0.9995) { wa = 1 - t; wb = t; }
			else { double th = Math.Acos(c), s = Math.Sin(th); wa = Math.Sin((1 - t) * th) / s; wb = Math.Sin(t * th) / s; }
			return Inverse(Inverse(Q(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb))); // Inverse twice = normalise
		}
		public Vector3 eulerAngles {
			get {
				double m12 = 2.0 * (y * z - w * x), ex, ey, ez;
				if (Math.Abs(m12) > 0.999999) {
					ex = m12 > 0 ? -Math.PI / 2 : Math.PI / 2; ez = 0;
					ey = Math.Atan2(-2.0 * (x * z - w * y), 1 - 2.0 * (y * y + z * z));
				}
				else {
					ex = Math.Asin(-m12);
					ey = Math.Atan2(2.0 * (x * z + w * y), 1 - 2.0 * (x * x + y * y));
					ez = Math.Atan2(2.0 * (x * y + w * z), 1 - 2.0 * (x * x + z * z));
				}
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
		}
		static float Deg(double r) { double d = r * 180.0 / Math.PI % 360.0; if (d < 0) d += 360.0; return d >= 360.0 ? 0f : (float)d; }
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}
		public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
		public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
		public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
	}

	// Wraps a System.Numerics matrix (row-vector form, the transpose of Unity's).
	public struct Matrix4x4 {
		N.Matrix4x4 m;
		public static Matrix4x4 TRS(Vector3 pos, Quaternion rot, Vector3 scale) => new Matrix4x4 { m =
			N.Matrix4x4.CreateScale(scale.x, scale.y, scale.z) *
			N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(rot.x, rot.y, rot.z, rot.w)) *
			N.Matrix4x4.CreateTranslation(pos.x, pos.y, pos.z) };
		public Matrix4x4 inverse { get { N.Matrix4x4.Invert(m, out N.Matrix4x4 i); return new Matrix4x4 { m = i }; } }
		public Vector3 MultiplyVector(Vector3 v) => V(N.Vector3.TransformNormal(new N.Vector3(v.x, v.y, v.z), m));
		static Vector3 V(N.Vector3 r) => new Vector3(r.X, r.Y, r.Z);
	}
}
