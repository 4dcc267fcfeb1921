using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Scene;

// The level scenes: one builder for the battle maps, whose parts the Tutorial reuses. A square of
// walkable ground with the match's managers, the zone, the cameras, the input and the HUD, holding
// the objects the scripts reach; art and layout left unset are blanks.
public static class Level
{
	const float half = 80f;

	public static void BattleMap()
	{
		GameObject canvas = Hud(out GameObject input);
		GameObject match = Obj("MatchManager");
		Add<PhotonView>(match);
		GameObject panel = Obj("JoinLeavePanel", canvas);
		Add<MatchManager>(match, "arena", Map<Arena>(), "inputManager", input, "gameplayCanvas", canvas,
			"playersText", New<Text>("PlayersLabel", canvas), "numPlayersText", New<Text>("NumPlayers", canvas),
			"botsText", New<Text>("BotsLabel", canvas), "numBotsText", New<Text>("NumBots", canvas),
			"joinLeavePanel", panel.transform, "joinLeaveEntry", Add<Text>(Obj("JoinLeaveEntry", panel, false)),
			"joinColor", Color.green, "leaveColor", Color.red);
		Fill(match);
	}

	// The battle map's parts with the TutorialManager in the MatchManager's place, its prompts (each
	// accept button advances from its step), the skip screen and the start points.
	public static void Tutorial()
	{
		GameObject canvas = Hud(out GameObject input);
		GameObject ui = canvas.transform.Find("GameplayUI").gameObject;
		GameObject go = Obj("TutorialManager");
		Add<PhotonView>(go);
		TutorialManager tutorial = Add<TutorialManager>(go, "arena", Map<TutorialArena>(), "inputManager", input, "gameplayCanvas", canvas,
			"smgAnimator", ui.transform.Find("SMGSlotArt").GetComponent<Animator>(), "playerCounter", Obj("PlayerCounter", ui, false),
			"startPosition", Obj("StartPosition").transform, "zoneStartPosition", Obj("ZoneStartPosition").transform);
		tutorial.startPosition.position = new Vector3(-10f, 0f, -10f);
		GameObject prompt5 = Obj("Prompt5", canvas, false);
		Set(tutorial, "prompt5", prompt5);
		foreach ((string name, int step) in new[] { ("1", 1), ("2", 3), ("3", 5), ("4", 7), ("5_a", 9), ("5_b", 10), ("6", 12) })
		{
			GameObject prompt = Obj("Prompt" + name, name.StartsWith("5") ? prompt5 : canvas, false);
			Add<Button>(Obj("Prompt" + name + "Accept", prompt)).onClick.AddListener(() => tutorial.AdvanceTutorial(step));
			Set(tutorial, "prompt" + name, prompt);
		}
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
		Add<BoxCollider>(ground, "center", Vector3.down * 0.5f, "size", new Vector3(2f * half, 1f, 2f * half));

		GameObject root = Obj("Arena");
		Add<PhotonView>(root);
		GameObject min = Obj("MinCorner", root), max = Obj("MaxCorner", root);
		min.transform.position = new Vector3(-half, 0f, -half);
		max.transform.position = new Vector3(half, 0f, half);
		LootArea[] loot = new LootArea[4];
		for (int i = 0; i < loot.Length; i++)
		{
			loot[i] = New<LootArea>("LootArea" + i, root, "radius", 4f, "numItems", 3, "rarity", (Rarity)(i % 3), "crate", i == 3);
			loot[i].transform.position = Quaternion.Euler(0f, 90f * i, 0f) * Vector3.forward * 30f;
		}
		GameObject loop = Obj("WanderLoop", root);
		for (int i = 0; i < 8; i++)
		{
			New<WanderNode>("WanderNode" + i, loop).transform.position = Quaternion.Euler(0f, 45f * i, 0f) * Vector3.forward * (i % 2 == 0 ? 50f : 20f);
		}
		T arena = Add<T>(root, "minCorner", min.transform, "maxCorner", max.transform, "lootAreas", loot, "wanderLoop", Add<AIWanderLoop>(loop));
		Fill(root);

		GameObject wall = Obj("PlayAreaWall");
		Add<PhotonView>(wall);
		SafeAreaLine line = New<SafeAreaLine>("SafeAreaLine", wall);
		New<LineRenderer>("Line", line.gameObject, "sharedMaterial", new Material());
		Add<PlayAreaWall>(wall, "safeAreaLine", line);

		GameObject rig = Obj("CameraRig");
		GameObject camera = Obj("GameCamera", rig);
		camera.transform.localPosition = new Vector3(0f, 20f, -10f);
		Add<Camera>(camera);
		Add<GameCamera>(camera);
		GameObject captureRig = Obj("KillCaptureRig");
		GameObject capture = Obj("KillCaptureCamera", captureRig);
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
		string[] gunNames = { "Pistol", "SMG", "Shotgun", "Rifle" };
		for (int i = 0; i < guns.Length; i++)
		{
			int type = i;
			guns[i] = New<WeaponSlot>(gunNames[i] + "Slot", ui, "rarityFrames", Blanks(ui, gunNames[i] + "Rarity", 3),
				"ammoText", New<Text>(gunNames[i] + "Ammo", ui), "animator", Add<Animator>(Obj(gunNames[i] + "SlotArt", ui)));
			GameObject compare = Obj(gunNames[i] + "Compare", guns[i].gameObject, false);
			GameObject fill = Obj("SelectionFill", compare);
			Add<Animator>(Obj("RadialFill", fill));
			Add<Animator>(compare).Clip("Press", 0.5f, "Press", "SelectComparedWeapon");
			Add<WeaponComparisonButton>(compare, "selectionFill", fill);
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
		List<object> values = new List<object> { "gameplayUI", ui, "startPanel", start, "startProgressBar", New<Image>("Countdown", start), "progressCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "playerCountRemaining", New<Text>("PlayersRemaining", ui),
			"screenCover", Add<CanvasGroup>(Obj("ScreenCover", canvas)), "healthText", New<Text>("HealthText", ui), "grenadeText", New<Text>("GrenadeText", ui),
			"pistolSlot", guns[0], "smgSlot", guns[1], "shotgunSlot", guns[2], "rifleSlot", guns[3],
			"healthSlot", New<HealthSlot>("HealthSlot", ui), "grenadeSlot", New<GrenadeSlot>("GrenadeSlot", ui),
			"deathMessageQueue", Add<DeathMessageQueue>(feed, "killReportProto", report.GetComponent<KillReport>()),
			"messageQueue", Add<MessageQueue>(messages, "animator", messageAnimator, "text", New<Text>("MessageText", messages)) };
		foreach (string slot in new[] { "headSlot", "faceSlot", "bodySlot", "legSlot", "footSlot", "backpackSlot" })
		{
			values.Add(slot);
			values.Add(New<ClothingSlot>(slot, ui));
		}
		Add<UIManager>(root, values.ToArray());
		Fill(root);

		input = Obj("InputManager");
		Add<InputManager>(input, "uiCanvas", uiCanvas);
		Fill(input);

		GameObject map = Obj("MiniMap", ui);
		map.AddComponent<RectTransform>();
		GameObject origin = Obj("Origin", map), right = Obj("Right", map), forward = Obj("Forward", map);
		right.transform.localPosition = Vector3.right * 100f;
		forward.transform.localPosition = Vector3.up * 100f;
		Add<MiniMap>(map, "origin", origin.transform, "right", right.transform, "forward", forward.transform, "uv_origin", origin.transform,
			"uv_right", right.transform, "uv_forward", forward.transform, "minimapImage", New<MinimapImage>("MinimapImage", map), "timerText", New<Text>("ZoneTimer", map));
		Fill(map);
		return canvas;
	}
}
