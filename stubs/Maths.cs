// A stand-in for the Unity engine, not the engine: vectors, rotations, colours and rectangles,
// with the members that the scripts in src/ call.
using System;

namespace UnityEngine {
	/// <summary>
	/// Equality here is exact, field by field, unlike Unity's Vector3 ==, which treats very close
	/// vectors as equal.
	/// </summary>
	public record struct Vector3(float x, float y, float z) {
		public static readonly Vector3 zero = new Vector3(0, 0, 0);
		public static readonly Vector3 up = new Vector3(0, 1, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		internal float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
		/// <summary>
		/// Drops trailing zeros, unlike Unity, which prints a fixed number of decimals.
		/// </summary>
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public record struct Vector2(float x, float y);

	public record struct Quaternion(float x, float y, float z, float w) {
		internal static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);
		internal Quaternion inverse => new Quaternion(-x, -y, -z, w);

		internal static Quaternion AngleAxis(float angle, Vector3 axis) {
			axis = axis * (1 / axis.magnitude);
			float half = angle * Mathf.Deg2Rad / 2, sin = MathF.Sin(half);
			return new Quaternion(axis.x * sin, axis.y * sin, axis.z * sin, MathF.Cos(half));
		}

		// z, then x, then y
		public static Quaternion Euler(float x, float y, float z) =>
			AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			var turned = q * new Quaternion(v.x, v.y, v.z, 0) * q.inverse;
			return new Vector3(turned.x, turned.y, turned.z);
		}

		// the angles of Euler, each in 0..360
		internal Vector3 eulerAngles {
			get {
				float sinX = 2 * (w * x - y * z);
				return new Vector3(Degrees(MathF.Asin(Mathf.Clamp(sinX, -1, 1))),
					Degrees(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
					Degrees(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
			}
		}

		static float Degrees(float radians) {
			float degrees = radians / Mathf.Deg2Rad % 360;
			return degrees < 0 ? degrees + 360 : degrees;
		}
	}

	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;
		internal const float Deg2Rad = MathF.PI / 180;
		public static float Sin(float f) => MathF.Sin(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);

		// the short way round
		public static float LerpAngle(float a, float b, float t) {
			float delta = ((b - a) % 360 + 360) % 360;
			return Lerp(a, a + (delta > 180 ? delta - 360 : delta), t);
		}
	}

	public record struct Color(float r, float g, float b, float a = 1) {
		public static Color black => new Color(0, 0, 0);
		public static Color blue => new Color(0, 0, 1);
		/// <summary>
		/// Prints only r, g and b, unlike Unity, whose colour text starts with RGBA and includes
		/// alpha.
		/// </summary>
		public override string ToString() => $"({r:0.##}, {g:0.##}, {b:0.##})";
	}

	public record struct Rect(float x, float y, float width, float height) {
		internal bool Contains(float px, float py) => px >= x && px < x + width && py >= y && py < y + height;
	}
}
