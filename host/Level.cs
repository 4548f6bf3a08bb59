// Level 0, built in code as Unity would load it from the scene file: the prefabs the scripts load by path, the town and the UI.
using System.Reflection;
using UnityEngine;

public static partial class Host
{
	/// <summary>
	/// Pivot y of -0.65 sits 0.05 above the ground top at -0.7 (see Ground), which is where a
	/// unit's capsule bottom ends.
	/// </summary>
	static readonly Vector3[] playerSpawns = { new Vector3(120, -0.65f, 60), new Vector3(100, -0.65f, 40), new Vector3(140, -0.65f, 80), new Vector3(100, -0.65f, 80) };
	// City blocks: x, z and height; the last is the roof mission 7 (MissionSuicide) puts its man on, at a height of 10.
	static readonly Vector3[] blocks = {
		new Vector3(135, 95, 4), new Vector3(165, 65, 5), new Vector3(145, 30, 3), new Vector3(105, 95, 6), new Vector3(85, 45, 4), new Vector3(115, 15, 5),
		new Vector3(165, 105, 3), new Vector3(175, 35, 6), new Vector3(75, 75, 4), new Vector3(130, 125, 5), new Vector3(195, 65, 3), new Vector3(128.5f, 14.5f, 10.7f) };

	static void Build()
	{
		// Set first, so the Frame running this load gets a follow-up frame for the new level.
		loaded = true;
		// Prefabs first: they are assets, out of the scene, so they take no part in waking.
		GameObject[] units = new GameObject[9];
		// Index 0 is "Goat", 8 is "Rhino", and 1–7 are "Unit1" to "Unit7"; a null path keeps them
		// out of Resources, so SpawnPlayer reaches them only through characters.
		for (int i = 0; i < units.Length; i++)
			units[i] = Asset(null, Player(i == 0 ? "Goat" : i == 8 ? "Rhino" : "Unit" + i));
		Asset("Coin", DroppedCoin());
		// Built as an ordinary object, then made into a prefab registered at "Spawnable" with a
		// 0.5 trigger.
		GameObject spawnable = Obj<Unspawn>("Spawnable", null, Vector3.zero).gameObject;
		Asset("Spawnable", Trigger(spawnable, 0.5f).gameObject);
		// The three pickups are registered by path and also kept as entries for the prop spawn
		// points below.
		GameObject vomit = Asset("PICK-Vomit", Pickup("PICK-Vomit", "PickableVomit"));
		GameObject jet = Asset("PICK-Jetpack", Pickup("PICK-Jetpack", "PickableJet"));
		GameObject quad = Asset("PICK-QuadDamage", Pickup("PICK-QuadDamage", "PickableDamage"));
		// Car: 40 health, mass 2000, up to 5 coins; the tank has 300 health, mass 20000 and up to
		// 10 coins.
		GameObject car = Asset("PROP-Car-9", Car("PROP-Car-9", 40, 2000, 5));
		Asset("PROP-Tank", Car("PROP-Tank", 300, 20000, 10));
		GameObject police = Asset("NPC-Police-2", Person("NPC-Police-2", true, 60, true));
		// No path, so the soldier prefab is reached only through the NPC spawn points.
		GameObject soldier = Asset(null, Person("NPC-Soldier-1", true, 60, true));
		GameObject[] civilians = new GameObject[12];
		for (int i = 0; i < 12; i++)
		{
			// i from 0 to 5 gives NPC-Female-1 to 6, and i from 6 to 11 gives NPC-Male-1 to 6,
			// through i % 6 + 1.
			string name = (i < 6 ? "NPC-Female-" : "NPC-Male-") + (i % 6 + 1);
			civilians[i] = Asset(name, Person(name, false, 30, true));
		}
		// A map coin keeps its trigger on a child: picking it destroys only that, and the rest, with the spawn point's
		// Unspawn, stays until the goat leaves, so the spawn point spawns a coin again.
		GameObject mapCoin = Obj<CoinRotate>("Coin-Map", null, Vector3.zero).gameObject;
		// A trigger of radius 0.7, tagged Coin, on a child of the coin.
		Trigger(Obj("CoinTrigger", mapCoin.transform, Vector3.zero, "Coin"), 0.7f);
		Asset(null, mapCoin);
		// The mission prefabs are made while still in the asset part, before any scene object is
		// created.
		MissionPrefabs();

		// The scene, in the order it wakes. The UI Root comes first, so PlayerSpawned reaches the HUD before a mission hides it.
		Transform ui = Obj<UIRoot>("UI Root", null, Vector3.zero).transform;
		// Tagged GameController, the tag DoneEnemyAI and Show use to find HateController.
		GameObject gc = Obj("GameController", null, Vector3.zero, "GameController");
		gc.AddComponent<AudioSource>();
		gc.AddComponent<DoneHashIDs>();
		gc.AddComponent<HateController>();
		SoundController sound = gc.AddComponent<SoundController>();
		// Reflection fills every instance AudioClip field, public or private, with a clip named
		// after the field: 0.5 s (22050 samples), or 120 s for mainTheme; each AudioClip[] field
		// gets three clips named field1 to field3.
		foreach (FieldInfo f in typeof(SoundController).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(sound, Clip(f.Name, f.Name == "mainTheme" ? 120 : 0.5f));
			else if (f.FieldType == typeof(AudioClip[]))
				f.SetValue(sound, new AudioClip[] { Clip(f.Name + "1", 0.5f), Clip(f.Name + "2", 0.5f), Clip(f.Name + "3", 0.5f) });
		}
		gc.AddComponent<SettingsController>();
		SpawnPlayer spawnPlayer = gc.AddComponent<SpawnPlayer>();
		spawnPlayer.characters = units;
		// Only sized here; it is filled after the spawn point objects are created further down.
		spawnPlayer.spawnPoints = new Transform[playerSpawns.Length];
		gc.AddComponent<MissionsController>();
		gc.AddComponent<DecalPainter>();
		gc.AddComponent<IAPController>();
		gc.AddComponent<AutoSave>();
		gc.AddComponent<CityQuad>();
		Obj<AudioSource>("MusicAudioSource", null, Vector3.zero);
		Obj<AudioSource>("CoinsAudioSource", null, Vector3.zero);
		Obj<AudioSource>("JetAudioSource", null, Vector3.zero);

		GameObject cam = Obj("Main Camera", null, new Vector3(120, 3.3f, 54), "MainCamera");
		// Placed at (120, 3.3, 54) and pitched 20 degrees down; its TweenTransform stays disabled
		// until a script turns it on.
		cam.transform.rotation = Quaternion.Euler(20, 0, 0);
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraMovement>();
		cam.AddComponent<CameraForMissions>();
		cam.AddComponent<TweenTransform>().enabled = false;

		// The town: ground, blocks split into quads, waypoints and spawn points. The ground reaches far past the town, so a body
		// pushed on and on (the random kill's target, 500 health, rammed some 50 times) stays on it.
		BoxCollider ground = Obj<BoxCollider>("Ground", null, new Vector3(115, -1.2f, 65));
		// Centre y -1.2 with height 1 puts the top at -0.7, the height that blocks and waypoints
		// stand on; it spans x from -1885 to 2115.
		ground.size = new Vector3(4000, 1, 4000);
		GameObject city = Obj("City", null, Vector3.zero);
		for (int i = 0; i < blocks.Length; i++)
		{
			Vector3 b = blocks[i];
			// Every block is 10 wide except the last, which is 6.
			float w = i < blocks.Length - 1 ? 10 : 6;
			// The x and y components of b are the block's x and z; the box is centred at half its
			// height, so it rises from -0.7: the last block, 10.7 high, tops out at 10.0.
			BoxCollider box = Obj<BoxCollider>("Block-" + (i + 1), city.transform, new Vector3(b.x, -0.7f, b.y));
			box.center = new Vector3(0, b.z / 2, 0);
			box.size = new Vector3(w, b.z, w);
		}
		SwarmCenter swarm = Obj<SwarmCenter>("Swarm", null, new Vector3(150, 12, 60));
		swarm.speed = 30;
		Obj("Bird", swarm.transform, new Vector3(4, 0, 0));
		CityQuadsBreaker breaker = city.AddComponent<CityQuadsBreaker>();
		breaker.quadSize = 4;
		// Runs after all blocks have been added under City, then MakeQuadsAnchors runs on what
		// BreakToQuads produced.
		breaker.BreakToQuads();
		breaker.MakeQuadsAnchors();

		Vector3[] wayPoints = { new Vector3(95, -0.7f, 60), new Vector3(120, -0.7f, 40), new Vector3(155, -0.7f, 48), new Vector3(200, -0.7f, 45),
			new Vector3(235, -0.7f, 40), new Vector3(215, -0.7f, 75), new Vector3(150, -0.7f, 80), new Vector3(120, -0.7f, 82) };
		WayPoint[] ways = new WayPoint[wayPoints.Length];
		for (int i = 0; i < ways.Length; i++)
			ways[i] = Obj<WayPoint>("WayPoint-" + (i + 1), null, wayPoints[i], "WayPoint");
		// A single ring: each waypoint's only next is the following one, and modulo sends
		// WayPoint-8 back to WayPoint-1, so DoneEnemyAI's random pick among next has one choice.
		for (int i = 0; i < ways.Length; i++)
			ways[i].next = new WayPoint[] { ways[(i + 1) % ways.Length] };
		for (int i = 0; i < playerSpawns.Length; i++)
			spawnPlayer.spawnPoints[i] = Obj("PlayerSpawnPoint-" + (i + 1), null, playerSpawns[i]).transform;

		// Arguments are (time, value) pairs: low falls from 1 to 0, rising goes from 0.1 to 1,
		// high stays at 0 until 0.5 and then climbs to 1, and flat stays at 1.
		AnimationCurve low = Curve(0, 1, 1, 0), rising = Curve(0, 0.1f, 1, 1), high = Curve(0, 0, 0.5f, 0, 1, 1), flat = Curve(0, 1, 1, 1);
		// Spawn points around the town centre and around mission 1's spot, where the first resume takes the goat.
		Vector3[] npcPoints = { new Vector3(105, 0, 60), new Vector3(135, 0, 60), new Vector3(120, 0, 45), new Vector3(120, 0, 78), new Vector3(232, 0, 48), new Vector3(228, 0, 22) };
		// Point i gets civilians 2i and 2i+1: point 0 gets NPC-Female-1 and 2, and point 3 gets
		// NPC-Male-1 and 2; police and soldiers go on every point.
		for (int i = 0; i < npcPoints.Length; i++)
			Spawner("SpawnPointNPC", i, npcPoints[i], 5, civilians[2 * i], low, civilians[2 * i + 1], low, police, rising, soldier, high);
		Vector3[] propPoints = { new Vector3(108, 0, 70), new Vector3(132, 0, 48), new Vector3(240, 0, 38) };
		for (int i = 0; i < propPoints.Length; i++)
			Spawner("SpawnPointProps", i, propPoints[i], 5, car, flat, vomit, flat, jet, flat, quad, flat);
		Vector3[] coinPoints = { new Vector3(120, 0, 67), new Vector3(112, 0, 55), new Vector3(228, 0, 36.3f) };
		for (int i = 0; i < coinPoints.Length; i++)
			Spawner("SpawnPointCoins", i, coinPoints[i], 3, mapCoin, flat);

		// Called last, on the UI Root created before every other scene object.
		BuildUI(ui);
	}

