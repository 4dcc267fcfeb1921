/*
 * Shake grabs the transform of GameCamera.Instance() and its local rest position; LateUpdate then
 * offsets it by a random x and y within ±strength every frame until endTime, then restores it and
 * lets go.
 */
using UnityEngine;

/// <summary>
/// Jiggles the game camera around its rest position in the rig.
/// </summary>
public class CameraShake : MonoBehaviour {
	private Transform shaken;
	private Vector3 restPosition;
	private float strength;
	private float endTime;

	public void Shake(float strength, float duration) {
		if (shaken == null) {
			shaken = GameCamera.Instance().transform;
			// Not retaken while a shake runs, so an offset position never becomes the rest
			// position.
			restPosition = shaken.localPosition;
		}
		this.strength = strength;
		endTime = Time.time + duration;
	}

	void LateUpdate() {
		if (shaken == null) {
			return;
		}
		if (Time.time < endTime) {
			shaken.localPosition = restPosition + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
		} else {
			shaken.localPosition = restPosition;
			shaken = null;
		}
	}
}
