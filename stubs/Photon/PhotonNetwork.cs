// Stand-in for Photon PUN: the network API of the one client in this process, offline or on the cloud of PhotonCloud.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork {
	public static string gameVersion;
	/// <summary>
	/// Nothing here reads this value, so the connection is never dropped for time spent paused, as
	/// PUN does after this many seconds in the background.
	/// </summary>
	public static float BackgroundTimeout = 60f;
	public static bool isMessageQueueRunning;
	public static PhotonPlayer player { get; private set; }
	public static Room room { get; private set; }
	internal static Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static ClientState state;
	static bool offline;
	static int lastId, lastSceneId;
	// What the cloud sends this client, delivered from the frame after it was posted.
	static Queue<(int frame, Action act)> inbox = new Queue<(int, Action)>();

	static PhotonNetwork() {
		Engine.onReset += Reset;
		Engine.beforeUpdate += Pump;
		Reset();
	}

	static void Reset() {
		gameVersion = null;
		isMessageQueueRunning = true;
		player = new PhotonPlayer("");
		room = null;
		state = ClientState.PeerCreated;
		offline = false;
		lastId = lastSceneId = 0;
		views.Clear();
		inbox.Clear();
	}

	static bool idle { get { return state == ClientState.PeerCreated || state == ClientState.Disconnected; } }
	static bool onMaster { get { return state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby; } }

	public static bool offlineMode {
		get { return offline; }
		set {
			if (value == offline || !offline && !idle)
				return;
			Exit();
			offline = value;
			state = value ? ClientState.ConnectedToMaster : ClientState.Disconnected;
		}
	}

	public static ClientState connectionStateDetailed { get { return state; } }
	public static bool connected { get { return offline || state > ClientState.ConnectingToMasterserver && state < ClientState.Disconnected; } }
	public static bool connectedAndReady { get { return connected && state != ClientState.Leaving; } }
	public static bool insideLobby { get { return state == ClientState.JoinedLobby; } }
	public static bool inRoom { get { return room != null; } }
	public static PhotonPlayer masterClient { get { return room == null ? null : room.master; } }
	public static bool isMasterClient { get { return offline || masterClient == player; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }
	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
	/// <summary>
	/// This is the local time since startup, not the server time that PUN keeps in step for every
	/// client in the room.
	/// </summary>
	public static double time { get { return Time.realtimeSinceStartup; } }
	public static int countOfPlayers { get { return connected && !offline ? PhotonCloud.countOfPlayers : 0; } }

	public static int GetPing() {
		return PhotonCloud.ping;
	}

	// Nothing waits to be sent: calls for this client ran at once and no other client is here.
	public static void SendOutgoingCommands() {
	}

	public static RoomInfo[] GetRoomList() {
		return insideLobby && !offline ? PhotonCloud.rooms.Where(r => !r.listing.removedFromList && SameVersion(r)).Select(r => r.listing).ToArray() : new RoomInfo[0];
	}

	// Rooms added by a test (version null) match any game version.
	static bool SameVersion(Room r) {
		return r.version == null || r.version == gameVersion;
	}

	public static void ConnectToRegion(CloudRegionCode region, string gameVersion) {
		if (offline || !idle)
			return;
		PhotonNetwork.gameVersion = gameVersion;
		state = ClientState.ConnectingToMasterserver;
		Post(() => {
			if (!PhotonCloud.reachable) {
				state = ClientState.Disconnected;
				Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			state = ClientState.ConnectedToMaster;
			Send("OnConnectedToPhoton");
			if (state == ClientState.ConnectedToMaster)
				Send("OnConnectedToMaster");
		});
	}

	public static void Disconnect() {
		if (!offline && idle)
			return;
		Drop();
		Post(() => Send("OnDisconnectedFromPhoton"));
	}

	static void Drop() {
		offline = false;
		Exit();
		state = ClientState.Disconnected;
		inbox.Clear();
	}

	public static void JoinLobby() {
		if (offline) {
			if (room == null) {
				state = ClientState.JoinedLobby;
				Send("OnJoinedLobby");
			}
			return;
		}
		Post(() => {
			if (state != ClientState.ConnectedToMaster)
				return;
			state = ClientState.JoinedLobby;
			Send("OnJoinedLobby");
			Send("OnReceivedRoomListUpdate");
		});
	}

	// Offline a room operation acts at once; online the cloud does it on a later frame, if the client is then on the master server.
	static void Op(Action act) {
		if (offline) {
			if (room == null)
				act();
		} else {
			Post(() => {
				if (onMaster)
					act();
			});
		}
	}

	/// <summary>
	/// The typedLobby argument is ignored; PUN uses it to choose the lobby in which the room is
	/// listed.
	/// </summary>
	public static void CreateRoom(string roomName, RoomOptions roomOptions, object typedLobby) {
		Op(() => {
			if (!offline && roomName != null && PhotonCloud.rooms.Exists(k => k.Name == roomName)) {
				Send("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
				return;
			}
			Room r = new Room(roomName, roomOptions, !offline);
			if (!offline)
				PhotonCloud.rooms.Add(r);
			Enter(r);
			Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
	}

	public static void JoinRandomRoom() {
		Op(() => {
			Room r = offline ? new Room(null, null, false) : PhotonCloud.rooms.Find(k => !k.listing.removedFromList && SameVersion(k));
			if (r == null) {
				Send("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
				return;
			}
			Enter(r);
			if (offline)
				Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
	}

	public static void JoinRoom(string roomName) {
		Op(() => {
			Room r = offline ? new Room(roomName, null, false) : PhotonCloud.rooms.Find(k => k.Name == roomName && SameVersion(k));
			short code = (short)(r == null ? 32758 : !r.IsOpen ? 32764 : r.full ? 32765 : 0);
			if (code != 0) {
				Send("OnPhotonJoinRoomFailed", (object)new object[] { code, code == 32758 ? "Game does not exist" : code == 32764 ? "Game closed" : "Game full" });
				return;
			}
			Enter(r);
			if (offline)
				Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
	}

	static void Enter(Room r) {
		r.Add(player);
		room = r;
		state = ClientState.Joined;
		r.Refresh();
	}

	static void Exit() {
		Room r = room;
		if (r == null)
			return;
		room = null;
		player.ID = -1;
		r.players.Remove(player);
		if (r.players.Count == 0)
			PhotonCloud.rooms.Remove(r);
		else if (r.master == player)
			r.master = r.players[0];
		r.Refresh();
	}

	public static void LeaveRoom() {
		if (room == null)
			return;
		Exit();
		if (offline) {
			state = ClientState.ConnectedToMaster;
			Send("OnLeftRoom");
			return;
		}
		state = ClientState.Leaving;
		Post(() => Send("OnLeftRoom"));
		Post(() => {
			state = ClientState.ConnectedToMaster;
			Send("OnConnectedToMaster");
		});
	}

	public static void SetMasterClient(PhotonPlayer masterClientPlayer) {
		Room r = room;
		if (r != null)
			Post(() => {
				if (r != room || r.master == masterClientPlayer)
					return;
				r.master = masterClientPlayer;
				Send("OnMasterClientSwitched", masterClientPlayer);
			});
	}

	/// <summary>
	/// The group argument is ignored, and the prefab comes from Engine.RegisterPrefab rather than
	/// from PUN's lookup in a Resources folder. An unknown name throws here, where PUN logs an
	/// error and returns null.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null) {
		return Spawn(prefabName, position, rotation, data, player.ID, ref lastId);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) {
		return isMasterClient ? Spawn(prefabName, position, rotation, data, 0, ref lastSceneId) : null;
	}

	// The prefab's views carry the new ids while it is cloned, so the clone has them when it wakes.
	internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, int owner, ref int last) {
		GameObject prefab = Engine.Prefab(prefabName);
		PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
		foreach (PhotonView view in prefabViews) {
			view.viewID = NewId(owner, ref last);
			view.ownerId = owner;
			view.instantiationData = data;
		}
		GameObject clone = (GameObject)Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in prefabViews) {
			view.viewID = view.ownerId = 0;
			view.instantiationData = null;
		}
		return clone;
	}

	// View ids: owner * 1000 + 1..999, skipping those in use.
	internal static int NewId(int owner, ref int last) {
		int id;
		do {
			last = last % 999 + 1;
			id = owner * 1000 + last;
		} while (views.ContainsKey(id));
		return id;
	}

	/// <summary>
	/// This only destroys the object locally. It makes no check that this client owns the object's
	/// PhotonView and sends nothing to other clients, whereas PUN refuses a view this client may
	/// not destroy and tells the room.
	/// </summary>
	public static void Destroy(GameObject targetGo) {
		Object.Destroy(targetGo);
	}

	internal static void Post(Action act) {
		inbox.Enqueue((Time.frameCount, act));
	}

	static void Pump() {
		if (!isMessageQueueRunning)
			return;
		if (!PhotonCloud.reachable && !offline && connected) {
			Drop();
			Send("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
			Send("OnDisconnectedFromPhoton");
		}
		while (isMessageQueueRunning && inbox.Count > 0 && inbox.Peek().frame < Time.frameCount)
			inbox.Dequeue().act();
	}

	// A callback goes by name to every behaviour in the scene: to each method of that name that takes the arguments, else to one without parameters.
	internal static void Send(string methodName, params object[] args) {
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>()) {
			List<MethodInfo> methods = Methods(behaviour.GetType(), methodName);
			object[] a = args;
			List<MethodInfo> hits = methods.FindAll(m => Takes(m, a));
			if (hits.Count == 0) {
				a = new object[0];
				hits = methods.FindAll(m => Takes(m, a));
			}
			foreach (MethodInfo m in hits)
				Call(m, behaviour, a);
		}
	}

	// As the engine does, an exception in the game's method is logged and the rest goes on.
	internal static void Call(MethodInfo m, object target, object[] args) {
		try {
			m.Invoke(target, args);
		} catch (TargetInvocationException e) {
			Debug.LogException(e.InnerException);
		}
	}

	// The methods of that name, public or not, from the most derived class down; one for each parameter list.
	internal static List<MethodInfo> Methods(Type type, string methodName) {
		List<MethodInfo> list = new List<MethodInfo>();
		for (; type != null; type = type.BaseType)
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == methodName && !list.Exists(k => Types(k).SequenceEqual(Types(m))))
					list.Add(m);
		return list;
	}

	static IEnumerable<Type> Types(MethodInfo m) {
		return m.GetParameters().Select(p => p.ParameterType);
	}

	internal static bool Takes(MethodInfo m, object[] args) {
		ParameterInfo[] ps = m.GetParameters();
		if (ps.Length != args.Length)
			return false;
		for (int i = 0; i < ps.Length; i++)
			if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
				return false;
		return true;
	}
}
