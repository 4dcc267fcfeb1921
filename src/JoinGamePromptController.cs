/*
 * Watches the Photon lobby room list and queues an invitation for each room that appears between
 * updates. Update shows at most one invitation at a time through the prompt that matches the
 * current display mode. The shown prompt calls DonePrompting to release the next one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JoinGamePromptController : Photon.PunBehaviour
{
	public class PromptInfo
	{
		public float timestamp;
		public RoomInfo roomInfo;

		public PromptInfo(RoomInfo info, float time)
		{
			timestamp = time;
			roomInfo = info;
		}

		public bool Expired()
		{
			// A queued room is dropped once it leaves the list, closes, fills up, or is more than
			// 10 seconds old.
			return (roomInfo.removedFromList) || (roomInfo.IsOpen == false) || (roomInfo.PlayerCount == roomInfo.MaxPlayers) || (Time.time >= timestamp + 10.0f);
		}
	}

	Queue<PromptInfo> queuedPrompts = new Queue<PromptInfo>();

	public enum DisplayMode
	{
		BOTTOM = 0,
		START,
		DEATH,
		OFF
	}
	DisplayMode displayMode;
	DisplayMode lastDisplayMode;

	[SerializeField]
	JoinGamePrompt startPrompt;
	[SerializeField]
	JoinGamePrompt deathPrompt;
	[SerializeField]
	JoinGamePrompt bottomPrompt;

	List<RoomInfo> roomList; 

	bool prompting;

	static JoinGamePromptController _instance;
	public static JoinGamePromptController Instance()
	{
		return _instance;
	}

	void Awake()
	{
		GameObject.DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	public override void OnReceivedRoomListUpdate()
	{
		if(!ServerSideSettings.CurrentSettings().doJoinPrompts || !GameController.gameInvites || ServerSideSettings.CurrentSettings().UseStealthMode())
			return;

		// The first update only records a baseline snapshot, so rooms that already exist never
		// trigger an invitation.
		if(roomList == null)
		{
			roomList = new List<RoomInfo>(PhotonNetwork.GetRoomList());
			return;
		}

		foreach(RoomInfo info in PhotonNetwork.GetRoomList())
		{
			if(info == null)
				continue;

			// Only rooms missing from the previous snapshot are queued; the snapshot is then
			// replaced, so each new room is queued once.
			if(!roomList.Contains(info))
			{
				queuedPrompts.Enqueue(new PromptInfo(info, Time.time));
			}
		}

		roomList = new List<RoomInfo>(PhotonNetwork.GetRoomList());
	}

	void Update()
	{
		// Nothing is dequeued while a prompt is showing, while the mode is OFF, outside the joined
		// lobby, or in offline mode; otherwise one entry is taken per frame.
		if(prompting == true)
			return;

		if(queuedPrompts.Count == 0)
			return;

		if(displayMode == DisplayMode.OFF)
			return;

		if(PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
			return;

		if(NetworkManagerTorrinex.IsInOfflineMode())
			return;

		PromptInfo info = queuedPrompts.Dequeue();

		// An expired entry is discarded, and the next frame tries the following one.
		if(info == null || info.Expired())
			return;

		Prompt(info);
	}

	void Prompt(PromptInfo promptInfo)
	{
		if(promptInfo == null || promptInfo.Expired())
			return;

		if(promptInfo.roomInfo != null && promptInfo.roomInfo.CustomProperties != null)
		{
			// The player's own rooms are skipped before prompting is set, so the queue keeps
			// draining.
			if(string.Equals(PhotonNetwork.playerName, (string)promptInfo.roomInfo.CustomProperties["creator"]))
				return;
		}
	
		prompting = true;
		switch(displayMode)
		{
			case DisplayMode.START:
				startPrompt.Prompt(promptInfo.roomInfo);
				break;
			case DisplayMode.DEATH:
				deathPrompt.Prompt(promptInfo.roomInfo);
				break;
			case DisplayMode.BOTTOM:
				bottomPrompt.Prompt(promptInfo.roomInfo);
				break;
			default:
				break;
		}
	}

	public void DonePrompting()
	{
		prompting = false;
	}

	public void SwitchDisplayMode(DisplayMode displayMode)
	{
		lastDisplayMode = this.displayMode;

		// Clearing all three prompts calls DonePrompting, which unblocks the queue for the new
		// mode.
		startPrompt.Clear();
		deathPrompt.Clear();
		bottomPrompt.Clear();

		this.displayMode = displayMode;
	}

	public void RestoreDisplayMode()
	{
		// Only one previous mode is kept, so two switches in a row lose the earlier mode.
		this.displayMode = lastDisplayMode;
	}
}
