/*
 * Runs whole matches and the job machinery on the engine's simulated clock. StartOfflineMatch
 * boots, switches online mode off, presses Play and waits 15 seconds, so the 13 bots exist before
 * a test reads or steers them.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class MatchTests
{
	// Boots on fresh prefs and starts an offline match from the start menu's Play button.
	static void StartOfflineMatch()
	{
		Boot.Start(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		Program.Run(new StringReader("send StartMenu ToggleOnline\nsend PlayButton OnClick\nwait 15\n"), TextWriter.Null);
	}

	[Fact]
	public void ABotMatchWithAnIdlePlayerEndsOnTheResultsWithTheCoinsPaid()
	{
		StartOfflineMatch();
		GameController.coinMultLevel = 5;
		int coins = GameController.numCoins;
		Assert.True(MatchManager.Instance().MatchStarted());
		Assert.Equal(13, Object.FindObjectsOfType<AIPlayer>().Length);

		// Advances one simulated second at a time and stops once the match-over menu opens, giving
		// up after 600 seconds; 5 more seconds then run before the checks.
		for (int i = 0; i < 600 && MenusManager.Instance().GetCurMenuType() != MenuType.MP_MATCH_OVER; i++)
		{
			Engine.Run(1f);
		}
		Engine.Run(5f);

		Assert.Equal(MenuType.MP_MATCH_OVER, MenusManager.Instance().GetCurMenuType());
		Assert.Equal(1, GameController.matchesRun);
		Assert.True(MenuMatchOverMP.coinsCollected > 0);
		Assert.Equal(coins + MenuMatchOverMP.coinsCollected, GameController.numCoins);

		Program.Run(new StringReader("send HomeButton OnClick\nwait 1\n"), TextWriter.Null);
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
		Assert.True(MatchManager.Instance() == null);
	}

	[Fact]
	public void AJobDoesNotRunBeforeItsCreatorHasAddedItToItsState()
	{
		Engine.Reset();
		bool ran = false;
		State state = new State("loot");
		// Mark's body runs only when its iterator is first advanced, so ran stays false unless the
		// Job constructor or AddJob stepped it. After ClearJobs, one engine step must also leave
		// it unrun.
		state.AddJob(new Job(Mark(() => ran = true), true));
		Assert.False(ran);

		state.ClearJobs();
		Engine.Step();
		Assert.False(ran);
	}

	static IEnumerator Mark(System.Action action)
	{
		action();
		yield break;
	}

	[Fact]
	public void ABotSentAboveOrBelowTheGroundWalksOnIt()
	{
		StartOfflineMatch();
		AIPlayer[] bots = Object.FindObjectsOfType<AIPlayer>();
		bots[0].SetDestination(new Vector3(10f, 25f, 10f));
		bots[1].SetDestination(new Vector3(-10f, -15f, -10f));
		Engine.Run(2f);

		foreach (AIPlayer bot in bots)
		{
			// Compared to 3 decimal places: the bots sent to y 25 and to y -15 must both stand at
			// height 0 after 2 seconds.
			Assert.Equal(0f, bot.transform.position.y, 3);
		}
	}
}
