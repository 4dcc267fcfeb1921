/*
 * Builds the level scenes in code. BattleMap and Tutorial both begin with Hud, which makes the
 * canvas and input object their manager needs. Each then calls Map inside the manager's field
 * list, so the ground, arena, zone wall and cameras exist before the manager is added. Objects
 * reach each other through field names given as name and value pairs, and later steps find earlier
 * objects by child or prefab name, such as GameplayUI and SMGSlotArt in Tutorial or the splash in
 * World.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Scene;

// The level scenes: one builder for the battle maps, whose parts the Tutorial reuses. A square of
// walkable ground with the match's managers, the zone, the cameras, the input and the HUD, holding
// the objects the scripts reach; art and layout left unset are blanks.
public static class LevelScenes
{
	/// <summary>
	/// Half the map's side: the ground is 160 by 160, and the arena corners sit at -80 and 80 on x
	/// and z.
	/// </summary>
	const float half = 80f;

	public static void BattleMap()
	{
		GameObject canvas = Hud(out GameObject input);
		GameObject match = Obj("MatchManager");
		Add<PhotonView>(match);
		GameObject panel = Obj("JoinLeavePanel", canvas);
		// Map<Arena>() runs while the arguments are evaluated, before MatchManager is added.
		Add<MatchManager>(match, "arena", Map<Arena>(), "inputManager", input, "gameplayCanvas", canvas,
			"playersText", New<Text>("PlayersLabel", canvas), "numPlayersText", New<Text>("NumPlayers", canvas),
			"botsText", New<Text>("BotsLabel", canvas), "numBotsText", New<Text>("NumBots", canvas),
			"joinLeavePanel", panel.transform, "joinLeaveEntry", Add<Text>(Obj("JoinLeaveEntry", panel, false)),
			"joinColor", Color.green, "leaveColor", Color.red);
		Fill(match);
		// World must run after Map, because World looks up the splash prefab that Map registers.
		World(canvas);
	}

	// The map's world east of the zone's centre, along z -30 going east: a building whose roof hides
	// while the player is under it, a sliding door, a waypoint, then water with a ragdoll that drops in
	// at the start; the room's name on the HUD.
	static void World(GameObject hud)
	{
		// Looks up the splash by the name Map registers it under.
		GameObject splash = Engine.Prefab("Effects/Splash");

		GameObject building = Obj("Building");
		// Matching its 6 by 6 trigger box, the building spans x 25 to 31 and z -33 to -27.
		building.transform.position = new Vector3(28f, 0f, -30f);
		GameObject roof = Obj("Roof", building);
		Add<RoofSelect>(roof);
		GameObject[] panels = new GameObject[2];
		for (int i = 0; i < panels.Length; i++)
		{
			panels[i] = Obj("RoofPanel", roof);
			panels[i].layer = LayerMask.NameToLayer("Roof");
			// Panels at local x 1.5 and -1.5, each 3 units wide, together cover the building's 6
			// unit width at height 3.5, just above the trigger's top at 3.
			panels[i].transform.localPosition = new Vector3(1.5f - 3f * i, 3.5f, 0f);
			Add<BoxCollider>(panels[i], "size", new Vector3(3f, 0.2f, 6f));
		}
		Add<RoofTrigger>(building, "roofPanels", panels);
		// The trigger box runs from height 0 to 3.
		Add<BoxCollider>(building, "isTrigger", true, "center", Vector3.up * 1.5f, "size", new Vector3(6f, 3f, 6f));
		// The marker in the doorway turns toward the player coming from the west.
		GameObject port = Obj("VisPort", building);
		// Local x -3 is the building's west wall, at world x 25.
		port.transform.localPosition = new Vector3(-3f, 1.5f, 0f);
		GameObject shape = Obj("VisShape", port);
		// The 90 degree turn puts the shape's thin 0.2 side along x, so the shape fills the
		// opening in that wall.
		shape.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		shape.transform.localScale = new Vector3(2f, 3f, 0.2f);
		Add<VisPort>(port, "visShape", shape.transform);

		// Its doors part along z as a player comes within 2 units.
		GameObject door = Obj("SlidingDoor");
		// At x 36, 5 units east of the building. The yaw turns the doors' local x onto world z,
		// putting the right door at z -29.5 and the left at -30.5.
		door.transform.position = new Vector3(36f, 1f, -30f);
		door.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		GameObject right = Obj("RightDoor", door), left = Obj("LeftDoor", door);
		right.transform.localPosition = Vector3.left * 0.5f;
		left.transform.localPosition = Vector3.right * 0.5f;
		Add<SlidingDoor>(door, "triggerMask", (LayerMask)LayerMask.GetMask("Players"), "triggerRadius", 2f, "rightDoor", right.transform, "leftDoor", left.transform, "moveAmount", 1f, "moveTime", 0.5f);

		GameObject waypoint = Obj("Waypoint");
		// At x 44, between the door and the water.
		waypoint.transform.position = new Vector3(44f, 0f, -30f);
		Add<SphereCollider>(waypoint, "isTrigger", true, "center", Vector3.up, "radius", 1f);
		Add<Waypoint>(waypoint);
		Add<KeepRotating>(Obj("Arrow", waypoint), "degreesPerSecond", 90f);

		// Its surface at y 0.3.
		GameObject water = Obj("Water");
		water.layer = LayerMask.NameToLayer("Water");
		// The water box spans x 49 to 59 and z -35 to -25.
		water.transform.position = new Vector3(54f, -0.5f, -30f);
		Add<BoxCollider>(water, "isTrigger", true, "size", new Vector3(10f, 1.6f, 10f));
		Add<WaterSpin>(Obj("WaterSurface", water));
		GameObject ragdoll = Obj("Ragdoll");
		// The ragdoll stands inside the water's x and z span. Its bone starts 2 units higher, at y
		// 2.3, and with gravity on its rigidbody it falls through the surface at 0.3.
		ragdoll.transform.position = new Vector3(56f, 0.3f, -26f);
		Add<RagdollSplash>(ragdoll, "splashEffect", splash);
		GameObject bone = Obj("RagdollBone", ragdoll);
		bone.transform.localPosition = Vector3.up * 2f;
		Add<Rigidbody>(bone);
		Add<SphereCollider>(bone, "radius", 0.3f);
		Add<RagdollSplashTrigger>(bone);

		// The room's name, pulsing, with a sheen now and then.
		GameObject gameName = Obj("GameName", hud);
		Add<GameNameScript>(gameName, "text", New<Text>("GameNameText", gameName));
		Add<SinColor>(gameName, "colorA", Color.white, "colorB", Color.yellow, "speed", 3f);
		Add<UISheen>(gameName, "anim", Add<Animator>(Obj("Sheen", gameName)));
	}

	// The battle map's parts with the TutorialManager in the MatchManager's place, its prompts (each
	// accept button advances from its step), the skip screen and the start points.
	public static void Tutorial()
	{
		GameObject canvas = Hud(out GameObject input);
		// Finds Hud's children by name: GameplayUI here, and SMGSlotArt below, which Hud makes as
		// gun name plus SlotArt. Renaming either in Hud breaks these lookups.
		GameObject ui = canvas.transform.Find("GameplayUI").gameObject;
		GameObject go = Obj("TutorialManager");
		Add<PhotonView>(go);
		TutorialManager tutorial = Add<TutorialManager>(go, "arena", Map<TutorialArena>(), "inputManager", input, "gameplayCanvas", canvas,
			"smgAnimator", ui.transform.Find("SMGSlotArt").GetComponent<Animator>(), "playerCounter", Obj("PlayerCounter", ui, false),
			"startPosition", Obj("StartPosition").transform, "zoneStartPosition", Obj("ZoneStartPosition").transform);
		// startPosition is a public field, so the spawn point is moved after the manager already
		// holds it.
		tutorial.startPosition.position = new Vector3(-10f, 0f, -10f);
		GameObject prompt5 = Obj("Prompt5", canvas, false);
		Set(tutorial, "prompt5", prompt5);
		// Each accept button calls AdvanceTutorial with its pair's step; for example,
		// Prompt2Accept passes 3. Prompts 5_a and 5_b sit under prompt5 rather than the canvas.
		foreach ((string name, int step) in new[] { ("1", 1), ("2", 3), ("3", 5), ("4", 7), ("5_a", 9), ("5_b", 10), ("6", 12) })
		{
			GameObject prompt = Obj("Prompt" + name, name.StartsWith("5") ? prompt5 : canvas, false);
			// step is a fresh variable on each iteration, so each listener keeps its own value.
			Add<Button>(Obj("Prompt" + name + "Accept", prompt)).onClick.AddListener(() => tutorial.AdvanceTutorial(step));
			Set(tutorial, "prompt" + name, prompt);
		}
		// Prompt6 is made by the loop above, so this lookup must come after it.
		GameObject end = canvas.transform.Find("Prompt6").gameObject;
		Set(tutorial, "firstTutObj", Obj("FirstTutorial", end, false));
		Set(tutorial, "otherTutObj", Obj("OtherTutorial", end, false));
		GameObject skip = Obj("TutorialScreen", canvas);
		Add<TutorialScreen>(skip, "leftButton", New<TutorialButton>("LeftButton", skip), "rightButton", New<TutorialButton>("RightButton", skip), "countdownText", New<Text>("Countdown", skip));
		Fill(go);
	}

	// The ground, the arena with its loot areas and wander loop, the zone and the cameras.
	public static T Map<T>() where T : Arena
	{
		GameObject ground = Obj("Ground");
		ground.isStatic = true;
		// The box is centred half a unit down with height 1, so its top face is at y 0.
		Add<BoxCollider>(ground, "center", Vector3.down * 0.5f, "size", new Vector3(2f * half, 1f, 2f * half));

		GameObject root = Obj("Arena");
		Add<PhotonView>(root);
		GameObject min = Obj("MinCorner", root), max = Obj("MaxCorner", root);
		min.transform.position = new Vector3(-half, 0f, -half);
		max.transform.position = new Vector3(half, 0f, half);
		LootArea[] loot = new LootArea[4];
		for (int i = 0; i < loot.Length; i++)
		{
			// Rarity indexes run 0, 1, 2, 0, and only the fourth area is a crate.
			loot[i] = New<LootArea>("LootArea" + i, root, "radius", 4f, "numItems", 3, "rarity", (Rarity)(i % 3), "crate", i == 3);
			// Each area sits 30 units from the origin at 90 degree steps: area 0 at (0, 0, 30),
			// area 1 at (30, 0, 0).
			loot[i].transform.position = Quaternion.Euler(0f, 90f * i, 0f) * Vector3.forward * 30f;
		}
		GameObject loop = Obj("WanderLoop", root);
		for (int i = 0; i < 8; i++)
		{
			// Eight nodes at 45 degree steps, alternating 50 and 20 units out, form a star-shaped
			// loop.
			New<WanderNode>("WanderNode" + i, loop).transform.position = Quaternion.Euler(0f, 45f * i, 0f) * Vector3.forward * (i % 2 == 0 ? 50f : 20f);
		}
		// The explosion and splash prefabs are registered while the arena's fields are filled;
		// World later looks up the splash by this same name.
		T arena = Add<T>(root, "minCorner", min.transform, "maxCorner", max.transform, "lootAreas", loot, "wanderLoop", Add<AIWanderLoop>(loop),
			"grenadeEffect", Prefab("Effects/Explosion", Obj("Explosion")), "splashEffect", Prefab("Effects/Splash", Obj("Splash")));
		Fill(root);

		GameObject wall = Obj("PlayAreaWall");
		Add<PhotonView>(wall);
		SafeAreaLine line = New<SafeAreaLine>("SafeAreaLine", wall);
		New<LineRenderer>("Line", line.gameObject, "sharedMaterial", new Material());
		Add<PlayAreaWall>(wall, "safeAreaLine", line);

		GameObject rig = Obj("CameraRig");
		GameObject camera = Obj("GameCamera", rig);
		// The game camera sits 20 units up and 10 back from its rig.
		camera.transform.localPosition = new Vector3(0f, 20f, -10f);
		Add<Camera>(camera);
		Add<GameCamera>(camera);
		GameObject captureRig = Obj("KillCaptureRig");
		GameObject capture = Obj("KillCaptureCamera", captureRig);
		// The kill capture camera renders into a 256 by 256 texture instead of the screen.
		Add<Camera>(capture, "targetTexture", new RenderTexture(256, 256, 0));
		Add<KillCaptureCamera>(capture);
		return arena;
	}

	// The HUD under its canvas, with the UI camera, the touch input and the minimap; hands back the canvas.
	public static GameObject Hud(out GameObject input)
	{
		Obj("UICamera").AddComponent<Camera>().gameObject.tag = "UICamera";
		GameObject root = Obj("UIManager");
		Add<PhotonView>(root);
		Add<CameraShake>(root);
		GameObject canvas = Obj("HUD", root);
		Canvas uiCanvas = Add<Canvas>(canvas);
		GameObject start = Obj("StartPanel", canvas);
		GameObject ui = Obj("GameplayUI", canvas);

		WeaponSlot[] guns = new WeaponSlot[4];
		// The slot order is fixed: indexes 0 to 3 fill pistolSlot through rifleSlot and are the
		// indexes GunButtonPressed receives.
		string[] gunNames = { "Pistol", "SMG", "Shotgun", "Rifle" };
		for (int i = 0; i < guns.Length; i++)
		{
			// A copy per iteration. Without it, the lambda below would capture the loop's shared i
			// and see 4 once the loop ends.
			int type = i;
			guns[i] = New<WeaponSlot>(gunNames[i] + "Slot", ui, "rarityFrames", Blanks(ui, gunNames[i] + "Rarity", 3),
				"ammoText", New<Text>(gunNames[i] + "Ammo", ui), "animator", Add<Animator>(Obj(gunNames[i] + "SlotArt", ui)));
			GameObject compare = Obj(gunNames[i] + "Compare", guns[i].gameObject, false);
			GameObject fill = Obj("SelectionFill", compare);
			Add<Animator>(Obj("RadialFill", fill));
			Add<Animator>(compare).Clip("Press", 0.5f, "Press", "SelectComparedWeapon");
			WeaponComparisonButton comparison = Add<WeaponComparisonButton>(compare, "selectionFill", fill);
			Add<Button>(compare).onClick.AddListener(comparison.OnPress);
			Set(guns[i], "compareButton", compare);
			Add<Button>(Obj(gunNames[i] + "Button", ui)).onClick.AddListener(() => UIManager.Instance().GunButtonPressed(type));
		}
		Add<Button>(Obj("EndGameButton", ui)).onClick.AddListener(() => UIManager.Instance().EndGameButtonClicked());
		New<ScoresButton>("ScoresButton", ui);

		GameObject feed = Obj("KillFeed", ui);
		GameObject report = Obj("KillReport", feed, false);
		Add<KillReport>(report, "killerName", New<Text>("Killer", report), "killeeName", New<Text>("Killee", report));
		GameObject messages = Obj("Messages", ui);
		Animator messageAnimator = Add<Animator>(messages, "stateName", "MessageIdle", "idleState", "MessageIdle");
		messageAnimator.Clip("MessageOn", float.MaxValue, "On").Clip("MessageOff", 0.5f, "Off");
		// Name and value pairs, in order; anything added must keep each name directly followed by
		// its value.
		List<object> values = new List<object> { "gameplayUI", ui, "startPanel", start, "startProgressBar", New<Image>("Countdown", start), "progressCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "playerCountRemaining", New<Text>("PlayersRemaining", ui),
			"screenCover", Add<CanvasGroup>(Obj("ScreenCover", canvas)), "healthText", New<Text>("HealthText", ui), "grenadeText", New<Text>("GrenadeText", ui),
			"pistolSlot", guns[0], "smgSlot", guns[1], "shotgunSlot", guns[2], "rifleSlot", guns[3],
			"healthSlot", Pressed(New<HealthSlot>("HealthSlot", ui)), "grenadeSlot", Pressed(New<GrenadeSlot>("GrenadeSlot", ui)),
			"deathMessageQueue", Add<DeathMessageQueue>(feed, "killReportProto", report.GetComponent<KillReport>()),
			"messageQueue", Add<MessageQueue>(messages, "animator", messageAnimator, "text", New<Text>("MessageText", messages)) };
		// The clothing slots are appended the same way, each name followed by its slot.
		foreach (string slot in new[] { "headSlot", "faceSlot", "bodySlot", "legSlot", "footSlot", "backpackSlot" })
		{
			values.Add(slot);
			values.Add(Pressed(New<ClothingSlot>(slot, ui)));
		}
		// UIManager is added only after every slot exists, since they all go in this one list.
		Add<UIManager>(root, values.ToArray());
		Fill(root);

		input = Obj("InputManager");
		Add<InputManager>(input, "uiCanvas", uiCanvas);
		Fill(input);

		GameObject map = Obj("MiniMap", ui);
		map.AddComponent<RectTransform>();
		// Right lies 100 units along x and Forward 100 along the canvas's up, giving the minimap
		// its two axes. The uv fields reuse the same three transforms.
		GameObject origin = Obj("Origin", map), right = Obj("Right", map), forward = Obj("Forward", map);
		right.transform.localPosition = Vector3.right * 100f;
		forward.transform.localPosition = Vector3.up * 100f;
		Add<MiniMap>(map, "origin", origin.transform, "right", right.transform, "forward", forward.transform, "uv_origin", origin.transform,
			"uv_right", right.transform, "uv_forward", forward.transform, "minimapImage", New<MinimapImage>("MinimapImage", map), "timerText", New<Text>("ZoneTimer", map));
		Fill(map);
		return canvas;
	}

	// A HUD slot with a button wired to its OnPress.
	static T Pressed<T>(T slot) where T : MonoBehaviour
	{
		// SendMessage calls OnPress on every script on the slot's object, so the slot types need
		// no shared interface.
		Add<Button>(slot.gameObject).onClick.AddListener(() => slot.SendMessage("OnPress"));
		return slot;
	}
}
