/*
 * Drives the results screen. Populate runs once per match: it scores the player from rank, kills
 * and gear rarity, converts the score to coins and adds it to the stored running total and the
 * leaderboard. It also saves and later photographs the outfit and submits XP for trophies.
 * OpenMenu then plays either the trophy animation or the results flow, where DoResultsMenu grants
 * the coins and shows at most one of four offer buttons. PlayAgain or ClearDonePopulate reset the
 * once-per-match guard.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections;

public class MenuMatchOverMP : Menu {
	[SerializeField] private Button[] playAgainButtons;
	[SerializeField] private Animator pictureButton;

	[SerializeField] private Animator dmAnimator;
	[SerializeField] private GameObject continueButtons;
	[SerializeField] private GameObject singleHomeButton;
	[SerializeField] private GameObject rewardedAdButton;
	[SerializeField] private GameObject RateUsButton;
	public GameObject noAdsButton;
	[SerializeField] private GameObject freeCoinsButton;
	[SerializeField] private GameObject lootBoxButton;

	[SerializeField] private PrizePanel prizePanel;
	[SerializeField] private GameObject[] trophies;
	[SerializeField] private GameObject[] trophyTitles;
	[SerializeField] private GameObject[] topBands;
	[SerializeField] private GameObject[] midBands;
	[SerializeField] private GameObject[] bottomBands;
	[SerializeField] private Text trophyKills;

	[SerializeField] private LootBoxMenuController lootBox;

	[SerializeField] private Text getCoinsText;
	[SerializeField] private ParticleSystem confettii;

	//Left Side of Console Screen
	[SerializeField] private Text killsLabelText;
	[SerializeField] private Text rankValueText;
	[SerializeField] private Text killCountValueText;
	[SerializeField] private Text gearValueText;

	//Right Side of Console Screen
	[SerializeField] private Text scoreValueText;
	[SerializeField] private Text coinsValueText;
	[SerializeField] private Text coinsCalcText;

	[SerializeField] private Transform trophyBodyParent;

	/// <summary>
	/// pointsPerKill serves below as the base of the score-to-coin divisor and as the step by which
	/// free-coin prizes shrink.
	/// </summary>
	private const int pointsPerKill = 10;
	private const int pointsPerLevel = 5;
	private const int pointsPerCoin = 1;

	/// <summary>
	/// Coins earned by the last Populate, granted by GiveCollectedCoins from DoResultsMenu; static,
	/// so it is shared rather than per instance.
	/// </summary>
	public static int coinsCollected = 0;

	private static MenuMatchOverMP menu;
	/// <summary>
	/// Lets Populate score a match only once; reset by PlayAgain and ClearDonePopulate.
	/// </summary>
	private bool donePopulate = false;

	/// <summary>
	/// Rank for ResultsSound, 0 when disqualified, so the first-place sound plays only for a real
	/// first place.
	/// </summary>
	private int placement;
	/// <summary>
	/// Set by Populate when a trophy unlocks, consumed by the next OpenMenu.
	/// </summary>
	private bool newTrophy = false;

	/// <summary>
	/// Matches shown on this screen by this instance, as opposed to the saved
	/// GameController.matchesRun; used for ad pacing.
	/// </summary>
	private int localMatchesRun = 0;
	/// <summary>
	/// Pending rewarded-video offer; it stays set across matches until DoResultsMenu actually shows
	/// the button.
	/// </summary>
	private bool doRewardedVid = false;

	private int prizeType;

	public void GiveCollectedCoins() {
		CurrencyUI.Instance().GiveRewardedCoins(coinsCollected, 2);
	}

	// ONLY MenuMatchOverMP can give currency without gears.
	public void GiveRewardedCoins(int amount) {
		CurrencyUI.Instance ().GiveRewardedCoins (amount, 0);
	}

	protected override void Awake() {
		base.Awake ();
		menu = this;
	}

	public static MenuMatchOverMP Instance() {
		return menu;
	}

	public void Populate(int rank, int outOf) {

		//Only populate the screen for the menu when in a multiplayer or the single player game is over
		if (donePopulate || MatchManager.isInTutorial || MatchManager.Instance().GameHasEnded()) {
			return;
		}

		bool isDisqualified = false;
		Clothing.ClothingComboDescriptor[] clothingDescriptors = new Clothing.ClothingComboDescriptor[0];
		Gun.GunDescriptor[] gunDescriptors = new Gun.GunDescriptor[0];

		if (NetworkedPlayer.myPlayer != null) {
			clothingDescriptors = NetworkedPlayer.myPlayer.ClothingDescriptors ();
			gunDescriptors = NetworkedPlayer.myPlayer.GunDescriptors ();

			// A player who never spawned is disqualified: kills and gear show as dashes, and
			// score, coins and the kill bonus drop to zero.
			if (!NetworkedPlayer.myPlayer.hasSpawned) {
				isDisqualified = true;
			}
		}

		//Logic to determine if a player should save their skins and/or get rewards
		int kills = 0;

		ScoreboardEntry score;

		// Kills stay 0 when no scoreboard entry is found.
		if (MatchManager.Instance ().MyScore (out score)) {
			kills = score.kills;
		}

		// numerator sums rarity points per item, while totalClothings adds 30 (the rare value) for
		// every slot, including null ones. Gear is therefore scored as a fraction of an all-rare
		// loadout.
		int numerator = 0;

		int totalClothings = 0;

		// Example: a rare shirt and a common pistol give 30 + 10 - 10 = 30 over 60, shown as 50%
		// and worth 25 of the 50 gear points in matchScore.
		foreach (Clothing.ClothingComboDescriptor d in clothingDescriptors) {
			if (d != null) {
				switch (d.rarity) {
				case Rarity.COMMON:
					numerator += 10;
					break;
				case Rarity.UNCOMMON:
					numerator += 20;
					break;
				case Rarity.RARE:
					numerator += 30;
					break;
				}
			}

			totalClothings += 30;
		}


		foreach (Gun.GunDescriptor d in gunDescriptors) {
			if (d != null) {
				switch (d.rarity) {
				case Rarity.COMMON:
					numerator += 10;
					break;
				case Rarity.UNCOMMON:
					numerator += 20;
					break;
				case Rarity.RARE:
					numerator += 30;
					break;
				}

				// Pistols score 10 below their rarity, so a common pistol counts 0.
				if (d.type == Gun.Type.PISTOL) {
					numerator -= 10;
				}
			}

			totalClothings += 30;
		}

		rankValueText.text = string.Format ("{0}/{1}", rank.ToString(), outOf.ToString());
		// Offline, the kills label is prefixed with the difficulty name in a tinted colour; online
		// it is the plain label.
		if (NetworkManagerTorrinex.IsInOfflineMode()) {
			switch (GameController.difficulty) {
				case Difficulty.EASY:
					killsLabelText.text = string.Format ("<color=#9FB7CDFF>{0}</color> {1}", Localizer.String ("gr_164", true, new string[]{}), Localizer.String ("gr_79", false, new string[]{}));
					break;
				case Difficulty.MEDIUM:
					killsLabelText.text = string.Format ("<color=#9FB7CDFF>{0}</color> {1}", Localizer.String ("gr_165", true, new string[]{}), Localizer.String ("gr_79", false, new string[]{}));
					break;
				case Difficulty.HARD:
					killsLabelText.text = string.Format ("<color=#9FB7CDFF>{0}</color> {1}", Localizer.String ("gr_166", true, new string[]{}), Localizer.String ("gr_79", false, new string[]{}));
					break;
				case Difficulty.PRO:
					killsLabelText.text = string.Format ("<color=#9FB7CDFF>{0}</color> {1}", Localizer.String ("gr_167", true, new string[]{}), Localizer.String ("gr_79", false, new string[]{}));
					break;
			}
		}
		else {
			killsLabelText.text = Localizer.String ("gr_79", false, new string[]{});
		}

		if (isDisqualified) {
			killCountValueText.text = "--";
			gearValueText.text = "--";
		}
		else {
			killCountValueText.text = string.Format ("{0}", kills.ToString());
			// With no gear totalClothings is 0, which shows as 0%.
			gearValueText.text = string.Format ("{0}%", (totalClothings > 0 ? Mathf.CeilToInt((float)numerator/(float)totalClothings*100f) : 0).ToString());
		}

		
		donePopulate = true;

		// Ids of the selected base clothing in hat, mask, shirt, pants, shoes order, skipping
		// empty slots; passed to both snapshots.
		System.Collections.Generic.List<string> newBase = new System.Collections.Generic.List<string>();

		string clothingid = Clothing.SelectedClothingId (Clothing.Type.HAT);

		if (!string.IsNullOrEmpty (clothingid)) {
			newBase.Add (clothingid);
		}

		clothingid = Clothing.SelectedClothingId (Clothing.Type.MASK);

		if (!string.IsNullOrEmpty (clothingid)) {
			newBase.Add (clothingid);
		}

		clothingid = Clothing.SelectedClothingId (Clothing.Type.SHIRT);

		if (!string.IsNullOrEmpty (clothingid)) {
			newBase.Add (clothingid);
		}

		clothingid = Clothing.SelectedClothingId (Clothing.Type.PANTS);

		if (!string.IsNullOrEmpty (clothingid)) {
			newBase.Add (clothingid);
		}

		clothingid = Clothing.SelectedClothingId (Clothing.Type.SHOES);

		if (!string.IsNullOrEmpty (clothingid)) {
			newBase.Add (clothingid);
		}

		// Weight of the kill term: 100 online and on medium, 50 on easy, 150 on hard, 200 on pro,
		// and 0 when disqualified.
		float offlineRankBonus = 100f;

		if (NetworkManagerTorrinex.IsInOfflineMode()) {
			switch (GameController.difficulty) {
				case Difficulty.EASY:
					offlineRankBonus = 50f;
					break;
					//medium is default
				case Difficulty.HARD:
					offlineRankBonus = 150f;
					break;
				case Difficulty.PRO:
					offlineRankBonus = 200f;
					break;
			}
		}

		if (isDisqualified) {
			offlineRankBonus = 0;
		}

		// InverseLerp clamps each term to 0..1. Rank 1 of 10 gives 100; 3 kills against outOf - 1
		// = 9 with weight 100 gives 33.3; gear at 60 of 120 gives 25. The sum, 158.3, rounds to
		// 158.
		int matchScore = Mathf.RoundToInt (100f * Mathf.InverseLerp (outOf, 1, rank) + 
			offlineRankBonus * Mathf.InverseLerp (0, outOf - 1, kills) +
			50f * Mathf.InverseLerp (0, totalClothings, numerator));

		// Clamped to 5..250, then forced to 0 below for a disqualified player.
		if (matchScore < 5) {
			matchScore = 5;
		}
		else if (matchScore > 250) {
			matchScore = 250;
		}

		if (isDisqualified) {
			matchScore = 0;
		}

		if (isDisqualified) {
			coinsCollected = 0;
			scoreValueText.text = string.Format ("{0}: {1}", Localizer.String ("gr_179", true, new string[]{}), "--");
			coinsValueText.text = coinsCollected.ToString ();
			coinsCalcText.text = string.Format ("{0}/{1} =", Localizer.String ("gr_179", true, new string[]{}), (pointsPerKill - GameController.coinMultLevel).ToString());
		}
		else {
			// Integer division: 158 / (10 - 0) gives 15 coins; each coinMultLevel step shrinks the
			// divisor by one, so level 2 gives 158 / 8 = 19.
			coinsCollected = matchScore / (pointsPerKill - GameController.coinMultLevel);
			scoreValueText.text = string.Format ("{0}: {1}", Localizer.String ("gr_179", true, new string[]{}), matchScore.ToString());
			coinsValueText.text = coinsCollected.ToString ();
			coinsCalcText.text = string.Format ("{0}/{1} =", Localizer.String ("gr_179", true, new string[]{}), (pointsPerKill - GameController.coinMultLevel).ToString());
		}

		// highScore accumulates every match's score instead of keeping the best, and that running
		// total is what reaches the leaderboard.
		int adjHighScore = PlayerPrefs.GetInt ("highScore", 0) + matchScore;

		PlayerPrefs.SetInt ("highScore", adjHighScore);
		AppAdvisory.social.LeaderboardManager.ReportScore (adjHighScore);

		// The outfit info is saved when this rank ties or beats the best recorded rank, or when
		// none is recorded yet (0 or less). A disqualified player saves rank 0.
		if (rank <= HighScoreSnapshot.highestRank || HighScoreSnapshot.highestRank <= 0) {
			HighScoreSnapshot.Instance ().SaveInfo (Head.SelectedHeadId(), newBase.ToArray(), clothingDescriptors, gunDescriptors, isDisqualified ? 0 : rank);
		}

		// Snapshots are rendered three seconds later after every match, whatever the rank check
		// above decided.
		StartCoroutine(WaitThenMakeSnapshot(3f, Head.SelectedHeadId(), newBase.ToArray(), clothingDescriptors, gunDescriptors, isDisqualified ? 0 : rank));

		if (isDisqualified) {
			placement = 0;
		} else {
			placement = rank;
		}

		// Shows the current XP target. If this score unlocks a trophy, the unlocked trophy's
		// target replaces it and only that index is lit across five parallel arrays, each of which
		// needs at least as many entries as trophies.
		trophyKills.text = TrophiesManager.Instance().GetCurrentTargetXP().ToString();
		if (TrophiesManager.Instance().SubmitXP(matchScore)) {
			trophyKills.text = TrophiesManager.Instance().GetTargetXP (TrophiesManager.trophyUnlocked).ToString ();
			newTrophy = true;
			for (int i = 0; i < trophies.Length; i++) {
				trophies [i].SetActive (i == TrophiesManager.trophyUnlocked);
				trophyTitles [i].SetActive (i == TrophiesManager.trophyUnlocked);
				topBands [i].SetActive (i == TrophiesManager.trophyUnlocked);
				midBands [i].SetActive (i == TrophiesManager.trophyUnlocked);
				bottomBands [i].SetActive (i == TrophiesManager.trophyUnlocked);
			}


		}
	}

	System.Collections.IEnumerator WaitThenMakeSnapshot(float waitTime, string headId, string[] baseClothingIds, Clothing.ClothingComboDescriptor[] clothingDescriptors, Gun.GunDescriptor[] gunDescriptors, int rank) {
		yield return new WaitForSeconds (waitTime);
		HighScoreSnapshot.Instance ().MakeSnapshot (headId, baseClothingIds, clothingDescriptors, gunDescriptors, rank);
		ShareSnapshot.Instance ().MakeSnapshot (headId, baseClothingIds, clothingDescriptors, gunDescriptors, rank);
	}

	public override void OpenMenu() {
		base.OpenMenu ();

		// Play-again buttons are re-enabled each time the screen opens.
		foreach (Button b in playAgainButtons) {
			if (b != null) {
				b.enabled = true;
			}
		}

		pictureButton.gameObject.SetActive (false);

		// Without a new trophy the results flow runs now. With one, only the trophy animation
		// plays and the flag is cleared; DoResultsMenu and ResultsSound are not called from that
		// branch.
		if (!newTrophy) {
			dmAnimator.SetTrigger ("NoTrophy");
			DoResultsMenu ();
			ResultsSound ();
		}
		else {
			dmAnimator.SetTrigger ("GetTrophy");
			SoundManager.PlaySound2D (GameSound.Menu_TrophyAward);
			newTrophy = false;
		}

		CurrencyUI.Instance ().Show (true);
	}

	public void ResultsSound() {
		if (placement == 1) {
			SoundManager.PlaySound2D (GameSound.Menu_Results_First);
			confettii.Play ();
		}
		else {
			SoundManager.PlaySound2D (GameSound.Menu_Results_Regular);
		}
	}

	public void DoResultsMenu() {
		JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.DEATH);
		GameController.IncrementMatchRun ();
		localMatchesRun++;

		// The balance the player will have once the collected coins are granted on the next line;
		// used for the offer thresholds below.
		int totalCoins = GameController.numCoins + coinsCollected;

		GiveCollectedCoins ();

		continueButtons.SetActive (true);
		singleHomeButton.SetActive (false);

		noAdsButton.SetActive (false);
		rewardedAdButton.SetActive (false);
		freeCoinsButton.SetActive (false);
		lootBoxButton.SetActive (false);

		// (n + 2) % 3 == 0 holds for local matches 1, 4, 7 and so on, queuing a rewarded-video
		// offer when a video is ready.
		if (AdController.Instance().IsRewardedVideoAvailable() && (localMatchesRun + 2) % 3 == 0) {
			doRewardedVid = true;
		}

		// The no-ads button appears only after an interstitial actually shows. That requires ads
		// on, a video offered earlier, and more than one match both in the saved count and
		// locally.
		if (AdController.noAds == 0 && AdController.vidOffered && GameController.matchesRun > 1 && localMatchesRun > 1 && AdController.Instance().ShowInterstitialAd()) {
			noAdsButton.SetActive (true);
		}

		// Offers in priority order: free coins on the first match and every eighth; otherwise the
		// loot crate at 100 or more coins; otherwise a queued rewarded video. Each branch hides
		// the no-ads button, and on the first match with 40 or more coins the continue buttons are
		// hidden too.
		if (GameController.matchesRun == 1 || GameController.matchesRun % 8 == 0) {
			noAdsButton.SetActive(false);
			freeCoinsButton.SetActive (true);

			if (GameController.matchesRun == 1 && totalCoins >= 40) {
				continueButtons.SetActive(false);
			}
		}
		else if (totalCoins >= 100) {
			noAdsButton.SetActive(false);
			lootBoxButton.SetActive(true);
		} else if (doRewardedVid) {
			noAdsButton.SetActive(false);
			rewardedAdButton.SetActive(true);
			AdController.vidOffered = true;
			doRewardedVid = false;
		}

	}

	/// <summary>
	/// Hides the video button, grants a flat 20 coins, and offers the loot crate if that brings the
	/// balance to 100 or more.
	/// </summary>
	public void FinishedRewardedVideo() {
		rewardedAdButton.SetActive (false);
		GiveRewardedCoins (20);
		ConfirmationWindow.Instance ().Open (Localizer.String ("gr_77", false, "20"));
		getCoinsText.text = "+" + 20;
		dmAnimator.SetTrigger ("GetCoins");
		// The reward has landed in numCoins by now.
		if (GameController.numCoins >= 100) {
			StartCoroutine (OfferLootCrate ());
		}
	}

	public void ShowPictureButton() {
		pictureButton.gameObject.SetActive (true);
		pictureButton.Play ("pictureButton_appear");
	}
	
	/// <summary>
	/// Clears the populate guard so the next match gets scored, then cleans up and joins the named
	/// game, or a random one when name is null or empty.
	/// </summary>
	public void PlayAgain(string name = null) {
		donePopulate = false;
		dmAnimator.SetTrigger("static");
		MatchManager.Instance().CleanUp();
		SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
		if (!string.IsNullOrEmpty(name)) {
			NetworkManagerTorrinex.Instance().JoinGame(name, false);
		}
		else {
			NetworkManagerTorrinex.Instance().JoinRandomGame (false);
		}
	}

	public void OpenPrizeCrate() {
		prizePanel.OpenPrizeCrate ();
		dmAnimator.SetTrigger ("static");

		StartCoroutine (CheckNumCoinStatus ());
	}

	/// <summary>
	/// Six seconds after a crate opens, the loot button is hidden if the balance has dropped below
	/// 100.
	/// </summary>
	IEnumerator CheckNumCoinStatus() {
		yield return new WaitForSeconds (6f);
		if (GameController.numCoins < 100) {
			lootBoxButton.SetActive (false);
		}
	}

	public void FreeCoinsPressed() {
		freeCoinsButton.SetActive (false);

		int numPrizes = PlayerPrefs.GetInt ("numPrizesGiven", 0);
		// The prize shrinks by 10 per earlier prize down to a floor: 60, 50, 40, 30, then 20 from
		// the fifth prize on; the count is persisted.
		int prizeCoinsValue = 60 - pointsPerKill * Mathf.Min (4, numPrizes);
		GiveRewardedCoins (prizeCoinsValue);
		getCoinsText.text = "+" + prizeCoinsValue;
		PlayerPrefs.SetInt ("numPrizesGiven", numPrizes + 1);
		dmAnimator.SetTrigger ("GetCoins");
		if (GameController.numCoins >= 100) {
			StartCoroutine (OfferLootCrate ());
		}
	}

	IEnumerator OfferLootCrate() {
		// The loot crate button appears 1.8 seconds after the coins are granted.
		yield return new WaitForSeconds (1.8f);
		lootBoxButton.SetActive (true);
		// On the first match the menu tutorial starts, and the home button appears six seconds
		// after the crate offer.
		if (GameController.matchesRun == 1) {
			GameController.IncrementMenuTutorialStatus ();
			yield return new WaitForSeconds (6f);
			singleHomeButton.SetActive (true);
		}
	}

	public void WatchAdPressed() {
		AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.COINS_20);
	}

	/// <summary>
	/// Dismisses the trophy animation and grants 5 gems.
	/// </summary>
	public void TrophyPrizeAccepted() {
		dmAnimator.SetTrigger ("Dismiss");
		CurrencyUI.Instance ().GiveRewardedGems (5, 1);
	}

	public void ClearDonePopulate() {
		donePopulate = false;
	}
}
