/*
 * Runs a panel for watching rewarded ads for gems. Pressing watch requests a free-gems rewarded
 * video. FinishedRewardedVideo reopens the panel, raises the ad count and the shown price, hides
 * the close button, sets a 180-second timer and hides every free-gems button. AcceptRewardedGems
 * grants the accumulated price, resets the counters and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchAgainMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject watchAgainBG;

	[SerializeField]
	private GameObject[] frames;

	[SerializeField]
	private RectTransform frameEarned;

	[SerializeField]
	private GameObject closeButton;

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private GameObject[] freeGemsButtons;

	private int adNum;

	private int price;

	private void Start()
	{
		adNum = 0;
		price = 0;
	}

	public void Toggle()
	{
		watchAgainBG.SetActive(true);
		SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
	}

	public void ShowFrame()
	{
		// Only the frame whose index equals adNum is active; if adNum is past the last frame, all
		// frames are hidden.
		for (int i = 0; i < frames.Length; i++)
		{
			if (i == adNum)
			{
				frames[i].SetActive(true);
			}
			else
			{
				frames[i].SetActive(false);
			}
		}
	}

	public void PressedWatchAd()
	{
		AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.FREE_GEMS);
		SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
	}

	public void FinishedRewardedVideo()
	{
		watchAgainBG.SetActive(true);
		adNum++;
		price++;
		closeButton.SetActive(false);
		priceText.text = price.ToString();
		frameEarned.gameObject.SetActive(true);
		if (adNum >= 1)
		{
			TorrinexTimer.Instance().SetNewRewardedAdsTime(180f);
			foreach (GameObject button in freeGemsButtons)
			{
				button.SetActive(false);
			}
		}
	}

	public void AcceptRewardedGems()
	{
		CurrencyUI.Instance().GiveRewardedGems(price, 0, 0f);
		// With a price of zero, GiveRewardedGems still receives 0 and the counters are left as
		// they are.
		if (price >= 1)
		{
			adNum = 0;
			price = 0;
		}
		Dismiss();
	}

	public void Dismiss()
	{
		watchAgainBG.SetActive(false);
		SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
	}
}
