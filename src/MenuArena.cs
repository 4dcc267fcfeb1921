/*
 * Persistent arena backdrop reachable through a static instance; Show and Hide toggle its own game
 * object.
 */
using UnityEngine;

public class MenuArena : MonoBehaviour {
	private static MenuArena _instance;

	public static MenuArena Instance() {
		return _instance;
	}

	void Awake() {
		DontDestroyOnLoad (gameObject);
		_instance = this;
	}

	public void Show() {
		gameObject.SetActive (true);
	}

	public void Hide() {
		gameObject.SetActive (false);
	}
}
