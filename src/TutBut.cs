/*
 * Handles a UI button choice: true starts the tutorial with the title sound, and false records the
 * tutorial as done.
 */
using UnityEngine;

public class TutBut : MonoBehaviour
{
    public void OnPressed(bool doTutorial)
    {
        if(doTutorial)
        {
            NetworkManagerTorrinex.Instance().DoTutorial(false);
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
        }
        else
        {
            GameController.SetDoneTutorial();
        }
        
    }
}
