using UnityEngine;

/// <summary>
/// The character menu's panel of one clothing type; its entries are ClothingPanelEntry children.
/// </summary>
public class ClothingPanel : MonoBehaviour {
	public Clothing.Type type;

	public void RemoveClothing() {
		Clothing.SelectClothing(type, string.Empty);
	}
}
