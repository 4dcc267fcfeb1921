/*
 * Each player registers with MatchManager in Awake and leaves in OnDestroy. Start builds its body
 * from head and base clothing and gives it the default gun, and the owning copy that is not an
 * AIPlayer becomes myPlayer. Only the owner drains health outside the zone and reads input. Hits
 * reach Hurt through OnTriggerEnter or the HitCheck RPCs, armor scales them down, and lethal
 * damage sends Die to all clients, after which the owner alone reports the death, kill and XP to
 * MatchManager. Pickups go from RequestPickup to the pickup's PickUp on the master client, whose
 * GiveTo names a Give*Pickup RPC below. HUD calls run only when this is myPlayer.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using KillType = KillParams.KillType;

/// <summary>
/// A player in the match, human or bot. It waits out of play until DoSpawn. Its owner moves it,
/// fires its guns, takes the hits sent to it and reports its death; the local human's one is
/// myPlayer and drives the HUD.
/// </summary>
public class NetworkedPlayer : Photon.PunBehaviour
{
	public static NetworkedPlayer myPlayer;
	/// <summary>
	/// Set once before a spawn and cleared by SpawnPosition, so only the next spawn uses it; later
	/// spawns ask Arena.
	/// </summary>
	private static Vector3? mySpawnPosition;

	[HideInInspector] public bool hasSpawned;
	[HideInInspector] public bool isDead;
	[HideInInspector] public float health = 1f;
	public float maxHealth = 1f;

	[SerializeField] private float speed = 5f;
	/// <summary>
	/// Caps health packs and grenades separately.
	/// </summary>
	[SerializeField] protected int packCapacity = 3;
	[SerializeField] private float throwSpeed = 8f;

	// The HUD's clothing slots: what is worn there counts as armor.
	private static readonly Clothing.Type[] armorSlots = { Clothing.Type.HEAD_ARMOR, Clothing.Type.MASK, Clothing.Type.BODY_ARMOR, Clothing.Type.LEG_ARMOR, Clothing.Type.SHOES, Clothing.Type.BACKPACK };

	// Guns and the rounds carried for them, by Gun.Type.
	protected Gun[] guns = new Gun[5];
	protected int[] ammo = new int[5];
	protected Gun gun;
	/// <summary>
	/// Indexed by ArmorSlot; a null entry is an empty slot and gives no reduction in Hurt.
	/// </summary>
	protected Clothing.ClothingComboDescriptor[] armor = new Clothing.ClothingComboDescriptor[armorSlots.Length];
	protected int healthPacks;
	protected int grenades;
	/// <summary>
	/// -1 until the first live shot; dry fire leaves it unchanged.
	/// </summary>
	protected float lastShot = -1f;

	private Body body;
	/// <summary>
	/// Set by Hurt or by the zone drain on this client, and read by Die to credit the kill and name
	/// its kind.
	/// </summary>
	private NetworkedPlayer lastHitter;
	private KillType killType;

	public static void SetMySpawnPosition(Vector3 position)
	{
		mySpawnPosition = position;
	}

	protected virtual void Awake()
	{
		MatchManager.Instance().AddNetworkedPlayer(this);
	}

	protected virtual void Start()
	{
		// AiPhotonViewId is -1 for anything but an AIPlayer, which is how this class tells humans
		// from bots.
		if (photonView.isMine && AiPhotonViewId() < 0)
		{
			myPlayer = this;
		}
		Head head = Head.Create(HeadId());
		// The body is chosen by the head's sex, so the head comes first; body must exist before
		// AddGun, whose SwitchToGun rigs the gun on it.
		body = Body.Create(head.male);
		body.transform.SetParent(transform, false);
		body.RigHead(head);
		body.RigAimUpPivot();
		foreach (string id in BaseClothingIds())
		{
			if (!string.IsNullOrEmpty(id))
			{
				body.RigClothing(PrefabFactory.Instance().CreateClothingPrefab(id).GetComponent<Clothing>(), true, true);
			}
		}
		AddGun(Gun.DefaultDescriptor());
		ShowPacks();
	}

	void OnDestroy()
	{
		if (MatchManager.Instance() != null)
		{
			MatchManager.Instance().RemoveNetworkedPlayer(this);
		}
	}

	protected virtual string HeadId()
	{
		return Head.SelectedHeadId();
	}

	protected virtual string[] BaseClothingIds()
	{
		return System.Array.ConvertAll(new Clothing.Type[] { Clothing.Type.HAT, Clothing.Type.MASK, Clothing.Type.SHIRT, Clothing.Type.PANTS, Clothing.Type.SHOES }, Clothing.SelectedClothingId);
	}

	protected virtual Vector3 SpawnPosition()
	{
		// Example: after SetMySpawnPosition(p) the first call returns p and the second the arena's
		// choice.
		Vector3 position = mySpawnPosition ?? Arena.Current().SpawnPosition();
		mySpawnPosition = null;
		return position;
	}

	// The owner sends where its player stands and faces. A remote copy takes the first state at once,
	// then eases toward each one received over MotionSmoothing.value seconds (0: at once).
	private bool initialized;
	private Vector3 syncedPosition;
	private Quaternion syncedRotation;

	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		}
		else
		{
			syncedPosition = (Vector3)stream.ReceiveNext();
			syncedRotation = (Quaternion)stream.ReceiveNext();
			if (!initialized)
			{
				// The first state is taken at once, so a remote copy does not glide in from where
				// it was created.
				transform.position = syncedPosition;
				transform.rotation = syncedRotation;
				initialized = true;
			}
		}
	}

	void LateUpdate()
	{
		if (photonView.isMine || !initialized)
		{
			return;
		}
		// The fraction eased per frame: smoothing 0.1 s at dt 0.02 gives t = 0.2; when smoothing
		// is no more than dt, t is 1 and the copy snaps.
		float t = Time.deltaTime / Mathf.Max(MotionSmoothing.value, Time.deltaTime);
		transform.position = Vector3.Lerp(transform.position, syncedPosition, t);
		transform.rotation = Quaternion.Slerp(transform.rotation, syncedRotation, t);
	}

	public int AiPhotonViewId()
	{
		return this is AIPlayer ? photonView.viewID : -1;
	}

	// Bots are scored under the master client.
	PhotonPlayer Owner()
	{
		return this is AIPlayer ? PhotonNetwork.masterClient : photonView.owner;
	}

	public bool IsAlive()
	{
		return hasSpawned && !isDead;
	}

	public Body GetBody()
	{
		return body;
	}

	public Gun.GunDescriptor[] GunDescriptors()
	{
		// The slots from FISTS on are dropped; empty slots give null.
		return System.Array.ConvertAll(guns, g => g != null ? g.descriptor : null).Take((int)Gun.Type.FISTS).ToArray();
	}

	public Clothing.ClothingComboDescriptor[] ClothingDescriptors()
	{
		// The live array, not a copy: changes made by callers reach this player's armor.
		return armor;
	}

	[PunRPC]
	protected virtual void DoSpawn()
	{
		// A repeated DoSpawn is ignored, so position and HUD are set once.
		if (hasSpawned)
		{
			return;
		}
		transform.position = SpawnPosition();
		hasSpawned = true;
		if (this == myPlayer)
		{
			UIManager.Instance().HideStartPanel();
			UIManager.Instance().UncoverScreen();
			MatchManager.Instance().photonView.RPC("UpdatePerformanceRating", PhotonTargets.All, PhotonNetwork.player, (int)GameController.performanceRating);
		}
	}

	protected virtual void Update()
	{
		// Remote copies neither drain nor take input; the owner's position reaches them through
		// OnPhotonSerializeView.
		if (!photonView.isMine || !IsAlive())
		{
			return;
		}
		// Outside the zone, health drains by the zone's damage each second.
		if (!PlayAreaWall.IsInArea(transform.position))
		{
			// Example: zone damage 0.1 with maxHealth 1 takes 0.1 a second, ten seconds from full
			// health.
			health -= PlayAreaWall.Instance().CurrentDamage() * maxHealth * Time.deltaTime;
			if (health <= 0f)
			{
				// No hitter for a zone death, so Die credits nobody.
				lastHitter = null;
				killType = KillType.WALL;
				photonView.RPC("Die", PhotonTargets.All, Vector3.up, 0f);
				return;
			}
		}
		if (this == myPlayer)
		{
			Control();
		}
	}

	// The left stick (pushed at most 0.088) walks, the right stick aims and fires, a released
	// drag fires once.
	void Control()
	{
		// Example: a full push of 0.088 with speed 5 and speedLevel 2 gives 5 × 1.2 = 6 units a
		// second; half a push gives 3.
		Vector3 step = Flat(InputManager.MoveInput2()) / 0.088f * speed * (1f + 0.1f * GameController.speedLevel) * Time.deltaTime;
		Vector3 aim = Flat(InputManager.AttackInput2());
		Vector3 tap = Flat(InputManager.Fire()).normalized;
		TutorialManager tutorial = TutorialManager.Current();
		if (step != Vector3.zero)
		{
			transform.position += step;
			transform.rotation = Quaternion.LookRotation(step);
			if (tutorial != null)
			{
				tutorial.PlayerMoved(step.magnitude);
			}
		}
		// A held aim beats a tap in the same frame; only held fire feeds the tutorial's shooting
		// time.
		if (aim != Vector3.zero)
		{
			Shoot(Assist(aim));
			if (tutorial != null)
			{
				tutorial.PlayerShot(Time.deltaTime);
			}
		}
		else if (tap != Vector3.zero)
		{
			Shoot(Assist(tap));
		}
	}

	static Vector3 Flat(Vector2 v)
	{
		return new Vector3(v.x, 0f, v.y);
	}

	// Aim assist turns the aim onto a living player within 15 degrees and 12 units.
	Vector3 Assist(Vector3 aim)
	{
		if (GameController.aimAssist)
		{
			foreach (NetworkedPlayer p in MatchManager.Instance().NetworkedPlayers())
			{
				Vector3 to = p.transform.position - transform.position;
				// Height is ignored for both the distance and the angle.
				to.y = 0f;
				// The first match in NetworkedPlayers order wins, not the nearest.
				if (p != this && p.IsAlive() && to.magnitude < 12f && Vector3.Angle(aim, to) < 15f)
				{
					return to.normalized;
				}
			}
		}
		return aim;
	}

	protected void Shoot(Vector3 direction)
	{
		// The player turns to the aim even when the gun does not fire.
		transform.rotation = Quaternion.LookRotation(direction);
		int t = (int)gun.descriptor.type;
		bool dry = !HasAmmo(gun.descriptor.type);
		// When Fire returns false nothing more happens: no dry-fire notice, no round spent,
		// lastShot unchanged.
		if (!gun.Fire(direction, dry))
		{
			return;
		}
		if (dry)
		{
			if (this == myPlayer)
			{
				UIManager.Instance().DidDryFire(gun.descriptor.type);
			}
			return;
		}
		// Capacity 0 marks a gun with no ammo count: HasAmmo always passes and nothing is spent.
		if (Gun.capacities[t] > 0)
		{
			ammo[t]--;
			ShowAmmo(t);
		}
		lastShot = Time.time;
	}

	protected bool HasAmmo(Gun.Type type)
	{
		return Gun.capacities[(int)type] == 0 || ammo[(int)type] > 0;
	}

	// The ammo upgrade raises the human's capacity by a tenth a level.
	int Bonus(int type)
	{
		// Integer maths: capacity 30 at level 3 gives 90 / 10 = 9 extra, and capacity 8 at level 1
		// gives 0. Bots get none.
		return AiPhotonViewId() < 0 ? Gun.capacities[type] * GameController.ammoLevel / 10 : 0;
	}

	protected int Capacity(int type)
	{
		return Gun.capacities[type] + Bonus(type);
	}

	void ShowAmmo(int type)
	{
		if (this == myPlayer)
		{
			// The HUD gets the base capacity and the bonus separately.
			UIManager.Instance().UpdateAmmo((Gun.Type)type, ammo[type], Gun.capacities[type], Bonus(type));
		}
	}

	void ShowPacks()
	{
		if (this != myPlayer)
		{
			return;
		}
		UIManager ui = UIManager.Instance();
		ui.UpdateHealthPacks(healthPacks, packCapacity);
		ui.DidChangeHealthPickups(healthPacks);
		ui.UpdateGrenades(grenades, packCapacity);
		ui.DidChangeGrenadePickups(grenades);
	}

	// A bullet of a player on this client: NetworkedProjectile only reports hits on others' players.
	void OnTriggerEnter(Collider other)
	{
		NetworkedProjectile bullet = other.GetComponent<NetworkedProjectile>();
		if (bullet != null && photonView.isMine)
		{
			// Bullets touching this player are checked locally, with fire time 0 and the current
			// network time.
			HitCheck(bullet.transform.position, bullet.photonView.viewID, 0.0, PhotonNetwork.time);
		}
	}

	[PunRPC]
	protected void HitCheck(Vector3 position, int projectileViewId, double fireTime, double timeStamp)
	{
		Gun shooter;
		// Gun.shots gives the Gun for a projectile's view id; unknown ids, destroyed guns and the
		// player's own bullets do nothing.
		if (Gun.shots.TryGetValue(projectileViewId, out shooter) && shooter != null && shooter.owner != this)
		{
			Hurt(shooter.Damage(), shooter.owner, KillType.GUN, transform.position - position);
		}
	}

	// Blasts, and blows from a player with fists.
	[PunRPC]
	protected void HitCheck(float damage, Vector3 position, Vector3 direction, int hitterViewId, int hitterAiViewId, double fireTime, double timeStamp)
	{
		PhotonView view = PhotonView.Find(hitterViewId);
		NetworkedPlayer hitter = view != null ? view.GetComponent<NetworkedPlayer>() : null;
		// A hitter whose view is gone gives a null hitter and counts as a grenade; a hitter
		// holding fists counts as a knife.
		Hurt(damage, hitter, hitter != null && hitter.gun.descriptor.type == Gun.Type.FISTS ? KillType.KNIFE : KillType.GRENADE, direction);
	}

	// Each armor piece takes 5% off a hit, 5% more for each rarity step; the armor upgrade 5% a level.
	protected virtual void Hurt(float damage, NetworkedPlayer hitter, KillType type, Vector3 direction)
	{
		if (!IsAlive())
		{
			return;
		}
		foreach (Clothing.ClothingComboDescriptor piece in armor)
		{
			if (piece != null)
			{
				// Pieces multiply: rarity 0 gives ×0.95, rarity 2 gives ×0.85, and both together
				// give ×0.8075.
				damage *= 0.95f - 0.05f * (int)piece.rarity;
			}
		}
		if (AiPhotonViewId() < 0)
		{
			// Humans only: armorLevel 4 gives a further ×0.8.
			damage *= 1f - 0.05f * GameController.armorLevel;
		}
		health -= damage;
		lastHitter = hitter;
		killType = type;
		if (this == myPlayer)
		{
			UIManager.Instance().ShakeCamera(0.2f, 0.2f);
		}
		if (health <= 0f)
		{
			// The reduced damage of the killing hit goes to Die as its force.
			photonView.RPC("Die", PhotonTargets.All, direction, damage);
		}
	}

	[PunRPC]
	protected virtual void Die(Vector3 direction, float force)
	{
		if (isDead)
		{
			return;
		}
		// The rank is the count still alive before this death.
		int rank = MatchManager.Instance().RemainingPlayers();
		isDead = true;
		health = 0f;
		Animate("Die");
		// Self-inflicted hits credit no killer.
		NetworkedPlayer killer = lastHitter != this ? lastHitter : null;
		if (killer != null && (killer == myPlayer || this == myPlayer))
		{
			// A capture is made only when the local player killed or was killed.
			KillCaptureCamera.Capture(killer.transform.position, transform.position, killer == myPlayer);
		}
		if (this == myPlayer)
		{
			MenuMatchOverMP.Instance().Populate(rank, MatchManager.Instance().TotalPlayers());
			StartCoroutine(WaitThenEndMatch(3f));
		}
		// Die runs on every client, but only the owner reports, so each death is counted once;
		// Owner() files bots under the master client.
		if (photonView.isMine)
		{
			MatchManager mm = MatchManager.Instance();
			mm.photonView.RPC("ReportDeath", PhotonTargets.All, Owner(), AiPhotonViewId());
			if (killType == KillType.WALL)
			{
				mm.photonView.RPC("ReportBoundsDeath", PhotonTargets.All, Owner(), AiPhotonViewId());
			}
			mm.photonView.RPC("ReportKill", PhotonTargets.All, killer != null ? killer.Owner() : null, killer != null ? killer.AiPhotonViewId() : -1, Owner(), AiPhotonViewId(), (int)killType);
			if (killer != null)
			{
				// Only a credited killer gets the 100 XP.
				mm.photonView.RPC("IncrementXP", PhotonTargets.All, killer.Owner(), killer.AiPhotonViewId(), 100);
			}
		}
	}

	IEnumerator WaitThenEndMatch(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		KillCaptureCamera.SaveCapture();
		MatchManager.Instance().EndMatch();
	}

	void Animate(string trigger)
	{
		body.GetComponentInChildren<Animator>().SetTrigger(trigger);
	}

	[PunRPC]
	protected void PickupGunAnim()
	{
		Animate("PickupGun");
	}

	[PunRPC]
	protected void PickupOtherAnim()
	{
		Animate("PickupOther");
	}

	public void RequestPickup(WorldPickup pickup)
	{
		// The master client decides; the pickup's PickUp gets this player's view id.
		pickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, photonView.viewID);
	}

	static T Pickup<T>(int pickupViewId)
	{
		return PhotonView.Find(pickupViewId).GetComponent<T>();
	}

	// A new gun comes loaded, takes its slot (replacing the one there) and is drawn.
	void AddGun(Gun.GunDescriptor descriptor)
	{
		int t = (int)descriptor.type;
		bool had = guns[t] != null;
		if (had)
		{
			// A second gun of the same type replaces the first, whose object is destroyed.
			Destroy(guns[t].gameObject);
		}
		guns[t] = Gun.CreateFromDescriptor(descriptor);
		guns[t].owner = this;
		// Filled to Capacity, bonus included, even when replacing a part-used gun.
		ammo[t] = Capacity(t);
		if (this == myPlayer)
		{
			UIManager.Instance().DidGetWeapon(descriptor, had, false);
			ShowAmmo(t);
		}
		SwitchToGun(descriptor.type);
	}

	public void SwitchToGun(Gun.Type type)
	{
		// A type not held is ignored, leaving the current gun drawn.
		if (guns[(int)type] == null)
		{
			return;
		}
		gun = guns[(int)type];
		foreach (Gun g in guns)
		{
			if (g != null)
			{
				g.gameObject.SetActive(g == gun);
			}
		}
		body.RigGun(gun);
		if (this == myPlayer)
		{
			UIManager.Instance().HighlightWeapon(type);
		}
	}

	[PunRPC]
	protected void GiveGunPickup(int pickupViewId)
	{
		GunPickup pickup = Pickup<GunPickup>(pickupViewId);
		AddGun(pickup.gunDescriptor);
		if (this == myPlayer && pickup.GetGunType() == Gun.Type.SMG && TutorialManager.Current() != null)
		{
			TutorialManager.Current().PlayerPickedUpSMG();
		}
	}

	[PunRPC]
	protected void GiveAmmoPickup(int pickupViewId)
	{
		AmmoPickup pickup = Pickup<AmmoPickup>(pickupViewId);
		int t = (int)pickup.ammoType;
		// Example with capacity 30: holding 25, a pile of 10 fills to 30 and is taken whole;
		// holding 30, the pile is refused.
		bool full = ammo[t] >= Capacity(t);
		// A refused pile stays in the world.
		pickup.isHidden = !full;
		ammo[t] = Mathf.Min(ammo[t] + pickup.amount, Capacity(t));
		if (this == myPlayer)
		{
			if (full)
			{
				UIManager.Instance().DidDenyAmmo(pickup.ammoType);
			}
			else
			{
				UIManager.Instance().DidGetAmmo(pickup.ammoType);
			}
			ShowAmmo(t);
		}
	}

	[PunRPC]
	protected void GiveHealthPickup(int pickupViewId)
	{
		// Capped at packCapacity; grenades below are capped the same way.
		healthPacks = Mathf.Min(healthPacks + 1, packCapacity);
		ShowPacks();
	}

	[PunRPC]
	protected void GiveGrenadePickup(int pickupViewId)
	{
		grenades = Mathf.Min(grenades + 1, packCapacity);
		ShowPacks();
	}

	// Worn like a snapshot's armor: the first part replaces what the slot held.
	[PunRPC]
	protected void GiveClothingPickup(int pickupViewId)
	{
		Clothing.ClothingComboDescriptor descriptor = Pickup<ClothingPickup>(pickupViewId).descriptor;
		// CreateRandom only picks types listed in armorSlots, so IndexOf finds the slot; a type
		// not listed would give -1 and throw.
		armor[ArmorSlot(descriptor.type)] = descriptor;
		bool first = true;
		foreach (Clothing.ClothingDescriptor part in descriptor.clothingParts)
		{
			Clothing piece = PrefabFactory.Instance().CreateClothingPrefab(part.id).GetComponent<Clothing>();
			// The piece takes the combo's type, whatever its prefab says.
			piece.type = descriptor.type;
			body.RigClothing(piece, first, true);
			first = false;
		}
		if (this == myPlayer)
		{
			UIManager.Instance().DidGetClothing(descriptor);
			if (TutorialManager.Current() != null)
			{
				TutorialManager.Current().PlayerPickedUpArmor();
			}
		}
	}

	protected static int ArmorSlot(Clothing.Type type)
	{
		return System.Array.IndexOf(armorSlots, type);
	}

	public void RegisterGunPickupForComparison(GunPickup pickup)
	{
		UIManager.Instance().SetWeaponComparison(pickup.GetGunType(), pickup);
	}

	public void DeregisterGunPickupForComparison(GunPickup pickup)
	{
		// Clears the comparison for this type, whichever pickup set it.
		UIManager.Instance().SetWeaponComparison(pickup.GetGunType(), null);
	}

	public void RegisterClothingPickupForComparison(ClothingPickup pickup)
	{
		UIManager.Instance().SetClothingComparison(pickup.descriptor.type, pickup);
	}

	public void DeregisterClothingPickupForComparison(ClothingPickup pickup)
	{
		UIManager.Instance().SetClothingComparison(pickup.descriptor.type, null);
	}

	public void RegisterHealthPickupForComparison(HealthPickup pickup)
	{
		UIManager.Instance().SetHealthPickupComparison(pickup);
	}

	public void DeregisterHealthPickupForComparison(HealthPickup pickup)
	{
		UIManager.Instance().SetHealthPickupComparison(null);
	}

	public void RegisterGrenadePickupForComparison(GrenadePickup pickup)
	{
		UIManager.Instance().SetGrenadePickupComparison(pickup);
	}

	public void DeregisterGrenadePickupForComparison(GrenadePickup pickup)
	{
		UIManager.Instance().SetGrenadePickupComparison(null);
	}

	public void ThrowGrenade()
	{
		if (grenades == 0 || !IsAlive())
		{
			return;
		}
		grenades--;
		ShowPacks();
		// The grenade starts 1.5 up and 0.5 ahead; with throwSpeed 8 it leaves at 8 forward and 4
		// up.
		PhotonNetwork.Instantiate("Prefabs/Grenade", transform.position, Quaternion.identity, 0).GetComponent<Grenade>()
			.Throw(transform.position + Vector3.up * 1.5f + transform.forward * 0.5f, (transform.forward + Vector3.up * 0.5f) * throwSpeed, this);
	}

	// Bots fighting a healing player rush it.
	public void UseHealth()
	{
		// A pack is not spent at full health.
		if (healthPacks == 0 || health >= maxHealth || !IsAlive())
		{
			return;
		}
		healthPacks--;
		// Example: healAmount 0.5 at health 0.7 of 1 heals to 1, not 1.2.
		health = Mathf.Min(maxHealth, health + ServerSideSettings.CurrentSettings().healAmount * maxHealth);
		ShowPacks();
		foreach (AIController ai in FindObjectsOfType<AIController>())
		{
			if (ai.target == this)
			{
				ai.Berzerk();
			}
		}
	}
}
