/*
 * Drives the start menu. Each OpenMenu call refetches server settings, activates the reward box,
 * restores sound from the "sound" preference, refreshes the free-gems button and the upgrade
 * badge, and puts the join prompt in start mode. Arriving from any menu but CHARACTER replays the
 * title and menu animations, hides the currency display and leaves the tutorial button and
 * currency display to DoStartStuff. Arriving from CHARACTER shows the tutorial button at once. The
 * toggle methods flip a setting, store it or pass it on, and play the matching slide animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using AppAdvisory.social;
using AppAdvisory.iap;

public class MenuStart : Menu
{
    [SerializeField]
    private GameObject bestScoresUI = null;

    public Animation onlineToggleAnim;
    public Animation soundToggleAnim;
    public Animation aimAssistToggleAnim;
    public Animation inviteToggleAnim;

    [SerializeField]
    private Animator titleAnim = null;

    [SerializeField]
    private Animator menuAnim = null;

    [SerializeField]
    private Animation crossPromoAnim = null;

    [SerializeField]
    private GameObject freeGemsButton = null;

    [SerializeField]
    private RewardBox rewardBox = null;

    [SerializeField]
    private Text highestRankText = null;

    [SerializeField]
    private GameObject tutorialCharButton = null;

    /// <summary>
    /// Tracks the volume this class last set. ToggleSound reads it to choose a direction, so
    /// OpenMenu refreshes it from the stored preference before any toggle.
    /// </summary>
    private bool soundOn = true;
    /// <summary>
    /// Set by OpenMenu and consumed once by DoStartStuff, which shows the tutorial button and
    /// clears the flag.
    /// </summary>
    private bool doTutorial = false;


    [SerializeField]
    private GameObject spendNotification = null;
    [SerializeField]
    private Text notificationCount = null;
    [SerializeField]
    private UpgradeBar upgrader = null;

    private ILeaderboard leaderboard;


    void Start()
    {
        // Placeholder rank text shown from Start onward.
        highestRankText.text = "GLOBAL RANK: --";

    }

    public override void OpenMenu()
    {
        ServerSideSettings.Instance().FetchSettings(false);

        base.OpenMenu();

        rewardBox.Activate();


        // Any menu other than CHARACTER gets the full intro: the animators reset and replay,
        // currency is hidden, and a pending tutorial (status 1) is only flagged here for
        // DoStartStuff.
        if (MenusManager.lastMenu != MenuType.CHARACTER)
        {
            menuAnim.SetTrigger("Reset");
            titleAnim.SetTrigger("TitleLoad");

            CurrencyUI.Instance().Show(false);

            if (GameController.menuTutorialStatus == 1)
            {
                doTutorial = true;
            }

        }
        else
        {
            // Coming back from CHARACTER, a pending tutorial shows its button right away rather
            // than through the flag.
            if (GameController.menuTutorialStatus == 1)
            {
                tutorialCharButton.SetActive(true);
            }
        }

        // Only a stored 0 mutes. Any other stored value, or no key at all, sets full volume, so a
        // first launch starts with sound on.
        if (PlayerPrefs.HasKey("sound"))
        {
            if (PlayerPrefs.GetInt("sound") == 0)
            {
                soundOn = false;
                AudioListener.volume = 0;

            }
            else
            {
                soundOn = true;
                AudioListener.volume = 1;

            }
        }
        else
        {
            soundOn = true;
            AudioListener.volume = 1;

        }

        bestScoresUI.SetActive(true);

        UpdateFreeGemsButton();
        UpdateGlobalRankText();

        CheckSpendNotification();

        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.START);
    }

    private void UpdateGlobalRankText()
    {
    }

    private IEnumerator WaitForLeaderboardInitializationThenUpdateGlobalRank()
    {
        float timeout = Time.time + 10f;
        while (Time.time < timeout && !LeaderboardManager.IsInitialized())
        {
            yield return new WaitForEndOfFrame();
        }

        if (LeaderboardManager.IsInitialized())
        {
            UpdateGlobalRankText();
        }
    }


    public void DoStartStuff()
    {
        // Consumes the flag from OpenMenu, so the button is turned on once per qualifying open.
        if(doTutorial)
        {
            tutorialCharButton.SetActive(true);
            doTutorial = false;
        }

        // With noAds equal to 0 the promo plays; otherwise its object is destroyed, and Unity's
        // null comparison makes later calls skip this block.
        if (crossPromoAnim != null)
        {
            if (AdController.noAds == 0)
            {
                crossPromoAnim.Play();
            }
            else
            {
                Destroy(crossPromoAnim.gameObject);
            }
        }

        CurrencyUI.Instance().Show(true);

        Purchaser.Instance().ShowOneTime();
    }

    public override void CloseMenu()
    {
        base.CloseMenu();

        CurrencyUI.Instance().Show(false);
    }

    /// <summary>
    /// Switches between mute (volume 0, pref 0, slide off) and full volume (volume 1, pref 1, slide
    /// on). The stored pref is what OpenMenu reads back.
    /// </summary>
    public void ToggleSound()
    {
        if (soundOn)
        {
            AudioListener.volume = 0;

            PlayerPrefs.SetInt("sound", 0);

            soundToggleAnim.Play("toggleSlideOff");

            soundOn = false;
        }
        else
        {
            AudioListener.volume = 1;

            PlayerPrefs.SetInt("sound", 1);

            soundToggleAnim.Play("toggleSlideOn");

            soundOn = true;
        }
    }


    /// <summary>
    /// Both branches call GameController.ToggleInvites. The value read before the call only picks
    /// the animation: gameInvites true plays slide off.
    /// </summary>
    public void ToggleInvites()
    {
        if(GameController.gameInvites)
        {
            GameController.ToggleInvites();

            inviteToggleAnim.Play("toggleSlideOff");
        }
        else
        {
            GameController.ToggleInvites();

            inviteToggleAnim.Play("toggleSlideOn");
        }
    }

    /// <summary>
    /// Same pattern as ToggleInvites: the aimAssist value before toggling picks the slide
    /// direction.
    /// </summary>
    public void ToggleAimAssist()
    {
        if (GameController.aimAssist)
        {
            GameController.ToggleAimAssist();

            aimAssistToggleAnim.Play("toggleSlideOff");
        }
        else
        {
            GameController.ToggleAimAssist();

            aimAssistToggleAnim.Play("toggleSlideOn");
        }
    }

    /// <summary>
    /// From offline mode, it plays the forward sound and goes online; otherwise it plays the back
    /// sound and enters offline mode. The slide animation plays before the network call.
    /// </summary>
    public void ToggleOnline()
    {
        if(NetworkManagerTorrinex.IsInOfflineMode())
        {
            onlineToggleAnim.Play("toggleSlideOn");

            SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
            NetworkManagerTorrinex.Instance().ExitOfflineMode();
        }
        else
        {
            onlineToggleAnim.Play("toggleSlideOff");

            SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
            NetworkManagerTorrinex.Instance().EnterOfflineMode(false);
        }
    }

    public void ShowStartCharacter()
    {
    }

    public void PlayWhoosh()
    {
        SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
    }

    public void PlayChing()
    {
    }

    public void PlayMusic()
    {
        SoundManager.PlayMenuMusic();
    }

    /// <summary>
    /// The button shows only when the timer allows rewarded ads and a rewarded video is ready; if
    /// either check fails, the button is hidden.
    /// </summary>
    public void UpdateFreeGemsButton()
    {
        if (TorrinexTimer.Instance().RewardedAdsAvailable() && (AdController.Instance().IsRewardedVideoAvailable()))
        {
            freeGemsButton.SetActive(true);
        }
        else
        {
            freeGemsButton.SetActive(false);
        }
    }



    //Upgrade notification related
    public void CheckSpendNotification()
    {
        // The cheapest gem upgrade is the price at the lowest of the four levels; with all four at
        // the top level (5) none is left to buy.
        int levelIndex = Mathf.Min(new int[] { GameController.speedLevel, GameController.ammoLevel, GameController.armorLevel, GameController.coinMultLevel });
        // A lowest level past the end of upgrader.price gives int.MaxValue, so the gem test below
        // fails for any smaller gem count and only coins can raise the badge.
        int gemPrice = levelIndex < upgrader.price.Length ? upgrader.price[levelIndex] : int.MaxValue;
        Debug.Log(gemPrice);
        // The three checks run in order. One affordable kind sets the badge to 1, both overwrite
        // it with 2, and neither hides it. Example: 150 coins and 10 gems against a price of 20
        // show 1; 150 coins and 25 gems show 2.
        if (GameController.numCoins >= 100 || GameController.numGems >= gemPrice)
        {
            spendNotification.SetActive(true);
            notificationCount.text = 1.ToString();

        } 
        if (GameController.numCoins >= 100 && GameController.numGems >= gemPrice)
        {
            spendNotification.SetActive(true);
            notificationCount.text = 2.ToString();

        }
        if (GameController.numCoins < 100 && GameController.numGems < gemPrice)
        {
            spendNotification.SetActive(false);
        }
        
    }


}
