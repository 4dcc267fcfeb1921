using UnityEngine;

/// <summary>
/// A HUD slot with a marker while the player stands on a pickup of its kind. A press takes that
/// pickup, else does the slot's own job.
/// </summary>
public abstract class PickupSlot<T> : MonoBehaviour where T : WorldPickup {
	[SerializeField] private GameObject compareMarker;

	private T comparison;

	public void SetComparison(T pickup) {
		comparison = pickup;
		compareMarker.SetActive(pickup != null);
	}

	public void OnPress() {
		if (comparison != null)
			NetworkedPlayer.myPlayer.RequestPickup(comparison);
		else
			Use();
	}

	protected virtual void Use() {
	}
}
