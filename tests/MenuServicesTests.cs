/*
 * Boot makes a new prefs path unless it is given one, so passing the same path again after a quit
 * command acts as a relaunch on the saved prefs. Run feeds text commands to Program.Run and drops
 * their output. Static fields of the store, sharing, leaderboard and notification services are set
 * or read directly around the commands.
 */
using System.IO;
using AppAdvisory.social;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.XR.iOS;
using VoxelBusters.NativePlugins;
using Xunit;

// The start menu's settings and the services behind the menus: the reward box, the store, the
// leaderboard, sharing, rating, cross-promo and AR.
public class MenuServicesTests
{
	static string Boot(string prefs = null)
	{
		prefs ??= Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		global::Boot.Start(prefs);
		Engine.Run(1.5f);
		return prefs;
	}

	static void Run(string commands)
	{
		Program.Run(new StringReader(commands), TextWriter.Null);
	}

	[Fact]
	public void EachSettingsToggleFlipsItsSettingAndASecondPressFlipsItBack()
	{
		Boot();
		// A single press of each of the four toggles sets sound, aim assist and invites to 0 and
		// goes offline. The same four pressed again restore 1, 1, 1 and, after a second of
		// waiting, a ready online connection.
		const string toggles = "send StartMenu ToggleSound\nsend StartMenu ToggleAimAssist\nsend StartMenu ToggleInvites\nsend StartMenu ToggleOnline\n";
		Run(toggles);
		int[] Settings() => new[] { PlayerPrefs.GetInt("sound"), PlayerPrefs.GetInt("aimAssist"), PlayerPrefs.GetInt("gameInvites") };
		Assert.Equal(new[] { 0, 0, 0 }, Settings());
		Assert.True(PhotonNetwork.offlineMode);

		Run(toggles + "wait 1\n");
		Assert.Equal(new[] { 1, 1, 1 }, Settings());
		Assert.False(PhotonNetwork.offlineMode);
		Assert.True(PhotonNetwork.connectedAndReady);
	}

	[Fact]
	public void TheSinglePlayerLevelSelectGoesOfflineAndTheMultiplayerOneBackOnline()
	{
		Boot();
		Run("send MenusManager OpenMenu 5\n");
		Assert.True(NetworkManagerTorrinex.IsInOfflineMode());

		Run("send MenusManager OpenMenu 6\nwait 1\n");
		Assert.False(PhotonNetwork.offlineMode);
		Assert.True(PhotonNetwork.connectedAndReady);
	}

	[Fact]
	public void AfterTheFirstMatchTheRewardBoxPaysThenWaitsAndItsNotificationIsScheduled()
	{
		string prefs = Boot();
		// The quit below saves these values, so the relaunch on the same prefs starts past the
		// first match and the menu tutorial, and the prize button must be showing.
		PlayerPrefs.SetInt("matchesRun", 1);
		PlayerPrefs.SetInt("menuTutorialStatus", 2);
		Run("quit\n");
		Boot(prefs);
		Assert.NotNull(GameObject.Find("prizeButton"));
		int coins = GameController.numCoins;

		Run("send RewardBox OpenBox\nwait 3\n");
		// A paid box adds between 40 and 90 coins and restarts the timer. After the 3 seconds
		// waited, 290 to 300 seconds remain of five minutes, which is the same delay the ready
		// notification is scheduled with.
		Assert.InRange(GameController.numCoins - coins, 40, 90);
		Assert.Null(GameObject.Find("prizeButton"));
		Assert.NotNull(GameObject.Find("timeButton"));
		Assert.False(TorrinexTimer.Instance().PrizeAvailable());
		Assert.InRange(TorrinexTimer.Instance().GetTimeLeft(), 290f, 300f);

		Run("send RewardBox AcceptNotifications\n");
		Notification ready = NotificationManager.scheduled.Find(n => n.title == "Your money box is ready!");
		Assert.Equal(System.TimeSpan.FromMinutes(5), ready.delay);
	}

	[Fact]
	public void TheUnpaidStoreGrantsNoGemsUntilAPurchaseIsPaid()
	{
		Boot();
		int gems = GameController.numGems;
		Run("send Purchaser BuyGems1\n");
		Assert.Equal(gems, GameController.numGems);

		// Before this, the purchase leaves gems unchanged; once it is paid, one BuyGems1 adds
		// exactly 30.
		StandInStore.PayNextPurchase();
		Run("send Purchaser BuyGems1\n");
		Assert.Equal(gems + 30, GameController.numGems);
	}

	[Fact]
	public void TheLeaderboardOpensOnceSignedInAndAFinishedMatchReportsItsScore()
	{
		// Signed in at boot, as on a fresh launch.
		LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED = false;
		LeaderboardManager.leaderboardUIShown = false;
		LeaderboardManager.bestScore = 0;
		Boot();
		Assert.True(Social.localUser.authenticated);
		Run("send LeaderboardsButton OnClick\n");
		Assert.True(LeaderboardManager.leaderboardUIShown);

		// Plays an offline match but ends it early with EndGameButton. The best score sent to the
		// leaderboard must be positive and equal the saved highScore.
		Run("send StartMenu ToggleOnline\nsend PlayButton OnClick\nwait 15\npress EndGameButton\nwait 10\n");
		Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
		Assert.True(LeaderboardManager.bestScore > 0);
		Assert.Equal(PlayerPrefs.GetInt("highScore"), LeaderboardManager.bestScore);
	}

	[Fact]
	public void OnlyAShareThatEndsSharedUnlocksTheSharePrize()
	{
		Boot();
		Run("send CharacterButton OnClick\nwait 0.5\npress ShareButton\nwait 1\n");
		Assert.NotNull(NPBinding.Sharing.lastSheet);
		Assert.False(Clothing.IsIdUnlocked("clothing_mask_02"));

		// The first share keeps the default result and unlocks nothing; with DONE set, the second
		// share unlocks clothing_mask_02.
		NPBinding.Sharing.result = eShareResult.DONE;
		Run("press ShareButton\nwait 1\n");
		Assert.True(Clothing.IsIdUnlocked("clothing_mask_02"));
	}

	[Fact]
	public void RateUsIsAskedOnTheFourthLaunchAndThePromoStaysHiddenOnTheFirst()
	{
		bool RateUsAsked() => GameObject.Find("RateUsPrompt").transform.Find("prompt").gameObject.activeSelf;
		string prefs = Boot();
		Assert.Null(GameObject.Find("PromoButton"));
		// The first Boot is launch 1, and each pass asserts there is no prompt, quits and
		// relaunches. So passes 1 to 3 check launches 1 to 3, and the loop ends on launch 4, where
		// the prompt must show.
		for (int launch = 1; launch < 4; launch++)
		{
			Assert.False(RateUsAsked());
			Run("quit\n");
			Boot(prefs);
		}
		Assert.True(RateUsAsked());

		Run("send RateUsPrompt PressedYes\n");
		Assert.Equal(1, PlayerPrefs.GetInt("DidRateUs"));
		// Answering yes stores DidRateUs as 1 and adds the store page to the opened URLs.
		Assert.Contains("https://play.google.com/store/apps/details?id=com.example.gunsroyale", Application.openedUrls);
	}

	[Fact]
	public void WithoutARTheARMenuShowsNothing()
	{
		Boot();
		MenusManager.Instance().OpenMenu(MenuType.AR_SETUP);
		Engine.Step();

		Assert.True(GameController.disableAr);
		Assert.Null(GameObject.Find("ArSetupScreen"));
		Assert.Null(UnityARCameraManager.Instance().camera);
	}
}
