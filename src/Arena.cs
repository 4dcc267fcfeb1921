/*
 * Holds one level's map and the loot and effect calls made on it, with Awake storing the newest
 * instance for Current. Positions move between world space and a normalized 0 to 1 square spanned
 * by the two corners, and every point handed out is snapped to the nearest NavMesh point. Loot
 * kinds and rarities come from weighted picks on the current server-side settings. The grenade
 * effect and splash RPCs play on each client, but only where ArCullTest passes.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The level's map: its bounds (two opposite corners), loot areas, bots' wander loop and the
/// grenade effects every client plays.
/// </summary>
public class Arena : Photon.PunBehaviour {
	public LootArea[] lootAreas;
	[SerializeField]
	private Transform minCorner;
	[SerializeField]
	private Transform maxCorner;
	[SerializeField]
	private AIWanderLoop wanderLoop;
	[SerializeField]
	private GameObject grenadeEffect;
	[SerializeField]
	private GameObject splashEffect;

	private static Arena current;

	public static Arena Current() {
		return current;
	}

	protected void Awake() {
		// Each new arena replaces the last, so Current returns the most recently awakened one.
		current = this;
	}

	public void Initialize() {
		// Spawns this client's player through Photon in group 0, then starts the zone.
		PhotonNetwork.Instantiate("Prefabs/NetworkedPlayer", SpawnPosition(), Quaternion.identity, 0);
		PlayAreaWall.Instance().StartZone();
	}

	public AIWanderLoop AiWanderLoop() {
		return wanderLoop;
	}

	public Vector2 WorldPositionToNormalizedPosition(Vector3 position) {
		// InverseLerp clamps to the 0 to 1 range. With corners at -80 and 80, x 40 gives 0.75 and
		// x 100 gives 1.
		return new Vector2(Mathf.InverseLerp(minCorner.position.x, maxCorner.position.x, position.x), Mathf.InverseLerp(minCorner.position.z, maxCorner.position.z, position.z));
	}

	/// <summary>
	/// The walkable point nearest the normalized position (kept inside the safe zone if asked);
	/// normalizedPosition tells where that point is.
	/// </summary>
	public Vector3 NormalizedPositionToWalkablePosition(Vector2 position, out Vector2 normalizedPosition, bool safeZoneOnly = false) {
		// The height comes from the min corner.
		Vector3 world = new Vector3(Mathf.Lerp(minCorner.position.x, maxCorner.position.x, position.x), minCorner.position.y, Mathf.Lerp(minCorner.position.z, maxCorner.position.z, position.y));
		if (safeZoneOnly) {
			world = PlayAreaWall.ClosestInside(world, true);
		}
		world = Walkable(world);
		// Recomputed from the snapped point, so it can differ from the position that was asked
		// for.
		normalizedPosition = WorldPositionToNormalizedPosition(world);
		return world;
	}

	public Vector3 SpawnPosition() {
		Vector2 normalizedPosition;
		// A random point anywhere on the map, pulled into the safe zone.
		return NormalizedPositionToWalkablePosition(new Vector2(Random.value, Random.value), out normalizedPosition, true);
	}

	public void SpawnAreaLoot(int index) {
		LootArea area = lootAreas[index];
		ServerSideSettings.Settings settings = ServerSideSettings.CurrentSettings();
		// A crate area collects every item into one crate dropped at the centre. Otherwise the
		// items scatter at a random angle and a random distance up to the radius.
		CratePickup crate = area.crate ? CratePickup.Create() : null;
		for (int i = 0; i < area.numItems; i++) {
			WorldPickup item = CreateLoot(new float[] { settings.weaponDropRate, settings.clothingDropRate, settings.consumableDropRate }, area.rarity);
			if (crate != null) {
				crate.Add(item);
			} else {
				Drop(item, area.transform.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(0f, area.radius));
			}
		}
		if (crate != null) {
			Drop(crate, area.transform.position);
		}
	}

	public void SpawnExtraLoot() {
		ServerSideSettings.Settings settings = ServerSideSettings.CurrentSettings();
		// Extra loot also picks its rarity by weight and can land anywhere walkable, not only in
		// the safe zone.
		Rarity rarity = Util.WeightedChoice(new float[] { settings.extra_commonDropRate, settings.extra_uncommonDropRate, settings.extra_rareDropRate }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
		Vector2 normalizedPosition;
		Drop(CreateLoot(new float[] { settings.extra_weaponDropRate, settings.extra_clothingDropRate, settings.extra_consumableDropRate }, rarity),
			NormalizedPositionToWalkablePosition(new Vector2(Random.value, Random.value), out normalizedPosition));
	}

	/// <summary>
	/// One pickup of a kind picked by the weapon, clothing and consumable weights.
	/// </summary>
	private static WorldPickup CreateLoot(float[] typeWeights, Rarity rarity) {
		ServerSideSettings.Settings settings = ServerSideSettings.CurrentSettings();
		// Rarity matters only for weapons and clothing; consumables fall through to the second
		// pick.
		switch (Util.WeightedChoice(typeWeights, new LootArea.LootType[] { LootArea.LootType.WEAPONS, LootArea.LootType.CLOTHING, LootArea.LootType.CONSUMABLES })) {
		case LootArea.LootType.WEAPONS:
			return GunPickup.CreateRandom(rarity);
		case LootArea.LootType.CLOTHING:
			return ClothingPickup.CreateRandom(rarity);
		}
		switch (Util.WeightedChoice(new float[] { settings.ammoDropRate, settings.healthDropRate, settings.grenadeDropRate }, new int[] { 0, 1, 2 })) {
		case 0:
			// Ammo is only ever for the SMG, shotgun or rifle.
			return AmmoPickup.Create(Util.WeightedChoice(new float[] { settings.smgDropRate, settings.shotgunDropRate, settings.rifleDropRate }, new Gun.Type[] { Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE }));
		case 1:
			return HealthPickup.Create();
		default:
			return GrenadePickup.Create();
		}
	}

	private static void Drop(WorldPickup pickup, Vector3 position) {
		// Dropped half a unit above the NavMesh point, with a random yaw.
		pickup.Drop(Walkable(position) + Vector3.up * 0.5f, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));
	}

	private static Vector3 Walkable(Vector3 position) {
		NavMeshHit hit;
		// Searches at unlimited distance across all areas. If no NavMesh point is found, the
		// position is kept as given.
		return NavMesh.SamplePosition(position, out hit, Mathf.Infinity, ~0) ? hit.position : position;
	}

	/// <summary>
	/// Grenade pickups live under the arena, where they can be found again.
	/// </summary>
	public void RegisterGrenadePickup(GrenadePickup pickup) {
		pickup.transform.SetParent(transform);
	}

	[PunRPC]
	protected void DoGrenadeEffect(Vector3 position) {
		ShowEffect(grenadeEffect, position);
		// Only a client with its own player shakes. At 7.5 units the shake is 0.25, and from 15
		// units on it is 0.
		if (NetworkedPlayer.myPlayer != null) {
			// up to half a unit of shake, fading out 15 units away
			UIManager.Instance().ShakeCamera(0.5f * Mathf.InverseLerp(15f, 0f, Vector3.Distance(NetworkedPlayer.myPlayer.transform.position, position)), 0.5f);
		}
	}

	[PunRPC]
	protected void DoGrenadeSplash(Vector3 position) {
		ShowEffect(splashEffect, position);
		SoundManager.PlaySoundAt(GameSound.Gameplay_Water_Splash, position, 1f);
	}

	private static void ShowEffect(GameObject effect, Vector3 position) {
		// The effect's instance is destroyed after 3 seconds; when ArCullTest fails, nothing
		// spawns.
		if (PlayAreaWall.Instance().ArCullTest(position)) {
			Destroy(Instantiate(effect, position, Quaternion.identity), 3f);
		}
	}
}
