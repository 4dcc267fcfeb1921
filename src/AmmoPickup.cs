using UnityEngine;

public class AmmoPickup : WorldPickup
{
	public Gun.Type ammoType;
	public int amount;

	// Rounds in a pile, by Gun.Type (a third of a full load).
	[SerializeField] private int[] amounts = { 0, 30, 8, 10, 0 };

	public static AmmoPickup Create(Gun.Type type)
	{
		AmmoPickup pickup = Spawn<AmmoPickup>("Prefabs/AmmoPickup");
		if (pickup != null)
			pickup.photonView.RPC("SetUp", PhotonTargets.All, (int)type);
		return pickup;
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (photonView.isMine)
			photonView.RPC("SetUp", newPlayer, (int)ammoType);
	}

	[PunRPC]
	public void SetUp(int type)
	{
		ammoType = (Gun.Type)type;
		amount = amounts[type];
	}

	[PunRPC]
	private void PickUp(int pickerId)
	{
		GiveTo(pickerId, "GiveAmmoPickup");
	}

	// Ammo has nothing to compare: the local player takes it on walking over it.
	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
		player.RequestPickup(this);
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
	}
}
