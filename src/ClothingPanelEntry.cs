using UnityEngine;

/// <summary>
/// One clothing item in a ClothingPanel: the locked cover shows until it is unlocked, and pressing
/// it wears it once it is.
/// </summary>
public class ClothingPanelEntry : MonoBehaviour {
	[SerializeField] private string clothingId;
	[SerializeField] private GameObject lockedCover;

	void OnEnable() {
		lockedCover.SetActive(!Clothing.IsIdUnlocked(clothingId));
	}

	public void Unlock() {
		Clothing.UnlockId(clothingId);
		OnEnable();
	}

	public void Press() {
		if (Clothing.IsIdUnlocked(clothingId))
			Clothing.SelectClothing(GetComponentInParent<ClothingPanel>().type, clothingId);
	}
}
