/*
 * Exercises the online lobby and match flow against the simulated cloud. Each test boots into a
 * fresh temporary data folder, then lists or creates rooms, or scripts a join. It then advances
 * engine time and reads back UI text and network state. Prompts, joins and failures appear only
 * after Engine.Run has advanced frames, so every check follows a run.
 */
using System.IO;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
	// Boots online with the server's settings turning join prompts on, and waits on the start menu in the lobby.
	static void BootInLobby()
	{
		Boot.Start(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		// This is set after Boot.Start but before the first Engine.Run, so the lobby frames
		// already see sm2 as false.
		ServerSideSettings.settings.sm2 = false;
		Engine.Run(2f);
		Assert.True(PhotonNetwork.insideLobby);
	}

	static void ListRoom(string name, string creator)
	{
		// The room is listed with map 0 and a creator property, and the prompt tests expect that
		// creator to be the name shown.
		PhotonCloud.AddLobbyRoom(name, new Hashtable { { "map", 0 }, { "creator", creator } }, 1, 14, true);
	}

	static string Prompted()
	{
		return GameObject.Find("StartPrompt/playerName").GetComponent<Text>().text;
	}

	[Fact]
	public void ANewRoomIsPromptedWithItsCreatorAndATapJoinsIt()
	{
		BootInLobby();
		ListRoom("AliceRoom", "Alice");
		Engine.Run(1f);
		Assert.Equal("Alice", Prompted());

		GameObject.Find("StartPrompt").SendMessage("Join");
		Engine.Run(1f);

		Assert.Equal("AliceRoom", PhotonNetwork.room.Name);
	}

	[Fact]
	public void ThePlayersOwnRoomIsSkippedAndTheNextRoomsArePromptedOneAfterAnother()
	{
		BootInLobby();
		// The creator matches the stored playerName, so this room is the one skipped and Alice
		// comes first.
		ListRoom("MyRoom", PlayerPrefs.GetString("playerName"));
		ListRoom("AliceRoom", "Alice");
		ListRoom("BobRoom", "Bob");
		Engine.Run(1f);
		Assert.Equal("Alice", Prompted());

		// Eight seconds is enough for the prompt to move on from Alice to the next room, Bob's.
		Engine.Run(8f);

		Assert.Equal("Bob", Prompted());
	}

	[Fact]
	public void ACreateRefusedByTheCloudShowsTheJoinFailPromptWithItsCode()
	{
		BootInLobby();
		ListRoom("Taken", "Alice");
		// The name is already in the lobby list, so the cloud refuses the create; the test expects
		// the code as text and the menu to stay on START.
		PhotonNetwork.CreateRoom("Taken", new RoomOptions(), null);
		Engine.Run(0.5f);

		Assert.True(GameObject.Find("ConnectionOverlay/joinFailPrompt").activeSelf);
		Assert.Equal("32766", GameObject.Find("ConnectionOverlay/joinFailText").GetComponent<Text>().text);
		Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
	}

	[Fact]
	public void APlayerWhoJoinsAMatchIsOnTheScoreboardAndInTheCounts()
	{
		BootInLobby();
		// The script clicks Play and waits two seconds into the match, has a cloud player named
		// Dave join, then waits half a second. The count of 2 is the local player plus Dave.
		Program.Run(new StringReader("send PlayButton OnClick\nwait 2\ncloud join Dave\nwait 0.5\n"), TextWriter.Null);

		Assert.Contains(MatchManager.Instance().ScoresList(), e => e.name == "Dave");
		Assert.Equal("2", GameObject.Find("NumPlayers").GetComponent<Text>().text);
	}
}
