// Stand-in for the Unity engine, which is not rebuilt here: the value types, with Unity's conventions
// (left-handed axes, degrees, Euler angles applied Z, then X, then Y).
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		internal Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero {
			get { return new Vector3(0, 0, 0); }
		}

		public static Vector3 up {
			get { return new Vector3(0, 1, 0); }
		}

		public static Vector3 forward {
			get { return new Vector3(0, 0, 1); }
		}

		internal static Vector3 right {
			get { return new Vector3(1, 0, 0); }
		}

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		internal Vector3 normalized {
			get {
				float length = magnitude;
				return length > 1e-5f ? this / length : zero;
			}
		}

		internal float this[int axis] {
			get { return axis == 0 ? x : axis == 1 ? y : z; }
		}

		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		internal static float Dot(Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a) {
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a) {
			return a * d;
		}

		public static Vector3 operator /(Vector3 a, float d) {
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		// As in Unity, vectors closer than 1e-5 are equal.
		public static bool operator ==(Vector3 a, Vector3 b) {
			return (a - b).magnitude < 1e-5f;
		}

		public static bool operator !=(Vector3 a, Vector3 b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return other is Vector3 && this == (Vector3)other;
		}

		public override int GetHashCode() {
			return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion {
		internal float x;
		internal float y;
		internal float z;
		internal float w;

		internal Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity {
			get { return new Quaternion(0, 0, 0, 1); }
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			axis = axis.normalized;
			double half = angle * Math.PI / 360;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		// Rows of the rotation matrix.
		internal float[] Matrix() {
			return new float[] {
				1 - 2 * (y * y + z * z), 2 * (x * y - w * z), 2 * (x * z + w * y),
				2 * (x * y + w * z), 1 - 2 * (x * x + z * z), 2 * (y * z - w * x),
				2 * (x * z - w * y), 2 * (y * z + w * x), 1 - 2 * (x * x + y * y)
			};
		}

		// Read back in 0..360.
		public Vector3 eulerAngles {
			get {
				float[] m = Matrix();
				double pitch = Math.Asin(Math.Max(-1, Math.Min(1, -m[5])));
				double yaw, roll = 0;
				if(Math.Cos(pitch) > 1e-4) {
					yaw = Math.Atan2(m[2], m[8]);
					roll = Math.Atan2(m[3], m[4]);
				} else {
					yaw = Math.Atan2(-m[6], m[0]);
				}
				return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
			}
		}

		static float Degrees(double radians) {
			float angle = (float)(radians * 180 / Math.PI) % 360;
			if(angle < 0) {
				angle += 360;
			}
			return angle >= 360 ? 0 : angle;
		}

		public static Quaternion LookRotation(Vector3 forward) {
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross(upwards, f).normalized;
			if(f == Vector3.zero) {
				return identity;
			}
			if(r == Vector3.zero) {
				return FromToRotation(Vector3.forward, f);
			}
			Vector3 u = Vector3.Cross(f, r);
			return FromAxes(r, u, f);
		}

		static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f) {
			float trace = r.x + u.y + f.z;
			if(trace > 0) {
				float s = (float)Math.Sqrt(trace + 1) * 2;
				return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			if(r.x > u.y && r.x > f.z) {
				float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
				return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if(u.y > f.z) {
				float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
				return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			float t = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
			return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, t / 4, (r.y - u.x) / t);
		}

		// From or to a zero vector gives identity.
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
			Vector3 a = fromDirection.normalized;
			Vector3 b = toDirection.normalized;
			if(a == Vector3.zero || b == Vector3.zero) {
				return identity;
			}
			float dot = Vector3.Dot(a, b);
			if(dot < -0.999999f) {
				Vector3 axis = Vector3.Cross(Vector3.right, a);
				return AngleAxis(180, axis == Vector3.zero ? Vector3.Cross(Vector3.up, a) : axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1 + dot));
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp(t, 0, 1);
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
			return Normalize(new Quaternion(
				a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t,
				a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t));
		}

		internal static Quaternion Inverse(Quaternion q) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		static Quaternion Normalize(Quaternion q) {
			float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			var u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
	}

	public struct Matrix4x4 {
		// Rows, sixteen values; none is the zero matrix, as a new one is.
		float[] m;

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
			float[] r = q.Matrix();
			return new Matrix4x4 { m = new float[] {
				r[0] * s.x, r[1] * s.y, r[2] * s.z, pos.x,
				r[3] * s.x, r[4] * s.y, r[5] * s.z, pos.y,
				r[6] * s.x, r[7] * s.y, r[8] * s.z, pos.z,
				0, 0, 0, 1 } };
		}

		// Gauss-Jordan elimination; a singular matrix gives the zero matrix.
		public Matrix4x4 inverse {
			get {
				if(m == null) {
					return new Matrix4x4();
				}
				float[] a = (float[])m.Clone();
				var result = new float[16];
				for(int i = 0; i < 4; i++) {
					result[i * 5] = 1;
				}
				for(int c = 0; c < 4; c++) {
					int pivot = c;
					for(int r = c + 1; r < 4; r++) {
						if(Math.Abs(a[r * 4 + c]) > Math.Abs(a[pivot * 4 + c])) {
							pivot = r;
						}
					}
					if(Math.Abs(a[pivot * 4 + c]) < 1e-12f) {
						return new Matrix4x4();
					}
					for(int k = 0; k < 4; k++) {
						Swap(a, pivot * 4 + k, c * 4 + k);
						Swap(result, pivot * 4 + k, c * 4 + k);
					}
					float d = a[c * 5];
					for(int k = 0; k < 4; k++) {
						a[c * 4 + k] /= d;
						result[c * 4 + k] /= d;
					}
					for(int r = 0; r < 4; r++) {
						float f = r == c ? 0 : a[r * 4 + c];
						for(int k = 0; k < 4; k++) {
							a[r * 4 + k] -= f * a[c * 4 + k];
							result[r * 4 + k] -= f * result[c * 4 + k];
						}
					}
				}
				return new Matrix4x4 { m = result };
			}
		}

		static void Swap(float[] values, int i, int j) {
			float t = values[i];
			values[i] = values[j];
			values[j] = t;
		}

		public Vector3 MultiplyVector(Vector3 v) {
			if(m == null) {
				return Vector3.zero;
			}
			return new Vector3(
				m[0] * v.x + m[1] * v.y + m[2] * v.z,
				m[4] * v.x + m[5] * v.y + m[6] * v.z,
				m[8] * v.x + m[9] * v.y + m[10] * v.z);
		}
	}

	public static class Mathf {
		public static float Clamp(float value, float min, float max) {
			return value < min ? min : value > max ? max : value;
		}

		public static float Lerp(float a, float b, float t) {
			return a + (b - a) * Clamp(t, 0, 1);
		}

		public static float LerpAngle(float a, float b, float t) {
			return a + DeltaAngle(a, b) * Clamp(t, 0, 1);
		}

		// The shortest turn from current to target, from -180 to 180.
		public static float DeltaAngle(float current, float target) {
			float delta = (target - current) % 360;
			if(delta < 0) {
				delta += 360;
			}
			if(delta > 180) {
				delta -= 360;
			}
			return delta;
		}

		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static int Min(int a, int b) {
			return Math.Min(a, b);
		}
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		internal bool Contains(Vector2 point) {
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F0}, {1:F0}, {2:F0}, {3:F0})", x, y, width, height);
		}
	}

	// Colours only fill textures, which draw nothing here, so they carry no value.
	public struct Color {
		public static Color clear {
			get { return new Color(); }
		}

		public static Color yellow {
			get { return new Color(); }
		}
	}

	public static class Random {
		static readonly System.Random source = new System.Random();

		// The upper end is excluded.
		public static int Range(int min, int max) {
			return max > min ? source.Next(min, max) : min;
		}

		// Both ends are included.
		public static float Range(float min, float max) {
			return min + (max - min) * source.Next(16777217) / 16777216f;
		}
	}

	public struct Ray {
		internal Vector3 origin;
		internal Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}
}
