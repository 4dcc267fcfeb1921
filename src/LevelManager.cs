/*
 * Loads a battle scene by level value and picks host levels in rotation. Any level without a scene
 * closes overlays, leaves the room and opens the start menu.
 */
using UnityEngine;

public class LevelManager 
{
	static Level hostLevel = Level.COUNT;

	public static void LoadLevel(Level level)
	{
		switch(level)
		{
			case Level.MAP1:
				Application.LoadLevel("battleMap1");
				break;
			case Level.MAP2:
				Application.LoadLevel("battleMap2");
				break;
			case Level.MAP3:
				Application.LoadLevel("battleMap3");
				break;
			case Level.TUTORIAL:
				Application.LoadLevel("Tutorial");
				break;
			default:
				ConnectionOverlay.Instance().HideAll();
				PhotonNetwork.LeaveRoom();
				MenusManager.Instance().OpenMenu(MenuType.START);
				break;
		}
	}

	public static int HostLevel()
	{
		// The first call picks a random start from 0 to 2; later calls step through 0, 1, 2 in
		// turn, for example 2, 0, 1, 2.
		if(hostLevel == Level.COUNT)
			hostLevel = (Level)UnityEngine.Random.Range(0, 3);

		int ret = (int)hostLevel;
		hostLevel = (Level)(((int)hostLevel + 1) % 3);

		return ret;

	}
}
