// Stand-in for the Unity engine: Vector2, Vector3, Color, Color32, Rect, Quaternion, Mathf and Random. Not the real engine; see README.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero {
			get { return new Vector2(0, 0); }
		}

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y); }
		}

		public static float Distance (Vector2 a, Vector2 b) {
			return (a - b).magnitude;
		}

		public static Vector2 operator + (Vector2 a, Vector2 b) {
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator - (Vector2 a, Vector2 b) {
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator * (Vector2 a, float d) {
			return new Vector2(a.x * d, a.y * d);
		}

		public static Vector2 operator * (float d, Vector2 a) {
			return new Vector2(a.x * d, a.y * d);
		}

		public static Vector2 operator / (Vector2 a, float d) {
			return new Vector2(a.x / d, a.y / d);
		}

		public static bool operator == (Vector2 lhs, Vector2 rhs) {
			float dx = lhs.x - rhs.x, dy = lhs.y - rhs.y;
			return dx * dx + dy * dy < 9.99999944E-11f;
		}

		public static bool operator != (Vector2 lhs, Vector2 rhs) {
			return !(lhs == rhs);
		}

		public static implicit operator Vector3 (Vector2 v) {
			return new Vector3(v.x, v.y, 0);
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2(v.x, v.y);
		}

		public override string ToString () {
			return "(" + F(x, "F1") + ", " + F(y, "F1") + ")";
		}

		internal static string F (float f, string format) {
			return f.ToString(format, CultureInfo.InvariantCulture);
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero {
			get { return new Vector3(0, 0, 0); }
		}

		public static Vector3 one {
			get { return new Vector3(1, 1, 1); }
		}

		public static Vector3 forward {
			get { return new Vector3(0, 0, 1); }
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator * (float d, Vector3 a) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static bool operator == (Vector3 lhs, Vector3 rhs) {
			Vector3 d = lhs - rhs;
			return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
		}

		public static bool operator != (Vector3 lhs, Vector3 rhs) {
			return !(lhs == rhs);
		}

		public override string ToString () {
			return "(" + Vector2.F(x, "F1") + ", " + Vector2.F(y, "F1") + ", " + Vector2.F(z, "F1") + ")";
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color (float r, float g, float b) : this(r, g, b, 1) {
		}

		public static Color white {
			get { return new Color(1, 1, 1, 1); }
		}

		public static Color black {
			get { return new Color(0, 0, 0, 1); }
		}

		public static Color gray {
			get { return new Color(0.5f, 0.5f, 0.5f, 1); }
		}

		public static bool operator == (Color lhs, Color rhs) {
			float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}

		public static bool operator != (Color lhs, Color rhs) {
			return !(lhs == rhs);
		}
	}

	public struct Color32 {
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32 (byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color (Color32 c) {
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect (Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) {
		}

		public float xMax {
			get { return x + width; }
			set { width = value - x; }
		}

		public float yMax {
			get { return y + height; }
			set { height = value - y; }
		}

		public Vector2 size {
			get { return new Vector2(width, height); }
		}

		public void Set (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains (Vector2 point) {
			return point.x >= x && point.x < xMax && point.y >= y && point.y < yMax;
		}

		public bool Contains (Vector3 point) {
			return Contains((Vector2)point);
		}

		public bool Contains (Vector3 point, bool allowInverse) {
			if (!allowInverse) return Contains(point);
			bool inX = width < 0 ? point.x <= x && point.x > xMax : point.x >= x && point.x < xMax;
			bool inY = height < 0 ? point.y <= y && point.y > yMax : point.y >= y && point.y < yMax;
			return inX && inY;
		}

		public override string ToString () {
			return "(x:" + Vector2.F(x, "F2") + ", y:" + Vector2.F(y, "F2") + ", width:" + Vector2.F(width, "F2") + ", height:" + Vector2.F(height, "F2") + ")";
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		/// <summary>
		/// Internal in this stub, unlike Unity, where game code can call this constructor directly.
		/// </summary>
		internal Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity {
			get { return new Quaternion(0, 0, 0, 1); }
		}

		static Quaternion Mul (Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			if (len == 0) return identity;
			double half = angle * Mathf.Deg2Rad / 2;
			float s = (float)Math.Sin(half) / len;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		// Unity's order: around z, then x, then y.
		public static Quaternion Euler (Vector3 euler) {
			Quaternion qx = AngleAxis(euler.x, new Vector3(1, 0, 0));
			Quaternion qy = AngleAxis(euler.y, new Vector3(0, 1, 0));
			Quaternion qz = AngleAxis(euler.z, new Vector3(0, 0, 1));
			return Mul(Mul(qy, qx), qz);
		}

		public Vector3 eulerAngles {
			get {
				double sx = 2 * (w * x - y * z);
				double ex = Math.Asin(Math.Max(-1, Math.Min(1, sx)));
				double ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
				double ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
		}

		static float Deg (double rad) {
			float d = (float)(rad * Mathf.Rad2Deg) % 360;
			return d < 0 ? d + 360 : d;
		}

		internal Vector3 Rotate (Vector3 v) {
			Quaternion p = Mul(Mul(this, new Quaternion(v.x, v.y, v.z, 0)), new Quaternion(-x, -y, -z, w));
			return new Vector3(p.x, p.y, p.z);
		}
	}

	public static class Mathf {
		public const float Rad2Deg = 57.29578f;
		/// <summary>
		/// Internal here, so game code cannot read Mathf.Deg2Rad as it can in Unity, where the
		/// constant is public.
		/// </summary>
		internal const float Deg2Rad = 0.017453292f;

		public static int RoundToInt (float f) {
			return (int)Math.Round(f);
		}

		public static float Round (float f) {
			return (float)Math.Round(f);
		}

		public static float Floor (float f) {
			return (float)Math.Floor(f);
		}

		public static float Ceil (float f) {
			return (float)Math.Ceiling(f);
		}

		public static int FloorToInt (float f) {
			return (int)Math.Floor(f);
		}

		public static int CeilToInt (float f) {
			return (int)Math.Ceiling(f);
		}

		public static float Max (float a, float b) {
			return a > b ? a : b;
		}

		public static int Max (int a, int b) {
			return a > b ? a : b;
		}

		public static float Max (params float[] values) {
			if (values.Length == 0) return 0;
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
				if (values[i] > m) m = values[i];
			return m;
		}

		public static float Min (float a, float b) {
			return a < b ? a : b;
		}

		public static int Min (int a, int b) {
			return a < b ? a : b;
		}

		public static float Clamp (float value, float min, float max) {
			return value < min ? min : value > max ? max : value;
		}

		public static int Clamp (int value, int min, int max) {
			return value < min ? min : value > max ? max : value;
		}

		public static float Abs (float f) {
			return Math.Abs(f);
		}

		public static float Pow (float f, float p) {
			return (float)Math.Pow(f, p);
		}

		public static float Atan2 (float y, float x) {
			return (float)Math.Atan2(y, x);
		}

		public static float Sign (float f) {
			return f >= 0 ? 1 : -1;
		}
	}

	// One generator for the whole game; Engine.Reset seeds it.
	public static class Random {
		/// <summary>
		/// The generator starts from seed 0, so the draws made before any reseed repeat from run to
		/// run, unlike Unity, which starts from a seed that differs per run.
		/// </summary>
		internal static System.Random rng = new System.Random(0);

		// max included
		public static float Range (float min, float max) {
			return min + (max - min) * (rng.Next(0, 16777217) / 16777216f);
		}

		// max excluded
		public static int Range (int min, int max) {
			if (max > min) return rng.Next(min, max);
			if (max == min) return min;
			return min - rng.Next(0, min - max);
		}

		public static float value {
			get { return Range(0f, 1f); }
		}
	}
}
