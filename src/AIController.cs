/*
 * Drives a bot player through a state machine whose states are the State fields declared below.
 * Entering a state in EnterState starts a set of coroutine jobs for that state, and those jobs
 * poll the world, steer aiPlayer by calling SetDestination, and move the machine on by assigning
 * state. Hit, Die and Berzerk are the outside entry points that push it between states. Jobs share
 * the target, targetPickup, returnState and the timing fields, so a job can leave data for the
 * state that follows it. Per-bot personality values are rolled once in OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class AIController : SimpleFSM
{
	//Player Controlling stuff
	[SerializeField] private AIPlayer aiPlayer;
	/// <summary>
	/// Layers searched when looking for players, both for targets and for threats to flee from.
	/// </summary>
	[SerializeField] private LayerMask targetMask;
	/// <summary>
	/// Layers searched by LookForPickups when scanning for loot.
	/// </summary>
	[SerializeField] private LayerMask pickupsMask;
	[SerializeField] private Text debugText;

	/// <summary>
	/// Set through SetTarget, which limits how often it may change unless forced.
	/// </summary>
	[HideInInspector] public NetworkedPlayer target;
	[HideInInspector] public WorldPickup targetPickup;
	[HideInInspector] public Vector2 fireDirection = Vector2.zero;

	/// <summary>
	/// Time of the last hit taken. KeepPreferredDistance and CloseDistance compare it with
	/// lastShootTime to spot a stalled fight.
	/// </summary>
	float lastHit;

	//State stuff
	protected State idleState = new State("idle");
	protected State wanderState = new State("wander");
	protected State attackState = new State("attacking");
	protected State retreatState = new State("retreating");
	protected State fleeState = new State("fleeing");
	protected State lootState = new State("looting");
	protected State deadState = new State("dead");
	protected State healState = new State("healing");
	protected State lootGunState = new State("looting gun");
	protected State centerState = new State("centering");
	protected State postLootState = new State("post looting");
	protected State pushState = new State("pushing");
	protected State berzerkState = new State("berzerking");

	/// <summary>
	/// Time of the last accepted target change, used for the 3 second switch cooldown in SetTarget.
	/// </summary>
	float lastTargetChange;

	/// <summary>
	/// Range to hold from the target while attacking, rolled between 3 and 8 on each accepted
	/// target change.
	/// </summary>
	float preferredDistance;
	int hitTimeIndex;
	/// <summary>
	/// Ring buffer of the last ten hit times. Hit counts how many fall inside definitionOfRecent.
	/// </summary>
	float[] recentHitTimes = new float[10];

	bool doesFlee;
	bool doesRetreat;
	/// <summary>
	/// Window in seconds, rolled between 1.5 and 3, within which a hit counts as recent.
	/// </summary>
	float definitionOfRecent;
	/// <summary>
	/// Health fraction, rolled between 0.3 and 0.6, below which the bot may flee.
	/// </summary>
	float fleeThreshold;
	/// <summary>
	/// Last time the bot was seen firing during attack or push, or the time one of those states was
	/// entered.
	/// </summary>
	float lastShootTime;

	/// <summary>
	/// State to go back to after healing or looting, written just before entering healState,
	/// lootState or lootGunState.
	/// </summary>
	State returnState;

	/// <summary>
	/// Passed to the wander loop's node lookups to choose which path nodes this bot uses.
	/// </summary>
	bool conservativeZonePlayer;
	/// <summary>
	/// Random 0 to 1 value passed to IsPickupWorthwhile, so bots differ in how readily they loot.
	/// </summary>
	float lootiness;
	/// <summary>
	/// Acts as the end time of an active flee and, once Flee finishes, as the cooldown before
	/// fleeing again. States that would flee before this time retreat instead.
	/// </summary>
	float nextFlee;

	/// <summary>
	/// True while Loot is stopped on a pickup, which keeps the looting state's target watcher from
	/// pulling the bot away mid-pickup. ExitState resets it.
	/// </summary>
	bool pickingUp;

	/// <summary>
	/// Clears the jobs of the current state only, which stops that state's coroutines.
	/// </summary>
	public void KillAllJobs()
	{
		if(state != null)
		{
			state.ClearJobs();
		}
	}

	//with parameters
	void SetTarget(NetworkedPlayer target, bool force=false)
	{
		// Re-setting the current target does nothing, so the cooldown and the preferred distance
		// are not reset.
		if (this.target == target)
		{
			return;
		}
		if(target == null)
		{
			this.target = null;
		}
		else if(force || Time.time > lastTargetChange + 3)
		{
			// A non-forced switch needs more than 3 seconds since the last change. For example,
			// after a change at t=10, a request at t=12 is dropped and one at t=13.1 is taken.
			// Clearing with null skips this cooldown.
			this.target = target;
			lastTargetChange = Time.time;
			preferredDistance = Random.Range(3f, 8f);
		}
		else
		{
			return;
		}
		// Runs only when the target actually changed or was cleared.
		if (aiPlayer != null)
		{
			aiPlayer.ZeroSmoothedTarget();
		}
	}

	/// <summary>
	/// Clearing bypasses the cooldown, because the null branch is checked before the timer.
	/// </summary>
	void ClearTarget()
	{
		SetTarget(null, false);
	}

	void OnEnable()
	{
		// Each enable restarts in idle and rerolls the personality, so a re-enabled bot can act
		// differently.
		state = idleState;
		doesRetreat = true;
		doesFlee = true;
		definitionOfRecent = Random.Range(1.5f, 3f);
		fleeThreshold = Random.Range(0.3f, 0.6f);
		conservativeZonePlayer = (Random.Range(0, 2) != 0);
		lootiness = Random.value;
	}

	public void Hit(NetworkedPlayer hitter)
	{
		//Did this because AI was being weird about EMPTY AIPlayers
		if(aiPlayer == null)
		{
			return;
		}

		// Writes into the ring slot and wraps the index, so with index 9 the next write goes to
		// slot (9+1)%10 = 0 and the oldest time is overwritten.
		recentHitTimes[hitTimeIndex] = Time.time;
		hitTimeIndex = (hitTimeIndex + 1) % recentHitTimes.Length;

		// In flee, heal, push and gun-looting states a hit only records its time and does not
		// change target or state, so those actions are not interrupted.
		if(state != fleeState && state != healState && state != pushState && state != lootGunState)
		{
			//we put this in front of the if statement below so they don't go return to attacking after having fled or retreated
			SetTarget(hitter);

			// Flee check. With maxHealth 100 and fleeThreshold 0.5, health 40 is under 50, and a
			// hitter with 80 health meets 80 >= 40*2, so the bot breaks off.
			if(doesFlee && aiPlayer.health < (fleeThreshold * aiPlayer.maxHealth) && hitter.health >= aiPlayer.health * 2)
			{ 
				// Flee is only chosen when the bot needs a gun and the flee cooldown has passed;
				// otherwise it retreats.
				if(Time.time < nextFlee || !aiPlayer.NeedsGun())
				{
					state = retreatState;
				}
				else
				{
					state = fleeState;
				}
			}
			else if(doesRetreat && state != retreatState)
			{
				// Counts the buffered hits no older than definitionOfRecent; four or more count as
				// heavy pressure.
				int recentHitsCount = 0;

				for(int i = 0; i < recentHitTimes.Length; i++)
				{
					if(Time.time - recentHitTimes[i] <= definitionOfRecent)
					{
						recentHitsCount++;
					}
				}

				// Under pressure, a gunless bot flees, a bot above 40% of max health fights, and a
				// weaker one retreats.
				if(recentHitsCount >= 4) 
				{
					if(aiPlayer.NeedsGun())
					{
						state = fleeState;
					}
					else if (aiPlayer.health > 0.4f * aiPlayer.maxHealth)
					{
						if(state != attackState)
						{
							state = attackState;
						}
					}
					else
					{
						state = retreatState;
					}
				}
			}
		}

		// Updated for every hit, even when the state is left unchanged.
		lastHit = Time.time;
	}

	public void Die()
	{
		state = deadState;
	}

	//the function that's called whenever you enter a state
	protected override void EnterState(State stateEntered)
	{
		//!bots seemed to "disappear" into thin air
		if(aiPlayer == null)
		{
			return;
		}

		// Entering any live state while the player is dead goes to deadState instead, and the rest
		// of this setup is skipped.
		if(stateEntered != deadState && aiPlayer.isDead)
		{
			state = deadState;
			return;
		}

		//seems to be a thing - glitched bots remain stuck. This gets them going again
		state.AddJob(new Job(MovementFailsafe(), true));

		// Each entered state also gets the movement failsafe, added just above. Idle clears the
		// target and moves to wander after one second if the player is alive.
		if(stateEntered == idleState)
		{
			ClearTarget();

			//we add this as dependants so that if it hits a state and enters it before being able to exit out of this state, the new job is added as a dependant to that state and terminates as well.
			//stops the concept of being stuck in multiple states at once, a weird one to observe
			state.AddJob(new Job(DoPeriodically(1f, 1f, () => 
			{
				//so this shit doesn't run when it's destroyed
				if(aiPlayer != null && aiPlayer.IsAlive())
				{
					state = wanderState;
				}
			}), true));
		}
		else if (stateEntered == wanderState)
		{
			ClearTarget();

			// Wander walks the loop and runs in parallel with the watchers for targets, pickups,
			// the play zone and healing. The first of these to assign state wins.
			state.AddJob(new Job(Wander(), true));
			state.AddJob(new Job(WatchForTargets(() =>
			{
				// target is the closest player, forced in by WatchForTargets just before this
				// callback, so it is set here.
				if(aiPlayer != null && aiPlayer.health < (fleeThreshold * aiPlayer.maxHealth) && target.health >= aiPlayer.health * 2 && doesFlee && aiPlayer.NeedsGun())
				{
					if(Time.time < nextFlee)
					{
						if(aiPlayer != null && aiPlayer.health < 0.4f)
						{
							state = retreatState;
						}
					}
					else
					{
						state = fleeState;
					}
				}
				else if(aiPlayer != null && aiPlayer.health >= 0.4f * aiPlayer.maxHealth || !doesRetreat)
				{
					state = attackState;
				}
				else
				{
					state = retreatState;
				}
			}), true));
			// Whether to search only for guns is decided once, on entry, from NeedsGun at that
			// moment.
			state.AddJob(new Job(LookForPickups(aiPlayer != null && aiPlayer.NeedsGun()), true));
			state.AddJob(new Job(KeepInPlayZone(), true));
			state.AddJob(new Job(HealIfNecessary(), true));
		}
		else if (stateEntered == attackState)
		{
			//in this time since we hit this state, the AIPlayer may have gone spectating
			if(aiPlayer != null && !aiPlayer.nearRealPeople)
			{
				// Attacking requires the bot to be near real players; otherwise it falls back to
				// retreating.
				state = retreatState;
				return;
			}

			// Resetting both timers on entry keeps KeepPreferredDistance from treating a new fight
			// as stalled for its first 5 seconds.
			lastHit = Time.time;
			lastShootTime = Time.time;
			state.AddJob(new Job(AntiPosse(), true));
			state.AddJob(new Job(KeepPreferredDistance(), true));
			// Checked each second: a target that is lost, dead or more than 13 units away ends the
			// attack, and firing refreshes lastShootTime.
			state.AddJob(new Job(DoPeriodically(1f, 1f, () =>
			{
				if(this != null && aiPlayer != null)
				{
					if (target == null || target.isDead || Vector3.Distance(transform.position, target.transform.position) > 13)
					{
						state = wanderState;
					}
					else if (aiPlayer.IsFiring())
					{
						lastShootTime = Time.time;
					}
				}
			}), true));

			//without a gun, back off or run to find one
			if(aiPlayer != null && aiPlayer.NeedsGun())
			{
				// A gunless bot leaves the attack at once, retreating while the flee cooldown runs
				// and fleeing after it.
				if (Time.time < nextFlee)
				{
					state = retreatState;
				}
				else
				{
					state = fleeState;
				}
			}

			// Pushing in for the kill is only enabled at HARD difficulty and above.
			if(GameController.difficulty >= Difficulty.HARD)
			{
				state.AddJob(new Job(PushIfNecessary(), true));
			}
		}
		else if (stateEntered == pushState)
		{
			// Same setup as attack, but the bot closes to about 2 units, the 13 unit range limit
			// is dropped, and there is no gun-driven fallback.
			lastHit = Time.time;
			lastShootTime = Time.time;
			//a couple differences to attackState...
			state.AddJob(new Job(AntiPosse(), true));

			//...distance is praticaly 0 and we don't need to try find guns - this is about finishing and shit
			state.AddJob(new Job(CloseDistance(), true));

			state.AddJob(new Job(DoPeriodically(1f, 1f, () =>
			{
				if (this != null && aiPlayer != null)
				{
					if (target == null || target.isDead)
					{
						state = wanderState;
					}
					else if (aiPlayer.IsFiring())
					{
						lastShootTime = Time.time;
					}
				}
			}), true));
		}
		else if (stateEntered == retreatState)
		{
			// Every 2 to 5 seconds, a coin flip either returns to wander or resumes the attack
			// when a target still exists.
			state.AddJob(new Job(KeepAwayFromTarget(), true));

			//every once and a while check back and see if it's safe enough to go hunt down?
			state.AddJob(new Job(DoPeriodically(2f, 5f, () =>
			{
				if(Random.Range(0, 2) == 0)
				{
					state = wanderState;
				}
				else if (target != null)
				{
					state = attackState;
				}
				else
				{
					state = wanderState;
				}
			}), true));

			state.AddJob(new Job(HealIfNecessary(), true));

			//if there's a juicy-looking weapon in view, retreat and grab it
			if(aiPlayer != null && aiPlayer.NeedsGun())
			{
				state.AddJob(new Job(LookForPickups(true), true));
			}

			//if you're having a bad time, less time to retreat, more time to get a gun
			state.AddJob(new Job(WaitThenDo(Random.Range(2f, 5f), () =>
			{
				if(aiPlayer != null && aiPlayer.NeedsGun())
				{
					state = fleeState;
				}
			}), true));

			// Flee right away if the cooldown has passed and the bot has no gun; otherwise the
			// WaitThenDo above can still trigger the flee after 2 to 5 seconds.
			if (Time.time >= nextFlee && aiPlayer != null && aiPlayer.NeedsGun())
			{
				state = fleeState;
			}

			if(GameController.difficulty >= Difficulty.HARD)
			{
				state.AddJob(new Job(PushIfNecessary(), true));
			}

		}
		else if (stateEntered == fleeState)
		{
			// Fleeing drops the target; Flee works from everyone in view rather than from one
			// opponent.
			ClearTarget();
			state.AddJob(new Job(Flee(), true));

			if(aiPlayer != null && aiPlayer.NeedsGun())
			{
				state.AddJob(new Job(LookForPickups(true), true));
			}
		}
		else if (stateEntered == lootState)
		{
			// The target watcher here uses a higher 75% health bar for choosing attack, so a
			// weaker bot that is looting backs off rather than fights.
			state.AddJob(new Job(Loot(), true));
			state.AddJob(new Job(WatchForTargets(() =>
			{
				// Ignored while pickingUp, so a pickup already in progress finishes first.
				if(!pickingUp)
				{
					if(aiPlayer != null && aiPlayer.health < (fleeThreshold * aiPlayer.maxHealth) && target.health >= aiPlayer.health * 2 && doesFlee && aiPlayer.NeedsGun())
					{
						if(Time.time < nextFlee)
						{
							state = retreatState;
						}
						else
						{
							state = fleeState;
						}
					}
					else if(aiPlayer != null && aiPlayer.health >= 0.75f * aiPlayer.maxHealth || !doesRetreat)
					{
						state = attackState;
					}
					else
					{
						state = retreatState;
					}
				}

			}), true));
		}
		else if (stateEntered == healState)
		{
			state.AddJob(new Job(Heal(), true));
		}
		else if (stateEntered == lootGunState)
		{
			state.AddJob(new Job(Loot(), true));
			//no need to make them able to stop identifying threats
		}
		else if (stateEntered == postLootState)
		{
			// The pause after looting shrinks with difficulty, from 2.5 s on EASY to 0.2 s on PRO;
			// any other difficulty keeps the default of 2.
			float extraWaitTime = 2;

			switch(GameController.difficulty)
			{
				case Difficulty.EASY:
					extraWaitTime = 2.5f;
					break;
				case Difficulty.MEDIUM:
					extraWaitTime = 2f;
					break;
				case Difficulty.HARD:
					extraWaitTime = 1f;
					break;
				case Difficulty.PRO:
					extraWaitTime = 0.2f;
					break;
			}

			// Goes back to the state saved before looting, which is wander when a gun was looted.
			state.AddJob(new Job(WaitThenDo(extraWaitTime, () => 
			{ 
				state = returnState;
			}), true));
			// A player seen during the pause causes a coin flip between attacking and retreating.
			state.AddJob(new Job(WatchForTargets(() =>
			{
				if(aiPlayer != null)
				{
					if(Random.Range(0, 2) == 0)
					{
						state = attackState;
					}
					else
					{
						state = retreatState;
					}
				}
			}), true));
		}
		else if (stateEntered == centerState)
		{
			// Used when no wander loop or node exists; the bot heads for the play zone center and
			// keeps watching for targets and the need to heal.
			state.AddJob(new Job(Center(), true));
			state.AddJob(new Job(WatchForTargets(() =>
			{
				if(aiPlayer != null && aiPlayer.health < (fleeThreshold * aiPlayer.maxHealth) && target.health >= aiPlayer.health * 2 && doesFlee && aiPlayer.NeedsGun())
				{
					if(Time.time < nextFlee)
					{
						state = retreatState;
					}
					else
					{
						state = fleeState;
					}
				}
				else if(aiPlayer != null && aiPlayer.health >= 0.4f * aiPlayer.maxHealth || !doesRetreat)
				{
					state = attackState;
				}
				else
				{
					state = retreatState;
				}
			}), true));
			state.AddJob(new Job(HealIfNecessary(), true));
		}
		else if (stateEntered == berzerkState)
		{
			// GoBerzerk adds its own charge job once the grenade wait is over.
			state.AddJob(new Job(GoBerzerk(), true));
		}
		else if (stateEntered == deadState)
		{
			// Dead is terminal here: no jobs are added besides the failsafe, and that failsafe
			// only acts while the player is alive.
			ClearTarget();
		}
	}

	protected override void ExitState(State stateExited)
	{
		base.ExitState(stateExited);
		// Reset on every exit so a looting interruption can't leave the target watcher muted in a
		// later state.
		pickingUp = false;
	}


	public void Berzerk()
	{
		// Only takes effect during combat states and above EASY difficulty.
		if (state == attackState || state == retreatState || state == pushState)
		{
			if(GameController.difficulty > Difficulty.EASY)
			{
				state = berzerkState;
			}
		}
	}

	IEnumerator GoBerzerk()
	{
		// The target is captured at start, so the charge stops as soon as the live target changes.
		NetworkedPlayer berzerkTarget = target;

		if(aiPlayer != null && aiPlayer.UseGrenade())
		{
			yield return new WaitForSeconds(2f);
		}

		// Added only after the optional 2 second grenade wait.
		state.AddJob(new Job(BerzerkDistance(), true));

		// Checked every frame; it ends when the captured target dies, is destroyed or is no longer
		// the current target.
		while(berzerkTarget != null && (berzerkTarget == target && berzerkTarget.IsAlive()))
		{
			yield return new WaitForEndOfFrame();
		}

		state = wanderState;
	}

	IEnumerator PushIfNecessary()
	{
		while(true)
		{
			// Polls every 1 to 2 seconds and ends after switching to push, so a state gets at most
			// one push transition from this job.
			yield return new WaitForSeconds(Random.Range(1f, 2f));

			if(target != null && target.health <= 0.3f && aiPlayer != null && aiPlayer.health >= 0.5f && !aiPlayer.NeedsGun())
			{
				state = pushState;
				break;
			}
		}
	}

	IEnumerator HealIfNecessary()
	{
		while(true)
		{
			// Polls faster at higher difficulty: 2 to 6 seconds on EASY and MEDIUM, 1 to 3 on
			// HARD, every second on PRO.
			switch (GameController.difficulty)
			{
				case Difficulty.EASY:
				case Difficulty.MEDIUM:
					yield return new WaitForSeconds(Random.Range(2f, 6f));
					break;
				case Difficulty.HARD:
					yield return new WaitForSeconds(Random.Range(1f, 3f));
					break;
				case Difficulty.PRO:
					yield return new WaitForSeconds(1f);
					break;
			}

			if(aiPlayer != null && aiPlayer.ShouldHeal())
			{
				// Saves the current state so Heal can return to it.
				returnState = state;
				state = healState;
				break;
			}
		}
	}

	IEnumerator Center()
	{
		while(true)
		{
			if(aiPlayer != null)
			{
				// Re-issued every 2 to 5 seconds; the job only ends when the state's jobs are
				// cleared.
				aiPlayer.SetDestination(PlayAreaWall.playZoneCenter);
			}

			yield return new WaitForSeconds(Random.Range(2f, 5f));
		}
	}

	IEnumerator Heal()
	{
		if(aiPlayer != null)
		{
			// Stops in place by targeting its own position, then uses health after 0.5 s and
			// returns to the saved state 1 s later.
			aiPlayer.SetDestination(transform.position);
		}

		yield return new WaitForSeconds(0.5f);

		if(aiPlayer != null)
		{
			aiPlayer.UseHealth();
		}

		yield return new WaitForSeconds(1f);
		state = returnState;
	}


	IEnumerator AntiPosse()
	{
		while(true)
		{
			// Checks every 3 to 5 seconds while the current target is alive.
			yield return new WaitForSeconds(Random.Range(3f, 5f));

			if (this == null || aiPlayer == null)
			{
				break;
			}

			if (target != null && target.IsAlive())
			{
				// Looks for other living players within 2 units.
				foreach (Collider c in Physics.OverlapSphere(transform.position, 2f, targetMask, QueryTriggerInteraction.Ignore))
				{
					NetworkedPlayer player = c.GetComponentInParent<NetworkedPlayer>();
					if (player != null && player != aiPlayer && player.IsAlive())
					{
						// Switches to a player closer than half the target's distance; with the
						// target 6 away, a player at 2 qualifies since 2 < 3. The switch is not
						// forced, so the 3 second cooldown can still block it.
						if (Vector3.Distance(transform.position, player.transform.position) < 0.5f * Vector3.Distance(transform.position, target.transform.position))
						{
							//we don't forward the force param becasue we know we've passed a special case
							SetTarget(player);
							break;
						}
					}

				}
			}
		}
	}

	IEnumerator Loot()
	{
		// A pickup that is missing, hidden or outside the play area is dropped, and the bot
		// returns to the saved state.
		if (targetPickup == null || targetPickup.IsHidden() || !PlayAreaWall.IsInArea(targetPickup.transform.position))
		{
			targetPickup = null;

			state = returnState;
			yield break;
		}

		if(aiPlayer != null)
		{
			aiPlayer.SetDestination(targetPickup.transform.position);
		}
		else
		{
			yield break;
		}

		while (this != null)
		{
			// Polls every 0.1 s until within 1 unit, since the squared distance is at most 1. The
			// loop gives up if the pickup becomes invalid.
			if (targetPickup != null && Vector3.SqrMagnitude(transform.position - targetPickup.transform.position) <= 1f)
			{
				break;
			}
			else if (targetPickup == null || targetPickup.IsHidden() || !PlayAreaWall.IsInArea(targetPickup.transform.position))
			{
				if(returnState != null)
				{
					state = returnState;
				}
				else
				{
					state = wanderState;
				}
				yield break;
			}
			yield return new WaitForSeconds(0.1f);
		}

		// Rechecks the pickup after the loop, because the loop also exits when this component is
		// destroyed.
		if (this != null && targetPickup != null && !targetPickup.IsHidden() && Vector3.SqrMagnitude(transform.position - targetPickup.transform.position) <= 1f)
		{
			// Holds still for 0.5 to 1 s, plays the pickup animation on all clients, and 0.5 s
			// later asks the master client to grant the item.
			pickingUp = true;
			aiPlayer.SetDestination(transform.position);

			yield return new WaitForSeconds(Random.Range(0.5f, 1f));
			aiPlayer.photonView.RPC(targetPickup is GunPickup ? "PickupGunAnim" : "PickupOtherAnim", PhotonTargets.All);

			yield return new WaitForSeconds(0.5f);

			if (targetPickup != null && targetPickup.photonView != null)
			{
				if(targetPickup is CratePickup)
				{
					bool tookGun = false;

					// From a crate, a bot that needs a gun takes the first gun that isn't fists;
					// otherwise, or if the crate has no such gun, it takes the crate's first item
					// if there is one.
					if(aiPlayer.NeedsGun())
					{
						foreach(WorldPickup a in ((CratePickup)targetPickup).contents)
						{
							if(a is GunPickup && ((GunPickup)a).gunDescriptor != null && ((GunPickup)a).gunDescriptor.type != Gun.Type.FISTS)
							{
								a.photonView.RPC("PickUp", PhotonTargets.MasterClient, aiPlayer.photonView.viewID);
								tookGun = true;
								break;
							}
						}
					}

					if(!tookGun && ((CratePickup)targetPickup).contents.Count > 0)
					{
						((CratePickup)targetPickup).contents[0].photonView.RPC("PickUp", PhotonTargets.MasterClient, aiPlayer.photonView.viewID);
					}
				}
				else
				{
					targetPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, aiPlayer.photonView.viewID);
				}
			}

			// Waits another 0.5 s, then enters the post-loot pause.
			yield return new WaitForSeconds(0.5f);
			state = postLootState;
			pickingUp = false;
		}
		else
		{
			state = wanderState;
		}

		yield break;
	}

	IEnumerator LookForPickups(bool findGun = false)
	{
		while (true)
		{
			if (aiPlayer == null) {
				yield break;
			}
			WorldPickup closestPickup = null;
			float closestDistance = Mathf.Infinity;

			// The scan uses an axis-aligned box with half extents 10.5, 2 and 6, so it reaches 21
			// units across one axis and 12 across the other. The same box is used in Flee and
			// WatchForTargets.
			Collider[] pickups = Physics.OverlapBox(transform.position, new Vector3(10.5f, 2, 6), Quaternion.identity, pickupsMask);

			foreach (Collider c in pickups)
			{
				WorldPickup wp = c.GetComponentInParent<WorldPickup>();
				
				//the == null check isn't because of C# weirdness around null, but because of Unity

				if (wp != null)
				{
					// In gun mode only visible non-fist guns and visible crates holding a gun
					// qualify, and the worthwhile and play-area checks are skipped. Otherwise a
					// pickup must be visible, judged worthwhile by lootiness, and inside the play
					// area.
					if(findGun)
					{
						GunPickup gp = wp.GetComponent<GunPickup>();
						CratePickup cp = wp.GetComponent<CratePickup>();

						bool qualifies = false;

						if(gp != null)
						{
							if(gp.IsHidden() || gp.GetGunType() == Gun.Type.FISTS )
							{
								continue;
							}

							wp = gp;

							qualifies = true;
						}

						if(cp != null)
						{
							if(cp.IsHidden() || !cp.HasGun())
							{
								continue;
							}

							wp = cp;

							qualifies = true;
						}

						
						if(!qualifies)
						{
							continue;
						}
					}
					else if (wp == null || wp.IsHidden() || !aiPlayer.IsPickupWorthwhile(wp, lootiness) || !PlayAreaWall.IsInArea(wp.transform.position))
					{
						continue;
					}

					if (wp != null)
					{
						// Squared distances are enough for picking the nearest.
						float dist = Vector3.SqrMagnitude(wp.transform.position - transform.position);
						if (dist < closestDistance)
						{
							closestPickup = wp;
							closestDistance = dist;
						}
					}
				}
			}

			if (closestPickup != null)
			{
				// A gun pickup always returns to wander afterwards; other loot returns to the
				// state that found it.
				targetPickup = closestPickup;
				if(findGun)
				{
					returnState = wanderState;
					state = lootGunState;
				}
				else
				{
					returnState = state;
					state = lootState;
				}
			}

			yield return new WaitForSeconds(Random.Range(2f, 3f));
		}
	}

	IEnumerator KeepInPlayZone()
	{
		while(true)
		{
			// Every 1 to 2 seconds; leaving the play area sends the bot back to wander, which
			// steers it along the wander loop.
			yield return new WaitForSeconds(Random.Range(1f, 2f));

			if (aiPlayer == null)
			{
				yield break;
			}

			if(!PlayAreaWall.IsInArea(aiPlayer.transform.position))
			{
				state = wanderState;
				yield break;
			}
		}
	}

	IEnumerator Flee()
	{
		// Sets how long this flee may last, 6 to 10 seconds, and the same field later acts as the
		// cooldown.
		nextFlee = Time.time + Random.Range(6f, 10f);
		float lastRun = Time.time;

		// Flee continues only while health stays at or below the threshold and the time limit
		// hasn't passed.
		while(aiPlayer != null && aiPlayer.health / aiPlayer.maxHealth <= fleeThreshold && Time.time < nextFlee)
		{
			Vector3 fleeVector = Vector3.zero;
			int fleeVectorCount = 0;

			// Sums the offsets to every living player in the scan box, so the bot runs away from
			// the group's average direction.
			foreach (Collider c in Physics.OverlapBox(transform.position, new Vector3(10.5f, 2, 6), Quaternion.identity, targetMask))
			{
				NetworkedPlayer nc = c.GetComponentInParent<NetworkedPlayer>();

				if (nc == null || nc == aiPlayer || !nc.IsAlive() || nc.isDead)
				{
					continue;
				}

				fleeVector += nc.transform.position - transform.position;
				fleeVectorCount++;
			}

			if(fleeVectorCount > 0)
			{
				NavMeshHit hit;

				// Aims 20 units directly away from the players. If the nearest navmesh point is
				// more than 15 units from that aim, it runs 20 units in a random direction
				// instead.
				if(NavMesh.SamplePosition(FilteredPosition(transform.position - (fleeVector.normalized * 20), false), out hit, Mathf.Infinity, -1))
				{
					if(Vector3.Distance(transform.position - (fleeVector.normalized * 20), hit.position) > 15f)
					{
						aiPlayer.SetDestination(FilteredPosition(transform.position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * fleeVector.normalized * 20, false));
					}
					else
					{
						aiPlayer.SetDestination(FilteredPosition(transform.position - (fleeVector.normalized * 20), false));
					}
				}
				else
				{
					aiPlayer.SetDestination(FilteredPosition(transform.position - (fleeVector.normalized * 20), false));
				}

				lastRun = Time.time;
			}
			else if(Time.time - lastRun > 5)
			{
				// With nobody seen for more than 5 seconds, the flee ends early with a short 1 to
				// 3 second cooldown.
				nextFlee = Time.time + Random.Range(1f, 3f);
				state = wanderState;
				yield break;
			}

			yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));

		}

		// A flee that ends through its time limit or through recovered health sets a 3 to 5 second
		// cooldown.
		nextFlee = Time.time + Random.Range(3f, 5f);
		state = wanderState;
		yield break;
	}

	Vector3 FilteredPosition(Vector3 position, bool safeZoneOnly)
	{
		// Clamps a destination into the play area; false allows any point in the area, not just
		// the safe zone.
		return PlayAreaWall.ClosestInside(position, safeZoneOnly);
	}

	IEnumerator KeepAwayFromTarget()
	{
		while (true)
		{
			if(this == null || aiPlayer == null)
			{
				yield break;
			}

			if (target == null || !target.IsAlive())
			{
				state = wanderState;
				yield break;
			}

			Vector3 difference = transform.position - target.transform.position;

			// When the bot and its target overlap, a random direction is used, since a zero vector
			// can't be normalized.
			if(difference.magnitude == 0)
			{
				difference = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;
			}

			// Keeps a point 15 units from the target on the bot's side, refreshed every 0.5 to 1
			// second.
			Vector3 preferredPosition = target.transform.position + difference.normalized * 15;

			aiPlayer.SetDestination(FilteredPosition(preferredPosition, false));

			yield return new WaitForSeconds(Random.Range(0.5f, 1f));
		}
	}

	IEnumerator DoPeriodically(float minPeriod, float maxPeriod, System.Action onPeriod)
	{
		while (true)
		{
			// Equal bounds give a fixed period, so DoPeriodically(1f, 1f, ...) fires exactly every
			// second.
			yield return new WaitForSeconds(minPeriod == maxPeriod ? minPeriod : Random.Range(minPeriod, maxPeriod));
			if (onPeriod != null)
			{
				onPeriod();
			}
		}
	}

	IEnumerator KeepPreferredDistance()
	{
		while (aiPlayer != null && target != null)
		{
			if (this == null || aiPlayer == null || target == null)
			{
				yield break;
			}

			// If no hit has been taken and no shot fired for 5 seconds, the bot moves to a random
			// point 2.5 units from the target to force contact.
			if (Time.time - lastHit > 5 && Time.time > lastShootTime + 5)
			{
				Vector3 offset = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * 2.5f;
				aiPlayer.SetDestination(FilteredPosition(target.transform.position + offset, false));
			}
			else
			{
				Vector3 differenceVector = transform.position - target.transform.position;
				float distance = differenceVector.magnitude;
				// Moves only outside 0.7 to 1.2 times the preferred distance; with 5 that band is
				// 3.5 to 6, so at distance 7 it repositions.
				if (distance < preferredDistance * 0.7f || distance > preferredDistance * 1.2f)
				{
					// At 0.8 units or less the offset direction is unreliable, so a random one is
					// used instead.
					if (distance <= 0.8f)
					{
						//this fixes a case where NavMesh stops random agents from being able to compute directions, and they become motionless
						differenceVector = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;
					}

					// The new spot is preferredDistance from the target along the current bearing,
					// turned randomly up to 15 degrees each way so the bot circles a little.
					Vector3 preferredPosition = target.transform.position + Quaternion.Euler(0f, Random.Range(-15f, 15f), 0f) * differenceVector.normalized * preferredDistance;

					aiPlayer.SetDestination(FilteredPosition(preferredPosition, false));
				}
			}

			yield return new WaitForSeconds(Random.Range(0.5f, 1f));
		}
	}

	IEnumerator CloseDistance()
	{
		// With 2 units, the accepted band is 1.4 to 2.4 units.
		float closedDistance = 2;

		while (aiPlayer != null && target != null)
		{
			if (this == null || aiPlayer == null || target == null)
			{
				yield break;
			}

			if (Time.time - lastHit > 5 && Time.time > lastShootTime + 5)
			{
				Vector3 offset = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * 2.5f;
				aiPlayer.SetDestination(FilteredPosition(target.transform.position + offset, false));
			}
			else
			{
				Vector3 differenceVector = transform.position - target.transform.position;
				float distance = differenceVector.magnitude;
				if (distance < closedDistance * 0.7f || distance > closedDistance * 1.2f)
				{
					if (distance <= 0.8f)
					{
						//this fixes a case where NavMesh stops random agents from being able to compute directions, and they become motionless
						//same thing is done in KeepPreferredDistance
						differenceVector = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;
					}

					Vector3 preferredPosition = target.transform.position + Quaternion.Euler(0f, Random.Range(-15f, 15f), 0f) * differenceVector.normalized * closedDistance;

					aiPlayer.SetDestination(FilteredPosition(preferredPosition, false));
				}
			}

			yield return new WaitForSeconds(Random.Range(0.5f, 1f));
		}
	}

	IEnumerator BerzerkDistance()
	{
		while(aiPlayer != null && target != null)
		{
			if(this == null || aiPlayer == null || target == null)
			{
				yield break;
			}

			// Picks a new random point 2 units from the target every 1 to 2 seconds to keep
			// pressing in.
			Vector3 offset = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * 2f;

			aiPlayer.SetDestination(FilteredPosition(target.transform.position + offset, false));

			yield return new WaitForSeconds(Random.Range(1f, 2f));
		}
	}

	IEnumerator Wander()
	{
		if(aiPlayer == null)
		{
			yield break;
		}

		// A coin flip picks whether this bot goes forward or backward around the loop.
		bool direction = Random.Range(0, 2) == 0;

		AIWanderLoop wl = Arena.Current().AiWanderLoop();

		if(wl == null)
		{
			state = centerState;
			yield break;
		}

		// Starts from the loop node nearest the bot; a missing loop or node sends it to
		// centerState.
		Transform wanderTarget = wl.NearestNode(transform.position, conservativeZonePlayer);

		if(wanderTarget == null)
		{
			state = centerState;
			yield break;
		}

		aiPlayer.SetDestination(wanderTarget.position);

		while (true)
		{
			if (aiPlayer == null)
			{
				break;
			}

			// Moves on to the next node once within 10 units (squared distance 100), but not while
			// on an off-mesh link.
			if (wanderTarget != null && Vector3.SqrMagnitude(wanderTarget.position - transform.position) <= 10f * 10f && aiPlayer.navAgent != null && !aiPlayer.navAgent.isOnOffMeshLink)
			{
				if (direction)
				{
					wanderTarget = wl.NextNode(wanderTarget, conservativeZonePlayer);
				}
				else
				{
					wanderTarget = wl.PreviousNode(wanderTarget, conservativeZonePlayer);
				}

				if (wanderTarget != null)
				{
					aiPlayer.SetDestination(wanderTarget.position);
				}

			}

			if (wanderTarget == null)
			{
				state = centerState;
				yield break;
			}

			// Checks progress every 2 to 2.25 seconds.
			yield return new WaitForSeconds(Random.Range(2, 2.25f));
		}
	}

	IEnumerator WatchForTargets(System.Action onComplete)
	{
		//if this crashes randomly, it's prob because aiPlayer is null
		while (true)
		{
			if (aiPlayer == null)
			{
				yield break;
			}
			NetworkedPlayer closestPlayer = null;
			float closestDistance = Mathf.Infinity;

			// Finds the nearest living player other than this bot inside the scan box.
			Collider[] targetsInRect = Physics.OverlapBox(transform.position, new Vector3(10.5f, 2, 6), Quaternion.identity, targetMask);

			foreach (Collider c in targetsInRect)
			{
				NetworkedPlayer np = c.GetComponentInParent<NetworkedPlayer>();

				//the == null check isn't because of C# weirdness around null, but because of Unity
				if (np == null || np == aiPlayer || !np.IsAlive() || np.isDead)
				{
					continue;
				}

				float dist = Vector3.SqrMagnitude(np.transform.position - transform.position);

				if(dist < closestDistance)
				{
					closestPlayer = np;
					closestDistance = dist;
				}
			}

			if(closestPlayer != null)
			{
				// Forced, so a newly seen nearest player replaces the target despite the cooldown.
				SetTarget(closestPlayer, true);

				if(onComplete != null)
				{
					onComplete();
				}
			}

			// The callback fires again on every scan that finds someone, about every 0.5 to 1.5
			// seconds, until the state's jobs stop.
			yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));
		}
	}

	IEnumerator WaitThenDo(float waitTime, System.Action action)
	{
		// One-shot delay; a null action just ends the job.
		yield return new WaitForSeconds(waitTime);
		if (action != null)
		{
			action();
		}
	}

	//just in case the bots somehow sometimes stop moving
	IEnumerator MovementFailsafe()
	{
		if(this == null || transform == null)
		{
			yield break;
		}

		Vector3 lastCheckedPos = transform.position;

		while(true)
		{
			yield return new WaitForSeconds(3f);

			if(this == null || aiPlayer == null)
			{
				yield break;
			}


			// Exact position equality every 3 seconds counts as stuck; a stuck bot retreats if it
			// has a target and otherwise wanders.
			if (lastCheckedPos == transform.position && aiPlayer != null && aiPlayer.IsAlive())
			{
				if(target != null)
				{
					state = retreatState;
				}
				else
				{
					state = wanderState;
				}
			}

			lastCheckedPos = transform.position;
		}
	}
}
