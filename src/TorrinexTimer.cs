using UnityEngine;
using System;

/// <summary>
/// Real-clock waits kept in PlayerPrefs as the UTC ticks they end at: the prize box's and the one
/// before more rewarded ads. A wait never set has already ended.
/// </summary>
public class TorrinexTimer : MonoBehaviour {
	private static TorrinexTimer instance;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static TorrinexTimer Instance() {
		return instance;
	}

	private static float SecondsLeft(string key) {
		return (float)(long.Parse(PlayerPrefs.GetString(key, "0")) - DateTime.UtcNow.Ticks) / TimeSpan.TicksPerSecond;
	}

	private static void SetEnd(string key, float seconds) {
		PlayerPrefs.SetString(key, DateTime.UtcNow.AddSeconds(seconds).Ticks.ToString());
	}

	public bool PrizeAvailable() {
		return SecondsLeft("prizeTime") <= 0;
	}

	public float GetTimeLeft() {
		return Mathf.Max(0, SecondsLeft("prizeTime"));
	}

	public string GetTimerString() {
		return Util.TimeToString(GetTimeLeft());
	}

	public void SetNewPrizeTime(int minutes) {
		SetEnd("prizeTime", minutes * 60);
	}

	public bool RewardedAdsAvailable() {
		return SecondsLeft("rewardedAdsTime") <= 0;
	}

	public void SetNewRewardedAdsTime(float seconds) {
		SetEnd("rewardedAdsTime", seconds);
	}
}
