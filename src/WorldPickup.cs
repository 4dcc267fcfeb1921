using UnityEngine;

/// <summary>
/// An item lying in the arena or inside a crate. The master owns it and syncs where it lies,
/// whether it is hidden and which crate holds it.
/// </summary>
public abstract class WorldPickup : Photon.PunBehaviour
{
	// Hidden until the master spawns it; hidden inside a crate, it can still be taken.
	public bool isHidden = true;
	public int crateId = -1;

	// What shows in the world; a hidden pickup shows nothing.
	[SerializeField] private GameObject model;
	[SerializeField] private LayerMask groundMask;

	// Offered to the local player standing at it.
	private bool offered;

	// Only the master spawns pickups, below the scene until placed; other clients get null.
	protected static T Spawn<T>(string prefab) where T : WorldPickup
	{
		if (!PhotonNetwork.isMasterClient)
			return null;
		T pickup = PhotonNetwork.InstantiateSceneObject(prefab, Vector3.down * 10, Quaternion.identity, 0, new object[] { }).GetComponent<T>();
		pickup.isHidden = false;
		return pickup;
	}

	public virtual bool IsHidden()
	{
		return isHidden;
	}

	// toGround: lands on the ground below the position; false keeps the position given.
	public void Drop(Vector3 position, Quaternion rotation, bool toGround = true)
	{
		RaycastHit hit;
		if (toGround && Physics.Raycast(position, Vector3.down, out hit, Mathf.Infinity, groundMask, QueryTriggerInteraction.Ignore))
			position = hit.point;
		transform.position = position;
		transform.rotation = rotation;
	}

	public void Uncrate()
	{
		PhotonView crate = PhotonView.Find(crateId);
		if (crate != null)
			crate.GetComponent<CratePickup>().contents.Remove(this);
		crateId = -1;
	}

	public abstract void RegisterWithPlayer(NetworkedPlayer player);
	public abstract void DeregisterWithPlayer(NetworkedPlayer player);

	// Shows this pickup to the local player standing at it, or takes it back.
	public void Offer(NetworkedPlayer player, bool offer)
	{
		if (player != NetworkedPlayer.myPlayer)
			return;
		offered = offer;
		if (offer)
			RegisterWithPlayer(player);
		else
			DeregisterWithPlayer(player);
	}

	// Master only: gives an available pickup to the picker and hides it for everyone (the give may
	// show it again).
	protected void GiveTo(int pickerId, string giveRpc)
	{
		if (!PhotonNetwork.isMasterClient || (isHidden && crateId == -1))
			return;
		PhotonView p = PhotonView.Find(pickerId);
		if (p != null && p.GetComponent<NetworkedPlayer>() != null)
		{
			isHidden = true;
			Uncrate();
			p.RPC(giveRpc, PhotonTargets.All, photonView.viewID);
		}
	}

	void Update()
	{
		model.SetActive(!IsHidden());
		if (offered && isHidden && crateId == -1)
			Offer(NetworkedPlayer.myPlayer, false);
	}

	void OnTriggerEnter(Collider other)
	{
		NetworkedPlayer player = other.GetComponentInParent<NetworkedPlayer>();
		if (player != null && !IsHidden())
			Offer(player, true);
	}

	void OnTriggerExit(Collider other)
	{
		NetworkedPlayer player = other.GetComponentInParent<NetworkedPlayer>();
		if (player != null)
			Offer(player, false);
	}

	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(isHidden);
			stream.SendNext(crateId);
		}
		else
		{
			transform.position = (Vector3)stream.ReceiveNext();
			transform.rotation = (Quaternion)stream.ReceiveNext();
			isHidden = (bool)stream.ReceiveNext();
			int id = (int)stream.ReceiveNext();
			if (id != crateId)
			{
				Uncrate();
				PhotonView crate = PhotonView.Find(id);
				if (crate != null)
					crate.GetComponent<CratePickup>().Add(this);
			}
		}
	}
}
