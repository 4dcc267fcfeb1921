/*
 * Runs a scripted single-player tutorial match as a MatchManager subclass, driven by one step
 * counter that only AdvanceTutorial moves forward. Each trigger passes the step it expects, and
 * calls for any other step are ignored. This lets timers, player callbacks and EndMatch race to
 * end a step without skipping the next one. Odd steps from 1 to 9 show a prompt and freeze input.
 * Steps 2, 4, 6 and 8 hide the prompt, unfreeze input and arm a 15-second fallback. Step 10
 * scatters loot, step 11 spawns the AIs for a timed round, step 12 shows the end prompt, and step
 * 13 leaves the room through QuitTutorial.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class TutorialManager : MatchManager
{

    
    
    #region tutorial
    [SerializeField]
    private GameObject prompt1;
    [SerializeField]
    private GameObject prompt2;
    [SerializeField]
    private GameObject prompt3;
    [SerializeField]
    private GameObject prompt4;
    [SerializeField]
    private GameObject prompt5;
    [SerializeField]
    private GameObject prompt5_a;
    [SerializeField]
    private GameObject prompt5_b;
    [SerializeField]
    private GameObject prompt6;

    [SerializeField]
    private Animator smgAnimator;


    [SerializeField]
    private GameObject playerCounter;

    [SerializeField]
    public Transform startPosition;

    [SerializeField]
    public Transform zoneStartPosition;

    [SerializeField]
    private Transform lootOrigin;
    [SerializeField]
    private Transform lootForward;
    [SerializeField]
    private Transform lootRight;


    [SerializeField]
    private GameObject firstTutObj;
    [SerializeField]
    private GameObject otherTutObj;

    /// <summary>
    /// Set in Awake, so Current() returns the most recently awoken tutorial manager, or null before
    /// any has awoken.
    /// </summary>
    private static TutorialManager tutorialManager;

    public static TutorialManager Current()
    {
        return tutorialManager;
    }

    /// <summary>
    /// Starts at 0, and AdvanceTutorial raises it one at a time through 13. Every step check in
    /// this class compares against it.
    /// </summary>
    private int tutorialStep = 0;

    /// <summary>
    /// Accumulated only while tutorialStep is 2 and never reset.
    /// </summary>
    private float totalMoveDist = 0;

    /// <summary>
    /// Counts armor pickups only while tutorialStep is 8.
    /// </summary>
    private int totalPickups = 0;

    /// <summary>
    /// Seconds of shooting summed while tutorialStep is 4.
    /// </summary>
    private float totalShootTime = 0;

    /// <summary>
    /// Makes sure the match-end sound plays at most once for this instance.
    /// </summary>
    private bool playedEndSound = false;
    #endregion

    /// <summary>
    /// Losing the Photon connection always ends the tutorial and goes back to the start menu rather
    /// than into a game.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
        QuitTutorial(false);
    }

    /// <summary>
    /// Registers the static instance and freezes input until step 2. After 6 seconds it moves from
    /// step 0 to 1, unless something else has already advanced the tutorial by then.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        tutorialManager = this;
        StartCoroutine(WaitThenDo(6f, () =>
        {
            if(tutorialStep == 0)
                AdvanceTutorial(0);
        }));

        InputManager.Freeze();
    }

    protected override void Start()
    {
        base.Start();

        // Set after base.Start, so this value is what GameController.difficulty holds when the
        // tutorial begins.
        GameController.difficulty = Difficulty.EASY;
    }

    /// <summary>
    /// The empty override stops MatchManager's per-frame Update logic from running in the tutorial.
    /// </summary>
    protected override void Update()
    {
        //do nothing
    }

    #region old
    /// <summary>
    /// Runs the action once after waitTime seconds, and a null action does nothing. Callers recheck
    /// tutorialStep inside the action because the step may have changed during the wait.
    /// </summary>
    private IEnumerator WaitThenDo(float waitTime, System.Action action)
    {
        yield return new WaitForSeconds(waitTime);

        if (action != null)
            action();
    }

    /// <summary>
    /// Sums movement only during step 2. It advances once the total is strictly over 20, so with
    /// 0.5 per call the 41st call advances. After that the step is 3 and further calls are ignored.
    /// </summary>
    public void PlayerMoved(float dist)
    {
        if(tutorialStep == 2)
        {
            totalMoveDist += dist;

            if(totalMoveDist > 20f)
            {
                AdvanceTutorial(2);
            }
        }
    }

    /// <summary>
    /// Sums the per-frame time spent shooting during step 4. At 60 frames per second, about 121
    /// shooting frames pass the 2-second mark.
    /// </summary>
    public void PlayerShot(float deltaTime)
    {
        if(tutorialStep == 4)
        {
            totalShootTime += deltaTime;

            if(totalShootTime > 2f)
            {
                AdvanceTutorial(4);
            }
        }
    }

    /// <summary>
    /// Each SMG pickup during step 6 starts its own 1.5-second delay. The step check inside the
    /// closure and in AdvanceTutorial lets only the first one advance.
    /// </summary>
    public void PlayerPickedUpSMG()
    {
        if(tutorialStep == 6)
        {
            StartCoroutine(WaitThenDo(1.5f, () =>
            {
                if(tutorialStep == 6)
                    AdvanceTutorial(6);
            }));
        }
    }

    /// <summary>
    /// The second and each later armor pickup during step 8 start a 1.5-second delayed advance, and
    /// only the first to fire takes effect.
    /// </summary>
    public void PlayerPickedUpArmor()
    {
        if(tutorialStep == 8)
        {
            totalPickups++;
            if(totalPickups >= 2)
            {
                StartCoroutine(WaitThenDo(1.5f, () =>
                {
                    if (tutorialStep == 8)
                        AdvanceTutorial(8);
                }));
            }
        }
    }

    /// <summary>
    /// True from step 11 onward, which covers the AI round, the end prompt and quitting.
    /// </summary>
    public bool ShouldDoPlayZone()
    {
        //wait for circle shrink
        return tutorialStep >= 11;
    }

    /// <summary>
    /// The step argument is the value the caller expects tutorialStep to hold. For example, if the
    /// 15-second fallback from step 2 fires after the player already moved 20 units, tutorialStep
    /// is 3 and the call returns without effect.
    /// </summary>
    public void AdvanceTutorial(int step)
    {
        if (tutorialStep != step) return;

        float rand = 0;

        tutorialStep++;
        #region tutorial
        // Switches on the new value, so each case is the code that runs on entering that step.
        switch(tutorialStep)
        {
            case 1: //wait and show stick prompt
                UIManager.Instance().HideGameplayUI();
                prompt1.SetActive(true);
                break;
            case 2: //accept stick prompt
                prompt1.SetActive(false);
                SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
                InputManager.Unfreeze();
                UIManager.Instance().ShowGameplayUI();

                // Fallback so the tutorial moves on after 15 seconds even if the player never
                // covers 20 units.
                StartCoroutine(WaitThenDo(15f, () =>
                {
                    if(tutorialStep == 2)
                    {
                        AdvanceTutorial(2);
                    }
                }));

                break;
            case 3: //show move prompt
                prompt2.SetActive(true);
                UIManager.Instance().HideGameplayUI();
                SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
                // Input stays frozen while prompt2 is shown, until step 4 unfreezes it.
                InputManager.Freeze();
                break;
            case 4: //accept move prompt
                prompt2.SetActive(false);
                SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
                InputManager.Unfreeze();
                UIManager.Instance().ShowGameplayUI();

                StartCoroutine(WaitThenDo(15f, () =>
                {
                    if (tutorialStep == 4)
                    {
                        AdvanceTutorial(4);
                    }
                }));
                break;
            case 5: //show shoot prompt, drop smgs

                int smgIndex;
                
                prompt3.SetActive(true);
                SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
                InputManager.Freeze();
                UIManager.Instance().HideGameplayUI();

                // One random base heading shared by all five SMGs, so the ring is rotated as a
                // whole.
                rand = Random.Range(-90f, 90f);
                // Places five SMGs 72 degrees apart (5 × 72 = 360) around the base heading, each
                // with ±15 degrees of jitter, 2 to 5 units out. With rand = 30 the headings are
                // roughly 30, 102, 174, 246 and 318 degrees. If SamplePosition finds no navmesh
                // point, that SMG is skipped, so fewer than five can appear.
                for(smgIndex = 0; smgIndex <  5; smgIndex++)
                {
                    NavMeshHit hit;

                    //try and pick a spawn position near the player but that is on navmesh and not within 2m of the player
                    if (NavMesh.SamplePosition(NetworkedPlayer.myPlayer.transform.position + Quaternion.Euler(0, 72 * smgIndex + rand + Random.Range(-15f, 15f), 0) * Vector3.forward * Random.Range(2f, 5f), out hit, Mathf.Infinity, ~0))
                    {

                        //make a weapon power up
                        GunPickup newLoot = GunPickup.CreateSMG();
                        // Dropped 1 unit above the sampled point. Random.Range(0,2) returns 0 or
                        // 1, so about half land flipped 180 degrees about the forward axis, each
                        // with a random yaw.
                        newLoot.Drop(hit.position + Vector3.up * 1, (Random.Range(0,2) == 0 ? Quaternion.Euler(Vector3.forward * 180) : Quaternion.identity) * Quaternion.Euler(Vector3.up * Random.Range(0f,360f)), false);
                    }
                }

                break;
            case 6: //accept shoot prompt
                prompt3.SetActive(false);
                SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
                InputManager.Unfreeze();
                UIManager.Instance().ShowGameplayUI();
                // The "Tutorial" animator flag is true only during step 6 and is cleared again in
                // step 7.
                smgAnimator.SetBool("Tutorial", true);

                StartCoroutine(WaitThenDo(15f, () =>
                {
                    if (tutorialStep == 6)
                    {
                        AdvanceTutorial(6);
                    }
                }));
                break;
            case 7: //clear loot, then pickups, show armor prompt

                // Removes every visible GunPickup, including any SMGs left on the ground, and
                // deregisters each from the local player before deactivating it.
                foreach(GunPickup pickup in FindObjectsOfType<GunPickup>())
                {
                    if (!pickup.IsHidden())
                    {
                        pickup.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
                        pickup.gameObject.SetActive(false);
                    }
                }

                rand = Random.Range(-90f, 90f);
                // Seven armor pieces at 51-degree spacing (7 × 51 = 357), each with ±10 degrees of
                // jitter and 2 to 5 units out. As with the SMGs, failed samples are skipped.
                for (int armorIndex = 0; armorIndex < 7; armorIndex++)
                {
                    NavMeshHit hit;

                    if (NavMesh.SamplePosition(NetworkedPlayer.myPlayer.transform.position + Quaternion.Euler(0, 51 * armorIndex + rand + Random.Range(-10f, 10f), 0) * Vector3.forward * Random.Range(2f, 5f), out hit, Mathf.Infinity, ~0))
                    {
                        ClothingPickup newLoot = ClothingPickup.CreateRandom(Rarity.COUNT);
                        newLoot.Drop(hit.position + Vector3.up * 1, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f), false);
                    }
                        
                }

                prompt4.SetActive(true);
                SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
                InputManager.Freeze();
                smgAnimator.SetBool("Tutorial", false);
                UIManager.Instance().HideGameplayUI();
                break;
            case 8:  //accept armor prompt
                prompt4.SetActive(false);
                SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
                InputManager.Unfreeze();
                UIManager.Instance().ShowGameplayUI();


                // Fallback that ends the armor step after 15 seconds even if fewer than two pieces
                // were picked up.
                StartCoroutine(WaitThenDo(15f, () =>
                {
                    if (tutorialStep == 8)
                    {
                        AdvanceTutorial(8);
                    }
                }));
                break;
            case 9: //clear loot, show goal prompt

                // Clears every visible WorldPickup, not only guns as in step 7, so leftover armor
                // goes too.
                foreach(WorldPickup pickup in FindObjectsOfType<WorldPickup>())
                {
                    if (!pickup.IsHidden())
                    {
                        pickup.DeregisterWithPlayer(NetworkedPlayer.myPlayer);
                        pickup.gameObject.SetActive(false);
                    }
                }

                // prompt5 stays visible through step 10, while its two panels are swapped. It is
                // hidden in step 11.
                prompt5.SetActive(true);
                prompt5_a.SetActive(true);

                SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
                UIManager.Instance().HideGameplayUI();
                InputManager.Freeze();
                break;
            case 10: //drop loot prompt
                prompt5_a.SetActive(false);
                prompt5_b.SetActive(true);
                SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);

                
                // Loot drops run as a coroutine over several frames while prompt5_b is shown.
                // Input stays frozen from step 9 until step 11.
                StartCoroutine(DropTutorialLoot());

                break;
            case 11: //spawn AIs, tutorial

                playerCounter.SetActive(true);

                // The player's position in the arena's normalized coordinates, used as the centre
                // for placing AI spawns.
                Vector2 myPos = Arena.Current().WorldPositionToNormalizedPosition(NetworkedPlayer.myPlayer.transform.position);

                foreach (AIPlayer ai in FindObjectsOfType<AIPlayer>())
                {
                    if (ai != null && ai.photonView != null)
                    {
                        // Each AI is offset 0.1 to 0.2 normalized units on each axis with a random
                        // sign. For example, myPos (0.5, 0.5) plus (-0.15, 0.12) gives (0.35,
                        // 0.62), which is then turned into a walkable world position.
                        Vector2 normPos;

                        //set spawn position to somewhere not too close to the player
                        ai.SetSpawnPosition(
                            Arena.Current().NormalizedPositionToWalkablePosition(myPos + 
                            new Vector2(Random.Range(0.1f, 0.2f) * (Random.Range(0, 2) == 0 ? -1 : 1), Random.Range(0.1f, 0.2f) * (Random.Range(0, 2) == 0 ? -1 : 1)),
                            out normPos, true));

                        // ai is already known to be non-null here, so the condition selects
                        // PhotonNetwork.masterClient as the DoSpawn target.
                        ai.photonView.RPC("DoSpawn", (ai != null) ? PhotonNetwork.masterClient : ai.photonView.owner);
                    }
                }

                prompt5.SetActive(false);
                SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
                UIManager.Instance().ShowGameplayUI();
                InputManager.Unfreeze();








                // 3 × 60 = 180 seconds. This ends the AI round if it is still running, and it
                // competes with OnAILeft and EndMatch, which also advance step 11.
                StartCoroutine(WaitThenDo(3 * 60, () =>
                {
                    if (tutorialStep == 11)
                    {
                        AdvanceTutorial(11);
                    }
                }));

                break;
            case 12: //end tutorial, show finished prompt, all ai's die, stop gameplay
                // Sends Die to all clients for every AIPlayer found, with a zero vector and 0 as
                // arguments.
                foreach (AIPlayer ai in FindObjectsOfType<AIPlayer>())
                {
                    ai.photonView.RPC("Die", PhotonTargets.All, Vector3.zero, 0f);
                }

                prompt6.SetActive(true);

                // Chooses the end panel from the stored flag, which step 13 sets only after this
                // prompt has been shown.
                if (GameController.HasDoneTutorial())
                {
                    firstTutObj.SetActive(false);
                    otherTutObj.SetActive(true);
                }
                else
                {
                    firstTutObj.SetActive(true);
                    otherTutObj.SetActive(false);
                }

                if (!playedEndSound)
                {
                    SoundManager.PlaySound2D(GameSound.Gameplay_MatchEnd, 0.5f);
                    playedEndSound = true;
                }
                
                UIManager.Instance().HideGameplayUI();
                InputManager.Freeze();
                break;
            case 13: //wait, then go back to start menu
                UIManager.Instance().ShowGameplayUI();
                prompt6.SetActive(false);
                // Read before SetDoneTutorial. First-time players then go straight into a random
                // game, while repeat players return to the start menu.
                bool hadDoneTutorial = GameController.HasDoneTutorial();
                GameController.SetDoneTutorial();
                QuitTutorial(!hadDoneTutorial);
                break;
            default:
                break;

        }
        #endregion
    }

    /// <summary>
    /// The empty override turns off MatchManager's pause handling during the tutorial.
    /// </summary>
    protected override void OnApplicationPause(bool pause)
    {
        //dont do anything on pause
    }

    /// <summary>
    /// The empty override turns off MatchManager's focus handling.
    /// </summary>
    protected override void OnApplicationFocus(bool focus)
    {
        //dont do anything on focus
    }

    /// <summary>
    /// Only has an effect while tutorialStep is 11. At any other step AdvanceTutorial ignores it.
    /// </summary>
    public override void EndMatch()
    {
        AdvanceTutorial(11);
    }
    /// <summary>
    /// Leaves the Photon room, purges pooled objects, runs CleanUp and destroys every
    /// NetworkedPlayer object. It then either loads the Empty scene and opens the start menu, or
    /// waits for the lobby so it can join a random game.
    /// </summary>
    public void QuitTutorial(bool goPlay)
    {
        PhotonNetwork.LeaveRoom();


        ObjectPoolManager.Instance.Purge();
        CleanUp();
        foreach (NetworkedPlayer player in FindObjectsOfType<NetworkedPlayer>())
        {
            Destroy(player.gameObject);
            
        }
        if (!goPlay)
        {
            Application.LoadLevel("Empty");
            StartCoroutine(WaitThenOpenStartMenu());
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
            StartCoroutine(WaitThenJoinRandomGame());
        }
        
    }

    /// <summary>
    /// Polls every frame for up to 5 seconds for the client to be back in the lobby after
    /// LeaveRoom. If it never gets there, it tears down the game camera, loads the Empty scene and
    /// opens the start menu instead.
    /// </summary>
    private IEnumerator WaitThenJoinRandomGame()
    {
        float timeout = Time.time + 5f;
        while(!PhotonNetwork.insideLobby && Time.time < timeout)
        {
            yield return new WaitForEndOfFrame();
        }
        if (PhotonNetwork.insideLobby)
        {
            NetworkManagerTorrinex.Instance().JoinRandomGame(false);
        }
        else
        {
            // GameCamera.Instance returns a Camera, so the GameCamera component is fetched from it
            // to call TearDown.
            Camera c = GameCamera.Instance();
            if (c != null)
            {
                c.GetComponent<GameCamera>().TearDown();
            }
            Application.LoadLevel("Empty");
            MenusManager.Instance().OpenMenu(MenuType.START);
        }
    }

    private IEnumerator WaitThenOpenStartMenu()
    {
        yield return new WaitForEndOfFrame();
        MenusManager.Instance().OpenMenu(MenuType.START);
    }


    /// <summary>
    /// When the last AI leaves during step 11, the round ends one second later. AdvanceTutorial's
    /// own step check drops the call if the step has moved on by then.
    /// </summary>
    public override void OnAILeft(AIPlayer aiPlayer)
    {
        base.OnAILeft(aiPlayer);

        if (tutorialStep == 11 && FindObjectsOfType<AIPlayer>().Length == 0)
        {
            StartCoroutine(WaitThenDo(1, () =>
                {
                    AdvanceTutorial(11);
                }));
        }
    }

    /// <summary>
    /// Overrides the match start with a fixed spawn point, a countdown, four AIs and spawns for the
    /// human players.
    /// </summary>
    protected override IEnumerator StartMatch(float waitTime, float totalTime)
    {
        NetworkedPlayer.SetMySpawnPosition(startPosition.position);

        float startWait = Time.time;
        // The countdown always lasts 3.5 seconds, and waitTime is only passed to the UI as the
        // countdown's total.
        float endWait = Time.time + 3.5f;
        while (Time.time < endWait)
        {
            UIManager.Instance().UpdateCountdownTimer(endWait - Time.time, waitTime);
            yield return new WaitForEndOfFrame();
        }

        //pregame

        CreateAIs(4, false);

        foreach (NetworkedPlayer player in FindObjectsOfType<NetworkedPlayer>())
        {
            if (player != null && !(player is AIPlayer) && player.photonView != null)
            {
                // AIPlayers are filtered out by the condition above, so each DoSpawn call targets
                // the player's owner.
                player.photonView.RPC("DoSpawn", (player is AIPlayer) ? PhotonNetwork.masterClient : player.photonView.owner);
            }
        }

        // Counts room players plus AIs, for example 1 human and 4 AIs gives 5.
        totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;

        // Set last, after the spawns and the player count.
        matchStarted = true;
    }
    #endregion
    #region loot
    /// <summary>
    /// Scatters 50 randomly chosen pickups at random walkable points across the whole arena. Rarity
    /// and type weights come from the current server settings.
    /// </summary>
    private IEnumerator DropTutorialLoot()
    {
        // Picked once per call from 0, 1 or 2 with weights 1, 4 and 1. The same count is used for
        // every non-pistol gun in this call.
        int ammoPileCount = Util.WeightedChoice<int>(new float[] { 1, 4, 1 }, new int[] { 0, 1, 2 });

        Vector2 normPos;

        for (int lootIndex = 0; lootIndex < 50; lootIndex++)
        {
            //every ten drops, we wait a bit
            if (lootIndex % 10 == 1)
                yield return new WaitForSeconds(0.05f);

            // Rarity is chosen for every item but only used by weapons and clothing.
            Rarity rarity = Util.WeightedChoice<Rarity>(new float[] { ServerSideSettings.CurrentSettings().extra_commonDropRate, ServerSideSettings.CurrentSettings().extra_uncommonDropRate, ServerSideSettings.CurrentSettings().extra_rareDropRate }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });

            NavMeshHit hit;
            //assign a loot type within our current loot area
            switch (Util.WeightedChoice<LootArea.LootType>(new float[] { ServerSideSettings.CurrentSettings().extra_weaponDropRate, ServerSideSettings.CurrentSettings().extra_clothingDropRate, ServerSideSettings.CurrentSettings().extra_consumableDropRate }, new LootArea.LootType[] { LootArea.LootType.WEAPONS, LootArea.LootType.CLOTHING, LootArea.LootType.CONSUMABLES }))
            {
                case LootArea.LootType.WEAPONS:
                    //drop a random weapon around the player, with a specific rarity

                    GunPickup newGun = GunPickup.CreateRandom(rarity);
                    // Dropped half a unit above a random walkable point, flipped about half the
                    // time like the SMGs, with a random yaw.
                    newGun.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normPos) + Vector3.up * .5f, 
                        (Random.Range(0, 2) == 0 ? Quaternion.Euler(Vector3.forward * 180) : Quaternion.identity) * Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));

                    // Pistols never get ammo piles.
                    if(newGun.GetGunType() != Gun.Type.PISTOL)
                    {
                        //drop a random amount of ammo
                        for (int i = 0; i < ammoPileCount; i++)
                        {
                            Quaternion randomRot = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
                            // Each pile is 0.7 to 1.5 units from the gun, at a random heading.
                            Vector3 randomPos = newGun.transform.position + randomRot * Vector3.forward * Random.Range(.7f, 1.5f); ;

                            // Skips an ammo pile if the navmesh path from the gun to it is
                            // blocked.
                            if (NavMesh.Raycast(newGun.transform.position, randomPos, out hit, ~0))
                                continue; //if we are dropping ammo in a bad position, don't!

                            //create the ammo pickup
                            AmmoPickup newAmmo = AmmoPickup.Create(newGun.GetGunType());
                            // Ammo sits 0.25 units above its point, lower than the other drops.
                            newAmmo.Drop(randomPos + Vector3.up * .25f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
                        }
                    }

                    break;
                case LootArea.LootType.CLOTHING:
                    ClothingPickup newLoot = ClothingPickup.CreateRandom(rarity);
                    newLoot.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normPos) + Vector3.up * .5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
                    break;
                case LootArea.LootType.CONSUMABLES:
                    // Consumables pick ammo, health or grenade as 0, 1 or 2 using their own server
                    // weights.
                    switch (Util.WeightedChoice<int>(new float[] { ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate, ServerSideSettings.CurrentSettings().grenadeDropRate }, new int[] { 0, 1, 2 }))
                    {
                        case 0: //ammo (no rarity)
                            // Loose ammo is only ever SMG, shotgun or rifle, never pistol.
                            Gun.Type type = Util.WeightedChoice(new float[] { ServerSideSettings.CurrentSettings().smgDropRate, ServerSideSettings.CurrentSettings().shotgunDropRate, ServerSideSettings.CurrentSettings().rifleDropRate }, new Gun.Type[] { Gun.Type.SMG, Gun.Type.SHOTGUN, Gun.Type.RIFLE });
                            AmmoPickup newAmmo = AmmoPickup.Create(type);
                            //drop a random amount of ammo in a random location
                            newAmmo.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normPos) + Vector3.up * .5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
                            break;
                        case 1:
                            HealthPickup newHealth = HealthPickup.Create();
                            newHealth.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normPos) + Vector3.up * .5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
                            break;
                        case 2:
                            GrenadePickup newGrenade = GrenadePickup.Create();
                            newGrenade.Drop(Arena.Current().NormalizedPositionToWalkablePosition(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), out normPos) + Vector3.up * .5f, Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)));
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
}
