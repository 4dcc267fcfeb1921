using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The coin and gem counters. Rewards land after their delay in seconds: the results pay the
/// match's coins after 2, the trophy's gems after 1, other rewards at once.
/// </summary>
public class CurrencyUI : MonoBehaviour {
	[SerializeField] private GameObject panel;
	[SerializeField] private Text coinsText;
	[SerializeField] private Text gemsText;

	private static CurrencyUI instance;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static CurrencyUI Instance() {
		return instance;
	}

	public void UpdateUI() {
		coinsText.text = GameController.numCoins.ToString();
		gemsText.text = GameController.numGems.ToString();
	}

	public void Show(bool show) {
		panel.SetActive(show);
		UpdateUI();
	}

	public void GiveRewardedCoins(int amount, int delay) {
		StartCoroutine(Give(amount, 0, delay));
	}

	public void GiveRewardedGems(int amount, int delay, float extraDelay = 0f) {
		StartCoroutine(Give(0, amount, delay + extraDelay));
	}

	private IEnumerator Give(int coins, int gems, float delay) {
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		GameController.GetCoins(coins);
		GameController.GetGems(gems);
		GameController.Save();
		UpdateUI();
	}
}
