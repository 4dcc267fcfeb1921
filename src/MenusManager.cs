/*
 * Persistent switcher for the Menu screens: OpenMenu opens every menu of the requested type,
 * closes the rest and remembers the previous type, and CloseAllMenus closes everything and hides
 * the arena.
 */
using UnityEngine;

public class MenusManager : MonoBehaviour {
	public static MenuType lastMenu = MenuType.COUNT;
	private static MenusManager instance;

	public GameObject menuLight;
	
	/// <summary>
	/// COUNT stands for no menu open; it is the start value and what CloseAllMenus sets, so any
	/// real type opens afterwards.
	/// </summary>
	private MenuType curMenu = MenuType.COUNT;
	public Menu[] menus = new Menu[6];

	
	void Awake() {
		DontDestroyOnLoad (gameObject);
		instance = this;
	}
	

	void Start() {
		OpenMenu (MenuType.START);
	}

	public static MenusManager Instance() {
		return instance;
	}
	
	public void OpenMenu(MenuType menuType) {
		// Reopening the current type is ignored, so lastMenu keeps the real previous menu.
		if (menuType == curMenu) {
			return;
		}
		
		lastMenu = curMenu;
		curMenu = menuType;
		foreach (Menu m in menus) {
			if (m.menuType == menuType) {
				m.OpenMenu();
			}
			else {
				m.CloseMenu();
			}
		}
		menuLight.SetActive(true);
	}
	
	
	public void CloseAllMenus() {
		foreach (Menu m in menus) {
			m.CloseMenu();
		}
		SoundManager.StopMenuMusic ();
		curMenu = MenuType.COUNT;
		menuLight.SetActive(false);
		MenuArena.Instance ().Hide ();
	}
	
	public MenuType GetCurMenuType() {
		return curMenu;
	}
}
