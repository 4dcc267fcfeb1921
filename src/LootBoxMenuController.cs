using UnityEngine;

// The loot box art on the character and results menus.
public class LootBoxMenuController : MonoBehaviour {
}
