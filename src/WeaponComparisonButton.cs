/*
 * On press, the button remembers its parent slot's current comparison pickup, plays its press
 * animation and sends an RPC so every client plays the pickup animation. SelectComparedWeapon
 * later clears both animators' Active flags and hands the remembered pickup to the slot.
 */
using UnityEngine;

public class WeaponComparisonButton : MonoBehaviour
{
	private GunPickup comparedPickup;

	[SerializeField]
	private GameObject selectionFill;

	private Animator radialFill;

	private void Awake()
	{
		radialFill = selectionFill.GetComponentInChildren<Animator>();
	}

	public void OnPress()
	{
		WeaponSlot slot = GetComponentInParent<WeaponSlot>();
		if (slot != null)
		{
			// If no parent WeaponSlot is found, the earlier pickup is kept and passed on later.
			comparedPickup = slot.currentComparisonPickup;
		}
		GetComponent<Animator>().SetTrigger("Press");
		if (NetworkedPlayer.myPlayer != null)
		{
			NetworkedPlayer.myPlayer.photonView.RPC("PickupGunAnim", PhotonTargets.All);
		}
	}

	public void SelectComparedWeapon()
	{
		GetComponent<Animator>().SetBool("Active", false);
		radialFill.SetBool("Active", false);
		WeaponSlot slot = GetComponentInParent<WeaponSlot>();
		if (slot != null)
		{
			slot.SelectComparedWeapon(comparedPickup);
		}
	}

	public void Deactivate()
	{
	}
}
