using UnityEngine;

/// <summary>
/// The HUD's grenade button, shown while the player carries any, and a marker while the player
/// stands on a grenade. A press takes the grenade stood on, else throws one.
/// </summary>
public class GrenadeSlot : MonoBehaviour {
	[SerializeField] private GameObject throwButton;
	[SerializeField] private GameObject compareMarker;

	public void Populate(int count) {
		throwButton.SetActive(count > 0);
	}

	private GrenadePickup comparison;

	public void SetComparison(GrenadePickup pickup) {
		comparison = pickup;
		compareMarker.SetActive(pickup != null);
	}

	public void OnPress() {
		if (comparison != null)
			NetworkedPlayer.myPlayer.RequestPickup(comparison);
		else
			UIManager.Instance().GrenadeButtonPressed();
	}
}
