/*
 * When pressed, asks the nearest ClothingPanel up the hierarchy to remove clothing; if there is
 * none, it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemoveButton : MonoBehaviour {

	
	public void OnPressed()
	{
		ClothingPanel panel = GetComponentInParent<ClothingPanel>();
		if (panel != null) {
			panel.RemoveClothing();
		}
	}
}
