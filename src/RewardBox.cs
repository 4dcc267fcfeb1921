/*
 * Runs the menu's timed prize box. Update fills a timer image and, depending on tutorial progress
 * and prize availability, sets the box animations and shows either the prize button or the time
 * button. OpenBox plays the opening and starts GiveCoins, which grants a random coin amount,
 * advances the saved prizeNum and sets the next wait, which grows with each box. After the first
 * box it shows a notifications request; once notifications are accepted, each later box schedules
 * a reminder that matches the new wait. Deactivate and Activate turn the menu-specific behaviour
 * in Update off and on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardBox : MonoBehaviour
{
    [SerializeField] Animator anim;
    [SerializeField] Animator timeAnim;
    [SerializeField] Animator availableAnim;
    [SerializeField] GameObject availableText;
    [SerializeField] Button timeButton;
    [SerializeField] Button prizeButton;
    [SerializeField] Text timerText;
    [SerializeField] Image fillTimer;
    [SerializeField] Text coinPrizeText;
    [SerializeField] GameObject requestMessage;
    [SerializeField] MenuStart startMenuUI;
    /// <summary>
    /// Chosen in OpenBox and paid out by GiveCoins after the animation delay.
    /// </summary>
    int coinPrize;
    bool startMenu = false;

    /// <summary>
    /// Number of boxes opened, saved as prizeNum. It picks the next wait: 1 gives 5, 2 gives 20, 3
    /// gives 60, and 4 or more gives 6 * 60, which is 360.
    /// </summary>
    int prizeNum;
    /// <summary>
    /// True from OpenBox until GiveCoins finishes; while set, Update keeps the prize button hidden
    /// so the box can't be opened twice.
    /// </summary>
    bool opening;

    // Use this for initialization
    void Start()
    {
        startMenu = true;
        prizeNum = PlayerPrefs.GetInt("prizeNum", 0);
    }

    // Update is called once per frame
    void Update()
    {
        // The first box has no wait, so the ring shows full. Later rings divide the time left by
        // the current wait times 60, and Clamp01 keeps the fill between 0 and 1.
        if (prizeNum == 0)
        {
            fillTimer.fillAmount = 1;
        }
        else if (prizeNum == 1)
        {
            fillTimer.fillAmount = Mathf.Clamp01(1 - (TorrinexTimer.Instance().GetTimeLeft() / (5 * 60)));
        }
        else if (prizeNum == 2)
        {
            fillTimer.fillAmount = Mathf.Clamp01(1 - (TorrinexTimer.Instance().GetTimeLeft() / (20 * 60)));
        }
        else if (prizeNum == 3)
        {
            fillTimer.fillAmount = Mathf.Clamp01(1 - (TorrinexTimer.Instance().GetTimeLeft() / (60 * 60)));
        }
        else if (prizeNum >= 4)
        {
            fillTimer.fillAmount = Mathf.Clamp01(1 - (TorrinexTimer.Instance().GetTimeLeft() / (6*60*60)));
        }
        if (startMenu)
        {
            if(availableText != null)
            {
                availableText.SetActive(true);
            }
            
            // Before the first match, or while menuTutorialStatus is below 2, both buttons stay
            // hidden whatever the timer says.
            if (GameController.matchesRun == 0 ||
                GameController.menuTutorialStatus < 2)
            {
                anim.SetBool("Ready", false);
                availableAnim.SetBool("Ready", false);
                prizeButton.gameObject.SetActive(false);
                timeButton.gameObject.SetActive(false);
            }
            else if (TorrinexTimer.Instance().PrizeAvailable())
            {
                anim.SetBool("Ready", true);
                availableAnim.SetBool("Ready", true);
                prizeButton.gameObject.SetActive(!opening);
                timeButton.gameObject.SetActive(false);
            }
            else
            {
                anim.SetBool("Ready", false);
                availableAnim.SetBool("Ready", false);
                prizeButton.gameObject.SetActive(false);
                timeButton.gameObject.SetActive(true);
            }
        }
        else
        {
            anim.SetBool("Ready", false);
            if(availableText != null)
            {
                availableText.SetActive(false);
            }
        }

    }

    public void OpenBox()
    {
        anim.SetTrigger("Open");
        availableAnim.SetTrigger("Open");
        SoundManager.PlaySound2D(GameSound.Menu_DailyPrize, 1.0f);
        // Integer Random.Range excludes the upper bound, so the multiplier is 4 to 9 and the prize
        // is 40 to 90 in steps of 10.
        coinPrize = (Random.Range(4, 10) * 10);
        coinPrizeText.text = "+" + coinPrize.ToString();
        opening = true;
        StartCoroutine(GiveCoins());
    }

    IEnumerator GiveCoins()
    {
        yield return new WaitForSeconds(1.75f);
        GameController.GetCoins(coinPrize);
        // The count is advanced after the coins are granted and saved both to PlayerPrefs and
        // through GameController.Save, so the next wait and reminder use the new count.
        prizeNum++;
        PlayerPrefs.SetInt("prizeNum", prizeNum);
        GameController.Save();
        yield return new WaitForSeconds(1.0f);
        if(prizeNum == 1)
        {
            TorrinexTimer.Instance().SetNewPrizeTime(5);
        }
        else if (prizeNum == 2)
        {
            TorrinexTimer.Instance().SetNewPrizeTime(20);
        }
        else if (prizeNum == 3)
        {
            TorrinexTimer.Instance().SetNewPrizeTime(60);
        }
        else if (prizeNum >= 4)
        {
            TorrinexTimer.Instance().SetNewPrizeTime(6 * 60);
        }
        CurrencyUI.Instance().UpdateUI();
        startMenuUI.CheckSpendNotification();
        timeAnim.SetTrigger("Check");
        // ShowTime shows the countdown text for about 2.75 seconds, then makes sure the time
        // button is visible again.
        StartCoroutine(ShowTime());
        prizeButton.gameObject.SetActive(false);
        timeButton.gameObject.SetActive(true);
        anim.SetBool("Ready", false);
        availableAnim.SetBool("Ready", false);
        opening = false;
        // Only the first box asks for notification permission. Later boxes reschedule reminders
        // only if the player accepted earlier.
        if(prizeNum == 1)
        {
            requestMessage.SetActive(true);
        }
        else if(PlayerPrefs.HasKey("notificationsAccepted"))
        {
            DoNotifications();
        }
        
    }

    public void CheckTime()
    {
        // Hiding the button while ShowTime runs stops repeated presses from starting overlapping
        // coroutines; ShowTime shows the button again when it ends.
        timeButton.gameObject.SetActive(false);
        StartCoroutine(ShowTime());
    }

    IEnumerator ShowTime()
    {
        timerText.text = TorrinexTimer.Instance().GetTimerString();
        yield return new WaitForSeconds(1);
        timerText.text = TorrinexTimer.Instance().GetTimerString();
        yield return new WaitForSeconds(1);
        timerText.text = TorrinexTimer.Instance().GetTimerString();
        yield return new WaitForSeconds(0.75f);
        timeButton.gameObject.SetActive(true);
    }

    public void AcceptNotifications()
    {
        PlayerPrefs.SetInt("notificationsAccepted", 1);
        DoNotifications();
    }

    /// <summary>
    /// Cancels pending notifications before scheduling the return reminders and the box reminder,
    /// so repeated calls don't pile up. The delays passed match SetNewPrizeTime for the same
    /// prizeNum, and at prizeNum 0 no box reminder is set.
    /// </summary>
    public void DoNotifications()
    {
        Notifications.RegisterForNotifications();
        Notifications.CancelAllNotifications();
        Notifications.SetUpReturnNotifications();
        if (prizeNum == 1)
        {
            Notifications.SetLocalNotification("Your money box is ready!", 5, true);
        }
        else if (prizeNum == 2)
        {
            Notifications.SetLocalNotification("Your money box is ready!", 20, true);
        }
        else if (prizeNum == 3)
        {
            Notifications.SetLocalNotification("Your money box is ready!", 60, true);
        }
        else if (prizeNum >= 4)
        {
            Notifications.SetLocalNotification("Your money box is ready!", 360, true);
        }
    }

    public void Deactivate()
    {
        // Once cleared, Update only clears Ready on the main box animator and hides the available
        // text; the buttons keep their last state.
        startMenu = false;
    }

    public void Activate()
    {
        startMenu = true;
    }
}
