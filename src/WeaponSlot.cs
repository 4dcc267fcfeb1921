using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD slot of one gun type: the carried gun's rarity, its ammo, and a compare button while the
/// player stands on a gun of this type (WeaponComparisonButton, a child, swaps to it).
/// </summary>
public class WeaponSlot : MonoBehaviour {
	[SerializeField] private GameObject[] rarityFrames;
	[SerializeField] private GameObject compareButton;
	[SerializeField] private Text ammoText;
	[SerializeField] private Animator animator;

	public GunPickup currentComparisonPickup { get; private set; }

	public void Populate(Gun.GunDescriptor descriptor, bool alreadyCarrying) {
		for (int i = 0; i < rarityFrames.Length; i++)
			rarityFrames[i].SetActive(i == (int)descriptor.rarity);
		if (!alreadyCarrying)
			animator.SetTrigger("Get");
	}

	public void SetComparison(GunPickup pickup) {
		currentComparisonPickup = pickup;
		compareButton.SetActive(pickup != null);
	}

	public void SelectComparedWeapon(GunPickup pickup) {
		if (pickup != null)
			NetworkedPlayer.myPlayer.RequestPickup(pickup);
	}

	public void UpdateAmmo(int ammo, int capacity, int bonusCapacity) {
		ammoText.text = string.Format("{0}/{1}", ammo, capacity + bonusCapacity);
	}

	public void GotAmmo() {
		animator.SetTrigger("GotAmmo");
	}

	public void DeniedAmmo() {
		animator.SetTrigger("DeniedAmmo");
	}

	public void DryFired() {
		animator.SetTrigger("DryFired");
	}
}
