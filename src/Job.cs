using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine run on a hidden runner kept across scenes, so it outlives the object that made it.
/// It starts on the next frame, after its creator has returned; Kill stops it before its next step.
/// </summary>
public class Job {
	private class Runner : MonoBehaviour {
	}

	private static Runner runner;
	private bool killed;

	public Job(IEnumerator routine, bool start) {
		if (!start) {
			return;
		}
		if (runner == null) {
			runner = new GameObject("Jobs").AddComponent<Runner>();
			Object.DontDestroyOnLoad(runner.gameObject);
		}
		runner.StartCoroutine(Run(routine));
	}

	public void Kill() {
		killed = true;
	}

	private IEnumerator Run(IEnumerator routine) {
		yield return null;
		while (!killed && routine.MoveNext()) {
			yield return routine.Current;
		}
	}
}
