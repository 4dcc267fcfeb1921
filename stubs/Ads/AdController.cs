// Stand-in for the ad service: it has no ad to show unless a test loads one. A watched rewarded
// video ends in FinishedRewardedVideo() of the screen that asked for it.
using System;
using UnityEngine;

public class AdController {
	public enum RewardID { COINS_20, FREE_GEMS }

	static AdController instance;
	public static bool vidOffered;
	public static int noAds => PlayerPrefs.GetInt("noAds");
	bool videoLoaded, interstitialLoaded;

	static AdController() { Engine.onReset += () => { instance = null; vidOffered = false; }; }

	public static AdController Instance() => instance ??= new AdController();

	// Only tests call these.
	public void LoadRewardedVideo() { videoLoaded = true; }

	public bool IsRewardedVideoAvailable() => videoLoaded;

	public bool ShowInterstitialAd() {
		bool shown = interstitialLoaded;
		interstitialLoaded = false;
		return shown;
	}

	public void ShowRewardedVideoAd(RewardID id) {
		if (!videoLoaded) {
			return;
		}
		videoLoaded = false;
		MonoBehaviour screen = Find(id == RewardID.FREE_GEMS ? "WatchAgainMenu" : "MenuMatchOverMP");
		if (id == RewardID.COINS_20 && (screen == null || !((GameObject)screen.GetType().GetField("menuObj").GetValue(screen)).activeInHierarchy)) {
			screen = Find("MenuCharacter");
		}
		screen?.SendMessage("FinishedRewardedVideo");
	}

	static MonoBehaviour Find(string type) => Array.Find(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(), b => b.GetType().Name == type);

	public void NoAdsPurchased() {
		PlayerPrefs.SetInt("noAds", 1);
		PlayerPrefs.Save();
	}
}
