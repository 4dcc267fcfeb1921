using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The prize crate: for 100 coins it unlocks a random locked clothing item and shows it. With
/// nothing left to unlock, or fewer than 100 coins, it does nothing.
/// </summary>
public class PrizePanel : MonoBehaviour {
	[SerializeField] private GameObject panel;
	[SerializeField] private Transform prizeParent;

	private const int price = 100;
	private GameObject prize;

	public void OpenPrizeCrate() {
		List<string> locked = new List<string>();
		foreach (string id in PrefabFactory.Instance().ClothingIds())
			if (!string.IsNullOrEmpty(id) && !Clothing.IsIdUnlocked(id))
				locked.Add(id);
		if (locked.Count == 0 || GameController.numCoins < price)
			return;

		GameController.GetCoins(-price);
		string prizeId = locked[Random.Range(0, locked.Count)];
		Clothing.UnlockId(prizeId);
		GameController.Save();
		CurrencyUI.Instance().UpdateUI();
		MenuCharacter.Instance().CheckCoins();

		if (prize != null)
			Destroy(prize);
		prize = PrefabFactory.Instance().CreateClothingPrefab(prizeId);
		prize.transform.SetParent(prizeParent, false);
		panel.SetActive(true);
	}

	public void Close() {
		panel.SetActive(false);
	}
}