	static void BuildUI(Transform root)
	{
		root.GetComponent<UIRoot>().minimumHeight = 720;

		// The HUD's button, joystick and screen fields are set directly; the lookup tags Joystick
		// and Blood are set on their objects.
		HUD hud = Obj<HUD>("HUD", root, Vector3.zero);
		Transform h = hud.transform;
		h.gameObject.AddComponent<UIPanel>();
		hud.actionButton = Obj<UIButton>("actionButton", h, new Vector3(520, -220, 0)).gameObject;
		hud.jumpButton = Obj<UIButton>("jumpButton", h, new Vector3(520, -80, 0)).gameObject;
		hud.joystick = Obj("Joystick", h, Vector3.zero, "Joystick");
		hud.joystick.AddComponent<Joystick>();
		Obj<UITexture>("joystickBG", hud.joystick.transform, Vector3.zero);
		Obj<UITexture>("joystickImage", hud.joystick.transform, Vector3.zero);
		// Starts fully transparent.
		Obj<UITexture>("Blood", h, Vector3.zero, "Blood").alpha = 0;
		// The hate meter's alpha ping-pongs toward 0.3.
		TweenAlpha pulse = Obj<UIProgressBar>("Hate-meter", h, new Vector3(0, 320, 0)).gameObject.AddComponent<TweenAlpha>();
		pulse.to = 0.3f;
		pulse.style = UITweener.Style.PingPong;
		Obj<UIProgressBar>("Jet-progress", h, new Vector3(-500, 320, 0));
		Obj<UIProgressBar>("Vomit-progress", h, new Vector3(-500, 290, 0));
		Obj<UIProgressBar>("Damage-progress", h, new Vector3(-500, 260, 0));
		Obj<UILabel>("Coins", h, new Vector3(560, 320, 0));
		Obj<UILabel>("coinsCaption", h, new Vector3(560, 290, 0)).gameObject.AddComponent<LabelI18n>().key = "ui.reward.coins";
		UILabel wasted = Obj<UILabel>("WASTED", h, Vector3.zero);
		// WASTED starts disabled, with a disabled TweenScale set to shrink it from 3x over 0.5 s.
		wasted.enabled = false;
		TweenScale scale = wasted.gameObject.AddComponent<TweenScale>();
		scale.from = Vector3.one * 3;
		scale.duration = 0.5f;
		scale.enabled = false;
		// RevivePanel and StartMissionPanel are each a UIPanel holding one label.
		Obj<UILabel>("reviveLabel", Obj<UIPanel>("RevivePanel", h, new Vector3(0, -100, 0)).transform, Vector3.zero);
		Obj<UILabel>("missionLabel", Obj<UIPanel>("StartMissionPanel", h, new Vector3(0, -250, 0)).transform, Vector3.zero);

		Obj<UITexture>("compassArrow", root, new Vector3(0, 250, 0)).gameObject.AddComponent<MissionCompass>();
		Obj<UILabel>("missionDialogLabel", root, Vector3.zero).gameObject.AddComponent<MissionDialogs>();
		// Each Fader adds a disabled 1 to 0 alpha tween of the given seconds and returns the same
		// object, which lets missionFade's alpha be set to 0 in the same chain.
		Fader(Obj<UILabel>("missionPassed", root, new Vector3(0, 100, 0)).gameObject, 3);
		Fader(Obj<UILabel>("rewardLabel", root, new Vector3(0, 50, 0)).gameObject, 5);
		Fader(Obj<UITexture>("missionFade", root, Vector3.zero).gameObject, 1).GetComponent<UITexture>().alpha = 0;
		Fader(Obj<UILabel>("missionTitleLabel", root, new Vector3(0, 200, 0)).gameObject, 2);
		Obj<UILabel>("missionTimer", root, new Vector3(0, 300, 0));
		UILabel credits = Obj<UILabel>("creditsLabel", root, Vector3.zero);
		credits.text = "Goat in town\nThe end";
		credits.enabled = false;
		credits.gameObject.AddComponent<TweenPosition>().enabled = false;

		// StatScreen and PauseScreen start active, with StatScreen at alpha 0; the other screens
		// are created inactive by Panel.
		GameObject stat = Panel("StatScreen", root, true);
		stat.GetComponent<UIPanel>().alpha = 0;
		Obj<UILabel>("statLabel", stat.transform, Vector3.zero);
		GameObject pause = Panel("PauseScreen", root, true);
		UILabel login = Obj<UILabel>("loginRewardLabel", pause.transform, new Vector3(0, 200, 0));
		// Both the login and share labels show "+" followed by Account.LoginAward.
		login.text = "+" + Account.LoginAward;
		login.alpha = 0;
		TweenColor color = login.gameObject.AddComponent<TweenColor>();
		// A disabled colour tween from transparent yellow to yellow for the login reward label,
		// which starts at alpha 0.
		color.from = new Color(1, 1, 0, 0);
		color.to = Color.yellow;
		color.enabled = false;
		UILabel share = Obj<UILabel>("shareLabel", pause.transform, new Vector3(0, -200, 0));
		share.text = "+" + Account.LoginAward;
		GameObject settings = Panel("SettingsScreen", root, false);
		foreach (string name in new[] { "qualityLabel", "langLabel", "musicLabel", "sfxLabel" })
			Obj<UILabel>(name, settings.transform, Vector3.zero);
		GameObject confirm = Panel("ConfirmResetScreen", root, false);
		GameObject shop = Panel("ShopScreen", root, false);
		GameObject buyCoins = Panel("BuyCoinsScreen", root, false);

		// Screens are wired to one another only after all of them exist.
		hud.pauseScreen = pause.GetComponent<UIPanel>();
		hud.buyCoinsScreen = buyCoins;
		PauseScreen pauseScreen = pause.AddComponent<PauseScreen>();
		pauseScreen.settingsScreen = settings;
		pauseScreen.shopScreen = shop;
		pauseScreen.shareLabel = share;
		stat.AddComponent<StatScreen>().pauseScreen = pauseScreen;
		SettingsScreen settingsScreen = settings.AddComponent<SettingsScreen>();
		settingsScreen.pauseScreen = pause;
		settingsScreen.confirmResetScreen = confirm;
		confirm.AddComponent<ConfirmResetScreen>().settingsScreen = settings;
		BuyCoinsScreen buy = buyCoins.AddComponent<BuyCoinsScreen>();
		buy.shopScreen = shop;
		buy.pauseScreen = pause;

		ShopScreen shopScreen = shop.AddComponent<ShopScreen>();
		shopScreen.pauseScreen = pause;
		shopScreen.buyCoinsScreen = buyCoins;
		// Three tabs: Animals with 8 buttons, and Upgrades and IAP with 5 each.
		shopScreen.tabs = new UIPanel[] { Obj<UIPanel>("Animals", shop.transform, Vector3.zero), Obj<UIPanel>("Upgrades", shop.transform, Vector3.zero), Obj<UIPanel>("IAP", shop.transform, Vector3.zero) };
		shopScreen.charButtons = Buttons(shopScreen.tabs[0].transform, 8);
		shopScreen.upgradeButtons = Buttons(shopScreen.tabs[1].transform, 5);
		shopScreen.premiumButtons = Buttons(shopScreen.tabs[2].transform, 5);
		shopScreen.upgradeProgBars = new UIProgressBar[5];
		for (int i = 0; i < 5; i++)
			shopScreen.upgradeProgBars[i] = Obj<UIProgressBar>(i.ToString(), shopScreen.upgradeButtons[i].transform, new Vector3(0, -60, 0));
		settings.SetActive(false);
		confirm.SetActive(false);
		shop.SetActive(false);
		buyCoins.SetActive(false);

		// The LoadingScreen is the last child added under the UI Root.
		Obj<UITexture>("LoadingScreen", root, Vector3.zero).gameObject.AddComponent<LoadingScreen>();
	}

