using UnityEngine;

public class ObjectPoolManager {
	public static ObjectPoolManager Instance { get; } = new ObjectPoolManager();

	/// <summary>
	/// Destroys the objects parked in every pool and leaves each pool empty.
	/// </summary>
	public void Purge() {
		foreach (ObjectPool pool in Object.FindObjectsOfType<ObjectPool>()) {
			foreach (Transform parked in pool.transform) {
				Object.Destroy(parked.gameObject);
			}
			pool.Awake();
		}
	}
}
