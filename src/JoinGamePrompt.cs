/*
 * Shows one join-game invitation for a room and lets the player accept it. Prompt fills in the
 * creator name, starts the slide-in animation and sets a 7-second timeout. The parent controller
 * treats the prompt as busy until Clear or End calls DonePrompting.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinGamePrompt : MonoBehaviour 
{
	RoomInfo roomInfo;

	float timeout = float.PositiveInfinity;

	[SerializeField]
	MenuMatchOverMP deathMenu;
	[SerializeField]
	Animator animator;
	[SerializeField]
	Text playerName;
	[SerializeField]
	GameObject[] hideObjs;

	// Use this for initialization
	void Start () 
	{
	
	}

	public void Prompt(RoomInfo info)
	{
		roomInfo = info;
		// Expects the room's custom properties to hold a string under the creator key.
		playerName.text = (string)info.CustomProperties["creator"];
		animator.SetTrigger("NewGame");
		timeout = Time.time + 7.0f;
	}

	public void Clear()
	{
		animator.SetTrigger("QuickClear");
		timeout = float.PositiveInfinity;
		GetComponentInParent<JoinGamePromptController>().DonePrompting();
	}

	public void End()
	{
		timeout = float.PositiveInfinity;
		GetComponentInParent<JoinGamePromptController>().DonePrompting();
	}

	// Update is called once per frame
	void Update () 
	{
		// On timeout this only slides the message back out and does not notify the controller,
		// which stays blocked until End or Clear runs.
		if(Time.time >= timeout)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("SideMessage_SlideOn") || animator.GetCurrentAnimatorStateInfo(0).IsName("BottomMessage_SlideOn"))
				animator.SetTrigger("Reset");

			timeout = float.PositiveInfinity;
		}
	}

	public void Dismiss()
	{
		if(animator.GetCurrentAnimatorStateInfo(0).IsName("SideMessage_SlideOn") || animator.GetCurrentAnimatorStateInfo(0).IsName("BottomMessage_SlideOn"))
			animator.SetTrigger("Reset");
	}

	public void Join()
	{
		Clear();
		foreach(GameObject go in hideObjs)
		{
			go.SetActive(false);
		}
		// With a death menu the room name goes to PlayAgain; without one the game is joined
		// directly, and an empty name is passed when no room was set.
		if(deathMenu != null)
		{
			deathMenu.PlayAgain(roomInfo != null ? roomInfo.name : null);
		}
		else
		{
			SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1.0f);
			NetworkManagerTorrinex.Instance().JoinGame(roomInfo != null ? roomInfo.name : string.Empty, false);
		}
	}
}
