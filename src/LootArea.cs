using UnityEngine;

/// <summary>
/// A place on the map that gets a drop before the match: numItems pickups within radius of it,
/// or one crate holding them.
/// </summary>
public class LootArea : MonoBehaviour {
	public enum LootType {
		WEAPONS,
		CLOTHING,
		CONSUMABLES
	}

	public float radius = 3f;
	public int numItems = 3;
	public Rarity rarity = Rarity.COMMON;
	public bool crate;
}
