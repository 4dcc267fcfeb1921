/*
 * Counts game launches in PlayerPrefs and shows a rating prompt on some launches until the player
 * presses yes. Pressing yes hides the prompt, saves DidRateUs and opens the stored Android store
 * link. Pressing no only hides the prompt.
 */
using UnityEngine;

public class RateUsPrompt : MonoBehaviour {

    [SerializeField] string appStoreLinkAnd;
    [SerializeField] string appStoreLinkIos;
    [SerializeField] string appStoreLinkAmazon;
    [SerializeField] GameObject prompt;

    string link;
    int gameLaunchesRateUs = 1;

    // Use this for initialization
    void Start()
    {
        if (PlayerPrefs.HasKey("gameLaunchesRateUs"))
        {
            gameLaunchesRateUs += PlayerPrefs.GetInt("gameLaunchesRateUs");
        }
        PlayerPrefs.SetInt("gameLaunchesRateUs", gameLaunchesRateUs);

        link = appStoreLinkAnd;

        // The prompt shows when the count is above 2 and one more than the count is a multiple of
        // 5: launches 4, 9, 14 and so on. For launch 4, 5 % 5 == 0, so it passes.
        if (gameLaunchesRateUs > 2 && (gameLaunchesRateUs + 1) % 5 == 0
            && !PlayerPrefs.HasKey("DidRateUs"))
        {
            prompt.SetActive(true);
        }
    }

    public void PressedYes()
    {
        prompt.SetActive(false);
        PlayerPrefs.SetInt("DidRateUs", 1);
        PlayerPrefs.Save();
        Application.OpenURL(link);
    }

    public void PressedNo()
    {
        prompt.SetActive(false);
    }
}
