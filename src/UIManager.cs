/*
 * Runs the in-match heads-up display through one static instance: the pre-match countdown panel,
 * the player count, ping and connection warnings, inventory slots for guns, clothing, health packs
 * and grenades, and a fade-to-black screen cover. Gameplay code pushes state in through the Did*,
 * Update*, Set*Comparison and RPC methods. Each of these uses a switch to send an item type to its
 * matching slot. Button handlers pass input on to the local NetworkedPlayer. Ending the match
 * mostly goes through coroutines that wait a few seconds before calling MatchManager's EndMatch,
 * so the HUD hides or the screen fades first. Awake must run before other code calls Instance().
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIManager : Photon.PunBehaviour
{
	
	public class TopDog
	{
		public PhotonPlayer photonPlayer;
		public int aiPhotonViewId;
	}
	
	[SerializeField] private GameObject gameplayUI;
	[SerializeField] private GameObject connectionFailureObj;
	[SerializeField] private GameObject badPingObj;
	[SerializeField] private Text playerCountRemaining;
	[SerializeField] private Image xpBarFill;
	[SerializeField] private Text nextLevelText;
	[SerializeField] private Animator xpBarAnimator;
	[SerializeField] private Text killReportProto;
	[SerializeField] private GameObject startPanel;
	[SerializeField] private Image startProgressBar;
	[SerializeField] private RectTransform mapScale;
	[SerializeField] private RectTransform clouds;
	[SerializeField] private AnimationCurve progressCurve;
	[SerializeField] private GameObject onlineLoadingMessage;
	[SerializeField] private GameObject offlineLoadingMessage;
    private int lastSeconds = -1;

	private int     xpLevel;
	[SerializeField] private CanvasGroup screenCover;
	private const float killReportDuration = 2.0f;
	private const float killReportSpacing = 40f;
	private const float killReportSpeed = 10f;

	[SerializeField] private WeaponSlot pistolSlot, smgSlot, shotgunSlot, rifleSlot;
	[SerializeField] private ClothingSlot headSlot, faceSlot, bodySlot, legSlot, footSlot;
	[SerializeField] private HealthSlot healthSlot;
	[SerializeField] private GrenadeSlot grenadeSlot;
	[SerializeField] private GameObject pistolHighlight, smgHighlight, shotgunHighlight, rifleHighlight;
	[SerializeField] private ClothingSlot backpackSlot;
	[SerializeField] private DeathMessageQueue deathMessageQueue;
	[SerializeField] private Text healthText;
	[SerializeField] private Text grenadeText;
	[SerializeField] private MessageQueue messageQueue;
	[SerializeField] private Animator miniMapAnimator;

	/// <summary>
	/// Set in Awake by the most recent UIManager to wake; Instance() returns null until then.
	/// </summary>
	private static UIManager instance;
	/// <summary>
	/// Time of the last countdown reset. It is stamped in Awake and whenever UpdateCountdownTimer
	/// sees the remaining time rise, and it is static so other code can read it without the
	/// instance.
	/// </summary>
	public static float lastMatchmakingChange = 0;

	public static UIManager Instance()
	{
		return instance;
	}

	/// <summary>
	/// Remaining time from the previous UpdateCountdownTimer call, kept to detect the countdown
	/// going back up.
	/// </summary>
	private float lastTime = 0.0f;
	private bool first = true;
	void Awake()
	{
		// The start panel is shown here, before any countdown update arrives, and stays up until
		// HideStartPanel.
		lastMatchmakingChange = Time.time;
		instance = this;
		startPanel.SetActive(true);
	}
	
	private NetworkedPlayer topDogPlayer;
	private PhotonPlayer topDogOwner;
	private int topDogAiPhotonViewId;

	void Start()
	{
		// Needs an object tagged UICamera with a Camera under it; the canvas renders through that
		// camera.
		Camera uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponentInChildren<Camera>();
		Canvas canvas = this.GetComponentInChildren<Canvas>();
		canvas.worldCamera = uiCamera;

		SoundManager.PlayWindLoop();

		xpLevel = 0;

		// Only the loading message that matches the current network mode stays visible.
		if( NetworkManagerTorrinex.IsInOfflineMode() )
		{
		  onlineLoadingMessage.SetActive(false);
		}
		else
		{
		  offlineLoadingMessage.SetActive(false);
		}
	}
	
	public void ShowHideMiniMap() {
		SoundManager.PlaySound2D(GameSound.Menu_Switch,1.0f);
	}
	
	public void ShowGameplayUI() {
		gameplayUI.SetActive(true);
	}
	
	public void HideGameplayUI() {
		gameplayUI.SetActive(false);
	}

	public void OnConnectionFail()
	{
		 // Inside a tutorial the failure popup stays hidden, but the match still ends five seconds
		 // later.
		 if ( TutorialManager.Current() == null )
		 {
		   connectionFailureObj.SetActive(true);
		 }
		StartCoroutine(WaitThenQuit(5.0f));
	}

	private IEnumerator WaitThenQuit(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		MatchManager.Instance().EndMatch();
	}

	public void ShowHidePingWarning(int ping)
	{
		// Does nothing when no warning object is assigned or a tutorial is running.
		if( badPingObj == null || TutorialManager.Current() != null ) return;

		// A ping above 350 shows the warning, and 350 or lower hides it, so the warning clears as
		// soon as ping drops.
		if(ping > 350)
		{
			badPingObj.SetActive(true);
		}
		else
		{
			badPingObj.SetActive(false);
		}
	}

	public void UpdateCountdownTimer(float time, float totalTime )
	{
		// A rise in remaining time means the countdown restarted, so the matchmaking-change stamp
		// is refreshed. This runs before the null checks, so it happens even when the visuals are
		// missing.
		if( time > lastTime )
		{
			lastMatchmakingChange = Time.time;
		}
		lastTime = time;

		if( startProgressBar == null ) return;
		if( mapScale == null ) return;
		if( clouds == null ) return;

		// A non-positive total snaps everything to the finished state, which also avoids dividing
		// by zero.
		if( totalTime <= 0 )
		{
			startProgressBar.fillAmount = 1;
			mapScale.localScale = new Vector3( 1.1f, 1.1f, 1.1f );
			clouds.anchoredPosition = new Vector2( -550, 550 );
		}
		else
		{
			// Progress is 1 - time/totalTime, so 30 of 60 seconds left gives 0.5. The bar fill
			// passes through progressCurve, and the map scale follows that eased fill from 0.5 to
			// 1.1. The clouds slide by the raw progress up to 300, so 0.5 puts them at (-150,
			// 150).
			startProgressBar.fillAmount = progressCurve.Evaluate( 1 - (time/totalTime) );
			float scale = Mathf.Lerp( 0.5f, 1.1f, startProgressBar.fillAmount );
			float offset = Mathf.Lerp( 0, 300, 1 - (time/totalTime) );
			mapScale.localScale = new Vector3(scale,scale,scale);
			clouds.localPosition = new Vector2(-1 * offset, offset);
		}
	}

	public void HideStartPanel()
	{
		if( startPanel == null ) return;

		// Resets the bar, map scale and clouds to the start values that UpdateCountdownTimer lerps
		// from.
		startPanel.gameObject.SetActive(false);
		SoundManager.StopMenuMusic();
		if( startProgressBar != null )
		{
			startProgressBar.fillAmount = 0;
		}
		if( mapScale != null )
		{
			mapScale.localScale = new Vector3(0.5f,0.5f,0.5f);
		}
		if( clouds != null )
		{
			clouds.anchoredPosition = new Vector2(0,0);
		}
	}

	public void ChangeLevelText()
	{
		nextLevelText.text = xpLevel.ToString();
	}

	

	public void RefreshPlayerList(List<ScoreboardEntry> scores)
	{
		// Shows the alive count. Once the match has started and at most one entry remains, it
		// fills the match-over menu and schedules the end.
		int totalPlayers = MatchManager.Instance().TotalPlayers();

		int numAlive = scores.Count;
		// The alive count is capped at the match total, so 12 entries against a total of 10 shows
		// 10. Before the match starts, both numbers follow the entry count.
		if (numAlive > totalPlayers) numAlive = totalPlayers;
		if (!MatchManager.Instance().MatchStarted())
		{
			totalPlayers = scores.Count;
			numAlive = scores.Count;
		}

		playerCountRemaining.text = Localizer.String( "gr_53", true, numAlive.ToString() );

		if (MatchManager.Instance().MatchStarted() && numAlive <= 1)
		{
			// Passes 1 only when the single remaining entry is the local player with a negative AI
			// view ID; every other case, including zero entries, passes 2.
			if (scores.Count == 1 && scores[0].player == PhotonNetwork.player && scores[0].aiPhotonViewId < 0)
			{
				MenuMatchOverMP.Instance().Populate(1, totalPlayers);
			}
			else
			{
				MenuMatchOverMP.Instance().Populate(2, totalPlayers);
			}

			// Skipped once the game has ended, so a late refresh doesn't schedule a second end.
			if (!MatchManager.Instance().GameHasEnded())
				StartCoroutine(WaitThenEndGame(3.0f));
		}
	}

	private IEnumerator WaitThenEndMatch(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		MatchManager.Instance().EndMatch();
	}
	
	[PunRPC]
	public void ReportKill(string killerName, string killeeName)
	{
		// Called over the network; adds a killer/killee line to the death feed.
		deathMessageQueue.Enqueue(killerName, killeeName);
	}

	[PunRPC]
	public void ReportBoundsDeath(string playerName)
	{
		// Adds a death-feed entry for a player lost to the map bounds.
		deathMessageQueue.EnqueueBoundsDeath(playerName);
	}

	public void EndGameButtonClicked() {
		// Before the match starts the player just leaves, and in a tutorial the tutorial quits.
		// Otherwise the local player is killed so the normal death flow ends the game.
		if (!MatchManager.Instance().MatchStarted()) {
			MatchManager.Instance().LeaveEarly();
		} else if (TutorialManager.Current() != null) {
			TutorialManager.Current().QuitTutorial(false);
		} else {
			// kill player to end the game
			foreach(NetworkedPlayer p in FindObjectsOfType<NetworkedPlayer>()) {
				// The local human player is the locally owned NetworkedPlayer with a negative AI
				// view ID; locally owned AI bots are skipped.
				if (p.photonView.isMine && p.AiPhotonViewId() < 0) {
					if (p.IsAlive()) {
						// Die goes to all clients with an upward direction and a zero value, so
						// every client sees the death.
						p.photonView.RPC("Die", PhotonTargets.All, Vector3.up, 0.0f);
					} else {
						// A player that isn't alive yet is waited on instead of being killed now.
						StartCoroutine(WaitThenKillPlayer(p));
					}
					return;
				}
			}
			// No local human player was found, so the screen fades and the match ends after two
			// seconds.
			CoverScreen();
			StartCoroutine(WaitThenEndGame(2f));
		}
	}

	private IEnumerator WaitThenKillPlayer(NetworkedPlayer p) {
		// Polls once per frame for up to five seconds until the player is alive. If it comes alive
		// it is killed; if it was destroyed or time ran out, the screen covers and the match ends
		// after two seconds.
		float timeoutTime = Time.time + 5.0f;
		while (Time.time < timeoutTime && p != null && !p.IsAlive()) {
			yield return new WaitForEndOfFrame();
		}
		if (p != null && p.IsAlive()) {
			p.photonView.RPC("Die", PhotonTargets.All, Vector3.up, 0.0f);
		} else {
			CoverScreen();
			StartCoroutine(WaitThenEndGame(2f));
		}
	}

	private IEnumerator WaitThenEndGame(float waitTime)
	{
		// The gameplay HUD hides at once, before the wait, and the match ends only after waitTime.
		Instance().HideGameplayUI();
		yield return new WaitForSeconds(waitTime);
		MatchManager.Instance().EndMatch();
	}

	// Camera
	private CameraShake cameraShake;
	public void ShakeCamera(float strength, float duration)
	{
		// Camera shake is skipped entirely in AR mode.
		if (GameController.arMode) return;

		// The CameraShake component is looked up on first use and cached; without one the call
		// does nothing.
		if (cameraShake == null) 
		{
			cameraShake = GetComponent<CameraShake>();
		}

		if (cameraShake != null) 
		{
			cameraShake.Shake(strength, duration);
		}
	}
	
	public void CoverScreen() {
		StartCoroutine(coverScreen());
	}
	
	private IEnumerator coverScreen() {
		screenCover.gameObject.SetActive(true);
		while (screenCover.alpha != 1) {
			// Eases alpha toward 1 by closing 2 × deltaTime of the remaining gap each frame. At 60
			// fps that is about 3.3% per frame, so the fade slows as it nears opaque.
			screenCover.alpha = Mathf.Lerp(screenCover.alpha, 1.0f, 2.0f * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void UncoverScreen() {
		StartCoroutine(KeepScreenUncovered(1f));
	}
	
	private IEnumerator KeepScreenUncovered(float duration) {
		// For the whole duration the cover is switched off every frame, so a cover turned on
		// during that window is hidden again by the end of the frame.
		float endTime = Time.time + duration;
		while (Time.time < endTime) {
			if (screenCover.gameObject.activeSelf) {
				screenCover.gameObject.SetActive(false);
			}
			yield return new WaitForEndOfFrame();
		}
	}

	public void GunButtonPressed(int gunType) {
		// The int argument is cast to Gun.Type; nothing happens while there is no local player.
		if (NetworkedPlayer.myPlayer != null) {
			NetworkedPlayer.myPlayer.SwitchToGun((Gun.Type) gunType);
   		}
	}

	public void HealthButtonPressed() {
		if (NetworkedPlayer.myPlayer != null) {
			NetworkedPlayer.myPlayer.UseHealth();
		}
	}

	public void GrenadeButtonPressed() {
		if (NetworkedPlayer.myPlayer != null) {
			NetworkedPlayer.myPlayer.ThrowGrenade();
		}
	}

	// -- Weapon stuff -- //
	public void DidGetWeapon(Gun.GunDescriptor withDescriptor, bool alreadyCarrying, bool equip) {
		// Each gun type fills its own slot. A type outside these four fills none, but equip still
		// calls GunButtonPressed.
		switch (withDescriptor.type) {
			case Gun.Type.PISTOL:		pistolSlot.Populate(withDescriptor, alreadyCarrying);		break;
			case Gun.Type.SMG:		smgSlot.Populate(withDescriptor, alreadyCarrying); 	break;
			case Gun.Type.SHOTGUN:		shotgunSlot.Populate(withDescriptor, alreadyCarrying); 	break;
			case Gun.Type.RIFLE:		rifleSlot.Populate(withDescriptor, alreadyCarrying); 	break;
		}
		
		// Equipping uses the same path as the gun button and runs after the slot is populated.
		if (equip) GunButtonPressed((int) withDescriptor.type);
	}

	// -- Clothing stuff -- //
	public void DidGetClothing(Clothing.ClothingComboDescriptor withDescriptor) {
		// Six clothing types map one-to-one onto slots; any other type is ignored.
		switch (withDescriptor.type) {
			case Clothing.Type.HEAD_ARMOR:	headSlot.Populate(withDescriptor);	break;
			case Clothing.Type.MASK:	faceSlot.Populate(withDescriptor);	break;
			case Clothing.Type.BODY_ARMOR:	bodySlot.Populate(withDescriptor);	break;
			case Clothing.Type.LEG_ARMOR:	legSlot.Populate(withDescriptor);	break;
			case Clothing.Type.SHOES:	footSlot.Populate(withDescriptor);	break;
			case Clothing.Type.BACKPACK:	backpackSlot.Populate(withDescriptor);	break;
		}
	}

	public void DidChangeHealthPickups(int count) {
		healthSlot.Populate(count);
	}
	
	public void DidChangeGrenadePickups(int count) {
		grenadeSlot.Populate(count);
	}

	// -- Comparison Stuff -- //
	public void HighlightWeapon(Gun.Type ofType) {
		// All four highlights are cleared first, so at most one stays lit, and a type with no case
		// leaves all of them off.
		pistolHighlight.SetActive(false);
		smgHighlight.SetActive(false);
		shotgunHighlight.SetActive(false);
		rifleHighlight.SetActive(false);


		switch (ofType) {
			case Gun.Type.PISTOL: pistolHighlight.SetActive(true); break;
			case Gun.Type.SMG: smgHighlight.SetActive(true); break;
			case Gun.Type.SHOTGUN: shotgunHighlight.SetActive(true); break;
			case Gun.Type.RIFLE: rifleHighlight.SetActive(true); break;
		}
	}

	public void SetClothingComparison(Clothing.Type ofType, ClothingPickup forPickup) {
		switch (ofType) {
			case Clothing.Type.HEAD_ARMOR:	headSlot.SetComparison(forPickup);	break;
			case Clothing.Type.MASK:	faceSlot.SetComparison(forPickup);	break;
			case Clothing.Type.BODY_ARMOR:	bodySlot.SetComparison(forPickup);	break;
			case Clothing.Type.LEG_ARMOR:	legSlot.SetComparison(forPickup);	break;
			case Clothing.Type.SHOES:	footSlot.SetComparison(forPickup);	break;
			case Clothing.Type.BACKPACK:	backpackSlot.SetComparison(forPickup);	break;
		}
	}

	public void SetWeaponComparison(Gun.Type ofType, GunPickup forPickup) {
		switch (ofType) {
			case Gun.Type.PISTOL:	pistolSlot.SetComparison(forPickup);	break;
			case Gun.Type.SMG:	smgSlot.SetComparison(forPickup);	break;
			case Gun.Type.SHOTGUN:	shotgunSlot.SetComparison(forPickup);	break;
			case Gun.Type.RIFLE:	rifleSlot.SetComparison(forPickup);	break;
		}
	}

	public void SetHealthPickupComparison(HealthPickup forPickup) {
		healthSlot.SetComparison(forPickup);
	}

	public void SetGrenadePickupComparison(GrenadePickup forPickup) {
		grenadeSlot.SetComparison(forPickup);
	}

	// -- Low Ammo Stuff -- //
	public void UpdateHealthPacks(int amount, int capacity) {
		// Shown as amount/capacity, for example 2/5.
		healthText.text = string.Format("{0}/{1}", amount, capacity);
	}
	
	public void UpdateGrenades(int amount, int capacity) {
		grenadeText.text = string.Format("{0}/{1}", amount, capacity);
	}

	public void UpdateAmmo(Gun.Type type, int ammo, int capacity, int bonusCapacity) {
		// Only the SMG, shotgun and rifle slots track ammo; pistol or any other type is ignored.
		switch (type) {
			// Don't care about the Pistol -- shouldn't ever be called.
			case Gun.Type.SMG:		smgSlot.UpdateAmmo(ammo, capacity, bonusCapacity); 	break;
			case Gun.Type.SHOTGUN:	shotgunSlot.UpdateAmmo(ammo, capacity, bonusCapacity); 	break;
			case Gun.Type.RIFLE:	rifleSlot.UpdateAmmo(ammo, capacity, bonusCapacity); 	break;
		}
	}

	public void DidGetAmmo(Gun.Type ammoType) {
		switch (ammoType) {
			// Each ammo pickup plays the sound for its type before telling the slot.
			case Gun.Type.SMG:	SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_SMG, 1.0f);		smgSlot.GotAmmo();	break;
			case Gun.Type.SHOTGUN:	SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_SHOTGUN, 1.0f);	shotgunSlot.GotAmmo();	break;
			case Gun.Type.RIFLE:	SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_RIFLE, 1.0f);	rifleSlot.GotAmmo();	break;
		}
	}

	public void DidDenyAmmo(Gun.Type ammoType) {
		// Denied-ammo and dry-fire notices reach only the three ammo-using slots.
		switch (ammoType) {
			case Gun.Type.SMG:	smgSlot.DeniedAmmo();		break;
			case Gun.Type.SHOTGUN:	shotgunSlot.DeniedAmmo();	break;
			case Gun.Type.RIFLE:	rifleSlot.DeniedAmmo();		break;
		}
	}

	public void DidDryFire(Gun.Type ammoType) {
		switch (ammoType) {
			case Gun.Type.SMG:	smgSlot.DryFired();		break;
			case Gun.Type.SHOTGUN:	shotgunSlot.DryFired();		break;
			case Gun.Type.RIFLE:	rifleSlot.DryFired();		break;
		}
	}

	public void ShowMiniMap() {
		// Fires the Press trigger when an animator is assigned; otherwise does nothing.
		if (miniMapAnimator != null) {
			miniMapAnimator.SetTrigger("Press");
		}
	}
	
	[PunRPC]
	protected void PostMessage(string messageId, string replacementText, float messageDuration) {
		// The message ID is localized with replacementText substituted, then queued for
		// messageDuration seconds.
		messageQueue.Enqueue(Localizer.String(messageId, false, replacementText), messageDuration);
	}
}