	static void MissionPrefabs()
	{
		// A MissionTrigger with a radius 1 trigger, registered at Missions/MissionCollider.
		Asset("Missions/MissionCollider", Trigger(Obj<MissionTrigger>("MissionCollider", null, Vector3.zero).gameObject, 1).gameObject);
		foreach (string name in new[] { "NPC-Police-3-M", "NPC-Male-1-M" })
			Asset("Missions/MissionBringForRevenge/" + name, name == "NPC-Police-3-M" ? Giver(name) : Person(name, false, 30, false));
		Asset("Missions/MissionEndOfTheLine/NPC-Police-2-M", Giver("NPC-Police-2-M"));
		Asset("Missions/MissionEndOfTheLine/NPC-Police-3-M2", Person("NPC-Police-3-M2", true, 60, true));
		Asset("Missions/MissionTank/NPC-Soldier-1-M", Person("NPC-Soldier-1-M", true, 60, true));
		foreach (string path in new[] { "MissionFirst/NPC-Male-3-M", "MissionCars/NPC-Male-1-M", "MissionCars/NPC-Male-5-M", "MissionAccident/NPC-Male-6-M",
			"MissionAccident/NPC-Female-6-M", "MissionBlood/NPC-Female-1-M", "MissionBlood/NPC-Female-3-M", "MissionBlood/NPC-Male-2-M", "MissionSuicide/NPC-Male-1-M" })
			// The two a mission fits with a body of its own come without one.
			Asset("Missions/" + path, Person(path.Substring(path.IndexOf('/') + 1), false, 30, false, path != "MissionBlood/NPC-Male-2-M" && path != "MissionSuicide/NPC-Male-1-M"));
		foreach (string name in new[] { "PROP-Car-3", "PROP-Car-6", "PROP-Car-8", "PROP-Car-12" })
			Asset("Missions/MissionCars/" + name, Car(name, 40, 2000, 5));
		// Positioned at (89, 0, 0).
		Asset("Missions/MissionCars/CompassAnchor", Obj("CompassAnchor", null, new Vector3(89, 0, 0)));
		Asset("Missions/MissionEpidemy/Sample", Obj("Sample", null, Vector3.zero));
		Asset("Missions/MissionRandomKill/HaloRed", Obj("HaloRed", null, Vector3.zero));
		Asset("Missions/MissionRandomKill/HaloBlue", Obj("HaloBlue", null, Vector3.zero));

		// Camera anchors: each looks at the spot its mission shows, from alternating sides.
		Anchors("MissionFirst", new Vector3(224.5f, 0, 38.5f), new Vector3(224.5f, 0, 38.5f), new Vector3(210, 0, 8), new Vector3(210, 0, 8));
		Anchors("MissionBringForRevenge", new Vector3(135, 0, -7.5f), new Vector3(135, 0, -7.5f));
		Anchors("MissionCars", new Vector3(98, 0, -2), new Vector3(92, 0, 0), new Vector3(92, 0, 6), new Vector3(92, 0, 6));
		Anchors("MissionAccident", new Vector3(150, 0, 70), new Vector3(150, 0, 70), new Vector3(208, 0, 32), new Vector3(208, 0, 32));
		Anchors("MissionBlood", new Vector3(208, 0, 33), new Vector3(208, 0, 33), new Vector3(180, 0, 150), new Vector3(180, 0, 150),
			new Vector3(105, 0, 34), new Vector3(105, 0, 34), new Vector3(42, 0, 39), new Vector3(42, 0, 39));
		Anchors("MissionSuicide", new Vector3(130, 0, 25), new Vector3(130, 0, 25), new Vector3(128.5f, 10, 14.5f), new Vector3(128.5f, 11, 13), new Vector3(128.5f, 0, 20));
		Anchors("MissionTank", new Vector3(142, 0, 159), new Vector3(22, 0, 56.5f));
		Anchors("MissionEndOfTheLine", new Vector3(137, 0, 53), new Vector3(137, 0, 53), new Vector3(176, 0, 125), new Vector3(176, 0, 125),
			new Vector3(171, 0, 121), new Vector3(171, 0, 121), new Vector3(120, 20, 60), new Vector3(120, 20, 60));
		// Each random-kill start spot gets an "-a" anchor and a "-b" anchor, using the same two
		// offsets that Anchors alternates.
		for (int j = 0; j < MissionRandomKill.startPosRot.Length; j++)
		{
			Vector3 spot = MissionRandomKill.startPosRot[j].Key;
			Anchor("Missions/MissionRandomKill/CameraAnchor-" + j + "-a", spot, new Vector3(6, 4, -8));
			Anchor("Missions/MissionRandomKill/CameraAnchor-" + j + "-b", spot, new Vector3(-6, 5, -8));
		}
	}

