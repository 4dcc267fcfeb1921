// Stand-in for the touch input plug-in: this machine has no touch screen, so the host and tests
// raise touches with TouchStart, TouchMove and TouchEnd, which fire the plug-in's events.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Gesture {
	public int fingerIndex;
	public Vector2 position, deltaPosition;

	public Vector2 NormalizedPosition() => new Vector2(position.x / Screen.width, position.y / Screen.height);
}

public static class EasyTouch {
	public static event Action<Gesture> On_TouchStart, On_Swipe, On_SwipeEnd, On_TouchUp;
	static readonly Dictionary<int, Vector2> held = new Dictionary<int, Vector2>();
	static readonly HashSet<int> swiping = new HashSet<int>();

	// Handlers of objects dropped without OnDisable go with them.
	static EasyTouch() {
		Engine.onReset += () => {
			On_TouchStart = On_Swipe = On_SwipeEnd = On_TouchUp = null;
			held.Clear();
			swiping.Clear();
		};
	}

	public static void TouchStart(int finger, Vector2 position) {
		held[finger] = position;
		On_TouchStart?.Invoke(new Gesture { fingerIndex = finger, position = position });
	}

	public static void TouchMove(int finger, Vector2 position) {
		Gesture g = Step(finger, position);
		held[finger] = position;
		swiping.Add(finger);
		On_Swipe?.Invoke(g);
	}

	public static void TouchEnd(int finger, Vector2 position) {
		Gesture g = Step(finger, position);
		held.Remove(finger);
		if (swiping.Remove(finger)) {
			On_SwipeEnd?.Invoke(g);
		}
		On_TouchUp?.Invoke(g);
	}

	static Gesture Step(int finger, Vector2 position) => new Gesture { fingerIndex = finger, position = position, deltaPosition = position - held[finger] };
}
