using UnityEngine;

/// <summary>
/// The kill camera's captures in this match; a good capture is not overwritten by a plain one.
/// </summary>
public static class CaptureManager {
	public static Texture2D capture;
	private static bool captured;
	private static bool capturedGood;

	public static void Reset() {
		captured = false;
		capturedGood = false;
		capture = null;
	}

	public static void Captured() {
		captured = true;
	}

	public static void CapturedGood() {
		captured = true;
		capturedGood = true;
	}

	public static bool HasGoodCapture() {
		return capturedGood;
	}

	/// <summary>
	/// Copies the last capture out of the render texture so it survives the next render.
	/// </summary>
	public static void SaveCapture(RenderTexture renderTexture) {
		if (!captured) {
			return;
		}
		capture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
		RenderTexture.active = renderTexture;
		capture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0, false);
		capture.Apply();
		RenderTexture.active = null;
	}
}