	/// <summary>
	/// Names count from 1 while offsets alternate from index 0: MissionFirst's CameraAnchor-1 sits
	/// at (230.5, 4, 30.5) and CameraAnchor-2 at (218.5, 5, 30.5).
	/// </summary>
	static void Anchors(string mission, params Vector3[] spots)
	{
		for (int i = 0; i < spots.Length; i++)
			Anchor("Missions/" + mission + "/CameraAnchor-" + (i + 1), spots[i], i % 2 == 0 ? new Vector3(6, 4, -8) : new Vector3(-6, 5, -8));
	}

	static void Anchor(string path, Vector3 spot, Vector3 offset)
	{
		GameObject a = Obj(path.Substring(path.LastIndexOf('/') + 1), null, spot + offset);
		// Looking along the negated offset points the anchor back at the spot, for example along
		// (-6, -4, 8) for the first offset.
		a.transform.rotation = Quaternion.LookRotation(-offset);
		Asset(path, a);
	}

	// The player units: CharacterController, health and the children the scripts find by name and tag.
	static GameObject Player(string name)
	{
		// Tagged Player, which Show and DoneEnemyAI look up.
		GameObject go = Obj(name, null, Vector3.zero, "Player");
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = 50;
		// Frozen rotation keeps collisions from tipping the unit over.
		body.freezeRotation = true;
		// The capsule reaches 0.05 below the pivot, so the goat rests with its pivot above the ground: the ground ray
		// (CharacterController) starts outside the ground, and the camera ray (CameraMovement) inside the goat's own capsule.
		Capsule(go, 0.5f, 0.95f);
		go.AddComponent<Animator>();
		go.AddComponent<AnimateWhenPause>();
		go.AddComponent<AudioSource>();
		CharacterController controller = go.AddComponent<CharacterController>();
		controller.speed = 8;
		controller.rotationSpeed = 3;
		controller.jumpForce = 17500;
		controller.jetForce = 600;
		controller.soundProbability = 30;
		// Three clips named after the unit, from -1 to -3.
		controller.sounds = new AudioClip[] { Clip(name + "-1", 0.5f), Clip(name + "-2", 0.5f), Clip(name + "-3", 0.5f) };
		DonePlayerHealth health = go.AddComponent<DonePlayerHealth>();
		// The rhino (unit 8, mission 8's tank fighter) is tougher and hits harder.
		health.fullHealth = name == "Rhino" ? 400 : 100;
		health.reviveTime = 10;
		// Sits 4 up and 6 behind the unit.
		Obj("CameraAnchor", go.transform, new Vector3(0, 4, -6));
		// A radius 1.2 trigger at chest height 0.8 ahead of the pivot; damageForce is 40 for the
		// rhino and 10 for the others.
		Trigger(Obj("HitTrigger", go.transform, new Vector3(0, 1, 0.8f)), 1.2f).gameObject.AddComponent<HitTrigger>().damageForce = name == "Rhino" ? 40 : 10;
		Obj<ParticleSystem>(name + "VomitParticles", go.transform, new Vector3(0, 1.2f, 0.8f));
		Transform jets = Obj(name + "JetParticles", go.transform, new Vector3(0, 0.5f, -0.5f)).transform;
		Obj<ParticleEmitter>("JetLeft", jets, new Vector3(-0.3f, 0, 0));
		Obj<ParticleEmitter>("JetRight", jets, new Vector3(0.3f, 0, 0));
		// A 2×2×4 box centred 2.5 ahead reaches from 0.5 to 4.5 in front; it starts disabled.
		BoxCollider vomit = Obj<BoxCollider>(name + "VomitTrigger", go.transform, new Vector3(0, 1, 2.5f));
		vomit.size = new Vector3(2, 2, 4);
		vomit.isTrigger = true;
		vomit.enabled = false;
		// The unspawn sphere (radius 60) encloses the spawn sphere (radius 40), so a point out of
		// spawn reach stays in unspawn reach for another 20 units.
		Trigger(Obj("SpawnTrigger", go.transform, new Vector3(0, 1, 0), "SpawnTriggerInvoker"), 40);
		Trigger(Obj("UnspawnTrigger", go.transform, new Vector3(0, 1, 0), "UnspawnTriggerInvoker"), 60);
		return go;
	}

