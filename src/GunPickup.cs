/*
 * Creates a gun pickup and keeps its type and rarity the same on every client. Create spawns the
 * prefab and broadcasts both through the SetUp RPC, and the owner repeats that RPC for each player
 * who joins later. CreateRandom weights the type by the server drop rates and uses the rarity it
 * is given as it stands.
 */
using UnityEngine;

public class GunPickup : WorldPickup
{
	public Gun.GunDescriptor gunDescriptor;

	public static GunPickup CreateSMG()
	{
		return Create(Gun.Type.SMG, Rarity.COMMON);
	}

	public static GunPickup CreateRandom(Rarity rarity)
	{
		ServerSideSettings.Settings s = ServerSideSettings.CurrentSettings();
		return Create(Util.WeightedChoice(new float[] { s.pistolDropRate, s.smgDropRate, s.shotgunDropRate, s.rifleDropRate }, new Gun.Type[] { Gun.Type.PISTOL, Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE }), rarity);
	}

	static GunPickup Create(Gun.Type type, Rarity rarity)
	{
		GunPickup pickup = Spawn<GunPickup>("Prefabs/GunPickup");
		if (pickup != null)
			pickup.photonView.RPC("SetUp", PhotonTargets.All, (int)type, (int)rarity);
		return pickup;
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (photonView.isMine)
			photonView.RPC("SetUp", newPlayer, (int)gunDescriptor.type, (int)gunDescriptor.rarity);
	}

	[PunRPC]
	public void SetUp(int type, int rarity)
	{
		gunDescriptor = new Gun.GunDescriptor { type = (Gun.Type)type, rarity = (Rarity)rarity };
	}

	// Until its SetUp arrives a pickup holds no gun.
	public Gun.Type GetGunType()
	{
		return gunDescriptor != null ? gunDescriptor.type : Gun.Type.FISTS;
	}

	[PunRPC]
	private void PickUp(int pickerId)
	{
		GiveTo(pickerId, "GiveGunPickup");
	}

	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
		player.RegisterGunPickupForComparison(this);
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
		player.DeregisterGunPickupForComparison(this);
	}
}
