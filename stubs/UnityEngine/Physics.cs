// Stand-in for the Unity engine: physics as plain geometry (sphere and box colliders, bodies moved by their velocity, overlap and ray queries, trigger and collision messages).
// Layers meet as the project's layer collision settings say; a body's solid sphere stops at the surface of solid boxes without a body (no bounce).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

public abstract class Collider : Component {
	public bool enabled = true;
	public bool isTrigger;
	public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	internal abstract Shape shape { get; }
}

public class SphereCollider : Collider {
	public Vector3 center;
	public float radius = 0.5f;
	internal override Shape shape {
		get {
			Vector3 s = transform.lossyScale;
			return new Shape { center = transform.TransformPoint(center), radius = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))), sphere = true };
		}
	}
}

public class BoxCollider : Collider {
	public Vector3 center;
	public Vector3 size = Vector3.one;
	internal override Shape shape => new Shape { center = transform.TransformPoint(center), half = Vector3.Scale(size, transform.lossyScale) / 2f, rotation = transform.rotation };
}

public class Rigidbody : Component {
	public Vector3 velocity;
	public bool isKinematic;
	public bool useGravity = true;
}

public class Collision {
	public Vector3 relativeVelocity;
	public Collider collider;
}

public struct RaycastHit {
	public Vector3 point;
	public float distance;
	public Collider collider;
}

// A sphere (center, radius) or a box (center, half extents, rotation) in world space.
internal struct Shape {
	public Vector3 center, half;
	public Quaternion rotation;
	public float radius;
	public bool sphere;

	Vector3 Axis(int i) => rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
	float Reach(Vector3 n) => Math.Abs(Vector3.Dot(Axis(0), n)) * half.x + Math.Abs(Vector3.Dot(Axis(1), n)) * half.y + Math.Abs(Vector3.Dot(Axis(2), n)) * half.z;

	float Bound => sphere ? radius : half.magnitude;

	public bool Overlaps(Shape o) {
		if ((center - o.center).sqrMagnitude > (Bound + o.Bound) * (Bound + o.Bound)) return false;
		if (sphere && o.sphere) return true;
		if (sphere) return o.Overlaps(this);
		if (o.sphere) {
			Vector3 p = Quaternion.Inverse(rotation) * (o.center - center);
			Vector3 q = new Vector3(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y), Mathf.Clamp(p.z, -half.z, half.z));
			return (p - q).sqrMagnitude <= o.radius * o.radius;
		}
		// separating axes of two boxes
		List<Vector3> axes = new List<Vector3>();
		for (int i = 0; i < 3; i++) {
			axes.Add(Axis(i));
			axes.Add(o.Axis(i));
			for (int j = 0; j < 3; j++) axes.Add(Vector3.Cross(Axis(i), o.Axis(j)));
		}
		Vector3 d = o.center - center;
		foreach (Vector3 n in axes) if (n.sqrMagnitude > 1e-6f && Math.Abs(Vector3.Dot(d, n)) > Reach(n) + o.Reach(n)) return false;
		return true;
	}

	// Distance along a unit direction to where the ray enters the shape (0 from inside), or -1.
	public float Ray(Vector3 origin, Vector3 dir) {
		if (sphere) {
			Vector3 m = origin - center;
			float b = Vector3.Dot(m, dir), c = m.sqrMagnitude - radius * radius;
			if (c <= 0f) return 0f;
			float disc = b * b - c;
			return b > 0f || disc < 0f ? -1f : -b - (float)Math.Sqrt(disc);
		}
		Quaternion inv = Quaternion.Inverse(rotation);
		Vector3 o = inv * (origin - center), v = inv * dir;
		float near = 0f, far = float.PositiveInfinity;
		for (int i = 0; i < 3; i++) {
			float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, vi = i == 0 ? v.x : i == 1 ? v.y : v.z, hi = i == 0 ? half.x : i == 1 ? half.y : half.z;
			if (Math.Abs(vi) < 1e-8f) {
				if (Math.Abs(oi) > hi) return -1f;
				continue;
			}
			float t1 = (-hi - oi) / vi, t2 = (hi - oi) / vi;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
		}
		return near <= far ? near : -1f;
	}
}

public static class Physics {
	public const int DefaultRaycastLayers = ~4;
	public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
	static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
	static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
	static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

	internal static void Clear() {
		ignored.Clear();
		touching.Clear();
		ignoredLayers.Clear();
	}

	public static void IgnoreLayerCollision(int layer1, int layer2) { Ignore(ignoredLayers, layer1, layer2); }
	public static void IgnoreCollision(Collider collider1, Collider collider2) { Ignore(ignored, collider1, collider2); }

	static void Ignore<T>(HashSet<(T, T)> pairs, T a, T b) {
		pairs.Add((a, b));
		pairs.Add((b, a));
	}

