// Stand-in for the Unity engine: navigation with the whole world walkable (agents walk straight to their destination).
namespace UnityEngine.AI;

public struct NavMeshHit {
	public Vector3 position;
}

public static class NavMesh {
	public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
		hit = new NavMeshHit { position = sourcePosition };
		return true;
	}

	public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask) {
		hit = new NavMeshHit { position = targetPosition };
		return false;
	}
}

public class NavMeshAgent : Behaviour {
	public float speed = 3.5f;
	public bool isStopped;
	public Vector3 velocity;
	Vector3 target;
	bool hasTarget;

	public Vector3 destination { get => hasTarget ? target : transform.position; set => SetDestination(value); }
	public bool isOnOffMeshLink => false;
	public float remainingDistance => hasTarget ? Vector3.Distance(transform.position, target) : 0f;

	public bool SetDestination(Vector3 target) {
		this.target = target;
		hasTarget = true;
		return true;
	}

	public bool Warp(Vector3 newPosition) {
		transform.position = newPosition;
		hasTarget = false;
		velocity = Vector3.zero;
		return true;
	}

	internal void Move(float dt) {
		if (!enabled) return;
		Vector3 from = transform.position;
		transform.position = hasTarget && !isStopped ? Vector3.MoveTowards(from, target, speed * dt) : from;
		velocity = dt > 0f ? (transform.position - from) / dt : Vector3.zero;
	}
}
