// Stand-in for the engine's 4D vector (shader parameters, matrix columns).
using System;

namespace UnityEngine;

[Serializable]
public struct Vector4 {
	public float x, y, z, w;

	public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
	public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1}, {w:F1})");
}
