using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gun held by a player. Its type sets the fire interval, damage, bullets per shot, spread and
/// the rounds a player carries for it; rarity and the server settings scale its damage.
/// </summary>
public class Gun : MonoBehaviour
{
	public enum Type { PISTOL, SMG, SHOTGUN, RIFLE, FISTS }

	[System.Serializable]
	public class GunDescriptor
	{
		public Type type;
		public Rarity rarity;
	}

	// By Type. Damage is a share of full health; spread in degrees either side; capacity 0 needs
	// no ammo; range is how near a bot comes before firing.
	private static readonly float[] intervals = { 0.4f, 0.1f, 0.8f, 1f, 0.5f };
	private static readonly float[] damages = { 0.12f, 0.07f, 0.08f, 0.34f, 0.2f };
	private static readonly float[] spreads = { 3f, 6f, 12f, 1f, 0f };
	private static readonly float[] ranges = { 9f, 8f, 5f, 12f, 1.5f };
	public static readonly int[] capacities = { 0, 90, 24, 30, 0 };

	// The gun that fired each bullet, by the bullet's view id; a hit takes damage and shooter from it.
	public static readonly Dictionary<int, Gun> shots = new Dictionary<int, Gun>();

	public GunDescriptor descriptor;
	[HideInInspector] public NetworkedPlayer owner;
	[SerializeField] private FireEffect fireEffect;

	private float nextShot;

	public static GunDescriptor DefaultDescriptor()
	{
		return new GunDescriptor { type = Type.PISTOL, rarity = Rarity.COMMON };
	}

	public static Gun CreateFromDescriptor(GunDescriptor descriptor)
	{
		Gun gun = PrefabFactory.Instance().CreateGunPrefab(descriptor.type).GetComponent<Gun>();
		gun.descriptor = descriptor;
		return gun;
	}

	public float Damage()
	{
		ServerSideSettings.Settings s = ServerSideSettings.CurrentSettings();
		float[] multipliers = { s.pistolDamageMultiplier, s.smgDamageMultiplier, s.shotgunDamageMultiplier, s.rifleDamageMultiplier, 1f };
		int t = (int)descriptor.type;
		return damages[t] * multipliers[t] * (1f + 0.25f * (int)descriptor.rarity);
	}

	public float Range()
	{
		return ranges[(int)descriptor.type];
	}

	/// <summary>
	/// False until the interval since the last shot has passed. A dry gun only clicks; fists hit the
	/// players within reach in front, the others fire bullets from the muzzle.
	/// </summary>
	public bool Fire(Vector3 direction, bool dry)
	{
		if (Time.time < nextShot)
		{
			return false;
		}
		int t = (int)descriptor.type;
		nextShot = Time.time + intervals[t];
		if (dry)
		{
			return true;
		}
		if (descriptor.type == Type.FISTS)
		{
			foreach (Collider c in Physics.OverlapSphere(owner.transform.position + direction, 1f, 1 << LayerMask.NameToLayer("Players")))
			{
				NetworkedPlayer p = c.GetComponentInParent<NetworkedPlayer>();
				if (p != null && p != owner)
				{
					p.photonView.RPC("HitCheck", p.photonView.owner != null ? p.photonView.owner : PhotonNetwork.masterClient,
						Damage(), owner.transform.position, direction, owner.photonView.viewID, owner.AiPhotonViewId(), 0.0, PhotonNetwork.time);
				}
			}
			return true;
		}
		fireEffect.Show();
		for (int i = descriptor.type == Type.SHOTGUN ? 5 : 1; i > 0; i--)
		{
			NetworkedProjectile bullet = NetworkedProjectile.Create();
			shots[bullet.photonView.viewID] = this;
			foreach (Collider c in owner.GetComponentsInChildren<Collider>())
			{
				Physics.IgnoreCollision(bullet.sphereCollider, c);
			}
			bullet.Fire(fireEffect.transform.position, Quaternion.LookRotation(Quaternion.Euler(0f, Random.Range(-spreads[t], spreads[t]), 0f) * direction), 0.0);
		}
		return true;
	}
}
