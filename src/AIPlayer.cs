using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using KillType = KillParams.KillType;

/// <summary>
/// A bot, made and run by the master client: its AIController picks what to do, this body walks
/// there on the navmesh and turns its aim toward the controller's target, firing once the aim
/// has caught up and the target is in range.
/// </summary>
public class AIPlayer : NetworkedPlayer
{
	[HideInInspector] public string fakeName;
	[HideInInspector] public NavMeshAgent navAgent;
	[HideInInspector] public bool nearRealPeople;

	[SerializeField] private float realPeopleDistance = 25f;

	// By Difficulty: how fast the aim follows the target, and the degrees a shot may stray.
	private static readonly float[] aimRates = { 2f, 3f, 5f, 8f };
	private static readonly float[] aimErrors = { 12f, 8f, 5f, 2f };

	private AIController controller;
	private Vector3? spawnPosition;
	// Where the bot aims, relative to itself.
	private Vector3 smoothedTarget;

	// Waits below the arena until DoSpawn; start spawns it at once.
	public static AIPlayer Create(bool start)
	{
		AIPlayer ai = PhotonNetwork.InstantiateSceneObject("Prefabs/AIPlayer", Vector3.down * 10f, Quaternion.identity, 0, null).GetComponent<AIPlayer>();
		MatchManager.Instance().photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, PhotonNetwork.player, ai.photonView.viewID, 0, 0, 0);
		if (start)
		{
			ai.DoSpawn();
		}
		return ai;
	}

	// Named before it counts itself among the bots.
	protected override void Awake()
	{
		fakeName = GameController.RandomName(true);
		navAgent = GetComponent<NavMeshAgent>();
		controller = GetComponent<AIController>();
		base.Awake();
	}

	protected override string HeadId()
	{
		return (Random.Range(0, 2) == 0 ? "male" : "female") + "_head_0" + Random.Range(0, 4);
	}

	protected override string[] BaseClothingIds()
	{
		return new string[] { RandomClothingId(Clothing.Type.SHIRT), RandomClothingId(Clothing.Type.PANTS) };
	}

	static string RandomClothingId(Clothing.Type type)
	{
		List<string> ids = PrefabFactory.Instance().ClothingIds(type);
		return ids[Random.Range(0, ids.Count)];
	}

	public void SetSpawnPosition(Vector3 position)
	{
		spawnPosition = position;
	}

	protected override Vector3 SpawnPosition()
	{
		return spawnPosition ?? Arena.Current().SpawnPosition();
	}

	// The agent and the brain start once the bot stands in the arena.
	[PunRPC]
	protected override void DoSpawn()
	{
		base.DoSpawn();
		navAgent.enabled = true;
		controller.enabled = true;
	}

	[PunRPC]
	protected override void Die(Vector3 direction, float force)
	{
		base.Die(direction, force);
		navAgent.enabled = false;
		controller.Die();
	}

	[PunRPC]
	protected void Remove()
	{
		MatchManager.Instance().OnAILeft(this);
		Destroy(gameObject);
	}

	protected override void Hurt(float damage, NetworkedPlayer hitter, KillType type, Vector3 direction)
	{
		if (IsAlive() && hitter != null && hitter != this)
		{
			controller.Hit(hitter);
		}
		base.Hurt(damage, hitter, type, direction);
	}

	protected override void Update()
	{
		base.Update();
		if (!photonView.isMine || !IsAlive())
		{
			return;
		}
		nearRealPeople = MatchManager.Instance().NetworkedPlayers().Exists(p => !(p is AIPlayer) && p.IsAlive() && Vector3.Distance(p.transform.position, transform.position) < realPeopleDistance);
		if (gun.descriptor.type != BestGun())
		{
			SwitchToGun(BestGun());
		}
		NetworkedPlayer target = controller.target;
		if (target == null || !target.IsAlive())
		{
			return;
		}
		Vector3 to = target.transform.position - transform.position;
		to.y = 0f;
		smoothedTarget = Vector3.Lerp(smoothedTarget, to, aimRates[(int)GameController.difficulty] * Time.deltaTime);
		if (to.magnitude <= gun.Range() && Vector3.Distance(smoothedTarget, to) < 1f)
		{
			float error = aimErrors[(int)GameController.difficulty];
			Shoot(Quaternion.Euler(0f, Random.Range(-error, error), 0f) * to.normalized);
		}
	}

	public void SetDestination(Vector3 position)
	{
		navAgent.SetDestination(position);
	}

	public void ZeroSmoothedTarget()
	{
		smoothedTarget = Vector3.zero;
	}

	public bool IsFiring()
	{
		return Time.time < lastShot + 0.5f;
	}

	// The best loaded gun: rifle, then shotgun, then SMG, else the pistol.
	Gun.Type BestGun()
	{
		for (int t = (int)Gun.Type.RIFLE; t > 0; t--)
		{
			if (guns[t] != null && ammo[t] > 0)
			{
				return (Gun.Type)t;
			}
		}
		return Gun.Type.PISTOL;
	}

	public bool NeedsGun()
	{
		return BestGun() == Gun.Type.PISTOL;
	}

	public bool ShouldHeal()
	{
		return healthPacks > 0 && health < 0.5f * maxHealth;
	}

	public bool UseGrenade()
	{
		if (grenades == 0 || controller.target == null)
		{
			return false;
		}
		Vector3 to = controller.target.transform.position - transform.position;
		to.y = 0f;
		transform.rotation = Quaternion.LookRotation(to);
		ThrowGrenade();
		return true;
	}

	/// <summary>
	/// Worth taking when better than what the bot has or when it has room for it; past guns, the
	/// bot's lootiness is the chance it bothers.
	/// </summary>
	public bool IsPickupWorthwhile(WorldPickup pickup, float lootiness)
	{
		bool worth = true;
		if (pickup is GunPickup g)
		{
			Gun held = guns[(int)g.GetGunType()];
			return held == null || held.descriptor.rarity < g.gunDescriptor.rarity;
		}
		if (pickup is AmmoPickup a)
		{
			worth = guns[(int)a.ammoType] != null && ammo[(int)a.ammoType] < Capacity((int)a.ammoType);
		}
		else if (pickup is HealthPickup)
		{
			worth = healthPacks < packCapacity;
		}
		else if (pickup is GrenadePickup)
		{
			worth = grenades < packCapacity;
		}
		else if (pickup is ClothingPickup c)
		{
			Clothing.ClothingComboDescriptor worn = armor[ArmorSlot(c.descriptor.type)];
			worth = worn == null || worn.rarity < c.descriptor.rarity;
		}
		return worth && Random.value < lootiness;
	}
}