	// People, police and soldiers; mission extras (active = false) wait with their behaviours off until a mission turns them on.
	// Only police and soldiers come with their shooting on: civilians walk and never fight. A civilian a mission arms (missions 1
	// and 3, the random kill's target) hits for 3, a third of what police and soldiers do, so the goat can ram mission 3's four men down.
	static GameObject Person(string name, bool soldier, float health, bool active, bool body = true)
	{
		GameObject go = Obj(name, null, Vector3.zero, "Enemy");
		go.AddComponent<Animator>();
		go.AddComponent<AudioSource>();
		EnemyHealth h = go.AddComponent<EnemyHealth>();
		h.fullHealth = h.health = health;
		h.maxCoins = 3;
		h.enemyType = soldier ? EnemyHealth.EnemyType.soldier : EnemyHealth.EnemyType.civilian;
		// Male unless the name contains "Female".
		h.isMale = !name.Contains("Female");
		if (body)
		{
			Rigidbody rb = go.AddComponent<Rigidbody>();
			rb.mass = 50;
			rb.drag = 5;
			rb.freezeRotation = true;
		}
		Capsule(go, 0.4f, 1);
		// Stopping at 0.8 lies inside DoneEnemyAI's 1 unit waypoint radius, so a patrolling agent
		// halts close enough for the next waypoint to be picked.
		go.AddComponent<NavMeshAgent>().stoppingDistance = 0.8f;
		DoneEnemyAI ai = go.AddComponent<DoneEnemyAI>();
		ai.patrolSpeed = 2;
		ai.chaseSpeed = 5;
		DoneEnemyShooting shooting = go.AddComponent<DoneEnemyShooting>();
		shooting.range = 15;
		shooting.interval = 1;
		shooting.damage = soldier ? 10 : 3;
		DoneEnemyAnimation animation = go.AddComponent<DoneEnemyAnimation>();
		// The sight sits 1 up, and its trigger of radius 15 matches the shooting range.
		DoneEnemySight sight = Obj<DoneEnemySight>("Sight", go.transform, new Vector3(0, 1, 0));
		sight.fieldOfViewAngle = 110;
		Trigger(sight.gameObject, 15);
		Obj<ParticleSystem>("VomitParticles", go.transform, new Vector3(0, 1.6f, 0.3f));
		ai.enabled = animation.enabled = sight.enabled = active;
		// DoneEnemyAI chases only while shooting is enabled, so an active civilian patrols but
		// does not chase.
		shooting.enabled = active && soldier;
		return go;
	}

