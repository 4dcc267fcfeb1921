/// <summary>
/// Loot rarity, ordered from common to rare; COUNT stands for any rarity.
/// </summary>
public enum Rarity {
	COMMON,
	UNCOMMON,
	RARE,
	COUNT
}
