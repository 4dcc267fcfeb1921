using UnityEngine;

/// <summary>
/// Setting state leaves the old state (killing its jobs) and then enters the new one.
/// </summary>
public class SimpleFSM : MonoBehaviour {
	private State currentState;

	public State state {
		get { return currentState; }
		set {
			if (currentState != null) {
				ExitState(currentState);
			}
			currentState = value;
			EnterState(value);
		}
	}

	protected virtual void EnterState(State stateEntered) {
	}

	protected virtual void ExitState(State stateExited) {
		stateExited.ClearJobs();
	}

	protected void OnDestroy() {
		if (currentState != null) {
			currentState.ClearJobs();
		}
	}
}
