/*
 * Sets the player name shown in a leave or join notice.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaveJoinReport : MonoBehaviour 
{
	[SerializeField]
	Text playerName;

	public void SetContents(string name) 
	{
		playerName.text = name;
	}
}
