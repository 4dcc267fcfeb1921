// Stand-in for the Unity engine: navigation over the walkable ground, the tops of the box colliders on static objects
// (what a scene bakes); NavMesh.Raycast finds nothing in the way and agents walk straight along the ground.
using System.Linq;

namespace UnityEngine.AI;

public struct NavMeshHit {
	public Vector3 position;
}

public static class NavMesh {
	public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) =>
		Sample(Ground(Physics.Colliders()), sourcePosition, out hit, maxDistance);

	internal static BoxCollider[] Ground(Collider[] colliders) => colliders.OfType<BoxCollider>().Where(c => c.gameObject.isStatic).ToArray();

	// The nearest point on that ground within maxDistance.
	internal static bool Sample(BoxCollider[] ground, Vector3 sourcePosition, out NavMeshHit hit, float maxDistance) {
		hit = new NavMeshHit { position = sourcePosition };
		float best = float.PositiveInfinity;
		foreach (BoxCollider box in ground) {
			Shape s = box.shape;
			Vector3 p = new Vector3(Mathf.Clamp(sourcePosition.x, s.center.x - s.half.x, s.center.x + s.half.x), s.center.y + s.half.y,
				Mathf.Clamp(sourcePosition.z, s.center.z - s.half.z, s.center.z + s.half.z));
			float d = Vector3.Distance(p, sourcePosition);
			if (d <= maxDistance && d < best) {
				best = d;
				hit.position = p;
			}
		}
		return best < float.PositiveInfinity;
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

	public bool isOnOffMeshLink => false;

	public bool SetDestination(Vector3 target) {
		this.target = NavMesh.SamplePosition(target, out NavMeshHit hit, Mathf.Infinity, -1) ? hit.position : target;
		hasTarget = true;
		return true;
	}

	// The ground is the frame's, gathered once for all agents.
	internal void Move(float dt, BoxCollider[] ground) {
		if (!enabled) return;
		Vector3 from = transform.position;
		Vector3 to = hasTarget && !isStopped ? Vector3.MoveTowards(from, target, speed * dt) : from;
		transform.position = NavMesh.Sample(ground, to, out NavMeshHit hit, Mathf.Infinity) ? hit.position : to;
		velocity = dt > 0f ? (transform.position - from) / dt : Vector3.zero;
	}
}
