/*
 * Shows a cross-promotion button from the second session on, and only while the noAds pref isn't
 * 1. Start hides its renderers and downloads an icon texture, then a destination link, and the
 * button is revealed only if both arrive. PlayerPrefs hold the session count, the last link seen
 * and whether that link was pressed, so a pressed link stays hidden until the served link changes.
 * A parallel two-second timer destroys the object if the texture hasn't been applied by then.
 * Clicking opens the link, marks it pressed and removes the button.
 */
using System;
using System.Collections;
using UnityEngine;

public class PromoButton : MonoBehaviour
{

	[System.Serializable]
	public class Promo
	{
		public PromoSpecification[] promoSpecifications;
	}
	
	[System.Serializable]
	public class PromoSpecification
	{
		[System.Serializable]
		public class PromoItem
		{
			public string productPageUrl;
			public string productThumbnailUrl;
		}
				
		public int appId;
		public int platformId;
		
		public PromoItem[] promoItems;
	}

	public GameObject objectToTexture;
	public GameObject widget;
	/// <summary>
	/// Set true in Start and cleared only when the icon texture is applied; DestroyIfIncomplete
	/// reads it once its delay has passed.
	/// </summary>
	bool incomplete = false;
	public string textureQueryUrl = "http://promo.example/crossPromo/icon_GAMENAME.png";
	public string destinationQueryUrl_and = "http://promo.example/crossPromo/url_GAMENAME_and.txt";
	public string destinationQueryUrl_ios = "http://promo.example/crossPromo/url_GAMENAME_ios.txt";
	string destinationUrl = string.Empty;

	// Use this for initialization
	void Start()
	{
		if (!PlayerPrefs.HasKey("numSessions")) {
			PlayerPrefs.SetInt("numSessions",1);
		} else {
			PlayerPrefs.SetInt("numSessions",PlayerPrefs.GetInt("numSessions")+1);
		}

		if (!PlayerPrefs.HasKey("promoLink")) {
			PlayerPrefs.SetString("promoLink", string.Empty);
		}

		if (!PlayerPrefs.HasKey("promoPressed")) {
			PlayerPrefs.SetInt("promoPressed",0);
		}

		// The first session stores 1, so this check destroys the button on the first launch and
		// lets it through from the second launch on.
		if ( (objectToTexture == null) || (PlayerPrefs.GetInt("numSessions") <= 1) || (PlayerPrefs.GetInt("noAds",0) == 1) ) {
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);

		foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) {
			renderer.enabled = false;
		}

		incomplete = true;

		StartCoroutine(FetchInfo());
		// Both coroutines run at once: if the texture download takes longer than 2 seconds, the
		// object is destroyed before FetchInfo can finish.
		StartCoroutine(DestroyIfIncomplete(2.0f));
	}

	IEnumerator DestroyIfIncomplete(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if (incomplete) {
			Destroy(this.gameObject);
		}
	}

	IEnumerator FetchInfo()
	{
		string destUrl = Application.platform == RuntimePlatform.IPhonePlayer ? destinationQueryUrl_ios : destinationQueryUrl_and;
		WWW wwwTexture = new WWW(textureQueryUrl);
		yield return wwwTexture;
		if (wwwTexture.error == null || wwwTexture.error == string.Empty) {
			Texture2D tex = wwwTexture.texture;
			if (tex != null) {
				objectToTexture.GetComponent<Renderer>().material.mainTexture = tex;
				// Clearing the flag here stops the timeout, but the renderers stay hidden until
				// the link download also succeeds.
				incomplete = false;

				WWW wwwDestination = new WWW(destUrl);
				yield return wwwDestination;
				if (wwwDestination.error == null || wwwDestination.error == string.Empty) {
					if (wwwDestination.text != string.Empty) {
						destinationUrl = wwwDestination.text;
						// A link different from the stored one resets promoPressed, so a press on
						// an earlier link doesn't suppress a new promotion.
						if (PlayerPrefs.GetString("promoLink") != destinationUrl) {
							PlayerPrefs.SetString("promoLink",destinationUrl);
							PlayerPrefs.SetInt("promoPressed",0);
						} else {
							if (PlayerPrefs.GetInt("promoPressed") == 1) {
								Destroy(this.gameObject);
								yield break;
							}
						}
						foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) {
							renderer.enabled = true;
						}
						yield break;
					}
				}
			}
		}
		// Reached on any download error, a null texture, or empty link text.
		Destroy(this.gameObject);
	}

	public void OnClick()
	{
		// destinationUrl stays empty until FetchInfo stores a link, so a click before that does
		// nothing.
		if (destinationUrl == string.Empty) {
			return;
		}
		Application.OpenURL(destinationUrl);
		PlayerPrefs.SetInt("promoPressed",1);
		Destroy(this.gameObject);
	}

	public void OnKill()
	{
		Destroy(this.gameObject);
	}

	void OnDisable()
	{
		widget.SetActive(false);
	}
}
