/*
 * Checks touch and slot input in an offline match. Spawned boots into a fresh temporary folder,
 * switches to offline, starts play and waits 15 seconds until the local player is alive. Tests
 * script input as Program.Run command text, time it with Engine.Run and read HUD text by object
 * name.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerActionTests
{
	// An offline match from the start menu, waited on until the player stands in the arena.
	static NetworkedPlayer Spawned()
	{
		Boot.Start(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		// ToggleOnline is sent before Play so the match starts offline.
		Run("send StartMenu ToggleOnline\nsend PlayButton OnClick\nwait 15");
		Assert.True(NetworkedPlayer.myPlayer.IsAlive());
		return NetworkedPlayer.myPlayer;
	}

	static void Run(string commands)
	{
		Program.Run(new StringReader(commands), TextWriter.Null);
	}

	static T DropAt<T>(T pickup, NetworkedPlayer player) where T : WorldPickup
	{
		// The 0.2 second run lets the pickup, dropped on the player's own position, be noticed
		// before the test reads any state.
		pickup.Drop(player.transform.position, Quaternion.identity);
		Engine.Run(0.2f);
		return pickup;
	}

	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	[Fact]
	public void ThePlayerFiresByTouchAtABotInFrontOfIt()
	{
		NetworkedPlayer player = Spawned();
		AIPlayer bot = Object.FindObjectOfType<AIPlayer>();
		// Stopping the nav agent keeps the bot where it is placed, five units ahead of the player.
		bot.navAgent.isStopped = true;
		bot.transform.position = player.transform.position + Vector3.forward * 5f;

		// Touch 1 goes down at x 900, moves, and is held for a second before it is released.
		Run("touch down 1 900 300\ntouch move 1 900 400\nwait 1\ntouch up 1 900 400");

		Assert.True(bot.health < 1f);
	}

	[Fact]
	public void AStickHeldWhileTheInputIsSwitchedOffLeavesNoFingerBehind()
	{
		NetworkedPlayer player = Spawned();
		GameObject input = GameObject.Find("InputManager");
		Run("touch down 1 300 300");
		// With the input object off, the release of touch 1 is never seen, so touch 2 must still
		// move the player more than a unit.
		input.SetActive(false);
		Run("touch up 1 300 300");
		input.SetActive(true);
		Vector3 start = player.transform.position;

		Run("touch down 2 300 300\ntouch move 2 500 300\nwait 1\ntouch up 2 500 300");

		Assert.True(Vector3.Distance(start, player.transform.position) > 1f);
	}

	[Fact]
	public void AComparedHealthPackIsTakenByASlotPressAndUsedByASecond()
	{
		NetworkedPlayer player = Spawned();
		DropAt(HealthPickup.Create(), player);

		Run("press HealthSlot");
		// The first press only takes the pack, giving 1/3. The second press, at health 0.5, uses
		// it, so the count drops to 0/3 and health rises.
		Assert.Equal("1/3", Text("HealthText"));

		player.health = 0.5f;
		Run("press HealthSlot");
		Assert.Equal("0/3", Text("HealthText"));
		Assert.True(player.health > 0.5f);
	}

	[Fact]
	public void AGunIsSwappedByTheCompareButtonAndAFullPlayerLeavesAmmoInTheWorld()
	{
		NetworkedPlayer player = Spawned();
		DropAt(GunPickup.CreateSMG(), player);

		Run("press SMGCompare\nwait 1");
		// 90/90 shows the swapped SMG comes full, which is why the later ammo pickup stays visible
		// in the world.
		Assert.Equal("90/90", Text("SMGAmmo"));
		Assert.NotNull(GameObject.Find("smgHighlight"));

		AmmoPickup ammo = DropAt(AmmoPickup.Create(Gun.Type.SMG), player);
		Assert.False(ammo.IsHidden());
	}
}
