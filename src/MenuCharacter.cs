/*
 * Character screen. Opening it refreshes the currency display, shows the coin video button only
 * when a rewarded video is ready, locks the prize below 100 coins and advances the menu tutorial.
 */
using UnityEngine;

public class MenuCharacter : Menu {
	[SerializeField] private LootBoxMenuController lootBox;
	[SerializeField] private GameObject vidButton;
	[SerializeField] private GameObject tutorialUpgrades;
	[SerializeField] private GameObject DisabledPrize;
	private static MenuCharacter menuCharacter;

	private void Awake() {
		base.Awake ();
		menuCharacter = this;
	}

	public static MenuCharacter Instance() {
		return menuCharacter;
	}

	public void GiveRewardedCoins(int amount) {
		CurrencyUI.Instance ().GiveRewardedCoins (amount, 0);
	}

	public override void OpenMenu() {
		base.OpenMenu ();

		CurrencyUI.Instance ().UpdateUI ();

		vidButton.SetActive (AdController.Instance ().IsRewardedVideoAvailable ());

		CheckCoins ();

		// Status 1 moves to 2 here; CheckDoTutorial then takes status 2 to 3, shows the upgrades
		// tutorial and saves.
		if (GameController.menuTutorialStatus == 1) {
			GameController.IncrementMenuTutorialStatus ();
		}

		JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.BOTTOM);
	}

	public override void CloseMenu() {
		base.CloseMenu ();
	}

	public void PressedWatchCoinsAd() {
		AdController.Instance().ShowRewardedVideoAd (AdController.RewardID.COINS_20);
	}

	/// <summary>
	/// Grants 20 coins, confirms, and hides the video button until the next opening re-checks
	/// availability.
	/// </summary>
	public void FinishedRewardedVideo() {
		GiveRewardedCoins (20);
		ConfirmationWindow.Instance ().Open (Localizer.String ("gr_77", false, "20"));
		vidButton.SetActive (false);
	}

	public void CheckDoTutorial() {
		if (GameController.menuTutorialStatus == 2) {
			GameController.IncrementMenuTutorialStatus ();
			tutorialUpgrades.SetActive (true);
			GameController.Save ();
		}
	}

	public void CheckCoins() {
		// For example, 99 coins shows DisabledPrize and 100 hides it.
		if (GameController.numCoins < 100) {
			DisabledPrize.SetActive (true);
		}
		else {
			DisabledPrize.SetActive (false);
		}
	}

	public void PressedOpenPrize() {
	}
}
