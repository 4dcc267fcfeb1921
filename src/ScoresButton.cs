/*
 * Each press toggles the scores list and sets the input manager to the opposite state, so input is
 * off while the list shows; it plays a forward or a back menu sound to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoresButton : MonoBehaviour
{
	[SerializeField]
	private GameObject scoresList;

	[SerializeField]
	private GameObject inputManager;

	public void OnPressed()
	{
		scoresList.SetActive(!scoresList.activeSelf);
		inputManager.SetActive(!scoresList.activeSelf);

		if (scoresList.activeSelf)
		{
			SoundManager.PlaySound2D (GameSound.Menu_Forward);
		}
		else
		{
			SoundManager.PlaySound2D (GameSound.Menu_Back);
		}
	}
}
