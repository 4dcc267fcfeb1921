/*
 * Menu subclass with empty Start and Update, so only base behaviour applies.
 */
using UnityEngine;

public class MenuLevelSelectSP : Menu {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
