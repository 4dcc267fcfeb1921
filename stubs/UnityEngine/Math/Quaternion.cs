// Stand-in for the engine's rotation (unit quaternion; Euler angles in Z, X, Y order, degrees).
using System;

namespace UnityEngine;

[Serializable]
public struct Quaternion : IEquatable<Quaternion> {
	public float x, y, z, w;

	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

	public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		axis = axis.normalized;
		float h = angle * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
		return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
	}

	// Rolls about z, then pitches about x, then yaws about y.
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

	public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
		Vector3 f = forward.normalized;
		// A zero forward gives identity silently here. Unity also returns identity but logs that
		// the look rotation viewing vector is zero.
		if (f == Vector3.zero) {
			return identity;
		}
		Vector3 r = Vector3.Cross(upwards, f).normalized;
		if (r == Vector3.zero) {
			r = Vector3.Cross(f.y > 0f ? Vector3.back : Vector3.forward, f).normalized;
		}
		Vector3 u = Vector3.Cross(f, r);
		// the rotation whose columns are r, u, f
		float t = r.x + u.y + f.z, s;
		if (t > 0f) {
			s = (float)Math.Sqrt(t + 1f) * 2f;
			return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4f);
		}
		if (r.x > u.y && r.x > f.z) {
			s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
			return new Quaternion(s / 4f, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
		}
		if (u.y > f.z) {
			s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
			return new Quaternion((u.x + r.y) / s, s / 4f, (f.y + u.z) / s, (f.x - r.z) / s);
		}
		s = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
		return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4f, (r.y - u.x) / s);
	}
	public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Blend(a, b, Mathf.Clamp01(t));

	static Quaternion Blend(Quaternion a, Quaternion b, float t) {
		float d = Dot(a, b), ka = 1f - t, kb = t;
		if (d < 0f) {
			d = -d;
			kb = -t;
		}
		if (d < 0.9995f) {
			double th = Math.Acos(d), sn = Math.Sin(th);
			ka = (float)(Math.Sin((1 - t) * th) / sn);
			kb = (float)(Math.Sin(t * th) / sn) * Math.Sign(kb);
		}
		Quaternion q = new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
		float m = (float)Math.Sqrt(Dot(q, q));
		return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

	public static Vector3 operator *(Quaternion q, Vector3 v) {
		Vector3 u = new Vector3(q.x, q.y, q.z), t = 2f * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}


	/// <summary>
	/// The comparison is exact, and this stub declares no == operator. Unity's == counts two
	/// rotations as equal when their dot product lies within a small epsilon of one.
	/// </summary>
	public bool Equals(Quaternion o) => x == o.x && y == o.y && z == o.z && w == o.w;
	public override bool Equals(object o) => o is Quaternion q && Equals(q);
	public override int GetHashCode() => HashCode.Combine(x, y, z, w);
	public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1}, {w:F1})");
}
