/*
 * Boots on fresh prefs and drives the menus through text commands and direct OpenMenu calls. It
 * checks what the match-over menu, the start menu tutorial, the reward crate, the rewarded video,
 * the social prize and the back key leave behind.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuJobsTests
{
	static string Boot()
	{
		string prefs = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		global::Boot.Start(prefs);
		MenuMatchOverMP.coinsCollected = 0; // as a fresh launch has it, whatever a match before left
		Engine.Run(1.5f);
		return prefs;
	}

	static void Run(string commands, TextWriter output = null)
	{
		Program.Run(new StringReader(commands), output ?? TextWriter.Null);
	}

	[Fact]
	public void TheFirstMatchsCrateOfferStartsTheMenuTutorial()
	{
		Boot();
		MenusManager.Instance().OpenMenu(MenuType.MP_MATCH_OVER);
		Run("send MatchOverMenu FreeCoinsPressed\nwait 1\n");
		Assert.Equal(0, GameController.menuTutorialStatus);

		// This second wait is what moves the tutorial status from 0 to 1 and brings up the crate
		// button.
		Run("wait 1\n");
		Assert.NotNull(GameObject.Find("lootBoxButton"));
		Assert.Equal(1, GameController.menuTutorialStatus);

		MenusManager.Instance().OpenMenu(MenuType.START);
		Engine.Run(1.5f);
		Assert.NotNull(GameObject.Find("tutorialCharButton"));
	}

	[Fact]
	public void TheStartMenuOpensWithAllUpgradesAtTheTopLevel()
	{
		string prefs = Boot();
		foreach (string key in new[] { "speedLevel", "armorLevel", "ammoLevel", "coinMultLevel" })
		{
			PlayerPrefs.SetInt(key, 5);
		}
		PlayerPrefs.SetInt("numCoins", 100);
		// quit writes the values just set, so the reboot below reads four upgrades at level 5 and
		// 100 coins.
		Run("quit\n");

		global::Boot.Start(prefs);
		MenuMatchOverMP.coinsCollected = 0; // as a fresh launch has it, whatever a match before left
		Engine.Run(1.5f);

		Assert.Equal("1", GameObject.Find("notificationCount").GetComponent<Text>().text);
	}

	[Fact]
	public void TheCrateIsNotOfferedBelow100CoinsAndNeverTakesCoinsBelow0()
	{
		Boot();
		// With one prize already given, FreeCoinsPressed leaves the balance at 90, and no crate
		// button may appear.
		PlayerPrefs.SetInt("numPrizesGiven", 1);
		MenusManager.Instance().OpenMenu(MenuType.MP_MATCH_OVER);
		Run("send MatchOverMenu FreeCoinsPressed\nwait 2\n");
		Assert.Equal(90, GameController.numCoins);
		Assert.Null(GameObject.Find("lootBoxButton"));

		// The crate is opened directly although its button is absent, and the balance must stay at
		// 90 rather than drop.
		Run("send MatchOverMenu OpenPrizeCrate\n");
		Assert.Equal(90, GameController.numCoins);
	}

	[Fact]
	public void AWatchedVideoHidesTheFreeGemsButtons()
	{
		Boot();
		AdController.Instance().LoadRewardedVideo();
		Run("send CharacterButton OnClick\nwait 0.5\nsend BackButton OnClick\nwait 0.5\n");
		Assert.NotNull(GameObject.Find("FreeGemsButton"));

		// The ad-finished handler is called directly and no video plays; that call alone must
		// remove the free gems button.
		Run("send WatchAgainMenu PressedWatchAd\n");
		Assert.Null(GameObject.Find("FreeGemsButton"));
	}

	[Fact]
	public void ASocialPrizeUnlocksOnReturnToTheAppAndNotBefore()
	{
		Boot();
		// The app is paused after the link opens: the first opened URL must be the social link,
		// and the prize stays locked until resume brings the app back.
		Run("send CharacterButton OnClick\nwait 0.5\npress TwitterButton\nwait 1\npause\n");
		Assert.Equal("https://twitter.com/example", Application.openedUrls[0]);
		Assert.False(Clothing.IsIdUnlocked("clothing_mask_01"));

		StringWriter output = new StringWriter();
		Run("resume\nshow ConfirmationWindow\n", output);
		Assert.True(Clothing.IsIdUnlocked("clothing_mask_01"));
		Assert.Contains("Prize Unlocked!", output.ToString());
	}

	[Fact]
	public void TheBackKeyPressesTheActiveBackButtonAndNothingOnTheStartMenu()
	{
		Boot();
		// The first Escape backs out of the character screen to the start menu; the second,
		// pressed on the start menu, must change nothing.
		Run("send CharacterButton OnClick\nwait 0.5\nkey Escape\nwait 0.5\n");
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.NotNull(GameObject.Find("StartScreen"));

		Run("key Escape\nwait 0.5\n");
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.NotNull(GameObject.Find("StartScreen"));
	}
}
