/*
 * A grenade pickup owned by the master client. Create spawns it and has every client register it
 * with the arena through SetUp. Players who join later get SetUp from the owner. Only the master
 * decides pickups, then hides the item and uncrates it.
 */
using Photon;
using UnityEngine;

public class GrenadePickup : WorldPickup
{
  public static GrenadePickup Create()
  {
    if (!PhotonNetwork.isMasterClient)
      return null;
    // Spawned ten units below the origin; on clients other than the master, Create returns null.
    GameObject entityObject = PhotonNetwork.InstantiateSceneObject("Prefabs/GrenadePickup", Vector3.down * 10, Quaternion.identity, 0, new object[] { });

    GrenadePickup pickup = entityObject.GetComponent<GrenadePickup>();
    if (pickup != null)
    {
      pickup.photonView.RPC("SetUp", PhotonTargets.All);
      pickup.isHidden = false;
    }
    return pickup;
  }

  public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
  {
    if (photonView.isMine)
    {
      photonView.RPC("SetUp", newPlayer);
    }
  }

  [PunRPC]
  public void SetUp()
  {
    Arena.Current().RegisterGrenadePickup(this);
  }

  [PunRPC]
  private void PickUp(int pickerId)
  {
    // Check for master and make sure this has a chance to count
    if (!PhotonNetwork.isMasterClient) { return; }
    // Make sure the pickup is available
    if (isHidden && crateId == -1) { return; }

    PhotonView p = PhotonView.Find(pickerId);
    if (p != null)
    {
      NetworkedPlayer nP = p.GetComponent<NetworkedPlayer>();
      if (nP != null)
      {
        nP.photonView.RPC("GiveGrenadePickup", PhotonTargets.All, photonView.viewID);

        // Hide for everyone
        isHidden = true;

        Uncrate();
      }
    }
  }

  public override void RegisterWithPlayer(NetworkedPlayer player)
  {
    // Only the local player registers pickups for comparison.
    if (player != null && player == NetworkedPlayer.myPlayer)
    {
      player.RegisterGrenadePickupForComparison(this);
    }
  }

  public override void DeregisterWithPlayer(NetworkedPlayer player)
  {
    if (player != null && player == NetworkedPlayer.myPlayer)
    {
      player.DeregisterGrenadePickupForComparison(this);
    }
  }
}
