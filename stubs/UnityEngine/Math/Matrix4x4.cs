// Stand-in for the engine's 4x4 matrix, as far as the AR hit results need it (mRC: row R, column C).
using System;

namespace UnityEngine;

[Serializable]
public struct Matrix4x4 {
	public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

	public Vector4 GetColumn(int i) => i switch {
		0 => new Vector4(m00, m10, m20, m30),
		1 => new Vector4(m01, m11, m21, m31),
		2 => new Vector4(m02, m12, m22, m32),
		_ => new Vector4(m03, m13, m23, m33)
	};
}
