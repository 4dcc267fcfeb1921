/*
 * Shop screen where gems buy up to five levels each of speed, armor, ammo and coin multiplier.
 * Levels and the gem count live in GameController. Each purchase deducts gems, upgrades, saves and
 * then redraws stars, prices and buttons through UpdateUI, which also runs whenever the object is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBar : MonoBehaviour {

	[SerializeField]private Image[] speedStars1;
	[SerializeField]private Image[] speedStars2;
	
	[SerializeField]private Image[] armorStars1;
	[SerializeField]private Image[] armorStars2;
	
	[SerializeField]private Image[] ammoStars1;
	[SerializeField]private Image[] ammoStars2;
	
	[SerializeField]private Image[] coinsStars1;
	[SerializeField]private Image[] coinsStars2;

	[SerializeField] public int[] price;

	[SerializeField] private Text speedCost;
	[SerializeField] private Text armorCost;
	[SerializeField] private Text ammoCost;
	[SerializeField] private Text coinsCost;
	[SerializeField] private Text gemsText;

	[SerializeField] private GameObject speedPanel;
	[SerializeField] private GameObject armorPanel;
	[SerializeField] private GameObject ammoPanel;
	[SerializeField] private GameObject coinsPanel;

	[SerializeField] private GameObject speedButton;
	[SerializeField] private GameObject armorButton;
	[SerializeField] private GameObject ammoButton;
	[SerializeField] private GameObject coinsButton;

	void OnEnable()
	{
		UpdateUI();
	}

	void UpdateUI()
	{
		// Star i lights when the level is at least i+1, so level 3 lights stars 0, 1 and 2. Each
		// star array needs at least five entries.
		for( int i = 0; i < 5; ++i )
		{
			speedStars1[i].enabled = (GameController.speedLevel >= (i+1));
			speedStars2[i].enabled = (GameController.speedLevel >= (i+1));
			
			armorStars1[i].enabled = (GameController.armorLevel >= (i+1));
			armorStars2[i].enabled = (GameController.armorLevel >= (i+1));

			ammoStars1[i].enabled = (GameController.ammoLevel >= (i+1));
			ammoStars2[i].enabled = (GameController.ammoLevel >= (i+1));

			coinsStars1[i].enabled = (GameController.coinMultLevel >= (i+1));
			coinsStars2[i].enabled = (GameController.coinMultLevel >= (i+1));
		}

		// At level 5 the cost text clears and the buy button hides. Below that, price[level] is
		// the cost of the next level, so level 2 shows price[2], and price needs at least five
		// entries.
		if( GameController.speedLevel == 5 )
		{
			speedCost.text = string.Empty;
			speedButton.SetActive(false);
		}
		else
		{
			speedCost.text = price[GameController.speedLevel].ToString();			
			speedButton.SetActive(true);
		}

		if( GameController.armorLevel == 5 )
		{
			armorCost.text = string.Empty;
			armorButton.SetActive(false);
		}
		else
		{
			armorCost.text = price[GameController.armorLevel].ToString();
			armorButton.SetActive(true);
		}

		if( GameController.ammoLevel == 5 )
		{
			ammoCost.text = string.Empty;
			ammoButton.SetActive(false);
		}
		else
		{
			ammoCost.text = price[GameController.ammoLevel].ToString();
			ammoButton.SetActive(true);
		}

		if( GameController.coinMultLevel == 5 )
		{
			coinsCost.text = string.Empty;
			coinsButton.SetActive(false);
		}
		else
		{
			coinsCost.text = price[GameController.coinMultLevel].ToString();
			coinsButton.SetActive(true);
		}

		gemsText.text = GameController.numGems.ToString();
	}

	public void UpgradeSpeedPressed()
	{
		// Maxed stats return silently, with no error sound.
		if( GameController.speedLevel >= 5 ) return;
		// Gems are deducted with a negative GetGems before UpgradeSpeed raises the level, because
		// the price is indexed by the current level. Upgrading first would charge the next level's
		// price.
		if( GameController.numGems >= price[GameController.speedLevel] )
		{
			GameController.GetGems(-price[GameController.speedLevel]);
			GameController.UpgradeSpeed();
			UpgradeSuccess();
		}
		else
		{
			// With too few gems only the error sound plays, and nothing is deducted or changed.
			SoundManager.PlaySound2D(GameSound.Menu_Error,1.0f);
		}
	}

	public void UpgradeArmorPressed()
	{
		if( GameController.armorLevel >= 5 ) return;
		if( GameController.numGems >= price[GameController.armorLevel] )
		{
			GameController.GetGems(-price[GameController.armorLevel]);
			GameController.UpgradeArmor();
			UpgradeSuccess();
		}
		else
		{
			SoundManager.PlaySound2D(GameSound.Menu_Error,1.0f);
		}
	}

	public void UpgradeAmmoPressed()
	{
		if( GameController.ammoLevel >= 5 ) return;
		if( GameController.numGems >= price[GameController.ammoLevel] )
		{
			GameController.GetGems(-price[GameController.ammoLevel]);
			GameController.UpgradeAmmo();
			UpgradeSuccess();
		}
		else
		{
			SoundManager.PlaySound2D(GameSound.Menu_Error,1.0f);
		}
	}

	public void UpgradeCoinPressed()
	{
		if( GameController.coinMultLevel >= 5 ) return;
		if( GameController.numGems >= price[GameController.coinMultLevel] )
		{
			GameController.GetGems(-price[GameController.coinMultLevel]);
			GameController.UpgradeCoinMult();
			UpgradeSuccess();
		}
		else
		{
			SoundManager.PlaySound2D(GameSound.Menu_Error,1.0f);
		}
	}
	
	private void UpgradeSuccess()
	{
		// Progress is saved before the UI redraws, so the stars and prices shown reflect the saved
		// state.
		GameController.Save();
		UpdateUI();
		SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1.0f);
	}

	public void OpenSpeedPanel()
	{
		// Panels open for every level up to 5; at level 5 UpdateUI has already hidden the buy
		// button inside.
		if( GameController.speedLevel >= 6 ) return;
	    speedPanel.SetActive(true);
	}

	public void OpenArmorPanel()
	{
		if( GameController.armorLevel >= 6 ) return;
	    armorPanel.SetActive(true);
	}

	public void OpenAmmoPanel()
	{
		if( GameController.ammoLevel >= 6 ) return;
	    ammoPanel.SetActive(true);
	}

	public void OpenCoinsPanel()
	{
		if( GameController.coinMultLevel >= 6 ) return;
	    coinsPanel.SetActive(true);
	}
}
