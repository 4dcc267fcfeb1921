/*
 * Keeps hidden pickups inside a crate: Add hides each item and stamps it with the crate's view id,
 * and when a player registers or deregisters with the crate, every item is offered to or withdrawn
 * from that player in turn.
 */
using System.Collections.Generic;

/// <summary>
/// A crate holding hidden pickups; standing at it offers its contents. Empty, it is hidden.
/// </summary>
public class CratePickup : WorldPickup
{
	public List<WorldPickup> contents = new List<WorldPickup>();

	public static CratePickup Create()
	{
		return Spawn<CratePickup>("Prefabs/CratePickup");
	}

	public void Add(WorldPickup item)
	{
		item.isHidden = true;
		item.crateId = photonView.viewID;
		contents.Add(item);
	}

	public bool HasGun()
	{
		foreach (WorldPickup item in contents)
			if (item is GunPickup gun && gun.GetGunType() != Gun.Type.FISTS)
				return true;
		return false;
	}

	public override bool IsHidden()
	{
		return isHidden || contents.Count == 0;
	}

	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
		foreach (WorldPickup item in contents)
			item.Offer(player, true);
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
		foreach (WorldPickup item in contents)
			item.Offer(player, false);
	}
}
