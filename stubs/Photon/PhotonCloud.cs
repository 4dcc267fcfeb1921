// Stand-in for Photon PUN: the Photon cloud in this process, with hooks for tests.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonCloud {
	public static bool reachable;
	public static int countOfPlayers, ping;
	static int lastRemoteId;
	internal static List<Room> rooms = new List<Room>();

	static PhotonCloud() {
		Engine.onReset += Reset;
		Reset();
	}

	static void Reset() {
		reachable = true;
		countOfPlayers = ping = lastRemoteId = 0;
		rooms.Clear();
	}

	public static PhotonPlayer AddRemotePlayer(string nickName) {
		PhotonPlayer player = new PhotonPlayer(nickName);
		PhotonNetwork.room.Add(player);
		PhotonNetwork.room.Refresh();
		PhotonNetwork.Post(() => PhotonNetwork.Send("OnPhotonPlayerConnected", player));
		return player;
	}

	public static void RemoveRemotePlayer(PhotonPlayer player) {
		Room room = PhotonNetwork.room;
		bool wasMaster = room.master == player;
		room.players.Remove(player);
		if (wasMaster)
			room.master = room.players[0];
		room.Refresh();
		PhotonNetwork.Post(() => {
			if (wasMaster)
				PhotonNetwork.Send("OnMasterClientSwitched", room.master);
			PhotonNetwork.Send("OnPhotonPlayerDisconnected", player);
		});
	}

	// A room made by others: its players stay unseen, the first of them is master.
	public static RoomInfo AddLobbyRoom(string name, Hashtable props, int playerCount, int maxPlayers, bool open) {
		Room room = new Room(name, new RoomOptions { isOpen = open, maxPlayers = (byte)maxPlayers, customRoomProperties = props }, true);
		room.version = null;
		room.listing.props = room.props;
		for (int i = 0; i < playerCount; i++)
			room.Add(new PhotonPlayer(""));
		rooms.Add(room);
		room.Refresh();
		return room.listing;
	}

	// An object a remote player makes with PhotonNetwork.Instantiate: its copy here, owned by that player.
	public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation) {
		return PhotonNetwork.Spawn(prefabName, position, rotation, null, owner.ID, ref lastRemoteId);
	}

	// A state the owner of a view writes, read by the view's copy here on the next frame.
	public static void SendState(PhotonView view, params object[] state) {
		PhotonNetwork.Post(() => {
			if (view == null)
				return;
			foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>()) {
				PhotonStream stream = new PhotonStream();
				foreach (object value in state)
					stream.SendNext(value);
				foreach (System.Reflection.MethodInfo m in PhotonNetwork.Methods(behaviour.GetType(), "OnPhotonSerializeView"))
					PhotonNetwork.Call(m, behaviour, new object[] { stream, new PhotonMessageInfo() });
			}
		});
	}
}
