// Stand-in for the leaderboard plug-in, a sign-in and leaderboard service: it signs the local user
// in, keeps the best score reported and records that its board was asked for.
using UnityEngine;

namespace AppAdvisory.social;

public static class LeaderboardManager {
	public static string LEADERBOARDID;
	public static bool LEADERBOARD_INIT_IS_INITIALIZED;
	public static int bestScore;
	public static bool leaderboardUIShown;
	static bool initialized;

	public static void Init() { Social.localUser.Authenticate(success => initialized = success); }
	public static bool IsInitialized() => initialized;
	public static void ReportScore(int score) { if (score > bestScore) bestScore = score; }
	public static void ShowLeaderboardUI() { leaderboardUIShown = true; }
}
