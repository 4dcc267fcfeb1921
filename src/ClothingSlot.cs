using UnityEngine;

/// <summary>
/// The HUD slot of one armour type: the worn item's rarity, and a marker while the player stands on
/// an item of this type.
/// </summary>
public class ClothingSlot : MonoBehaviour {
	[SerializeField] private GameObject[] rarityFrames;
	[SerializeField] private GameObject compareMarker;

	public void Populate(Clothing.ClothingComboDescriptor descriptor) {
		for (int i = 0; i < rarityFrames.Length; i++)
			rarityFrames[i].SetActive(i == (int)descriptor.rarity);
	}

	public void SetComparison(ClothingPickup pickup) {
		compareMarker.SetActive(pickup != null);
	}
}
