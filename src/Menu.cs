/*
 * Base for screens that persist across scene loads; opening and closing toggle the separate
 * menuObj, not this object.
 */
using UnityEngine;

public abstract class Menu : MonoBehaviour {

	public MenuType menuType;
	public GameObject menuObj;

	protected virtual void Awake() {
		DontDestroyOnLoad (gameObject);
	}

	public virtual void OpenMenu() {
		menuObj.SetActive (true);
	}

	public virtual void CloseMenu() {
		menuObj.SetActive (false);
	}
}
