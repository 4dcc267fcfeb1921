// Stand-in for Photon PUN: rooms, their lobby listings and the options to create them.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomOptions {
	public bool isOpen = true, isVisible = true;
	public byte maxPlayers;
	public Hashtable customRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo {
	internal string roomName;
	internal bool open = true;
	internal int maxPlayers, playerCount;
	internal Hashtable props = new Hashtable();
	public bool removedFromList;
	public string Name { get { return roomName; } }
	public string name { get { return roomName; } }
	public Hashtable CustomProperties { get { return props; } }
	public bool IsOpen { get { return open; } }
	public virtual int PlayerCount { get { return playerCount; } }
	public int MaxPlayers { get { return maxPlayers; } }
}

public class Room : RoomInfo {
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer master;
	internal RoomInfo listing = new RoomInfo();
	internal string version = PhotonNetwork.gameVersion;
	bool visible;
	int lastActor;

	internal Room(string roomName, RoomOptions options, bool keepProperties) {
		options = options ?? new RoomOptions();
		this.roomName = listing.roomName = roomName ?? Guid.NewGuid().ToString();
		open = options.isOpen;
		visible = options.isVisible;
		maxPlayers = options.maxPlayers;
		if (keepProperties && options.customRoomProperties != null) {
			// Custom properties are copied only for cloud rooms, so an offline room starts with
			// none, unlike PUN, which keeps the options' properties offline too.
			foreach (KeyValuePair<object, object> p in options.customRoomProperties)
				props[p.Key] = p.Value;
			foreach (string key in options.CustomRoomPropertiesForLobby ?? new string[0])
				if (props.ContainsKey(key))
					listing.props[key] = props[key];
		}
	}

	public new bool IsOpen { get { return open; } set { open = value; Refresh(); } }
	public Hashtable customProperties { get { return props; } }
	public override int PlayerCount { get { return players.Count; } }
	internal bool full { get { return maxPlayers > 0 && players.Count >= maxPlayers; } }

	internal void Add(PhotonPlayer player) {
		player.ID = ++lastActor;
		players.Add(player);
		if (master == null)
			master = player;
	}

	// The lobby lists open, visible rooms of the cloud that have space.
	internal void Refresh() {
		listing.open = open;
		listing.maxPlayers = maxPlayers;
		listing.playerCount = players.Count;
		listing.removedFromList = !(visible && open && !full && PhotonCloud.rooms.Contains(this));
		if (PhotonNetwork.insideLobby)
			PhotonNetwork.Post(() => PhotonNetwork.Send("OnReceivedRoomListUpdate"));
	}
}
