/// <summary>
/// A health pack with nothing to set up: a pickup request goes to GiveTo with GiveHealthPickup, and
/// registering with a player sets or clears that player's health comparison.
/// </summary>
public class HealthPickup : WorldPickup
{
	public static HealthPickup Create()
	{
		return Spawn<HealthPickup>("Prefabs/HealthPickup");
	}

	[PunRPC]
	private void PickUp(int pickerId)
	{
		GiveTo(pickerId, "GiveHealthPickup");
	}

	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
		player.RegisterHealthPickupForComparison(this);
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
		player.DeregisterHealthPickupForComparison(this);
	}
}