	static bool Meet(Collider a, Collider b) => !ignored.Contains((a, b)) && !ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));

	// Pushes the sphere out of the box along the shallowest way and takes away the velocity into it.
	static void Stop(Rigidbody r, SphereCollider c, Shape box) {
		Shape s = c.shape;
		Quaternion inv = Quaternion.Inverse(box.rotation);
		Vector3 p = inv * (s.center - box.center);
		Vector3 q = new Vector3(Mathf.Clamp(p.x, -box.half.x, box.half.x), Mathf.Clamp(p.y, -box.half.y, box.half.y), Mathf.Clamp(p.z, -box.half.z, box.half.z));
		Vector3 n;
		float depth;
		if (p != q) {
			n = (p - q).normalized;
			depth = s.radius - (p - q).magnitude;
		} else {
			Vector3 gap = box.half - new Vector3(Math.Abs(p.x), Math.Abs(p.y), Math.Abs(p.z));
			n = gap.y <= gap.x && gap.y <= gap.z ? new Vector3(0f, Math.Sign(p.y) >= 0 ? 1f : -1f, 0f) : gap.x <= gap.z ? new Vector3(Math.Sign(p.x) >= 0 ? 1f : -1f, 0f, 0f) : new Vector3(0f, 0f, Math.Sign(p.z) >= 0 ? 1f : -1f);
			depth = s.radius + Vector3.Dot(gap, new Vector3(Math.Abs(n.x), Math.Abs(n.y), Math.Abs(n.z)));
		}
		n = box.rotation * n;
		r.transform.position += n * (depth - 1e-4f);
		r.velocity -= n * Math.Min(0f, Vector3.Dot(r.velocity, n));
	}

	internal static Collider[] Colliders() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<Collider>().Where(c => c.enabled).ToArray();

	// The enabled colliders in the layer mask, triggers left out when the query ignores them.
	static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction q) =>
		Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

	static Collider[] Query(Shape s, int layerMask, QueryTriggerInteraction q) => Colliders(layerMask, q).Where(c => s.Overlaps(c.shape)).ToArray();

	public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
		Query(new Shape { center = position, radius = radius, sphere = true }, layerMask, queryTriggerInteraction);

	public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
		Query(new Shape { center = center, half = halfExtents, rotation = orientation }, layerMask, queryTriggerInteraction);

	public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
		OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

	public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
		Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
		hitInfo = new RaycastHit { distance = float.PositiveInfinity };
		Vector3 dir = direction.normalized;
		// A ray whose origin lies inside a collider hits it at distance 0 here. Unity's raycasts
		// do not detect colliders that contain the origin.
		foreach (Collider c in Colliders(layerMask, queryTriggerInteraction)) {
			float d = c.shape.Ray(origin, dir);
			if (d >= 0f && d <= maxDistance && d < hitInfo.distance) hitInfo = new RaycastHit { point = origin + dir * d, distance = d, collider = c };
		}
		return hitInfo.collider != null;
	}

	// One frame: bodies and agents move, then colliders that began or stopped overlapping get their messages.
	// Moving enables or disables nothing, so the frame's colliders are gathered once.
	internal static void Simulate() {
		// The stub steps once per frame with the frame's deltaTime. Unity steps physics at its
		// fixed timestep, which can be zero, one or several times per frame.
		float dt = Time.deltaTime;
		Collider[] live = Colliders();
		BoxCollider[] ground = AI.NavMesh.Ground(live);
		foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy).ToArray()) {
			foreach (Rigidbody r in g.comps.OfType<Rigidbody>()) {
				if (r.isKinematic) continue;
				if (r.useGravity) r.velocity += gravity * dt;
				g.transform.position += r.velocity * dt;
			}
			foreach (AI.NavMeshAgent a in g.comps.OfType<AI.NavMeshAgent>()) a.Move(dt, ground);
		}
		Collider[] solid = live.Where(c => !c.isTrigger).ToArray();
		foreach (SphereCollider c in solid.OfType<SphereCollider>()) {
			Rigidbody r = c.attachedRigidbody;
			if (r == null || r.isKinematic) continue;
			foreach (BoxCollider b in solid.OfType<BoxCollider>())
				if (b.attachedRigidbody == null && Meet(c, b) && c.shape.Overlaps(b.shape)) Stop(r, c, b.shape);
		}
		Collider[] all = live.OrderBy(c => c.GetInstanceID()).ToArray();
		Shape[] shapes = all.Select(c => c.shape).ToArray();
		Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
		HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
		for (int i = 0; i < all.Length; i++)
			for (int j = i + 1; j < all.Length; j++) {
				Collider a = all[i], b = all[j];
				bool oneBody = a.gameObject == b.gameObject || bodies[i] != null && bodies[i] == bodies[j];
				if (!oneBody && Meet(a, b) && shapes[i].Overlaps(shapes[j])) now.Add((a, b));
			}
		foreach ((Collider a, Collider b) in now) {
			if (touching.Contains((a, b))) continue;
			// Trigger messages go out here even when neither collider has a Rigidbody. Unity sends
			// them only when at least one of the two has one.
			if (a.isTrigger || b.isTrigger) {
				Send(a, "OnTriggerEnter", b);
				Send(b, "OnTriggerEnter", a);
			} else {
				Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
				if (ra != null && !ra.isKinematic || rb != null && !rb.isKinematic) {
					// For a sphere stopped by a box this frame, its velocity into the box was
					// already taken away above, so this carries no impact speed along the box's
					// normal. Unity's relativeVelocity reports the speed of the impact.
					Vector3 v = (ra != null ? ra.velocity : Vector3.zero) - (rb != null ? rb.velocity : Vector3.zero);
					Send(a, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = v });
					Send(b, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = -v });
				}
			}
		}
		// Only trigger pairs get exit messages, and no Stay messages are sent at all. Unity also
		// sends OnCollisionExit, OnCollisionStay and OnTriggerStay.
		foreach ((Collider a, Collider b) in touching)
			if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && a != null && b != null && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) {
				Send(a, "OnTriggerExit", b);
				Send(b, "OnTriggerExit", a);
			}
		touching = now;
	}

	// To the collider's object, and to its body's object when that is another.
	static void Send(Collider c, string message, object arg) {
		if (c == null) return;
		Engine.Send(c.gameObject, message, arg);
		Rigidbody r = c.attachedRigidbody;
		if (r != null && r.gameObject != c.gameObject) Engine.Send(r.gameObject, message, arg);
	}
}
