using System;
using System.IO;
using ExitGames.Client.Photon;
using UnityEngine;

// The other players, through the stand-in cloud's own calls:
// cloud room <name> <creator> [players] [max] lists an open room (battle map 1) in the lobby, creator "me" one the player made;
// cloud join <nick> / cloud leave <nick> brings a remote player into the player's room or takes it out;
// cloud spawn <nick> <x> <y> <z> makes its character there, cloud move <nick> <x> <y> <z> prints where its copy stands and sends the new position.
public static class Cloud
{
	public static void Run(string[] words, TextWriter output)
	{
		if (words[1] == "room")
		{
			PhotonCloud.AddLobbyRoom(words[2], new Hashtable { { "map", 0 }, { "creator", words[3] == "me" ? PhotonNetwork.playerName : words[3] } },
				words.Length > 4 ? int.Parse(words[4]) : 1, words.Length > 5 ? int.Parse(words[5]) : 14, true);
			return;
		}
		if (words[1] == "join")
		{
			PhotonCloud.AddRemotePlayer(words[2]);
			return;
		}
		PhotonPlayer player = Array.Find(PhotonNetwork.playerList, p => p.NickName == words[2] && p != PhotonNetwork.player);
		if (player == null)
		{
			output.WriteLine(words[2] + ": not in the room");
		}
		else if (words[1] == "leave")
		{
			PhotonCloud.RemoveRemotePlayer(player);
		}
		else if (words[1] == "spawn")
		{
			PhotonCloud.Instantiate(player, "Prefabs/NetworkedPlayer", Program.Position(words, 3), Quaternion.identity);
		}
		else if (words[1] == "move")
		{
			NetworkedPlayer character = Array.Find(UnityEngine.Object.FindObjectsOfType<NetworkedPlayer>(), n => n.photonView.owner == player);
			output.WriteLine(words[2] + "'s character at " + character.transform.position);
			PhotonCloud.SendState(character.photonView, Program.Position(words, 3), Quaternion.identity);
		}
	}
}
