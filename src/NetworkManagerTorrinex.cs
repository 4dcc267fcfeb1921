/*
 * Manages the Photon PUN connection as a scene-persistent singleton. It connects to the US region
 * under a version string, retries failed connections, and turns tutorial, random-join and
 * named-join requests into room joins or room creation. Connect leads to OnConnectedToMaster,
 * which joins the lobby. OnJoinedLobby then runs the one-shot onConnect callback, which is how a
 * join asked for while disconnected gets replayed. Each join entry point first passes through
 * CheckVersionThen, may switch offline or stealth mode, and then calls itself again with
 * ignoreStealthMode true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NetworkManagerTorrinex : Photon.PunBehaviour {
	/// <summary>
	/// Base version. The string actually sent to Photon is splitPlayGameVersion, which Awake and
	/// SplitPlay derive from this.
	/// </summary>
	[SerializeField] string gameVersion = "0.1";
	/// <summary>
	/// Room properties from the last room created here. OnJoinedRoom reads them instead of the
	/// room's own properties when IsInOfflineMode is true.
	/// </summary>
	ExitGames.Client.Photon.Hashtable offlineCustomProperties = null;
	/// <summary>
	/// Static so that the static IsInOfflineMode can read it. While it is set, PUN runs offline but
	/// IsInOfflineMode reports false, and connection failures are not retried.
	/// </summary>
	static bool stealthMode = false;
	bool wasOnlinePriorToTutorial = false;
	/// <summary>
	/// Counts Connect calls since the last success. It is reset to 0 in OnConnectedToPhoton and at
	/// the start of each join or tutorial request, and it is compared with maxConnectionAttempts
	/// before retrying.
	/// </summary>
	int connectionAttempts = 0;
	const int maxConnectionAttempts = 3;

	/// <summary>
	/// One-shot continuation that OnJoinedLobby runs and then clears. It holds a request that was
	/// made before the client was connected and ready.
	/// </summary>
	System.Action onConnect = null;
	static NetworkManagerTorrinex networkManager;
	/// <summary>
	/// The pending delayed reconnect. It is kept so that scheduling a new one kills the old one,
	/// leaving at most one waiting.
	/// </summary>
	Job waitConnectJob = null;

	string splitPlayGameVersion;

	public static NetworkManagerTorrinex Instance() {
		return networkManager;
	}
	
	void Awake() {
		splitPlayGameVersion = gameVersion;
		// With the default "0.1" and crossPlay off, the version becomes "0.1_AND", so Photon only
		// matches these clients with others sending that same string.
		if (!ServerSideSettings.CurrentSettings().crossPlay) {
			splitPlayGameVersion = string.Format("{0}_AND", gameVersion);
		}

		networkManager = this;
		
		PhotonNetwork.BackgroundTimeout = 3.0f;
		
		DebugWindow.PrintMessage (string.Format ("IP address {0}, external ip address {1}", Network.player.ipAddress, Network.player.externalIP), Color.red);
	}

	void Start() {
		// Keeps the manager alive across LevelManager.LoadLevel, so the PUN callbacks and
		// coroutines started here outlive the scene change.
		DontDestroyOnLoad(gameObject);
		Connect ();
	}

	IEnumerator MasterPrint() {
		while (true) {
			yield return new WaitForSeconds(3.0f);
			if (PhotonNetwork.masterClient != null)
				DebugWindow.PrintMessage(string.Format("MASTER {0}", PhotonNetwork.masterClient.NickName), Color.Lerp (Color.yellow, Color.red, 0.5f));
		}
	}

	public string GameVersion() {
		return gameVersion;
	}

	public void Connect() {
		connectionAttempts++;
		Debug.LogFormat ("Connection attempt {0}", connectionAttempts.ToString());
		DebugWindow.PrintMessage (string.Format ("PHOTON Connection attempt {0}", connectionAttempts.ToString()), Color.cyan);
		PhotonNetwork.ConnectToRegion (CloudRegionCode.us, splitPlayGameVersion);
	}

	public void Disconnect() {
		PhotonNetwork.Disconnect ();
	}

	public void OnDisconnectedFromPhoton() {
		DebugWindow.PrintMessage ("PHOTON OnDisconnectedFromPhoton", Color.cyan);
	}

	public void OnConnectionFail() {
		DebugWindow.PrintMessage ("PHOTON OnConnectionFail", Color.cyan);
		if (stealthMode)
			return;
		// The delay grows with the count. A failed first attempt waits 0.5 s and a failed second
		// attempt waits 1.0 s. A failed third attempt (3 is not below 3) shows the connectivity
		// prompt instead.
		if (connectionAttempts < maxConnectionAttempts)
			WaitForSecondsThenConnect (0.5f * connectionAttempts);
		else
			ConnectionOverlay.Instance().ShowConnectivityPrompt ();
	}

	public void OnFailedToConnectToPhoton() {
		DebugWindow.PrintMessage ("PHOTON OnFailedToConnectToPhoton", Color.cyan);
		if (stealthMode)
			return;
		if (connectionAttempts < maxConnectionAttempts)
			WaitForSecondsThenConnect (0.5f * connectionAttempts);
		else
			ConnectionOverlay.Instance().ShowConnectivityPrompt ();
	}

	public void OnConnectedToPhoton() {
		DebugWindow.PrintMessage ("PHOTON OnConnectedToPhoton", Color.cyan);
		connectionAttempts=0;
		Debug.LogFormat ("GameVersion {0}", PhotonNetwork.gameVersion);
		// If the client connected under a version other than splitPlayGameVersion while outside a
		// room, it reconnects under the right one. Connect counts this as attempt 1 again after
		// the reset above.
		if (PhotonNetwork.connected && !PhotonNetwork.inRoom && !string.Equals(PhotonNetwork.gameVersion, splitPlayGameVersion)) {
			PhotonNetwork.Disconnect();
			PhotonNetwork.gameVersion = splitPlayGameVersion;
			Connect();
		}
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
		DebugWindow.PrintMessage ("PHOTON OnPhotonJoinRoomFailed", Color.cyan);
		
		//Codes: 32765 means the room is full.
		//32758 means that room somehow got deleted.
		//32764 means that the room somehow got closed.

		if(codeAndMsg.Length > 0) {
			// The three codes listed above and 32766 retry as a random join, which can end in
			// creating a room. Any other code is shown to the user.
			if((short)codeAndMsg[0] == 32764 || (short)codeAndMsg[0] == 32758 || (short)codeAndMsg[0] == 32765 || (short)codeAndMsg[0] == 32766) {
				JoinRandomGame(false);
			} else {
				ConnectionOverlay.Instance().ShowJoinFailPrompt((short)codeAndMsg[0]);
			}
		} else {
			ConnectionOverlay.Instance().ShowJoinFailPrompt(-1);
		}
	}

	void WaitForSecondsThenConnect(float waitTime) {
		if (waitConnectJob != null)
			waitConnectJob.Kill ();

		waitConnectJob = new Job(_waitForSecondsThenConnect(waitTime), true);
	}

	IEnumerator _waitForSecondsThenConnect(float waitTime) {
		yield return new WaitForSeconds (waitTime);
		Connect ();
	}

	public void OnJoinedLobby() {
		DebugWindow.PrintMessage ("PHOTON OnJoinedLobby", Color.cyan);
		if (onConnect != null)
			onConnect ();
		onConnect = null;
	}

	public override void OnConnectedToMaster() {
		DebugWindow.PrintMessage ("PHOTON OnConnectedToMaster", Color.cyan);
		// Joining the lobby here is what leads to OnJoinedLobby and the pending onConnect.
		PhotonNetwork.JoinLobby ();
	}

	public void DoTutorial(bool ignoreStealthMode=false) {
		// This first pass is skipped when PUN is already offline. CheckVersionThen waits for the
		// frame end and runs its second callback. That callback either leaves stealth mode and
		// retries after 0.1 s, or retries at once when not in stealth.
		if(!ignoreStealthMode && !PhotonNetwork.offlineMode) {
			StartCoroutine(
				CheckVersionThen(
					() => {
						EnterOfflineMode(true);
						StartCoroutine(
							WaitThenDo(
								0.1f,
								() => {
									DoTutorial(true);
								}
							)
						);
					},
					() => {
						if (stealthMode) {
							// ExitOfflineMode reconnects at the frame end, and the retry follows
							// 0.1 s later.
							ExitOfflineMode();
							StartCoroutine(
								WaitThenDo(
									0.1f,
									() => {
										DoTutorial(true);
									}
								)
							);
						} else {
							DoTutorial(true);
						}
					}
				)
			);
			return;
		}
		connectionAttempts=0;
		if (!PhotonNetwork.insideLobby) {
			PhotonNetwork.JoinLobby ();
		}
		if (IsInOfflineMode()) {
			ConnectionOverlay.Instance().ShowLoadingPrompt ();
		} else {
			ConnectionOverlay.Instance().ShowConnectingPrompt ();
		}
		// When online but not ready, this call is stored as onConnect with the stealth check
		// restored, and a connect runs after 0.5 s. OnJoinedLobby replays the call.
		if (!stealthMode && !IsInOfflineMode() && !PhotonNetwork.connectedAndReady) {
			onConnect = () => {
				DoTutorial(false);
			};
			WaitForSecondsThenConnect(0.5f);
			return;
		}
			// A closed, hidden room for a single player on map 4, so no one else can join it.
			RoomOptions roomOptions = new RoomOptions(){isOpen=false, isVisible=false, maxPlayers=1};
			ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable ();
			customRoomProperties.Add ("map", 4);

			// The current server-side settings travel with the room as JSON, and OnJoinedRoom
			// parses them back with ParseRoomSettings.
			string serverSideSettingsString = JsonUtility.ToJson(ServerSideSettings.settings);
			customRoomProperties.Add ("settings", serverSideSettingsString);
			customRoomProperties.Add ("creator", PhotonNetwork.playerName);

			roomOptions.customRoomProperties = customRoomProperties;
			roomOptions.CustomRoomPropertiesForLobby = new string[]{"creator"};

			offlineCustomProperties = customRoomProperties;
			PhotonNetwork.CreateRoom(null, roomOptions, null);
	}

	public void JoinRandomGame(bool ignoreStealthMode=false) {
		DebugWindow.PrintMessage (string.Format ("PHOTON JoinRandomGame ignoreStealthMode={0}", ignoreStealthMode), Color.cyan);
		if(!ignoreStealthMode && !PhotonNetwork.offlineMode) {
			StartCoroutine(
				CheckVersionThen(
					() => {
						EnterOfflineMode(true);
						StartCoroutine(
							WaitThenDo(
								0.1f,
								() => {
									JoinRandomGame(true);
								}
							)
						);
					},
					() => {
						if (stealthMode) {
							ExitOfflineMode();
							StartCoroutine(
								WaitThenDo(
									0.1f,
									() => {
										JoinRandomGame(true);
									}
								)
							);
						} else {
							JoinRandomGame(true);
						}
					}
				)
			);
			return;
		}
		connectionAttempts=0;
		if (IsInOfflineMode()) {
			ConnectionOverlay.Instance().ShowLoadingPrompt ();
		} else {
			ConnectionOverlay.Instance().ShowConnectingPrompt ();
		}
		if (!stealthMode && !IsInOfflineMode() && !PhotonNetwork.connectedAndReady) {
			onConnect = () => {
				JoinRandomGame(false);
			};
			WaitForSecondsThenConnect(0.5f);
			return;
		}

		if(!PhotonNetwork.insideLobby)
			PhotonNetwork.JoinLobby();
		
		// Offline or in stealth, no join is attempted, and the random-join-failed path creates a
		// room directly.
		if (IsInOfflineMode() || stealthMode) {
			OnPhotonRandomJoinFailed ();
		}  else {
			PhotonNetwork.JoinRandomRoom ();
		}
	}

	public void JoinGame(string name, bool ignoreStealthMode=false) {
		DebugWindow.PrintMessage (string.Format ("PHOTON JoinGame {0} ignoreStealthMode={1}", name, ignoreStealthMode), Color.cyan);
		if(!ignoreStealthMode && !PhotonNetwork.offlineMode) {
			StartCoroutine(
				CheckVersionThen(
					() => {
						EnterOfflineMode(true);
						StartCoroutine(
							WaitThenDo(
								0.1f,
								() => {
									JoinGame(name, true);
								}
							)
						);
					},
					() => {
						if (stealthMode) {
							ExitOfflineMode();
							StartCoroutine(
								WaitThenDo(
									0.1f,
									() => {
										JoinGame(name, true);
									}
								)
							);
						} else {
							JoinGame(name, true);
						}
					}
				)
			);
			return;
		}
		connectionAttempts=0;
		if (IsInOfflineMode()) {
			ConnectionOverlay.Instance().ShowLoadingPrompt ();
		} else {
			ConnectionOverlay.Instance().ShowConnectingPrompt ();
		}
		if (!stealthMode && !IsInOfflineMode() && !PhotonNetwork.connectedAndReady) {
			onConnect = () => {
				JoinGame(name, false);
			};
			WaitForSecondsThenConnect(0.5f);
			return;
		}

		if(!PhotonNetwork.insideLobby)
			PhotonNetwork.JoinLobby();
		
		if (IsInOfflineMode() || stealthMode) {
			OnPhotonRandomJoinFailed ();
		}  else {
			PhotonNetwork.JoinRoom (name);
		}
	}

	void OnPhotonJoinRoomFailed() {
		DebugWindow.PrintMessage("PHOTON OnPhotonRandomJoinFailed", Color.cyan);
		OnPhotonRandomJoinFailed ();
	}

	/// <summary>
	/// Fallback room creation: an open, visible room sized by the server setting, on
	/// LevelManager.HostLevel().
	/// </summary>
	void OnPhotonRandomJoinFailed() {
		DebugWindow.PrintMessage("PHOTON OnPhotonRandomJoinFailed", Color.cyan);
		RoomOptions roomOptions = new RoomOptions(){isOpen=true, isVisible=true, maxPlayers=(byte)ServerSideSettings.settings.maxPlayers};

		ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable ();
		customRoomProperties.Add ("map", LevelManager.HostLevel());

		string serverSideSettingsString = JsonUtility.ToJson(ServerSideSettings.settings);
		customRoomProperties.Add ("settings", serverSideSettingsString);
		customRoomProperties.Add ("creator", PhotonNetwork.playerName);

		roomOptions.customRoomProperties = customRoomProperties;
		roomOptions.CustomRoomPropertiesForLobby = new string[]{"creator"};

		offlineCustomProperties = customRoomProperties;
		PhotonNetwork.CreateRoom(null, roomOptions, null);
	}

	/// <summary>
	/// OnJoinedRoom also calls this when a room has no map property. It leaves the room, returns to
	/// the start menu and shows the error code, or -1 when none was given.
	/// </summary>
	void OnPhotonCreateRoomFailed(object[] codeAndMsg=null) {
		DebugWindow.PrintMessage ("PHOTON OnPhotonCreateRoomFailed", Color.cyan);
		PhotonNetwork.LeaveRoom ();
		MenusManager.Instance ().OpenMenu (MenuType.START);
		if (codeAndMsg != null && codeAndMsg.Length > 0) {
			ConnectionOverlay.Instance().ShowJoinFailPrompt ((short)codeAndMsg[0]);
		} else {
			ConnectionOverlay.Instance().ShowJoinFailPrompt (-1);
		}
	}

	public override void OnJoinedRoom() {
		DebugWindow.PrintMessage("PHOTON OnJoinedRoom", Color.cyan);
		ExitGames.Client.Photon.Hashtable roomProperties;
		if (IsInOfflineMode()) {
			roomProperties = offlineCustomProperties;
		} else {
			roomProperties = PhotonNetwork.room.customProperties;
		}
				
		if (roomProperties != null && roomProperties.ContainsKey ("map")) {
			// The queue stays paused through LoadLevel, so network messages received in the
			// meantime wait until WaitThenUnpauseMessageQueue resumes it two frame ends later.
			PauseMessageQueue();

			if (roomProperties.ContainsKey ("settings")) {
				ServerSideSettings.ParseRoomSettings((string)roomProperties["settings"]);
			}

			LevelManager.LoadLevel ((Level)(int)roomProperties ["map"]);

			StartCoroutine(WaitThenUnpauseMessageQueue());
		} else {
			OnPhotonCreateRoomFailed ();
		}
	}

	public override void OnLeftRoom() {
		DebugWindow.PrintMessage("PHOTON OnLeftRoom", Color.cyan);
	}

	/// <summary>
	/// Sets the stealth flag, disconnects, then turns on PUN offline mode. With goStealth true,
	/// IsInOfflineMode keeps reporting online.
	/// </summary>
	public void EnterOfflineMode(bool goStealth=false) {
		stealthMode = goStealth;
		Disconnect ();
		PhotonNetwork.offlineMode = true;
	}

	public void ExitOfflineMode() {
		if (!PhotonNetwork.offlineMode)
			return;
		stealthMode = false;
		PhotonNetwork.offlineMode = false;
		StartCoroutine(WaitThenConnect());
	}

	IEnumerator WaitThenConnect() {
		yield return new WaitForEndOfFrame ();
		Connect ();
	}

	/// <summary>
	/// Stealth counts as online here even though PhotonNetwork.offlineMode is true.
	/// </summary>
	public static bool IsInOfflineMode() {
		if (stealthMode)
			return false;

		return PhotonNetwork.offlineMode;
	}

	IEnumerator WaitThenUnpauseMessageQueue() {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		UnpauseMessageQueue ();
	}

	static void PauseMessageQueue() {
		if (PhotonNetwork.isMessageQueueRunning) {
			PhotonNetwork.isMessageQueueRunning = false;
		}
	}

	static void UnpauseMessageQueue() {
		if (!PhotonNetwork.isMessageQueueRunning) {
			PhotonNetwork.isMessageQueueRunning = true;
		}
	}

	/// <summary>
	/// Waits for the frame end, then runs onNotFound when it is not null.
	/// </summary>
	IEnumerator CheckVersionThen(Action onFound, Action onNotFound) {
		yield return new WaitForEndOfFrame ();
		if (onNotFound != null) {
			onNotFound ();
		}
	}

	IEnumerator WaitThenDo(float waitTime, Action action) {
		yield return new WaitForSeconds (waitTime);
		if (action != null)
			action ();
	}

	/// <summary>
	/// Recomputes the version as Awake does, with true adding the "_AND" suffix. It reconnects
	/// under the new version when connected outside a room with a different one.
	/// </summary>
	public void SplitPlay(bool split) {
		if(split) {
			splitPlayGameVersion = String.Format("{0}_AND", gameVersion);
		} else {
			splitPlayGameVersion = gameVersion;
		}

		if (PhotonNetwork.connected && !PhotonNetwork.inRoom && !string.Equals(PhotonNetwork.gameVersion, splitPlayGameVersion)) {
			PhotonNetwork.Disconnect();
			PhotonNetwork.gameVersion = splitPlayGameVersion;
			Connect();
		}
	}
}
