/*
 * A tutorial screen that closes once both hold buttons are pressed at the same time for about
 * three seconds. The static hasDoneTutorial flag makes later instances hide at once on Start. Each
 * close also shows the gameplay UI again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialScreen : MonoBehaviour
{
    [SerializeField]
    private TutorialButton leftButton;
    [SerializeField]
    private TutorialButton rightButton;

    [SerializeField]
    private Text countdownText;

    /// <summary>
    /// The countdown runs from 4 down to the threshold of 1, so the required hold is about 3
    /// seconds. It resets to 4 whenever either button is released.
    /// </summary>
    private float timeToHold = 4f;

    public static bool hasDoneTutorial = false;

    private void Start()
    {
        // Once the tutorial is done, this screen hides at once on start.
        if (hasDoneTutorial)
        {
            DidTutorial();
        }
    }

    private void DidTutorial()
    {
        hasDoneTutorial = true;
        gameObject.SetActive(false);
        UIManager.Instance().ShowGameplayUI();
    }

    private void Update()
    {
        bool shouldCountDownHold = false;

        shouldCountDownHold = leftButton.isPressed && rightButton.isPressed;

        if (shouldCountDownHold)
        {
            int prevSeconds = (int)timeToHold;
            timeToHold -= Time.deltaTime;
            int newSeconds = (int)timeToHold;
            // Tracing a hold: as the value falls from 4 through 3, 2 and 1, each whole-second
            // crossing beeps and shows 3, 2 and then 1. Reaching 1 or below plays the long beep
            // and closes the screen.
            if (timeToHold <= 1)
            {
                SoundManager.PlaySound2D(GameSound.Tutorial_LongBeep, 1f);
                DidTutorial();
            }
            else
            {
                if (newSeconds != prevSeconds)
                {
                    SoundManager.PlaySound2D(GameSound.Tutorial_ShortBeep, 1f);
                }
                countdownText.text = ((int)timeToHold).ToString();
            }


        }
        else
        {
            timeToHold = 4f;
            countdownText.text = "";
        }
    }
}
