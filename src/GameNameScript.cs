/*
 * Shows the Photon room name as "Game: <name>", or "Offline Mode" when offline, and hides itself
 * when there is no room.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameNameScript : MonoBehaviour 
{
  [SerializeField] private Text text;

	void OnEnable () 
	{
    if (NetworkManagerTorrinex.IsInOfflineMode())
    {
      text.text = "Offline Mode";
    }
    else
    {
      Room room = PhotonNetwork.room;
      if (room != null)
      {
        text.text = "Game: " + room.name;
      }
      else
      {
        gameObject.SetActive(false);
      }
    }
	}
}
