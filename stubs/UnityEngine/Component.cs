// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (lifecycle calls) and coroutines with their yield instructions.
using System;
using System.Collections;

namespace UnityEngine;

public class Component : Object {
	[NonSerialized] internal GameObject go;

	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public override string name { get => go.name; set => go.name = value; }
	internal virtual void Refresh() { }

	public T GetComponent<T>() => go.GetComponent<T>();
	public T[] GetComponents<T>() => go.GetComponents<T>();
	public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
}

public class Behaviour : Component {
	bool isEnabled = true;

	public bool enabled {
		get => isEnabled;
		set {
			isEnabled = value;
			Refresh();
		}
	}
	public bool isActiveAndEnabled => isEnabled && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour {
	[NonSerialized] internal bool awake, on, started;

	internal override void Refresh() {
		// While Engine.Build runs, a behaviour that is not yet awake gets no Awake or OnEnable
		// until the build ends, whereas Unity calls Awake as soon as the component is added to an
		// active object.
		if (dead || Engine.holding > 0 && !awake) return;
		bool live = go.activeInHierarchy && !go.asset;
		if (live && !awake) {
			awake = true;
			Engine.Call(this, "Awake");
			live = !dead && go.activeInHierarchy;
		}
		if (!go.activeInHierarchy) Engine.StopCoroutines(this);
		if (live && enabled != on || !live && on) {
			on = !on;
			Engine.Call(this, on ? "OnEnable" : "OnDisable");
		}
	}

	public Coroutine StartCoroutine(IEnumerator routine) {
		if (!go.activeInHierarchy) {
			Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
			return null;
		}
		Coroutine c = new Coroutine { owner = this, routine = routine };
		Engine.coroutines.Add(c);
		c.Step();
		return c;
	}
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal bool done;
	object wait;
	int frame;
	double until;

	// Runs to the next yield and notes what it waits for.
	internal void Step() {
		try {
			if (!routine.MoveNext()) {
				done = true;
				return;
			}
		} catch (Exception e) {
			Debug.LogException(e);
			done = true;
			return;
		}
		wait = routine.Current;
		frame = Time.frameCount;
		if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
		else if (wait is WaitForSeconds s) until = Time.t + s.seconds;
		else if (wait is WaitForSecondsRealtime r) until = Time.ut + r.seconds;
	}

	internal bool Ready(bool endOfFrame) => wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && Time.frameCount > frame && wait switch {
		Coroutine c => c.done,
		WWW w => w.isDone,
		WaitForSeconds => Time.t >= until,
		WaitForSecondsRealtime => Time.ut >= until,
		_ => true
	};
}

public sealed class WaitForSeconds : YieldInstruction {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForSecondsRealtime {
	internal float seconds;
	public WaitForSecondsRealtime(float time) { seconds = time; }
}

public sealed class WaitForEndOfFrame : YieldInstruction { }
