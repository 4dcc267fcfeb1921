/*
 * Builds the whole session at launch. It resets the engine, points PlayerPrefs at the given path,
 * registers the project's layers, the bullet collision rules and the level scenes, then hands
 * Engine.Build one callback that makes the networked prefabs before the boot scene. Inside
 * BootScene, Factory runs first, because the wardrobe panels list its clothing ids and the prize
 * buttons find entries by those ids. Menus, prompts and managers are wired to each other through
 * field names given as name and value pairs. A final pass hands every root object to Fill, and a
 * single Engine.Step then runs the first frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Scene;

// The engine's part at launch: a fresh world, the project's layers, prefabs and level scenes, then
// the boot scene with the objects that live for the whole session, and its first frame.
public static class Boot
{
	public static void Start(string prefsPath)
	{
		Engine.Reset();
		PlayerPrefs.path = prefsPath;
		// The order fixes the numbers: Players is registered at 8, Pickups at 9, and so on up to
		// Bullets at 14. NetworkPrefabs builds the pickups mask as one layer above Players, so
		// Pickups must stay right after Players.
		string[] layers = { "Players", "Pickups", "Walls", "Roof", "AR", "HighScoreSnapshot", "Bullets" };
		for (int i = 0; i < layers.Length; i++)
		{
			Engine.AddLayer(8 + i, layers[i]);
		}
		// Bullets meet players and walls only.
		int bullets = LayerMask.NameToLayer("Bullets");
		// All 32 layers are walked, the Bullets layer itself included, so bullets also pass
		// through one another.
		for (int i = 0; i < 32; i++)
		{
			if (i != LayerMask.NameToLayer("Players") && i != LayerMask.NameToLayer("Walls"))
			{
				Physics.IgnoreLayerCollision(bullets, i);
			}
		}
		// The three battle maps share one builder, Tutorial has its own, and Empty builds nothing.
		foreach (string level in new[] { "battleMap1", "battleMap2", "battleMap3" })
		{
			Engine.RegisterScene(level, LevelScenes.BattleMap);
		}
		Engine.RegisterScene("Tutorial", LevelScenes.Tutorial);
		Engine.RegisterScene("Empty", () => { });
		Engine.Build(() => { NetworkPrefabs(); BootScene(); });
		Engine.Step();
	}

	/// <summary>
	/// One entry per trophy. Its length sets how many trophy blanks the best scores panel and each
	/// results art list get, and the whole array goes to TrophiesManager as trophyScoreReq, so
	/// adding a trophy here grows all of them together.
	/// </summary>
	static readonly int[] trophyScores = { 0, 250, 750, 1500, 3000 };

	static void BootScene()
	{
		// Built first: the wardrobe loop below asks it for clothing ids, and Prize finds entries
		// by those ids.
		PrefabFactory factory = Factory();

		GameObject game = Obj("GameController");
		// Made before the start menu exists, then reparented onto its screen further down.
		BestScoresUI bestScores = New<BestScoresUI>("BestScores", null, "trophies", Blanks(game, "trophy", trophyScores.Length));
		Add<GameController>(game, "bestScoresUI", bestScores);
		Localizer localizer = New<Localizer>("Localizer", null);
		// Overwrites the localizer's fields from the JSON beside the executable. File.ReadAllText
		// throws if the file is missing, which stops the boot here.
		JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localizer.json")), localizer);
		New<ServerSideSettings>("ServerSideSettings", null);
		New<NetworkManagerTorrinex>("NetworkManager", null);
		New<TrophiesManager>("TrophiesManager", null, "trophyScoreReq", trophyScores);
		New<Purchaser>("Purchaser", null);
		GameObject sound = Obj("SoundManager");
		// One named, empty clip per GameSound value, in the order Enum.GetValues gives (by
		// underlying value), plus three looping sources for music, static and wind.
		Add<SoundManager>(sound, "clips", Array.ConvertAll((GameSound[])Enum.GetValues(typeof(GameSound)), s => new AudioClip { name = s.ToString() }),
			"musicSource", Loop(sound, "Music"), "staticSource", Loop(sound, "Static"), "windSource", Loop(sound, "Wind"));
		New<CurrencyUI>("CurrencyUI", null);
		New<ConfirmationWindow>("ConfirmationWindow", null);
		New<ConnectionOverlay>("ConnectionOverlay", null);
		New<DebugWindow>("DebugWindow", null);
		New<TorrinexTimer>("TorrinexTimer", null);
		New<MenuArena>("MenuArena", null);
		Snapshot<ShareSnapshot, SnapshotShareCamera>("ShareSnapshot", "shareSnapshot");
		Snapshot<HighScoreSnapshot, SnapshotCamera>("HighScoreSnapshot", "highScoreSnapshot");

		GameObject menus = Obj("MenusManager");
		MenuStart start = Menu<MenuStart>(menus, "Start", MenuType.START);
		MenuCharacter character = Menu<MenuCharacter>(menus, "Character", MenuType.CHARACTER);
		MenuMatchOverMP matchOver = Menu<MenuMatchOverMP>(menus, "MatchOver", MenuType.MP_MATCH_OVER);
		MenuLevelSelectSP levelSelectSP = Menu<MenuLevelSelectSP>(menus, "LevelSelectSP", MenuType.LEVEL_SELECT_SP);
		MenuLevelSelectMP levelSelectMP = Menu<MenuLevelSelectMP>(menus, "LevelSelectMP", MenuType.LEVEL_SELECT_MP);
		// Showing a level select screen switches the mode: offline for single player, online for multiplayer; its Play joins a match.
		New<OfflineMode>("OfflineMode", levelSelectSP.menuObj);
		New<OnlineMode>("OnlineMode", levelSelectMP.menuObj);
		New<MenuSwitchButton>("PlayButton", levelSelectSP.menuObj, "menuType", MenuType.MP_JOIN);
		New<MenuSwitchButton>("PlayButton", levelSelectMP.menuObj, "menuType", MenuType.MP_JOIN);
		// The join menu is made inline because nothing else here keeps a reference to it. All
		// seven menus reach the manager in this order.
		Add<MenusManager>(menus, "menus", new Menu[] { start, character, Menu<MenuJoin>(menus, "Join", MenuType.MP_JOIN), matchOver,
			Menu<MenuArSetup>(menus, "ArSetup", MenuType.AR_SETUP), levelSelectSP, levelSelectMP });

		GameObject prompts = Obj("JoinGamePrompts");
		// Only the death prompt gets an extra field, deathMenu, which points at the match over
		// menu. The start and death prompts share the SideMessage clips.
		Add<JoinGamePromptController>(prompts, "startPrompt", Prompt("StartPrompt", prompts, "SideMessage"),
			"deathPrompt", Prompt("DeathPrompt", prompts, "SideMessage", "deathMenu", matchOver), "bottomPrompt", Prompt("BottomPrompt", prompts, "BottomMessage"));

		// The start menu's screen and its buttons.
		GameObject screen = start.menuObj;
		// Passing false keeps its local position, rotation and scale, rather than its world ones,
		// when it moves under the start screen.
		bestScores.transform.SetParent(screen.transform, false);
		New<LocalizedString>("ScoreLabel", bestScores.gameObject, "id", "gr_179").gameObject.AddComponent<Text>();
		New<VersionAndPlayers>("Version", screen, "text", New<Text>("VersionText", screen));
		New<MenuSwitchButton>("PlayButton", screen, "menuType", MenuType.MP_JOIN);
		New<MenuSwitchButton>("CharacterButton", screen, "menuType", MenuType.CHARACTER);
		New<TutBut>("TutorialButton", screen);
		New<LeaderboardsButton>("LeaderboardsButton", screen);
		WatchAgainMenu watchAgain = New<WatchAgainMenu>("WatchAgainMenu", screen);
		GameObject freeGems = Obj("FreeGemsButton", screen);
		// The same free gems object is both the start menu's button and the only entry in the
		// watch again menu's list.
		Set(start, "freeGemsButton", freeGems);
		Set(watchAgain, "freeGemsButtons", new[] { freeGems });
		Set(watchAgain, "frames", Blanks(watchAgain.gameObject, "frame", 3));
		New<ShowMenuArena>("ShowMenuArena", screen);
		New<RateUsPrompt>("RateUsPrompt", screen, "appStoreLinkAnd", "https://play.google.com/store/apps/details?id=com.example.gunsroyale");
		// These four toggles are shared. Indexes 1 to 3 go to both the start menu and the settings
		// menu, so both drive the same Animation components, while the online toggle at 0 belongs
		// to the start menu alone.
		Animation[] toggles = Blanks<Animation>(screen, "toggle", 4);
		Set(start, "onlineToggleAnim", toggles[0]);
		Set(start, "soundToggleAnim", toggles[1]);
		Set(start, "aimAssistToggleAnim", toggles[2]);
		Set(start, "inviteToggleAnim", toggles[3]);
		GameObject settingsBG = Obj("SettingsBG", screen, false);
		SettingsMenu settings = New<SettingsMenu>("SettingsMenu", screen, "settingsBG", settingsBG, "soundToggleAnim", toggles[1], "aimAssistToggleAnim", toggles[2], "inviteToggleAnim", toggles[3]);
		Add<MotionSmoothing>(New<Slider>("MotionSmoothing", settingsBG, "value", 0.1f).gameObject);
		Button restore = New<Button>("RestoreButton", settings.gameObject);
		// Listeners run in the order they are added: the settings menu's handler first, then the
		// purchaser's restore.
		restore.onClick.AddListener(settings.RestorePurchases);
		restore.onClick.AddListener(() => Purchaser.Instance().RestorePurchases());
		// The intro ends in DoStartStuff.
		Set(start, "menuAnim", Add<Animator>(start.gameObject).Clip("StartMenuIntro", 1f, "Reset", "DoStartStuff"));
		Set(start, "bestScoresUI", bestScores.gameObject);
		Set(start, "rewardBox", New<RewardBox>("RewardBox", screen, "startMenuUI", start));
		// Five prices, each double the last, from 10 up to 160.
		UpgradeBar upgrades = New<UpgradeBar>("UpgradeBar", screen, "price", new[] { 10, 20, 40, 80, 160 });
		// Each stat gets two rows of five star images, in fields named by the stat plus 1 or 2.
		// For armorStars these are armorStars1 and armorStars2, whose blanks are named from
		// armorStars1_ and armorStars2_.
		foreach (string stars in new[] { "speedStars", "armorStars", "ammoStars", "coinsStars" })
		{
			Set(upgrades, stars + "1", Blanks<Image>(upgrades.gameObject, stars + "1_", 5));
			Set(upgrades, stars + "2", Blanks<Image>(upgrades.gameObject, stars + "2_", 5));
		}
		Set(start, "upgrader", upgrades);
		// The cross-promo widget the start menu plays, and the button that shows the icon it fetches.
		Animation crossPromo = New<Animation>("CrossPromo", screen);
		Set(start, "crossPromoAnim", crossPromo);
		PromoButton promo = New<PromoButton>("PromoButton", crossPromo.gameObject, "widget", crossPromo.gameObject);
		// objectToTexture is a public field, so it is set directly to the icon's object rather
		// than through a name and value pair.
		promo.objectToTexture = New<MeshRenderer>("PromoIcon", promo.gameObject, "sharedMaterial", new Material()).gameObject;

		// The character menu: the wardrobe by type, the prize crate, the way back.
		GameObject wardrobe = character.menuObj;
		// Only these five slot types get panels; the factory's backpack and armour types get none.
		foreach (Clothing.Type type in new[] { Clothing.Type.HAT, Clothing.Type.MASK, Clothing.Type.SHIRT, Clothing.Type.PANTS, Clothing.Type.SHOES })
		{
			// Panel names come from the enum's ToString, so HAT gives HATPanel, the first part of
			// the paths Prize looks up below.
			ClothingPanel panel = New<ClothingPanel>(type + "Panel", wardrobe, "type", type);
			New<RemoveButton>("RemoveButton", panel.gameObject);
			foreach (string id in factory.ClothingIds(type))
			{
				New<ClothingPanelEntry>(id, panel.gameObject, "clothingId", id);
			}
		}
		// The prizes for following the game or sharing it: a button on each entry opens the page, or the share sheet.
		SocialPrize social = New<SocialPrize>("SocialPrize", wardrobe, "idFacebook", "example", "urlTwitter", "https://twitter.com/example", "urlYoutube", "https://www.youtube.com/example");
		// Each path is a panel name followed by a clothing id. Transform.Find returns null for a
		// missing child, and GetComponent on that null throws, so these ids must stay in Factory's
		// list under the matching type.
		Prize(wardrobe, "HATPanel/clothing_hat_01", "FacebookButton", social.OpenFacebook);
		Prize(wardrobe, "MASKPanel/clothing_mask_01", "TwitterButton", social.OpenTwitter);
		Prize(wardrobe, "SHOESPanel/clothing_shoes_01", "YoutubeButton", social.OpenYoutube);
		Prize(wardrobe, "HATPanel/clothing_hat_02", "RateUsButton", social.OpenRateUs);
		// The share entry's button has two listeners: the lambda from Prize passes the entry to
		// ShareSnapshot, then the added ShareButton's Share runs.
		Button share = Prize(wardrobe, "MASKPanel/clothing_mask_02", "ShareButton", e => ShareSnapshot.Instance().Share(e));
		share.onClick.AddListener(share.gameObject.AddComponent<ShareButton>().Share);
		// The same loot box controller is also handed to the results menu below.
		LootBoxMenuController lootBox = New<LootBoxMenuController>("LootBox", wardrobe);
		Set(character, "lootBox", lootBox);
		New<PrizePanel>("PrizePanel", wardrobe);
		MenuSwitchButton back = New<MenuSwitchButton>("BackButton", wardrobe, "menuType", MenuType.START);
		back.gameObject.AddComponent<Button>().onClick.AddListener(back.OnClick);
		back.gameObject.AddComponent<BackButton>();

		// The results: trophy art for each trophy, the prize crate, and the way home.
		GameObject results = matchOver.menuObj;
		// Five art lists, each sized to the trophy count and named for the field it fills.
		foreach (string art in new[] { "trophies", "trophyTitles", "topBands", "midBands", "bottomBands" })
		{
			Set(matchOver, art, Blanks(results, art, trophyScores.Length));
		}
		Set(matchOver, "lootBox", lootBox);
		// The results wait for a new trophy to be shown before they pay; the picture button comes after.
		Set(matchOver, "dmAnimator", Add<Animator>(matchOver.gameObject).Clip("NoTrophy", 1.5f, "NoTrophy", "ShowPictureButton")
			.Clip("GetTrophy", 3f, "GetTrophy", "DoResultsMenu", "ResultsSound", "ShowPictureButton"));
		Set(matchOver, "rankValueText", New<Text>("RankValue", results));
		Set(matchOver, "scoreValueText", New<Text>("ScoreValue", results));
		Set(matchOver, "coinsValueText", New<Text>("CoinsValue", results));
		Set(matchOver, "prizePanel", New<PrizePanel>("MatchPrizePanel", results));
		// Unlike the other switch buttons, this one also sets leaveMatch.
		New<MenuSwitchButton>("HomeButton", results, "menuType", MenuType.START, "leaveMatch", true);

		// FindObjectsOfTypeAll also returns inactive objects, so screens and panels built hidden
		// are reached too. Only roots are passed, giving one call per hierarchy.
		foreach (Transform t in Resources.FindObjectsOfTypeAll<Transform>())
		{
			if (t.parent == null)
			{
				Fill(t.gameObject);
			}
		}
	}

	// The objects PUN makes by name in a match: players, bots, pickups, grenades and bullets.
	static void NetworkPrefabs()
	{
		// Both player prefabs share the Players layer, and the bot's masks are built from this
		// number.
		int players = LayerMask.NameToLayer("Players");
		Prefab("Prefabs/NetworkedPlayer", Player<NetworkedPlayer>(players).gameObject);
		AIPlayer bot = Player<AIPlayer>(players);
		// Both the bot's agent and its controller start disabled in the prefab.
		Add<NavMeshAgent>(bot.gameObject, "enabled", false);
		// targetMask is the Players layer's bit. pickupsMask is the next bit up, which is the
		// Pickups layer only because of the order Start registers layers in: with Players at 8
		// this is 1 << 9.
		Add<AIController>(bot.gameObject, "aiPlayer", bot, "targetMask", (LayerMask)(1 << players), "pickupsMask", (LayerMask)(1 << (players + 1)), "enabled", false);
		Prefab("Prefabs/AIPlayer", bot.gameObject);
		Pickup<GunPickup>();
		Pickup<AmmoPickup>();
		Pickup<HealthPickup>();
		Pickup<ClothingPickup>();
		Pickup<CratePickup>();
		Pickup<GrenadePickup>();
		GameObject grenade = Obj("Grenade");
		Add<PhotonView>(grenade);
		Add<SphereCollider>(grenade, "radius", 0.2f);
		// The falloff curve runs in a straight line from 1 at time 0 to 0 at time 1, and the
		// damage bounds are 0.1 and 0.6.
		Add<Grenade>(grenade, "rigidbody", Add<Rigidbody>(grenade), "damageRadius", 4f, "minDamage", 0.1f, "maxDamage", 0.6f, "damageFalloffCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f));
		Prefab("Prefabs/Grenade", grenade);
		GameObject bullet = Obj("NetworkedProjectile");
		// Putting it on the Bullets layer means the collision rules from Start apply, so it meets
		// only players and walls.
		bullet.layer = LayerMask.NameToLayer("Bullets");
		Add<PhotonView>(bullet);
		Add<Rigidbody>(bullet, "useGravity", false);
		Add<NetworkedProjectile>(bullet, "sphereCollider", Add<SphereCollider>(bullet, "isTrigger", true, "enabled", false, "radius", 0.1f), "speed", 20f);
		Prefab("Prefabs/NetworkedProjectile", bullet);
	}

	static T Player<T>(int layer) where T : NetworkedPlayer
	{
		// The object is named after the type, which gives NetworkedPlayer or AIPlayer.
		GameObject player = Obj(typeof(T).Name);
		player.layer = layer;
		Add<PhotonView>(player);
		// Centred one unit up with radius 0.5, the collider spans heights 0.5 to 1.5 above the
		// pivot.
		Add<SphereCollider>(player, "center", Vector3.up, "radius", 0.5f);
		return Add<T>(player);
	}

	static void Pickup<T>() where T : WorldPickup
	{
		// The prefab path is built from the type name, so GunPickup is stored at
		// Prefabs/GunPickup.
		GameObject pickup = Obj(typeof(T).Name);
		pickup.layer = LayerMask.NameToLayer("Pickups");
		Add<PhotonView>(pickup);
		Add<SphereCollider>(pickup, "isTrigger", true, "radius", 1f);
		// A groundMask of 1 selects only layer 0.
		Add<T>(pickup, "model", Obj("Model", pickup), "groundMask", (LayerMask)1);
		Prefab("Prefabs/" + pickup.name, pickup);
	}

	// A button on a wardrobe entry that calls its prize's call with the entry.
	static Button Prize(GameObject wardrobe, string path, string name, Action<ClothingPanelEntry> call)
	{
		ClothingPanelEntry entry = wardrobe.transform.Find(path).GetComponent<ClothingPanelEntry>();
		Button button = New<Button>(name, entry.gameObject);
		// The lambda captures this entry, so each button reports its own entry.
		button.onClick.AddListener(() => call(entry));
		return button;
	}

	// A join prompt slides on with NewGame and holds until Reset slides it off, whose end calls End.
	static JoinGamePrompt Prompt(string name, GameObject parent, string message, params object[] values)
	{
		// values passes extra name and value pairs straight through; only the death prompt uses
		// them.
		JoinGamePrompt prompt = New<JoinGamePrompt>(name, parent, values);
		Animator animator = Add<Animator>(prompt.gameObject).Clip(message + "_SlideOn", float.PositiveInfinity, "NewGame")
			.Clip(message + "_SlideOff", 0.5f, "Reset", "End").Clip(message + "_Clear", 0.2f, "QuickClear");
		Set(prompt, "animator", animator);
		return prompt;
	}

	static T Menu<T>(GameObject menus, string name, MenuType type) where T : Menu
	{
		// Each menu is named name plus Menu and gets its own screen named name plus Screen, under
		// the same manager object. For example, Start gives StartMenu and StartScreen.
		return New<T>(name + "Menu", menus, "menuType", type, "menuObj", Obj(name + "Screen", menus, false));
	}

	static AudioSource Loop(GameObject parent, string name)
	{
		// Each looping source gets an empty clip named after it.
		return New<AudioSource>(name, parent, "clip", new AudioClip { name = name }, "loop", true);
	}

	// A snapshot maker and its camera, which renders into the render texture the maker reads.
	static void Snapshot<T, C>(string name, string back) where T : ShareSnapshot where C : Component
	{
		GameObject root = Obj(name);
		// 256 by 256 with depth 0, so there is no depth buffer. The same texture is both the
		// camera's target and the snapshot's source.
		RenderTexture texture = new RenderTexture(256, 256, 0);
		GameObject lens = Obj(name + "Camera", root);
		T snapshot = Add<T>(root, "camera", Add<Camera>(lens, "targetTexture", texture), "snapshotRenderTexture", texture,
			"rankPlaqueImages", Blanks(root, "plaque", 3));
		// The back reference on the camera component uses whatever field name the caller passes,
		// shareSnapshot or highScoreSnapshot.
		Add<C>(lens, back, snapshot);
	}

	// The art the factory hands out: clothing, the starter heads, the two bodies and a gun per type.
	static PrefabFactory Factory()
	{
		List<Clothing> clothing = new List<Clothing>();
		// Every clothing object becomes a prefab under Clothing/ plus its id, and the list keeps
		// this order for the factory.
		foreach ((string id, Clothing.Type type) in new[] { ("clothing_shirt_001", Clothing.Type.SHIRT), ("clothing_shirt_01", Clothing.Type.SHIRT),
			("clothing_pants_00", Clothing.Type.PANTS), ("clothing_pants_01", Clothing.Type.PANTS), ("clothing_hat_00", Clothing.Type.HAT),
			("clothing_mask_00", Clothing.Type.MASK), ("clothing_shoes_00", Clothing.Type.SHOES), ("clothing_backpack_00", Clothing.Type.BACKPACK),
			("clothing_helmet_00", Clothing.Type.HEAD_ARMOR), ("clothing_vest_00", Clothing.Type.BODY_ARMOR), ("clothing_legarmor_00", Clothing.Type.LEG_ARMOR),
			("clothing_hat_01", Clothing.Type.HAT), ("clothing_hat_02", Clothing.Type.HAT), ("clothing_mask_01", Clothing.Type.MASK), ("clothing_mask_02", Clothing.Type.MASK), ("clothing_shoes_01", Clothing.Type.SHOES) })
		{
			clothing.Add(Add<Clothing>(Obj(id), "id", id, "type", type));
			Prefab("Clothing/" + id, clothing[clothing.Count - 1].gameObject);
		}
		// Each head with its skin colour; its skin parts and the body's take that colour.
		Color light = new Color(1f, 0.86f, 0.74f), tan = new Color(0.9f, 0.7f, 0.52f), brown = new Color(0.65f, 0.45f, 0.3f), dark = new Color(0.42f, 0.28f, 0.2f);
		List<Head> heads = new List<Head>();
		foreach ((string id, Color skin) in new[] { ("male_head_00", light), ("male_head_01", tan), ("male_head_02", brown), ("male_head_03", dark),
			("female_head_00", light), ("female_head_01", tan), ("female_head_02", brown), ("female_head_03", dark) })
		{
			// male is true only when the id starts with male. female_head_00 starts with female,
			// so it gets false.
			heads.Add(Add<Head>(Obj(id), "id", id, "male", id.StartsWith("male"), "skinColor", skin));
			Skin(heads[heads.Count - 1].gameObject);
			Prefab("Heads/" + id, heads[heads.Count - 1].gameObject);
		}
		GameObject[] guns = new GameObject[5];
		for (int i = 0; i < guns.Length; i++)
		{
			// Indexes 0 to 4 are cast to Gun.Type to name the guns, so the array follows the
			// enum's order.
			guns[i] = Obj(((Gun.Type)i).ToString());
			Add<Gun>(guns[i], "fireEffect", New<FireEffect>("Muzzle", guns[i]));
			if ((Gun.Type)i != Gun.Type.FISTS)
			{
				// The pointer's local down runs along the barrel.
				GameObject laser = Obj("Laser", guns[i]);
				laser.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
				Add<LaserPointer>(laser, "lineRenderer", Add<LineRenderer>(laser, "positionCount", 2), "castMask", (LayerMask)LayerMask.GetMask("Players", "Walls"));
			}
			Prefab("Guns/" + guns[i].name, guns[i]);
		}
		return New<PrefabFactory>("PrefabFactory", null, "clothingPrefabs", clothing, "headPrefabs", heads,
			"maleBody", Body("MaleBody"), "femaleBody", Body("FemaleBody"), "gunPrefabs", guns);
	}

	static Body Body(string name)
	{
		GameObject body = Obj(name);
		// Both bones sit under the aim pivot, so turning the pivot moves the head and the hand
		// together.
		GameObject pivot = Obj("AimUpPivot", body);
		Obj("HeadBone", pivot).transform.localPosition = Vector3.up * 1.6f;
		Obj("HandBone", pivot).transform.localPosition = new Vector3(0.3f, 1f, 0.3f);
		Obj("Model", body).AddComponent<Animator>();
		Skin(body);
		// The Body component is added after the skin child exists and is returned for the
		// factory's body fields.
		Body b = body.AddComponent<Body>();
		Prefab("Bodies/" + name, body);
		return b;
	}

	static void Skin(GameObject part)
	{
		// Heads and bodies each get one child named Skin, carrying a SkinPart and a renderer with
		// its own new material.
		GameObject skin = Obj("Skin", part);
		skin.AddComponent<SkinPart>();
		Add<MeshRenderer>(skin, "sharedMaterial", new Material());
	}
}
