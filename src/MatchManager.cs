/*
 * Runs a Photon multiplayer match on every client: the pre-match countdown, bot fill-in, loot
 * spawning, a replicated scoreboard, master-client handover and the end-of-match teardown. Start
 * announces the local player and asks the master for the start timing through DeclareArrival.
 * RegisterStartMatch then restarts the StartMatch job, whose master-only loops add bots and loot
 * until the countdown ends and DoSpawn goes out to every player. Scoreboard changes travel through
 * the UpdateMatchScoreboard RPC, usually sent by the master to all, while matchStarted,
 * totalPlayers and lootDropped are streamed. Recovery paths let a non-master take mastership when
 * starting, spawning or looting stalls.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Awake stores the instance in the static matchManager field, which Instance() and InGame() read,
/// so the most recently awoken manager is the one the rest of the game sees.
/// </summary>
public class MatchManager : Photon.PunBehaviour {
	public Arena arena;
	[SerializeField]
	protected GameObject inputManager;
	[SerializeField]
	protected GameObject gameplayCanvas;
	[SerializeField]
	protected Text playersText;
	[SerializeField]
	protected Text numPlayersText;
	[SerializeField]
	protected Text botsText;
	[SerializeField]
	protected Text numBotsText;
	[SerializeField]
	protected Text gameText;
	[SerializeField]
	private Transform joinLeavePanel;
	[SerializeField]
	private Text joinLeaveEntry;
	[SerializeField]
	private Color joinColor;
	[SerializeField]
	private Color leaveColor;

	/// <summary>
	/// Mirror of the local human player's own row, refreshed whenever UpdateMatchScoreboard touches
	/// that row; until then it holds default values.
	/// </summary>
	private ScoreboardEntry _myScore;
	/// <summary>
	/// One row per human (aiPhotonViewId below zero) or bot (aiPhotonViewId is the bot's view ID).
	/// Rows are changed by copying out, editing and writing back by index. SortScores swaps in a
	/// new List each time, so ScoresList returns whichever instance is current at the call.
	/// </summary>
	private System.Collections.Generic.List<ScoreboardEntry> scoreboardEntries = new System.Collections.Generic.List<ScoreboardEntry>();
	/// <summary>
	/// Every killee is appended once, on all clients, by ReportKill and ReportBoundsDeath; nothing
	/// in this class removes entries.
	/// </summary>
	private System.Collections.Generic.List<ScoreboardEntry> deadPlayers = new System.Collections.Generic.List<ScoreboardEntry>();
	/// <summary>
	/// Filled through AddNetworkedPlayer and read for bot counts, kill lookups and freezing bodies
	/// at the end.
	/// </summary>
	private System.Collections.Generic.List<NetworkedPlayer> networkedPlayers = new System.Collections.Generic.List<NetworkedPlayer>();
	private int numRealPlayers;
	private int numFakePlayers;
	private static MatchManager matchManager;
	private bool android_applicationInFocus = true;
	/// <summary>
	/// Time.time when Start ran; DeclareArrival subtracts the elapsed time from the full timer when
	/// answering late joiners.
	/// </summary>
	private float startTime;
	/// <summary>
	/// Set by any RegisterStartMatch received; Resurrect and OnMasterClientSwitched only start a
	/// countdown while it is still false.
	/// </summary>
	private bool registeredStartMatch;
	/// <summary>
	/// Time.time after which Update refreshes the player list again; every immediate refresh pushes
	/// it five seconds ahead.
	/// </summary>
	private float nextPlayerListRefresh;
	/// <summary>
	/// Previous countdown job, killed before a new one starts so only one StartMatch runs at a
	/// time.
	/// </summary>
	private Job startMatchJob;
	private double photonStartTime;
	/// <summary>
	/// matchStarted, totalPlayers and lootDropped are written and read in OnPhotonSerializeView, so
	/// non-owners get their values from the stream.
	/// </summary>
	protected bool matchStarted = false;
	protected int totalPlayers = 0;
	protected int lootDropped = 0;
	/// <summary>
	/// Master seen on the previous MasterSwitchLoop pass; a change resets that loop's candidate
	/// streak.
	/// </summary>
	private PhotonPlayer lastMaster;
	private bool android_applicationPaused = false;
	/// <summary>
	/// Set by EndMatch and LeaveEarly; makes EndMatch run once and ends MasterSwitchLoop.
	/// </summary>
	protected bool hasLeftMatch = false;

	public static bool isInTutorial = false;

	public MatchManager() {
	}

	/// <summary>
	/// Returns null until some manager has run Awake.
	/// </summary>
	public static MatchManager Instance() {
		return matchManager;
	}

	public static bool InGame() {
		if (matchManager == null) {
			return false;
		}
		return matchManager.matchStarted;
	}

	/// <summary>
	/// The tutorial flag is rewritten on every Awake, so it always follows the latest manager
	/// rather than sticking once set.
	/// </summary>
	protected virtual void Awake() {
		if (this is TutorialManager)
			isInTutorial = true;
		else
			isInTutorial = false;
		matchManager = this;
		InputManager.Unfreeze();
	}

	/// <summary>
	/// Counts only bots registered through AddNetworkedPlayer; StartMatch uses it with maxAiPlayers
	/// to cap how many bots the master adds.
	/// </summary>
	public int NumAiPlayers() {
		int numAi = 0;
		foreach (NetworkedPlayer np in networkedPlayers)
			if (np is AIPlayer) {
				numAi++;
			}

		return numAi;
	}

	/// <summary>
	/// Duplicate registrations are ignored, so each player is counted once.
	/// </summary>
	public void AddNetworkedPlayer(NetworkedPlayer np) {
		if (!networkedPlayers.Contains(np)) {
			networkedPlayers.Add(np);
		}
	}

	public void RemoveNetworkedPlayer(NetworkedPlayer np) {
		if (networkedPlayers.Contains(np)) {
			networkedPlayers.Remove(np);
		}
	}

	public System.Collections.Generic.List<NetworkedPlayer> NetworkedPlayers() {
		return networkedPlayers;
	}

	/// <summary>
	/// Waits for the end of the first frame, then a non-master broadcasts its arrival; only the
	/// master acts on DeclareArrival, replying to this player with the remaining countdown.
	/// SendOutgoingCommands pushes the RPC out at once instead of on the next network tick.
	/// </summary>
	private IEnumerator WaitThenDeclareArrival() {
		yield return new WaitForEndOfFrame();
		if (!PhotonNetwork.isMasterClient) {
			photonView.RPC("DeclareArrival", PhotonTargets.All, PhotonNetwork.player);
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	protected virtual void Start() {
		JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.OFF);

		// Online matches always play on MEDIUM; offline keeps whatever difficulty was already
		// chosen.
		if (!NetworkManagerTorrinex.IsInOfflineMode()) {
			GameController.difficulty = Difficulty.MEDIUM;
		}

		if (joinLeavePanel != null && joinLeaveEntry != null) {
			// Posts a join entry for everyone already in the room, with the local player's name
			// tinted.
			for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
				PhotonPlayer p = PhotonNetwork.playerList[i]; 
				if (p != null) {
					Text text = Instantiate(joinLeaveEntry, joinLeavePanel);
					if (p == PhotonNetwork.player) {
						text.text = Localizer.String("gr_76", false, new string[] {
							string.Format("<color=#CCFFFF>{0}</color>", p.NickName)
						});
					} else {
						text.text = Localizer.String("gr_76", false, new string[] { p.NickName });
					}
					text.color = joinColor;
					text.gameObject.SetActive(true);
					// Lifetime shrinks with list position: with 4 players, entry 0 lasts 4 s,
					// entry 1 lasts 3.75 s and entry 3 lasts 3.25 s, so earlier names linger
					// longest.
					Destroy(text.gameObject, 4f - Mathf.InverseLerp(0f, PhotonNetwork.playerList.Length, i));
				}
			}
		}

		StartCoroutine(WaitThenDeclareArrival());
		startTime = Time.time;
		MenuMatchOverMP.Instance().ClearDonePopulate();
		ConnectionOverlay.Instance().HideAll();
		MenuMatchOverMP.coinsCollected = 0;
		PhotonNetwork.player.name = PlayerPrefs.GetString("playerName");
		StartCoroutine(ReportPingLoop(5f));
		StartCoroutine(MasterSwitchLoop());
		MenusManager.Instance().CloseAllMenus();
		// Every client adds itself to all scoreboards as a human row (AI id -1) with zero xp,
		// kills and deaths.
		photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, PhotonNetwork.player, -1, 0, 0, 0);

		if (PhotonNetwork.isMasterClient) {
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, PhotonNetwork.player, -1, 0, 0, 0);
			// The master starts the countdown for everyone, subtracting its own ping in seconds;
			// each receiver subtracts its own ping again. Example: a 30 s timer with a 100 ms
			// master ping sends 29.9; a client with 80 ms ping ends up at 29.82.
			photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() - PhotonNetwork.GetPing() / 1000f, StartTimerLength());
		}

		arena.Initialize();
		CaptureManager.Reset();
		// Flushes the queued RPCs before counts and labels are updated.
		PhotonNetwork.SendOutgoingCommands();
		UpdatePlayerCounts();

		if (gameText != null) {
			// Shows the last five characters of the room name in upper case, so the name must be
			// at least five characters long for Substring to succeed.
			if (PhotonNetwork.room != null && !string.IsNullOrEmpty(PhotonNetwork.room.Name)) {
				gameText.text = Localizer.String("gr_81", true, new string[] {
					PhotonNetwork.room.Name.Substring(PhotonNetwork.room.Name.Length - 5).ToUpper()
				});
			} else {
				gameText.text = string.Empty;
			}
		}
    StartCoroutine(Resurrect());
	}

  /// <summary>
  /// When resurrect is enabled and no RegisterStartMatch has arrived within 5 s, this client claims
  /// mastership and starts a half-length countdown for everyone. With safeResurrect on, a client
  /// stops as soon as any non-master peer has a higher player ID. A current master first waits 2 s
  /// and quits if mastership moved away meanwhile. Example: a 20 s start timer becomes
  /// RegisterStartMatch(10 minus ping, 10).
  /// </summary>
  private IEnumerator Resurrect() {
    if (!ServerSideSettings.CurrentSettings().resurrect)
      yield break;
    yield return new WaitForSeconds(5f);

    if (!registeredStartMatch && PhotonNetwork.player != null) {
      if (ServerSideSettings.CurrentSettings().safeResurrect) {
        foreach (PhotonPlayer p in PhotonNetwork.playerList) {
          if (p.ID > PhotonNetwork.player.ID && !p.IsMasterClient) {
            yield break;
          }
        }
      }

      if (PhotonNetwork.isMasterClient) {
        yield return new WaitForSeconds(2f);
        if (!PhotonNetwork.isMasterClient)
          yield break;
      }

      PhotonNetwork.SetMasterClient(PhotonNetwork.player);
      if (ServerSideSettings.CurrentSettings().closeOnResurrect) {
        CloseRoom();
      }

      photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() / 2f - PhotonNetwork.GetPing() / 1000f, StartTimerLength() / 2f);
    }
  }

	/// <summary>
	/// Periodic refresh every 5 s, on top of the immediate refreshes done after each scoreboard
	/// change.
	/// </summary>
	protected virtual void Update() {
		if (Time.time >= nextPlayerListRefresh) {
			UIManager.Instance().RefreshPlayerList(scoreboardEntries);
			nextPlayerListRefresh = Time.time + 5f;
		}
	}

	/// <summary>
	/// Bot count shown is the free room slots capped by maxAiPlayers. Example: MaxPlayers 10, 3
	/// humans and maxAiPlayers 5 gives 5; with 8 humans it gives 2. A count of exactly 1 selects
	/// one label key and any other count the other.
	/// </summary>
	protected void UpdatePlayerCounts() {
		if (PhotonNetwork.room == null) {
			return;
		}

		if (numPlayersText != null && playersText != null) {
			numPlayersText.text = PhotonNetwork.room.PlayerCount.ToString();
			playersText.text = PhotonNetwork.room.PlayerCount == 1 ? Localizer.String("gr_138", false, new string[0]) : Localizer.String("gr_71", false, new string[0]);
		}
		if (numBotsText != null && botsText != null) {
			int numBots = Mathf.Min(PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount, ServerSideSettings.CurrentSettings().maxAiPlayers);
			numBotsText.text = numBots.ToString();
			botsText.text = (numBots == 1 ? Localizer.String("gr_169", false, new string[0]) : Localizer.String("gr_72", false, new string[0]));
		}
	}

	/// <summary>
	/// Runs on each receiver: takes off local ping, kills any running countdown and starts a fresh
	/// StartMatch. A negative remaining time is clamped to zero so the match starts without
	/// waiting.
	/// </summary>
	[PunRPC]
	protected void RegisterStartMatch(float timeToStart, float totalTime) {
		registeredStartMatch = true;
		timeToStart -=  PhotonNetwork.GetPing() / 1000f;
		if (startMatchJob != null)
			startMatchJob.Kill();
		if (timeToStart >= 0) {
			startMatchJob = new Job(StartMatch(timeToStart, totalTime), true);
		} else {
			startMatchJob = new Job(StartMatch(0, totalTime), true);
		}


	}

	/// <summary>
	/// Countdown coroutine. While the room is open, the master adds bots at random intervals and
	/// spreads loot drops evenly. 4 s before the end it closes the room and keeps adding bots
	/// faster. At zero it fills remaining slots, drops any missing loot, trims surplus bots and
	/// sends DoSpawn. It then runs the spawn and loot recovery checks. Any loss of the room ends it
	/// at once.
	/// </summary>
	protected virtual IEnumerator StartMatch(float waitTime, float totalTime) {
		int numExtraDrops = ServerSideSettings.CurrentSettings().extra_numDrops;
    // Extra drops are capped at 300; totalDrops counts one drop per loot area plus these extras.
    if (numExtraDrops > 300)
      numExtraDrops = 300;
		LootArea[] lootAreas = Arena.Current().lootAreas;
		int totalDrops = lootAreas.Length + numExtraDrops;
		bool wasMasterClient = PhotonNetwork.isMasterClient;

		if (!matchStarted) {
			float endTime = Time.time + waitTime;
			// This local startTime shadows the field and marks when the full countdown nominally
			// began. Example: waitTime 25, totalTime 30 at Time.time 100 gives endTime 125,
			// startTime 95 and closeTime 121; at 110 the timer shows 30 - 15 = 15.
			float startTime = endTime - totalTime;
			float closeTime = endTime - 4f;
			float nextAiAddTime = Time.time + UnityEngine.Random.Range(1f, 5f);
			// Drops are spaced evenly over the wait, for example 25 s over 10 drops is one every
			// 2.5 s; with zero drops the division yields infinity or NaN and the timed branch
			// never fires.
			float lootAddInterval = waitTime / totalDrops;
			float nextLootAddTime = Time.time + lootAddInterval;
			DebugWindow.PrintMessage(string.Format("startTime={0}, closeTime={1}, endTime={2}", startTime, closeTime, endTime), Color.Lerp(Color.yellow, Color.red, 0.5f));
			int maxPlayersForAi = ServerSideSettings.CurrentSettings().maxAiPlayers;

			// add AI
			totalPlayers = 1;
			int aiPlayers = 0;
			wasMasterClient = PhotonNetwork.isMasterClient;
			// Phase one runs until closeTime, 4 s before the countdown ends, while the room may
			// still accept players.
			while (Time.time <= closeTime) {
				UIManager.Instance().UpdateCountdownTimer(totalTime - (Time.time - startTime), totalTime);
				yield return new WaitForEndOfFrame();
				if (PhotonNetwork.room == null) {
					yield break;
				}
				// With closeFullRooms on, a full room is closed early and the loop pauses half a
				// second.
				if (ServerSideSettings.CurrentSettings().closeFullRooms && PhotonNetwork.room.IsOpen && PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers) {
			    CloseRoom();
			    yield return new WaitForSeconds(0.5f);
			  }

				if (PhotonNetwork.isMasterClient) {
					if (PhotonNetwork.room == null) {
						yield break;
					}

					// Bots are added one at a time, every 0.1–5 s, while humans plus bots are
					// below MaxPlayers and bots are below maxAiPlayers.
					if (Time.time >= nextAiAddTime) {
						aiPlayers = NumAiPlayers();
						totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
						if (totalPlayers < PhotonNetwork.room.MaxPlayers && aiPlayers < maxPlayersForAi) {
							CreateAIs(1);
						}
						nextAiAddTime = Time.time + UnityEngine.Random.Range(0.1f, 5f);
					}

					// On a client that has just become master, lootDropped is raised to the number
					// of pickups already in the world, so spawning resumes after loot placed by
					// the previous master.
					if (!wasMasterClient)
						lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
					if (Time.time >= nextLootAddTime) {
						// Area loot comes first, indexed by lootDropped into the arena's loot
						// areas; once every area has had one drop, the remaining drops are extra
						// loot.
						if (lootDropped < lootAreas.Length) {
							Arena.Current().SpawnAreaLoot(lootDropped);
							lootDropped++;
						} else if (lootDropped < totalDrops) {
							Arena.Current().SpawnExtraLoot();
							lootDropped++;
						}
						nextLootAddTime = Time.time + lootAddInterval;
					}

					// Remembers mastership for the next frame so a handover is detected by the
					// check above.
					wasMasterClient = true;
				} else {
					wasMasterClient = false;
				}
			}

			DebugWindow.PrintMessage("Time to close the room...", Color.cyan);
			// From here on the room stays closed to new joiners.
			CloseRoom();

			// Phase two lasts the final 4 s; same work as phase one, but bot additions come every
			// 0.1–0.5 s.
			while (Time.time <= endTime) {
				if (PhotonNetwork.room == null) {
					yield break;
				}

				UIManager.Instance().UpdateCountdownTimer(totalTime - (Time.time - startTime), totalTime);
				yield return new WaitForEndOfFrame();

				if (PhotonNetwork.isMasterClient) {
					if (Time.time >= nextAiAddTime) {
						aiPlayers = NumAiPlayers();
						if (PhotonNetwork.room == null) {
							yield break;
						}
						totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
						if (totalPlayers < PhotonNetwork.room.MaxPlayers && aiPlayers < maxPlayersForAi) {
							CreateAIs(1);
						}
						nextAiAddTime = Time.time + UnityEngine.Random.Range(0.1f, 0.5f);
					}

					if (!wasMasterClient)
						lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
					if (Time.time >= nextLootAddTime) {
						if (lootDropped < lootAreas.Length) {
							Arena.Current().SpawnAreaLoot(lootDropped);
							lootDropped++;
						} else if (lootDropped < totalDrops) {
							Arena.Current().SpawnExtraLoot();
							lootDropped++;
						}
						nextLootAddTime = Time.time + lootAddInterval;
					}

					wasMasterClient = true;
				} else {
					wasMasterClient = false;
				}
			}

			if (PhotonNetwork.room == null) {
				yield break;
			}

			// Once the countdown has ended, the master fills every remaining slot with bots, one
			// per frame, recounting after each.
			if (PhotonNetwork.isMasterClient) {
				// add more AI if there's space
				aiPlayers = NumAiPlayers();
				if (PhotonNetwork.room == null) {
					yield break;
				}
				totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
				while (totalPlayers < PhotonNetwork.room.MaxPlayers && aiPlayers < maxPlayersForAi) {
					if (PhotonNetwork.room == null) {
						yield break;
					}
					CreateAIs(1);
					yield return new WaitForEndOfFrame();
					aiPlayers = NumAiPlayers();
					if (PhotonNetwork.room == null) {
						yield break;
					}
					totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
				}
			}

			// Drops whatever loot is still missing, one item per frame, until lootDropped reaches
			// totalDrops.
			if (PhotonNetwork.isMasterClient) {
				// make sure all loot is dropped
				if (!wasMasterClient)
					lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
				while (lootDropped < totalDrops) {
					yield return new WaitForEndOfFrame();
					if (PhotonNetwork.room == null) {
						yield break;
					}
					if (lootDropped < lootAreas.Length) {
						Arena.Current().SpawnAreaLoot(lootDropped);
						lootDropped++;
					} else if (lootDropped < totalDrops) {
						Arena.Current().SpawnExtraLoot();
						lootDropped++;
					}
				}
			}

			if (PhotonNetwork.room == null) {
				yield break;
			}

			totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;
			UIManager.Instance().UpdateCountdownTimer(0f, waitTime);
			yield return new WaitForEndOfFrame();

			CloseRoom();

      // Only a master whose match has not started yet trims bots and sends spawns; other clients
      // learn matchStarted from the stream.
      if (!matchStarted && PhotonNetwork.room != null && PhotonNetwork.isMasterClient) {
				// stop adding AI
				totalPlayers = PhotonNetwork.room.PlayerCount + NumAiPlayers();
				// If humans plus bots exceed MaxPlayers, bots are removed one per frame through
				// their Remove RPC until the surplus is gone or no bot is left.
				if (totalPlayers > PhotonNetwork.room.MaxPlayers) {
					int aiPlayersToRemove = totalPlayers - PhotonNetwork.room.MaxPlayers;
					AIPlayer aiPlayerToRemove = FindObjectOfType<AIPlayer>();
					while (aiPlayerToRemove != null && aiPlayersToRemove > 0) {
						if (PhotonNetwork.room == null) {
							yield break;
						}
						aiPlayerToRemove.photonView.RPC("Remove", PhotonTargets.All);
						aiPlayersToRemove--;
						yield return new WaitForEndOfFrame();
						aiPlayerToRemove = FindObjectOfType<AIPlayer>();
					}
				}

				// spawn all players after waitTime has elapsed
				DebugWindow.PrintMessage("Time to spawn the players...", Color.cyan);
				if (PhotonNetwork.room == null) {
					yield break;
				}
				NetworkedPlayer[] networkedPlayers = FindObjectsOfType<NetworkedPlayer>();
				foreach (NetworkedPlayer np in networkedPlayers) {
					if (np != null && np.photonView != null) {
						// Bots are spawned on the master, which runs them, and humans on their
						// owning client.
						np.photonView.RPC("DoSpawn", (np is AIPlayer) ? PhotonNetwork.masterClient : np.photonView.owner);
					}
				}
				if (PhotonNetwork.room == null) {
					yield break;
				}
				totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;

				// match started
				matchStarted = true;
			}
		}

		// Reached on every client, including when the match had already started before this job
		// ran.
		CloseRoom();

		yield return new WaitForSeconds(3f);

		// spawn loss recovery
		if (ServerSideSettings.CurrentSettings().forceSpawns && NetworkedPlayer.myPlayer != null && !NetworkedPlayer.myPlayer.hasSpawned) {
			DebugWindow.PrintMessage("CONSIDER RECOVERY...", Color.red);
			if (PhotonNetwork.player != null) {
				bool recover = true;
				// With safeForceSpawns, any non-master peer with a lower player ID makes this
				// client skip recovery.
				if (ServerSideSettings.CurrentSettings().safeForceSpawns) {
					foreach (PhotonPlayer p in PhotonNetwork.playerList) {
						if (p.ID < PhotonNetwork.player.ID && !p.IsMasterClient) {
							recover = false;
							break;
						}
					}
				}

				if (recover) {
					DebugWindow.PrintMessage("TRY RECOVERY...", Color.red);
					bool skip = false;
					if (PhotonNetwork.isMasterClient) {
						yield return new WaitForSeconds(2f);
						if (!PhotonNetwork.isMasterClient)
							skip = true;
					}

					if (!skip) {
						// Claims mastership, then waits 2 s before sending DoSpawn so the switch
						// can spread first.
						PhotonNetwork.SetMasterClient(PhotonNetwork.player);
						yield return new WaitForSeconds(2f);

						NetworkedPlayer[] networkedPlayers = FindObjectsOfType<NetworkedPlayer>();
						foreach (NetworkedPlayer np in networkedPlayers) {
							if (np != null && np.photonView != null) {
								np.photonView.RPC("DoSpawn", (np is AIPlayer) ? PhotonNetwork.masterClient : np.photonView.owner);
							}
						}
					}
				}
			}
		}

		// Snapshot used below to tell whether the master made any loot progress.
		int oldLootCount = lootDropped;

		// loot loss recovery (master)
		if (ServerSideSettings.CurrentSettings().masterLootRecovery && PhotonNetwork.isMasterClient) {
			while (lootDropped < totalDrops) {
				yield return new WaitForEndOfFrame();
				if (PhotonNetwork.room == null) {
					yield break;
				}
				if (lootDropped < lootAreas.Length) {
					Arena.Current().SpawnAreaLoot(lootDropped);
					lootDropped++;
				} else if (lootDropped < totalDrops) {
					Arena.Current().SpawnExtraLoot();
					lootDropped++;
				}
			}
		}

		yield return new WaitForSeconds(3f);
		DebugWindow.PrintMessage(string.Format("loot={0}, totalDrops={1}...", lootDropped, totalDrops), Color.yellow);

		// loot loss recovery (any player)
		if (ServerSideSettings.CurrentSettings().otherLootRecovery && lootDropped == oldLootCount && lootDropped < totalDrops && PhotonNetwork.player != null) {
			bool recover = true;
			if (ServerSideSettings.CurrentSettings().safeLootRecovery) {
				foreach (PhotonPlayer p in PhotonNetwork.playerList) {
					if (p.ID > PhotonNetwork.player.ID && !p.IsMasterClient) {
						recover = false;
						break;
					}
				}
			}

			if (recover) {
				DebugWindow.PrintMessage("TRY LOOT RECOVERY...", Color.red);
				bool skip = false;
				if (PhotonNetwork.isMasterClient) {
					yield return new WaitForSeconds(2f);
					if (!PhotonNetwork.isMasterClient)
						skip = true;
				}

				if (!skip) {
					PhotonNetwork.SetMasterClient(PhotonNetwork.player);
					yield return new WaitForSeconds(2f);

					while (lootDropped < totalDrops) {
						yield return new WaitForEndOfFrame();
						if (PhotonNetwork.room == null) {
							yield break;
						}
						if (lootDropped < lootAreas.Length) {
							Arena.Current().SpawnAreaLoot(lootDropped);
							lootDropped++;
						} else if (lootDropped < totalDrops) {
							Arena.Current().SpawnExtraLoot();
							lootDropped++;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// No-op offline or outside a room; an open flag of false stops new players from joining
	/// through matchmaking.
	/// </summary>
	public void CloseRoom() {
		if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null)
			PhotonNetwork.room.IsOpen = false;
	}

	public bool MatchStarted() {
		return matchStarted;
	}

	public int TotalPlayers() {
		return totalPlayers;
	}

	public int RemainingPlayers() {
		return scoreboardEntries.Count;
	}

	/// <summary>
	/// The offline or online countdown length from the server-side settings, used for both the
	/// normal and the half-length countdowns.
	/// </summary>
	public static float StartTimerLength() {
		if (NetworkManagerTorrinex.IsInOfflineMode())
			return ServerSideSettings.CurrentSettings().offlineMatchmakingLength;
		else
			return ServerSideSettings.CurrentSettings().onlineMatchmakingLength;
	}

	/// <summary>
	/// After the start timer, every 3 s a non-master compares itself with the lowest positive ping
	/// among other rows. It becomes a candidate when its ping is at least 50 ms lower with 40% of
	/// that rating, or 20 ms lower with 60%. Three candidate passes in a row, about 9 s, make it
	/// claim mastership. Example: ping 60 against 100 with rating 70 against 100 qualifies through
	/// the second rule.
	/// </summary>
	private IEnumerator MasterSwitchLoop() {
		int loopsAsBestCandidate = 0;
		yield return new WaitForSeconds(StartTimerLength());
		while (true) {
			yield return new WaitForSeconds(3f);
			if (hasLeftMatch) {
				yield break;
			}
			// A master change resets the candidate streak.
			if (PhotonNetwork.masterClient != lastMaster)
				loopsAsBestCandidate = 0;
			lastMaster = PhotonNetwork.masterClient;
			if (PhotonNetwork.isMasterClient) {
				continue;
			}
			int myPing = 0;
			int myPerformanceRating = 0;
			int bestOtherPing = 1000;
			int bestOtherPerformanceRating = 0;
			foreach (ScoreboardEntry entry in scoreboardEntries) {
				// Bot rows fall into the else branch but have a ping of 0 unless one was reported,
				// so the positive-ping test leaves them out.
				if (entry.player == PhotonNetwork.player && entry.aiPhotonViewId < 0) {
					myPing = entry.ping;
					myPerformanceRating = entry.performanceRating;
				} else {
					if (entry.ping > 0 && entry.ping < bestOtherPing) {
						bestOtherPing = entry.ping;
						bestOtherPerformanceRating = entry.performanceRating;
					}
				}
			}
			// Needs the local ping and rating to be known; bestOtherPing still at 1000 means no
			// other row reported a ping below 1000.
			if (myPing != 0 && myPerformanceRating != 0 && bestOtherPing != 1000) {
				if ((myPing <= bestOtherPing - 50 && myPerformanceRating >= bestOtherPerformanceRating * 0.40f) ||
					(myPing <= bestOtherPing - 20 && myPerformanceRating >= bestOtherPerformanceRating * 0.60f)) {
					loopsAsBestCandidate++;
				} else {
					loopsAsBestCandidate = 0;
				}
				if (loopsAsBestCandidate >= 3) {
					if (!PhotonNetwork.isMasterClient)
						PhotonNetwork.SetMasterClient(PhotonNetwork.player);
					loopsAsBestCandidate = 0;
				}
			}
		}
	}

	/// <summary>
	/// Every period seconds, broadcasts local ping and performance rating for everyone's scoreboard
	/// and shows or hides the ping warning; it stops once out of a room or offline.
	/// </summary>
	private IEnumerator ReportPingLoop(float period) {
		while (true) {
			yield return new WaitForSeconds(period);
			if (!PhotonNetwork.inRoom || NetworkManagerTorrinex.IsInOfflineMode()) {
				yield break;
			}
			int ping = PhotonNetwork.GetPing();
			photonView.RPC("ReportPing", PhotonTargets.All, PhotonNetwork.player, -1, ping, (int)GameController.performanceRating);
			UIManager.Instance().ShowHidePingWarning(ping);
		}
	}

	public System.Collections.Generic.List<ScoreboardEntry> ScoresList() {
		return scoreboardEntries;
	}

	/// <summary>
	/// Master only: adds one death to the matching row, keeping its xp and kills; an unknown player
	/// or bot changes nothing.
	/// </summary>
	[PunRPC]
	protected void ReportDeath(PhotonPlayer player, int aiPhotonViewId) {
		if (!PhotonNetwork.isMasterClient)
			return;

		ScoreboardEntry entry = new ScoreboardEntry();
		bool contains = false;
		foreach (ScoreboardEntry e in scoreboardEntries) {
			if (e.player == player && e.aiPhotonViewId == aiPhotonViewId) {
				entry = e;
				contains = true;
				break;
			}
		}
		if (contains) {
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, player, aiPhotonViewId, entry.xp, entry.kills, entry.deaths + 1);
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	/// <summary>
	/// Every client records the killee in deadPlayers once. On the master, the killee's row is
	/// removed from the scoreboard and the killer gets one kill. A kill-feed message goes out only
	/// when both names were found.
	/// </summary>
	[PunRPC]
	protected void ReportKill(PhotonPlayer killer, int killerAiPhotonViewId, PhotonPlayer killee, int killeeAiPhotonViewId, int killType) {
		string killerName = string.Empty;
		string killeeName = string.Empty;
		bool bannerKill = killType == (int)KillParams.KillType.WALL || killType == (int)KillParams.KillType.KNIFE || killType == (int)KillParams.KillType.GRENADE;

		// update dead players
		bool alreadyDead = false;
		// A bot is matched by view ID alone, a human by player with no AI id.
		foreach (ScoreboardEntry p in deadPlayers) {
			if (killeeAiPhotonViewId >= 0 && p.aiPhotonViewId == killeeAiPhotonViewId) {
				alreadyDead = true;
				break;
			}
			if (killeeAiPhotonViewId < 0 && p.aiPhotonViewId < 0 && killee == p.player) {
				alreadyDead = true;
				break;
			}
		}
		if (!alreadyDead) {
			ScoreboardEntry pe = new ScoreboardEntry(); // pe = playerEntry
			pe.player = killee;
			pe.aiPhotonViewId = killeeAiPhotonViewId;
			deadPlayers.Add(pe);
		}

		if (killer == PhotonNetwork.player && killerAiPhotonViewId >= 0) {
			NetworkedPlayer myBody = null;
			NetworkedPlayer killeeBody = null;
			foreach (NetworkedPlayer np in networkedPlayers) {
				if (np.photonView.owner == killer && !(np is AIPlayer)) {
					myBody = np;
				} else if (np.photonView.owner == killee) {
					if ((killeeAiPhotonViewId < 0 && !(np is AIPlayer)) || (np.photonView.viewID == killeeAiPhotonViewId && np is AIPlayer)) {
						killeeBody = np;
					}
				}
			}
			if (UnityEngine.Random.Range(0, 2) == 0) {
				NetworkedPlayer temp = myBody;
				myBody = killeeBody;
				killeeBody = temp;
			}
		}

		// only the master does the following
		if (!PhotonNetwork.isMasterClient)
			return;

		// do kill/death increments
		ScoreboardEntry killerEntry = new ScoreboardEntry();
		bool foundKiller = false;
		foreach (ScoreboardEntry e in scoreboardEntries) {
			if (e.player == killer && e.aiPhotonViewId == killerAiPhotonViewId) {
				killerEntry = e;
				foundKiller = true;
				killerName = killerEntry.name;
				break;
			}
		}
		ScoreboardEntry killeeEntry = new ScoreboardEntry();
		bool foundKillee = false;
		foreach (ScoreboardEntry e in scoreboardEntries) {
			if (e.player == killee && e.aiPhotonViewId == killeeAiPhotonViewId) {
				killeeEntry = e;
				foundKillee = true;
				killeeName = killeeEntry.name;
				break;
			}
		}
		int killerXp = 0;
		int killeeXp = 0;
		if (foundKillee) {
			// The deaths argument of 1 is not used by the Remove operation.
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.Remove, killee, killeeAiPhotonViewId, 0, 0, 1);
			killeeXp = killeeEntry.xp;
		}
		if (foundKiller) {
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, killer, killerAiPhotonViewId, killerEntry.xp, killerEntry.kills + 1, killerEntry.deaths);
			killerXp = killerEntry.xp;
		} else if (killer != null) {
			bool containsKiller = false;
			foreach (ScoreboardEntry e in scoreboardEntries) {
				if (killerAiPhotonViewId >= 0 && e.aiPhotonViewId == killerAiPhotonViewId) {
					containsKiller = true;
					break;
				}
				if (killerAiPhotonViewId < 0 && e.aiPhotonViewId < 0 && killer == e.player) {
					containsKiller = true;
					break;
				}
			}
			if (!containsKiller) {
				photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, killer, killerAiPhotonViewId, 0, 1, 0);
			}
		}

		if (killer != null && !string.IsNullOrEmpty(killerName) && !string.IsNullOrEmpty(killeeName)) {
			UIManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, killerName, killeeName);
		}

		PhotonNetwork.SendOutgoingCommands();
	}

	/// <summary>
	/// Records the death in deadPlayers on every client; the master only broadcasts the named
	/// out-of-bounds message and leaves the scoreboard unchanged.
	/// </summary>
	[PunRPC]
	protected void ReportBoundsDeath(PhotonPlayer player, int aiPhotonViewId) {
		string playerName = string.Empty;

		// update dead players
		bool alreadyDead = false;
		foreach (ScoreboardEntry p in deadPlayers) {
			if (aiPhotonViewId >= 0 && p.aiPhotonViewId == aiPhotonViewId) {
				alreadyDead = true;
				break;
			}
			if (aiPhotonViewId < 0 && p.aiPhotonViewId < 0 && player == p.player) {
				alreadyDead = true;
				break;
			}
		}
		if (!alreadyDead) {
			ScoreboardEntry pe = new ScoreboardEntry();
			pe.player = player;
			pe.aiPhotonViewId = aiPhotonViewId;
			deadPlayers.Add(pe);
		}

		if (!PhotonNetwork.isMasterClient)
			return;

		// do bounds death
		ScoreboardEntry playerEntry = new ScoreboardEntry();
		foreach (ScoreboardEntry e in scoreboardEntries) {
			if (e.player == player && e.aiPhotonViewId == aiPhotonViewId) {
				playerEntry = e;
				playerName = playerEntry.name;
				break;
			}
		}

		if (player != null && !string.IsNullOrEmpty(playerName)) {
			UIManager.Instance().photonView.RPC("ReportBoundsDeath", PhotonTargets.All, playerName);
		}

		PhotonNetwork.SendOutgoingCommands();
	}

	/// <summary>
	/// The new master reassigns bot rows to itself and rebroadcasts every row. It also starts the
	/// countdown if none has been registered yet. Every client then re-sorts and refreshes the
	/// list.
	/// </summary>
	private void OnMasterClientSwitched(PhotonPlayer newMaster) {
		if (PhotonNetwork.player == newMaster) {
			// scoreboardEntries is invalid because AIPlayer photonView.owner is always the master, so switch to own player
			for (int i = 0; i < scoreboardEntries.Count; i++) {
				if (scoreboardEntries[i].aiPhotonViewId >= 0) {
					ScoreboardEntry entry = scoreboardEntries[i];
					entry.player = PhotonNetwork.player;
					scoreboardEntries[i] = entry;
				}
				ScoreboardEntry entry2 = scoreboardEntries[i];
				photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, entry2.player, entry2.aiPhotonViewId, entry2.xp, entry2.kills, entry2.deaths);
			}
			if (!registeredStartMatch) {
				photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() - PhotonNetwork.GetPing() / 1000f, StartTimerLength());
			}
		}

		SortScores();
		UIManager.Instance().RefreshPlayerList(scoreboardEntries);
		nextPlayerListRefresh = Time.time + 5f;
	}

	/// <summary>
	/// Master replies only to the newcomer with what is left of its own countdown. Example: a 30 s
	/// timer, master Start 12 s ago and 50 ms ping give 17.95 s; the receiver then subtracts its
	/// own ping.
	/// </summary>
	[PunRPC]
	protected void DeclareArrival(PhotonPlayer newPlayer) {
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC("RegisterStartMatch", newPlayer, StartTimerLength() - (Time.time - startTime) - PhotonNetwork.GetPing() / 1000f, StartTimerLength());
			PhotonNetwork.SendOutgoingCommands();
		}
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		if (joinLeavePanel != null && joinLeaveEntry != null) {
			Text text = Instantiate(joinLeaveEntry, joinLeavePanel);
			if (newPlayer == PhotonNetwork.player) {
				text.text = Localizer.String("gr_76", false, new string[] {
					string.Format("<color=#CCFFFF>{0}</color>", newPlayer.NickName)
				});
			} else {
				text.text = Localizer.String("gr_76", false, new string[] { newPlayer.NickName });
			}
			text.color = joinColor;
			text.gameObject.SetActive(true);
			Destroy(text.gameObject, 4f);
		}

		// User Joined, report all our current scores to him
		foreach (ScoreboardEntry entry in scoreboardEntries) {
			if (entry.player == PhotonNetwork.player) {
				photonView.RPC("UpdateMatchScoreboard", newPlayer, (int)ScoreboardOp.UpdateScores, entry.player, entry.aiPhotonViewId, entry.xp, entry.kills, entry.deaths);
			}
		}
		if (PhotonNetwork.isMasterClient) {
			// add this player to the scoreboard
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, newPlayer, -1, 0, 0, 0);
		}
		PhotonNetwork.SendOutgoingCommands();

		UpdatePlayerCounts();
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		if (joinLeavePanel != null && joinLeaveEntry != null) {
			Text text = Instantiate(joinLeaveEntry, joinLeavePanel);
			if (player == PhotonNetwork.player) {
				text.text = Localizer.String("gr_188", false, new string[] {
					string.Format("<color=#CCFFFF>{0}</color>", player.NickName)
				});
			} else {
				text.text = Localizer.String("gr_188", false, new string[] { player.NickName });
			}
			text.color = leaveColor;
			text.gameObject.SetActive(true);
			Destroy(text.gameObject, 4f);
		}

		// Local direct call, so this client drops the human row even without a message from the
		// master.
		UpdateMatchScoreboard((int)ScoreboardOp.Remove, player, -1, 0, 0, 0);

		// Only the master goes on to broadcast the removal and refresh the player counts.
		if (!PhotonNetwork.isMasterClient)
			return;

		// notify players that the clients left
		photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.Remove, player, -1, 0, 0, 0);
		PhotonNetwork.SendOutgoingCommands();

		UpdatePlayerCounts();
	}

	/// <summary>
	/// Bot rows are stored with the master as player, so the master removes them with its own
	/// player and the bot's view ID.
	/// </summary>
	public virtual void OnAILeft(AIPlayer aiPlayer) {
		if (PhotonNetwork.isMasterClient) {
			// remove player from the player list
			photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.Remove, PhotonNetwork.player, aiPlayer.AiPhotonViewId(), 0, 0, 0);
		}
	}

	protected virtual void CreateAIs(int numAIs, bool start = false) {
		for (int i = 0; i < numAIs; i++)
			AIPlayer.Create(start);
	}

	public void PrintScoreboard() {
	}

	/// <summary>
	/// Pausing the app fills in the results screen and ends the match; EndMatch guards against a
	/// second run when focus is also lost.
	/// </summary>
	protected virtual void OnApplicationPause(bool pause) {
		if (pause) {
			MenuMatchOverMP.Instance().Populate(RemainingPlayers(), TotalPlayers());
			EndMatch();
		}
	}

	protected virtual void OnApplicationFocus(bool focus) {
		if (!focus) {
			MenuMatchOverMP.Instance().Populate(RemainingPlayers(), TotalPlayers());
			EndMatch();
		}
	}

	/// <summary>
	/// Zeroes xp, kills and deaths while keeping rows, names, ping and rating; the order is not
	/// re-sorted here.
	/// </summary>
	[PunRPC]
	protected void ResetMatchScoreboard() {
		for (int i = 0; i < scoreboardEntries.Count; i++) {
			ScoreboardEntry entry = scoreboardEntries[i];
			entry.xp = 0;
			entry.kills = 0;
			entry.deaths = 0;
			scoreboardEntries[i] = entry;
		}
	}

	/// <summary>
	/// Updates the row matching both player and AI id; with no matching row the report is ignored.
	/// </summary>
	[PunRPC]
	protected void ReportPing(PhotonPlayer player, int playerAiPhotonViewId, int ping, int performanceRating) {
		if (player == null) {
			return; // bug fix, may shed some light into random rpc invalid target parameter errors
		}
		for (int i = 0; i < scoreboardEntries.Count; i++) {
			if (scoreboardEntries[i].player == player) {
				if (scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId) {
					ScoreboardEntry entry = scoreboardEntries[i];
					entry.ping = ping;
					entry.performanceRating = performanceRating;
					scoreboardEntries[i] = entry;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Master only: adds the xp delta to the matching row and broadcasts the new total. At 10000 xp
	/// or more the room is closed. With no matching row, a new row is created with the delta as its
	/// total.
	/// </summary>
	[PunRPC]
	protected void IncrementXP(PhotonPlayer player, int playerAiPhotonViewId, int xp) {
		if (!PhotonNetwork.isMasterClient)
			return;
		for (int i = 0; i < scoreboardEntries.Count; i++) {
			if (scoreboardEntries[i].player == player) {
				if (scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId) {
					int newXp = scoreboardEntries[i].xp + xp;
					photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, player, playerAiPhotonViewId, newXp, scoreboardEntries[i].kills, scoreboardEntries[i].deaths);
					if (newXp >= 10000 && !PhotonNetwork.offlineMode && PhotonNetwork.room != null && PhotonNetwork.room.IsOpen) {
						CloseRoom();
					}
					return;
				}
			}
		}
		photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, player, playerAiPhotonViewId, xp, 0, 0);
	}

	/// <summary>
	/// Only the player's human row is updated; bot rows keep their rating.
	/// </summary>
	[PunRPC]
	protected void UpdatePerformanceRating(PhotonPlayer player, int performanceRating) {
		for (int i = 0; i < scoreboardEntries.Count; i++) {
			if (scoreboardEntries[i].player == player) {
				if (scoreboardEntries[i].aiPhotonViewId < 0) {
					ScoreboardEntry entry = scoreboardEntries[i];
					entry.performanceRating = performanceRating;
					scoreboardEntries[i] = entry;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Central scoreboard mutation run on every client. A human row matches only on both player and
	/// AI id, while a bot row matches on view ID alone. An update therefore also reassigns a bot
	/// row to the player given, which keeps bot rows with the current master. A null player can
	/// only remove bot rows that have no player.
	/// </summary>
	[PunRPC]
	protected void UpdateMatchScoreboard(int scoreboardOp, PhotonPlayer player, int playerAiPhotonViewId, int xp, int kills, int deaths) {
		if (player == null) {
			if ((ScoreboardOp)scoreboardOp == ScoreboardOp.Remove) {
				System.Collections.Generic.List<ScoreboardEntry> toRemove = new System.Collections.Generic.List<ScoreboardEntry>();
				foreach (ScoreboardEntry entry in scoreboardEntries) {
					if (entry.player == null && entry.aiPhotonViewId == playerAiPhotonViewId) {
						toRemove.Add(entry);
					}
				}
				foreach (ScoreboardEntry entry in toRemove) {
					scoreboardEntries.Remove(entry);
				}
			}
			return; // bug fix, may shed some light into random rpc invalid target parameter errors
		}
		switch ((ScoreboardOp)scoreboardOp) {
		case ScoreboardOp.UpdateScores:
			for (int i = 0; i < scoreboardEntries.Count; i++) {
				if (scoreboardEntries[i].player != player || scoreboardEntries[i].aiPhotonViewId != playerAiPhotonViewId) {
					if (scoreboardEntries[i].aiPhotonViewId < 0) {
						continue;
					}
					if (scoreboardEntries[i].aiPhotonViewId != playerAiPhotonViewId) {
						continue;
					}
				}
				ScoreboardEntry entry = scoreboardEntries[i];
				entry.player = player;
				entry.xp = xp;
				entry.kills = kills;
				entry.deaths = deaths;
				scoreboardEntries[i] = entry;
				SortScores();
				// Keeps the mirror of the local human row current, including ping and rating from
				// the stored row.
				if (player == PhotonNetwork.player && playerAiPhotonViewId < 0) {
					_myScore.player = player;
					_myScore.aiPhotonViewId = playerAiPhotonViewId;
					_myScore.xp = xp;
					_myScore.kills = kills;
					_myScore.deaths = deaths;
					_myScore.name = player.name;
					_myScore.ping = entry.ping;
					_myScore.performanceRating = entry.performanceRating;
				}
				UIManager.Instance().RefreshPlayerList(scoreboardEntries);
				nextPlayerListRefresh = Time.time + 5f;
				return;
			}
			// No row matched, so a new one is built with zero ping: a human is named after the
			// player, a bot after the fakeName of the AIPlayer on that view.
			ScoreboardEntry newEntry = new ScoreboardEntry();
			newEntry.player = player;
			newEntry.aiPhotonViewId = playerAiPhotonViewId;
			newEntry.xp = xp;
			newEntry.kills = kills;
			newEntry.deaths = deaths;
			newEntry.ping = 0;
			if (playerAiPhotonViewId < 0)
				newEntry.name = player.name;
			else {
				PhotonView newAiView = PhotonView.Find(playerAiPhotonViewId);
				if (newAiView != null) {
					AIPlayer newAi = newAiView.GetComponent<AIPlayer>();
					if (newAi != null) {
						newEntry.name = newAi.fakeName;
					}
				}
			}
			// A bot whose view or AIPlayer cannot be found yet has no name and is not added.
			if (!string.IsNullOrEmpty(newEntry.name)) {
				scoreboardEntries.Add(newEntry);
				SortScores();
				UIManager.Instance().RefreshPlayerList(scoreboardEntries);
				nextPlayerListRefresh = Time.time + 5f;
			}
			if (player == PhotonNetwork.player && playerAiPhotonViewId < 0) {
				_myScore.player = player;
				_myScore.aiPhotonViewId = playerAiPhotonViewId;
				_myScore.xp = xp;
				_myScore.kills = kills;
				_myScore.deaths = deaths;
				_myScore.name = player.name;
			}
			break;
		// Removes only the first matching row and stops; a missing row leaves the list unchanged.
		case ScoreboardOp.Remove:
			for (int i = 0; i < scoreboardEntries.Count; i++) {
				if (scoreboardEntries[i].player != player || scoreboardEntries[i].aiPhotonViewId != playerAiPhotonViewId) {
					if (scoreboardEntries[i].aiPhotonViewId < 0) {
						continue;
					}
					if (scoreboardEntries[i].aiPhotonViewId != playerAiPhotonViewId) {
						continue;
					}
				}
				scoreboardEntries.RemoveAt(i);
				SortScores();
				UIManager.Instance().RefreshPlayerList(scoreboardEntries);
				nextPlayerListRefresh = Time.time + 5f;
				return;
			}
			break;
		}
	}

	/// <summary>
	/// Recounts humans and bots, then rebuilds the list in ranking order: higher xp first, then
	/// more kills, then fewer deaths, then lower AI id (humans at -1 before bots), then rows
	/// without a player, then by player name. Example: xp 50 with 2 kills ranks above xp 50 with 1
	/// kill. An empty list is left as it is.
	/// </summary>
	private void SortScores() {
		numRealPlayers = 0;
		numFakePlayers = 0;
		if (scoreboardEntries.Count > 0) {
			System.Collections.Generic.List<ScoreboardEntry> newSortedScores = new System.Collections.Generic.List<ScoreboardEntry>();
			foreach (ScoreboardEntry entry in scoreboardEntries) {
				if (entry.aiPhotonViewId < 0) {
					numRealPlayers++;
				} else {
					numFakePlayers++;
				}
				newSortedScores.Add(entry);
			}
			newSortedScores.Sort((ScoreboardEntry e1, ScoreboardEntry e2) => {
				if (e1.xp > e2.xp) {
					return -1;
				} else if (e1.xp < e2.xp) {
					return 1;
				}
				if (e1.kills > e2.kills) {
					return -1;
				} else if (e1.kills < e2.kills) {
					return 1;
				}
				if (e1.deaths < e2.deaths) {
					return -1;
				} else if (e1.deaths > e2.deaths) {
					return 1;
				}
				if (e1.aiPhotonViewId < e2.aiPhotonViewId) {
					return -1;
				} else if (e1.aiPhotonViewId > e2.aiPhotonViewId) {
					return 1;
				}
				if (e1.player == null && e2.player != null) {
					return -1;
				} else if (e1.player != null && e2.player == null) {
					return 1;
				} else if (e1.player == null && e2.player == null) {
					return 0;
				} else {
					return e1.player.name.CompareTo(e2.player.name);
				}
			});
			scoreboardEntries = newSortedScores;
		}
	}

	public override void OnLeftRoom() {
	}

	public bool GameHasEnded() {
		return hasLeftMatch;
	}

	/// <summary>
	/// Freezes bodies and leaves the room first, then hides input and HUD, stops AI jobs and
	/// disables every behaviour on the players before opening the match-over menu and purging the
	/// pool.
	/// </summary>
	public virtual void EndMatch() {
		if (hasLeftMatch) {
			return;
		}

		Freeze();
		PhotonNetwork.LeaveRoom();
		hasLeftMatch = true;
		inputManager.SetActive(false);
		gameplayCanvas.SetActive(false);
		foreach (NetworkedPlayer np in networkedPlayers) {
			foreach (AIController controller in np.GetComponentsInChildren<AIController>()) {
				controller.KillAllJobs();
			}
			foreach (MonoBehaviour mb in np.GetComponentsInChildren<MonoBehaviour>()) {
				mb.enabled = false;
			}
		}
		MenusManager.Instance().OpenMenu(MenuType.MP_MATCH_OVER);

		ObjectPoolManager.Instance.Purge();
	}

	/// <summary>
	/// Disables animation, fire effects and every behaviour on each body, then moves the body under
	/// this manager's transform, so destroying the NetworkedPlayer objects afterwards, as CleanUp
	/// does, does not take a body that was their child with it.
	/// </summary>
	public void Freeze() {
		foreach (NetworkedPlayer np in networkedPlayers) {
			if (np != null) {
				foreach (Animator animator in np.GetComponentsInChildren<Animator>()) {
					animator.enabled = false;
				}
				foreach (FireEffect fireEffect in np.GetComponentsInChildren<FireEffect>()) {
					fireEffect.enabled = false;
				}
				Body body = np.GetBody();
				if (body != null) {
					foreach (MonoBehaviour mb in body.GetComponentsInChildren<MonoBehaviour>()) {
						if (mb != null) {
							mb.enabled = false;
						}
					}
					body.transform.SetParent(this.transform);
				}
			}
		}
	}

	/// <summary>
	/// Destroys every NetworkedPlayer object in the scene, not only those registered with this
	/// manager.
	/// </summary>
	public void CleanUp() {
		foreach (NetworkedPlayer np in FindObjectsOfType<NetworkedPlayer>()) {
			Destroy(np.gameObject);
		}
	}

	/// <summary>
	/// Always returns true; the row has default values if the local player never received an
	/// update.
	/// </summary>
	public bool MyScore(out ScoreboardEntry myScore) {
		myScore = _myScore;
		return true;
	}

	/// <summary>
	/// Values are written and read in the same order; the view owner writes and the other clients
	/// overwrite their copies.
	/// </summary>
	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			stream.SendNext(matchStarted);
			stream.SendNext(totalPlayers);
			stream.SendNext(lootDropped);
		} else {
			matchStarted = (bool)stream.ReceiveNext();
			totalPlayers = (int)stream.ReceiveNext();
			lootDropped = (int)stream.ReceiveNext();
		}
	}

	/// <summary>
	/// Freezes, leaves and marks the match as left, destroys the player objects through the current
	/// manager or directly, then loads the "Empty" scene and opens the start menu at the end of the
	/// frame.
	/// </summary>
	public void LeaveEarly() {
		Freeze();
		PhotonNetwork.LeaveRoom();
		hasLeftMatch = true;
		MatchManager instance = MatchManager.Instance();
		if (instance != null) {
			instance.CleanUp();
		} else {
			foreach (NetworkedPlayer np in FindObjectsOfType<NetworkedPlayer>()) {
				if (np != null)
					Destroy(np.gameObject);
			}
		}
		Application.LoadLevel("Empty");
		StartCoroutine(WaitThenOpenMenu(MenuType.START));
	}

	private IEnumerator WaitThenOpenMenu(MenuType menuType) {
		yield return new WaitForEndOfFrame();
		MenusManager.Instance().OpenMenu(menuType);
	}
}
