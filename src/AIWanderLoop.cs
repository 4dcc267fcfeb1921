using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bots' patrol loop: its child WanderNodes in order. Nodes outside the play zone (or, when
/// conservative, outside the next safe zone) are skipped; null means none is left.
/// </summary>
public class AIWanderLoop : MonoBehaviour {
	private List<Transform> nodes = new List<Transform>();

	void Awake() {
		foreach (Transform node in transform) {
			nodes.Add(node);
		}
	}

	public Transform NearestNode(Vector3 position, bool conservative) {
		Transform nearest = null;
		foreach (Transform node in nodes) {
			if (PlayAreaWall.IsInArea(node.position, conservative) && (nearest == null || Vector3.SqrMagnitude(node.position - position) < Vector3.SqrMagnitude(nearest.position - position))) {
				nearest = node;
			}
		}
		return nearest;
	}

	public Transform NextNode(Transform node, bool conservative) {
		return Step(node, 1, conservative);
	}

	public Transform PreviousNode(Transform node, bool conservative) {
		return Step(node, nodes.Count - 1, conservative);
	}

	private Transform Step(Transform node, int step, bool conservative) {
		int index = nodes.IndexOf(node);
		for (int i = 0; i < nodes.Count; i++) {
			index = (index + step) % nodes.Count;
			if (PlayAreaWall.IsInArea(nodes[index].position, conservative)) {
				return nodes[index];
			}
		}
		return null;
	}
}
