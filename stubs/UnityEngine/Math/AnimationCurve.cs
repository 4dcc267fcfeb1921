// Stand-in for the engine's animation curve: straight lines between its keys, flat beyond them.
using System;

namespace UnityEngine;

[Serializable]
public struct Keyframe {
	public float time, value;

	public Keyframe(float time, float value) { this.time = time; this.value = value; }
}

[Serializable]
public class AnimationCurve {
	/// <summary>
	/// This is a plain field, so writing into keys[i] changes the curve. Unity's keys property
	/// hands back a copy.
	/// </summary>
	public Keyframe[] keys;

	public AnimationCurve() : this(new Keyframe[0]) { }

	public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

	public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

	// keys in time order
	public float Evaluate(float time) {
		if (keys.Length == 0) {
			return 0f;
		}
		int i = 0;
		while (i < keys.Length && keys[i].time < time) {
			i++;
		}
		if (i == 0 || i == keys.Length) {
			return keys[Math.Min(i, keys.Length - 1)].value;
		}
		Keyframe k0 = keys[i - 1], k1 = keys[i];
		return Mathf.Lerp(k0.value, k1.value, Mathf.InverseLerp(k0.time, k1.time, time));
	}
}