	// A mission giver: no body of its own, a trigger the goat's HitTrigger meets (tag MissionStart) and an animator to talk;
	// small, so the spot a mission sets the goat on at its start lies outside it and the start panel goes.
	static GameObject Giver(string name)
	{
		GameObject go = Obj(name, null, Vector3.zero, "MissionStart");
		go.AddComponent<Animator>();
		go.AddComponent<AudioSource>();
		// The 0.5 trigger is raised 1 up on the giver.
		Trigger(go, 0.5f).center = new Vector3(0, 1, 0);
		return go;
	}

	static GameObject Car(string name, float health, float mass, int coins)
	{
		GameObject go = Obj(name, null, Vector3.zero, "Enemy");
		go.AddComponent<AudioSource>();
		EnemyHealth h = go.AddComponent<EnemyHealth>();
		h.fullHealth = h.health = health;
		h.maxCoins = coins;
		h.enemyType = EnemyHealth.EnemyType.car;
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = mass;
		body.drag = 2;
		body.freezeRotation = true;
		// Raised by half the box height, 0.75, so the 2×1.5×4.5 box rests on the pivot.
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.75f, 0);
		box.size = new Vector3(2, 1.5f, 4.5f);
		// A disabled rotation tween to 180 degrees about z.
		TweenRotation flip = go.AddComponent<TweenRotation>();
		flip.to = new Vector3(0, 0, 180);
		flip.enabled = false;
		Obj<ParticleEmitter>("Smoke", go.transform, new Vector3(0, 1, 1.5f));
		return go;
	}

	// The coin a dead one drops: it rises, then flies to the player (EnemyHealth sets both tweens' ends).
	static GameObject DroppedCoin()
	{
		GameObject go = Obj("Coin", null, Vector3.zero);
		go.AddComponent<CoinRotate>();
		go.AddComponent<CoinFollow>();
		// Rising lasts 0.5 s; the fly tween waits 0.5 s and then runs 0.7 s, so the coin arrives
		// 1.2 s after the drop.
		go.AddComponent<TweenPosition>().duration = 0.5f;
		TweenTransform fly = go.AddComponent<TweenTransform>();
		fly.delay = 0.5f;
		fly.duration = 0.7f;
		return go;
	}

	static GameObject Pickup(string name, string tag)
	{
		GameObject go = Obj(name, null, Vector3.zero, tag);
		// Respawn delay of 20 s, with a radius 1 trigger.
		go.AddComponent<Pickable>().respawnAfterPickDelay = 20;
		Trigger(go, 1);
		return go;
	}

	static void Spawner(string tag, int index, Vector3 position, float delay, params object[] objects)
	{
		SpawnPoint point = Obj<SpawnPoint>(tag + "-" + (index + 1), null, position, tag);
		Trigger(point.gameObject, 1);
		point.spawnDelay = delay;
		// objects are (prefab, curve) pairs, so eight arguments make four entries; a trailing
		// unpaired object would be dropped.
		point.spawnObjects = new SpawnObject[objects.Length / 2];
		for (int i = 0; i < point.spawnObjects.Length; i++)
			point.spawnObjects[i] = new SpawnObject { objectToSpawn = (GameObject)objects[2 * i], spawnProbability = (AnimationCurve)objects[2 * i + 1] };
	}

	static GameObject Panel(string name, Transform root, bool active)
	{
		GameObject go = Obj<UIPanel>(name, root, Vector3.zero).gameObject;
		// The active state is set as soon as the panel is made, before any screen component is
		// added.
		go.SetActive(active);
		return go;
	}

	static GameObject[] Buttons(Transform tab, int count)
	{
		GameObject[] buttons = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			// x = -450 + 130i, so eight buttons run from -450 to 460.
			buttons[i] = Obj<UIButton>(i.ToString(), tab, new Vector3(-450 + 130 * i, 0, 0)).gameObject;
			Obj<UITexture>("icon", buttons[i].transform, Vector3.zero);
			Obj<UILabel>("buttonLabel", buttons[i].transform, new Vector3(0, -40, 0));
		}
		return buttons;
	}

	static GameObject Fader(GameObject go, float duration)
	{
		TweenAlpha fade = go.AddComponent<TweenAlpha>();
		fade.from = 1;
		fade.to = 0;
		fade.duration = duration;
		fade.enabled = false;
		return go;
	}

	static GameObject Obj(string name, Transform parent, Vector3 localPosition, string tag = null)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the local position, so a position is relative to its parent, or
		// in world space when there is none.
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
		if (tag != null)
			go.tag = tag;
		return go;
	}

	static T Obj<T>(string name, Transform parent, Vector3 localPosition, string tag = null) where T : Component
	{
		return Obj(name, parent, localPosition, tag).AddComponent<T>();
	}

	static SphereCollider Trigger(GameObject go, float radius)
	{
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.isTrigger = true;
		return sphere;
	}

	static void Capsule(GameObject go, float radius, float centre)
	{
		CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
		capsule.center = new Vector3(0, centre, 0);
		capsule.height = 2;
		capsule.radius = radius;
	}

	static GameObject Asset(string path, GameObject root)
	{
		// Every root becomes a prefab, but only those given a path are registered in Resources;
		// the rest are reached through the fields that hold them.
		Engine.MakePrefab(root);
		if (path != null)
			Resources.Register(path, root);
		return root;
	}

	static AudioClip Clip(string name, float length)
	{
		// Mono at 44100 Hz, with the sample count truncated: 0.5 s gives 22050 samples.
		return AudioClip.Create(name, (int)(length * 44100), 1, 44100, false, false);
	}

	static AnimationCurve Curve(params float[] timeValue)
	{
		// Values are read as (time, value) pairs, so an odd trailing value would be dropped.
		Keyframe[] keys = new Keyframe[timeValue.Length / 2];
		for (int i = 0; i < keys.Length; i++)
			keys[i] = new Keyframe(timeValue[2 * i], timeValue[2 * i + 1]);
		return new AnimationCurve(keys);
	}
}
