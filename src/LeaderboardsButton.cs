/*
 * Plays the menu switch sound and opens the platform leaderboard screen on click.
 */
using UnityEngine;

public class LeaderboardsButton : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}

	public void OnClick() 
	{
		SoundManager.PlaySound2D(GameSound.Menu_Switch, 1.0f);
		AppAdvisory.social.LeaderboardManager.ShowLeaderboardUI();
	}
}
