/*
 * Creates a clothing pickup and keeps its descriptor the same on every client. CreateRandom
 * chooses a type weighted by the server drop rates, a rarity and distinct part ids, then
 * broadcasts them through the SetUp RPC, and the owner repeats that RPC for each player who joins
 * later. Picking it up hands over to GiveTo with GiveClothingPickup.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClothingPickup : WorldPickup
{
	public Clothing.ClothingComboDescriptor descriptor;

	// Rarity.COUNT: any rarity. A rarer piece of armor has more parts.
	public static ClothingPickup CreateRandom(Rarity rarity)
	{
		ServerSideSettings.Settings s = ServerSideSettings.CurrentSettings();
		Clothing.Type type = Util.WeightedChoice(new float[] { s.backpackDropRate, s.shoesDropRate, s.legArmorDropRate, s.maskDropRate, s.headArmorDropRate, s.bodyArmorDropRate },
			new Clothing.Type[] { Clothing.Type.BACKPACK, Clothing.Type.SHOES, Clothing.Type.LEG_ARMOR, Clothing.Type.MASK, Clothing.Type.HEAD_ARMOR, Clothing.Type.BODY_ARMOR });
		if (rarity == Rarity.COUNT)
			rarity = (Rarity)Random.Range(0, (int)Rarity.COUNT);

		List<string> ids = PrefabFactory.Instance().ClothingIds(type);
		// ClothingIds builds a fresh list, so this removal leaves the factory's own list
		// untouched.
		ids.RemoveAll(id => System.Array.IndexOf(s.itemBlacklist, id) >= 0);
		List<string> parts = new List<string>();
		// Takes rarity + 1 ids without repeats: rarity index 2 gives three parts, fewer if the
		// type has fewer allowed ids, and none if it has none.
		while (parts.Count <= (int)rarity && ids.Count > 0)
		{
			int i = Random.Range(0, ids.Count);
			parts.Add(ids[i]);
			ids.RemoveAt(i);
		}

		ClothingPickup pickup = Spawn<ClothingPickup>("Prefabs/ClothingPickup");
		if (pickup != null)
			pickup.photonView.RPC("SetUp", PhotonTargets.All, (int)type, (int)rarity, parts.ToArray());
		return pickup;
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (photonView.isMine)
			photonView.RPC("SetUp", newPlayer, (int)descriptor.type, (int)descriptor.rarity, System.Array.ConvertAll(descriptor.clothingParts, p => p.id));
	}

	[PunRPC]
	public void SetUp(int type, int rarity, string[] parts)
	{
		descriptor = new Clothing.ClothingComboDescriptor { type = (Clothing.Type)type, rarity = (Rarity)rarity,
			clothingParts = System.Array.ConvertAll(parts, id => new Clothing.ClothingDescriptor { id = id }) };
	}

	[PunRPC]
	private void PickUp(int pickerId)
	{
		GiveTo(pickerId, "GiveClothingPickup");
	}

	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
		player.RegisterClothingPickupForComparison(this);
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
		player.DeregisterClothingPickupForComparison(this);
	}
}
