// Stand-in for the engine's RGBA color (components 0..1).
using System;

namespace UnityEngine;

[Serializable]
public struct Color : IEquatable<Color> {
	public float r, g, b, a;

	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1f) { }

	public static Color white => new Color(1f, 1f, 1f);
	public static Color red => new Color(1f, 0f, 0f);
	public static Color green => new Color(0f, 1f, 0f);
	public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f);
	public static Color cyan => new Color(0f, 1f, 1f);

	public static Color Lerp(Color x, Color y, float t) {
		t = Mathf.Clamp01(t);
		return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}

	public static bool operator ==(Color x, Color y) {
		float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
		return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
	}
	public static bool operator !=(Color x, Color y) => !(x == y);

	public bool Equals(Color o) => r == o.r && g == o.g && b == o.b && a == o.a;
	public override bool Equals(object o) => o is Color c && Equals(c);
	public override int GetHashCode() => HashCode.Combine(r, g, b, a);
	public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
}
