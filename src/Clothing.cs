using UnityEngine;

/// <summary>
/// A piece of clothing or armor worn on a body. The selected piece of each type and the unlocked
/// ids are kept in PlayerPrefs.
/// </summary>
public class Clothing : MonoBehaviour
{
	public enum Type { HAT, MASK, SHIRT, PANTS, SHOES, BACKPACK, HEAD_ARMOR, BODY_ARMOR, LEG_ARMOR }

	[System.Serializable]
	public class ClothingComboDescriptor
	{
		public Type type;
		public Rarity rarity;
		public ClothingDescriptor[] clothingParts;
	}

	[System.Serializable]
	public class ClothingDescriptor
	{
		public string id;
	}

	private static readonly string[] selectedKeys = { "selectedHatId", "selectedMaskId", "selectedShirtId", "selectedPantsId", "selectedShoesId",
		"selectedBackpackId", "selectedHeadArmorId", "selectedBodyArmorId", "selectedLegArmorId" };

	public Type type;
	public string id;

	// Takes it off its body and destroys it.
	public void Recycle()
	{
		transform.SetParent(null);
		Destroy(gameObject);
	}

	public static void SelectClothing(Type type, string id)
	{
		PlayerPrefs.SetString(selectedKeys[(int)type], id);
	}

	public static string SelectedClothingId(Type type)
	{
		return PlayerPrefs.GetString(selectedKeys[(int)type], "");
	}

	// An unlocked id is stored as 1 under the id itself.
	public static bool IsIdUnlocked(string id)
	{
		return PlayerPrefs.GetInt(id, 0) == 1;
	}

	public static void UnlockId(string id)
	{
		PlayerPrefs.SetInt(id, 1);
	}

	public static void LockId(string id)
	{
		PlayerPrefs.DeleteKey(id);
	}
}
