/*
 * Drives the settings panel. Opening it moves the join-game prompt to the bottom, and Dismiss
 * closes the innermost open layer first: info, then help, then the panel itself, restoring the
 * prompt's start mode only in that last case. Start plays each toggle's off animation when the
 * matching setting is off, so the toggles match the saved state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject settingsBG;

    [SerializeField]
    private GameObject info;

    [SerializeField]
    private GameObject help;

    [SerializeField]
    private Animation soundToggleAnim;

    [SerializeField]
    private Animation aimAssistToggleAnim;

    [SerializeField]
    private Animation inviteToggleAnim;

    void Start()
    {
        // Sound counts as on when the key was never saved, because the default is 1.
        if (PlayerPrefs.GetInt ("sound", 1) == 0) {
            soundToggleAnim.Play ("toggleSlideOff");
        }

        if (!GameController.aimAssist)
            aimAssistToggleAnim.Play ("toggleSlideOff");

        if (!GameController.gameInvites)
            inviteToggleAnim.Play ("toggleSlideOff");
    }

    public void Toggle()
    {
        JoinGamePromptController.Instance().SwitchDisplayMode (JoinGamePromptController.DisplayMode.BOTTOM);
        this.settingsBG.SetActive(true);
        SoundManager.PlaySound2D (GameSound.Menu_Forward);
    }

    public void Dismiss()
    {
        // Only one layer closes per call, so two presses are needed when info is open over the
        // panel.
        if(this.info.activeSelf)
        {
            this.info.SetActive(false);
            SoundManager.PlaySound2D (GameSound.Menu_Back);
        }else if(this.help.activeSelf)
        {
            this.help.SetActive(false);
            SoundManager.PlaySound2D (GameSound.Menu_Back);
        }else
        {
            this.settingsBG.SetActive(false);
            SoundManager.PlaySound2D (GameSound.Menu_Back);
            JoinGamePromptController.Instance().SwitchDisplayMode (JoinGamePromptController.DisplayMode.START);
       }
    }

    public void MenuForward()
    {
        SoundManager.PlaySound2D (GameSound.Menu_Forward);
    }

    public void MenuBack()
    {
        SoundManager.PlaySound2D (GameSound.Menu_Back);
    }

    public void RestorePurchases()
    {
        SoundManager.PlaySound2D (GameSound.Menu_Coin_ChaChing);

    }


}
