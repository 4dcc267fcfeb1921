// Stand-in for the engine's 2D rectangle (pixel areas).
using System;

namespace UnityEngine;

[Serializable]
public struct Rect {
	public float x, y, width, height;

	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}
