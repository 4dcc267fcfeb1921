using UnityEngine;

/// <summary>
/// The HUD slot of one armour type: the worn item's rarity, and a marker while the player stands on
/// an item of this type, which a press takes.
/// </summary>
public class ClothingSlot : PickupSlot<ClothingPickup> {
	[SerializeField] private GameObject[] rarityFrames;

	public void Populate(Clothing.ClothingComboDescriptor descriptor) {
		for (int i = 0; i < rarityFrames.Length; i++)
			rarityFrames[i].SetActive(i == (int)descriptor.rarity);
	}
}
