using UnityEngine;

/// <summary>
/// The HUD slot of one armour type: the worn item's rarity, and a marker while the player stands on
/// an item of this type, which a press takes.
/// </summary>
public class ClothingSlot : MonoBehaviour {
	[SerializeField] private GameObject[] rarityFrames;
	[SerializeField] private GameObject compareMarker;

	public void Populate(Clothing.ClothingComboDescriptor descriptor) {
		for (int i = 0; i < rarityFrames.Length; i++)
			rarityFrames[i].SetActive(i == (int)descriptor.rarity);
	}

	private ClothingPickup comparison;

	public void SetComparison(ClothingPickup pickup) {
		comparison = pickup;
		compareMarker.SetActive(pickup != null);
	}

	public void OnPress() {
		if (comparison != null)
			NetworkedPlayer.myPlayer.RequestPickup(comparison);
	}
}
