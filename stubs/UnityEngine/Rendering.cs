// Stand-in for the Unity engine: cameras, renderers, materials, textures and lights as data holders (nothing is drawn; a render fills the target with the background color).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Camera : Behaviour {
	const float halfFov = 30f * Mathf.Deg2Rad;
	public RenderTexture targetTexture;
	public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

	public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
	public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

	public void Render() {
		if (targetTexture != null) Array.Fill(targetTexture.pixels, backgroundColor);
		Engine.Send(gameObject, "OnPostRender", null);
	}

	public Vector3 ScreenToWorldPoint(Vector3 position) {
		float k = position.z * (float)Math.Tan(halfFov);
		Vector3 v = new Vector3((position.x / pixelWidth * 2f - 1f) * k * pixelWidth / pixelHeight, (position.y / pixelHeight * 2f - 1f) * k, position.z);
		return transform.position + transform.rotation * v;
	}
	public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
}

public static class Screen {
	/// <summary>
	/// Fixed at 1280 by 720 here and assignable, unlike Unity, where Screen.width and Screen.height
	/// are read-only and report the real window size.
	/// </summary>
	public static int width = 1280, height = 720;
}

public enum LightShadows { None, Hard, Soft }

public class Light : Behaviour {
	public LightShadows shadows;
}

public class Renderer : Component {
	public bool enabled = true;
	Material[] shared = new Material[0];
	[NonSerialized] bool own;

	public Material sharedMaterial {
		get => shared.FirstOrDefault();
		set {
			shared = new[] { value };
			own = false;
		}
	}
	// Reading material or materials first gives this renderer copies of its own.
	public Material material {
		get => Own().FirstOrDefault();
		set {
			shared = new[] { value };
			own = true;
		}
	}
	public Material[] materials {
		get => (Material[])Own().Clone();
		set {
			shared = (Material[])value.Clone();
			own = true;
		}
	}

	Material[] Own() {
		if (!own) shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
		own = true;
		return shared;
	}
}

public class MeshRenderer : Renderer { }

public class LineRenderer : Renderer {
	public float startWidth = 1f, endWidth = 1f;
	Vector3[] points = new Vector3[0];

	public int positionCount {
		get => points.Length;
		set => Array.Resize(ref points, value);
	}
	public int SetPositions(Vector3[] positions) {
		Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
		return points.Length;
	}
}

public class Material : Object {
	Dictionary<string, object> values = new Dictionary<string, object> { ["_Color"] = Color.white };
	public Texture mainTexture;
	public int renderQueue = 2000;

	/// <summary>
	/// Unity's Material has no parameterless constructor and needs a shader, but here one can be
	/// made from nothing and starts with a white _Color.
	/// </summary>
	public Material() { }
	public Material(Material source) {
		name = source.name;
		values = new Dictionary<string, object>(source.values);
		mainTexture = source.mainTexture;
		renderQueue = source.renderQueue;
	}

	public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

	T Get<T>(string name) => values.TryGetValue(name, out object v) && v is T t ? t : default;
	public void SetInt(string name, int value) { values[name] = (float)value; }
	public void SetFloat(string name, float value) { values[name] = value; }
	public void SetVector(string name, Vector4 value) { values[name] = value; }
	public void SetColor(string name, Color value) { values[name] = value; }
	public Color GetColor(string name) => Get<Color>(name);
	public void SetTextureScale(string name, Vector2 value) { values[name + "_ST"] = value; }
}

public class Texture : Object {
	public int width, height;
}

public enum TextureFormat { ARGB32 = 5 }

public class Texture2D : Texture {
	Color[] pixels;
	internal byte[] data;

	public Texture2D(int width, int height) {
		this.width = width;
		this.height = height;
		pixels = new Color[width * height];
	}
	public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

	// Downloaded bytes, kept undecoded; a PNG header gives the size, anything else is the 8x8 error image.
	internal Texture2D(byte[] bytes) : this(PngSize(bytes, 16), PngSize(bytes, 20)) { data = bytes; }
	static int PngSize(byte[] b, int at) => b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' ? b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3] : 8;

	public void SetPixel(int x, int y, Color color) {
		if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
	}
	/// <summary>
	/// Does nothing here, as the pixels already live in the array, while Unity's Apply uploads the
	/// changed pixels to the GPU.
	/// </summary>
	public void Apply() { }

	// Copies the rectangle from RenderTexture.active to (destX, destY).
	public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) {
		RenderTexture from = RenderTexture.active;
		// With no active render texture nothing is copied here, while Unity then reads from the
		// screen.
		if (from == null) return;
		for (int y = 0; y < (int)source.height; y++)
			for (int x = 0; x < (int)source.width; x++) {
				int sx = (int)source.x + x, sy = (int)source.y + y;
				if (sx < from.width && sy < from.height) SetPixel(destX + x, destY + y, from.pixels[sy * from.width + sx]);
			}
	}
}

public class RenderTexture : Texture {
	public static RenderTexture active;
	public Color[] pixels;

	public RenderTexture(int width, int height, int depth) {
		this.width = width;
		this.height = height;
		pixels = new Color[width * height];
	}
}
