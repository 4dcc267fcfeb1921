/*
 * Grants a clothing prize for visiting a social page or the store listing. Each Open method stores
 * the entry, marks a press and opens a link. When the app next resumes, OnApplicationPause unlocks
 * the stored entry and shows a confirmation.
 */
using UnityEngine;
using System.Collections;

public class SocialPrize : MonoBehaviour
{

    [SerializeField]
    private string idFacebook;

    [SerializeField]
    private string urlTwitter;

    [SerializeField]
    private string urlYoutube;

    private bool gotPressed = false;
    private ClothingPanelEntry entry;

    public static SocialPrize socialPrize;

    void Awake()
    {
        socialPrize = this;
    }

    public static SocialPrize Instance()
    {
        return socialPrize;
    }

    public void OpenFacebook(ClothingPanelEntry e)
    {
        this.entry = e;
        this.gotPressed = true;
        StartCoroutine (OpenFacebookPage ());
    }

    /// <summary>
    /// Set on resume after a press; OpenFacebookPage reads it to tell whether the app link took the
    /// user away.
    /// </summary>
    bool leftApp = false;
    IEnumerator OpenFacebookPage()
    {
        leftApp = false;
        Application.OpenURL ("fb://profile/" + this.idFacebook);
        // If no resume has set leftApp within 1 s, the web profile is opened instead.
        yield return new WaitForSeconds (1f);

        if (leftApp) {
            leftApp = false;
        } else {
            Application.OpenURL ("https://www.facebook.com/" + this.idFacebook);
        }
    }

    public void OpenTwitter(ClothingPanelEntry e)
    {
        this.entry = e;
        Application.OpenURL(this.urlTwitter);
        this.gotPressed = true;
    }

    public void OpenYoutube(ClothingPanelEntry e)
    {
        this.entry = e;
        Application.OpenURL(this.urlYoutube);
        this.gotPressed = true;
    }

    public void OpenRateUs(ClothingPanelEntry e)
    {
        this.entry = e;

        string url = "https://play.google.com/store/apps/details?id=com.example.gunsroyale";
        PlayerPrefs.SetInt("DidRateUs", 1);
        this.gotPressed = true;
        Application.OpenURL(url);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Any return after a press unlocks the entry, whether or not the page was used; clearing
        // gotPressed makes this happen once per press.
        if(!pauseStatus && this.gotPressed)
        {
            this.gotPressed = false;
            ConfirmationWindow.Instance().Open("Prize Unlocked!");
            this.entry.Unlock();
            leftApp = true;
        }
    }
}
