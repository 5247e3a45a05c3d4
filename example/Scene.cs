// The example's scene: builds in code what the game's Unity scene file would hold, with every public
// field that a script reads wired to a real object and every button bound as the scene binds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using GoogleMobileAds.Api;

/// <summary>
/// Object names, positions and field wiring here are what Look and the click, press and lift
/// commands depend on. Renaming an object changes the command a player must type.
/// </summary>
public static class Scene {
	/// <summary>
	/// Ground and wall sit on this layer. The masks 1 &lt;&lt; 8 = 256 given to police visibility
	/// and to the spawner's player mask select it.
	/// </summary>
	public const int WorldLayer = 8;
	/// <summary>
	/// Stars are spaced 5 apart from z = 10, so the last of 200 is at z = 10 + 199 × 5 = 1005.
	/// </summary>
	public const int StarCount = 200;
	/// <summary>
	/// A snapshot of every settable static field in the game's assembly. It is taken once, on the
	/// first Start, and restored on every Start after that.
	/// </summary>
	static Dictionary<FieldInfo, object> initial;

	/// <summary>
	/// A fresh start, as a new launch of the app: empty scene, the game's static state at its
	/// initial values, then the scene is built and loaded with the given prefs file.
	/// </summary>
	public static Game Start(string prefsFile = null, bool debugMode = false) {
		Engine.Reset();
		// The shared video ad is replaced, so handlers a previous run subscribed to OnAdRewarded
		// or OnAdClosed no longer fire.
		RewardBasedVideoAd.Reset();
		if (initial == null) {
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(Game).Assembly.GetTypes()) {
				// Static initialisers are forced to run before reading. The snapshot therefore
				// holds initialised values, such as PlayerController.healthPercent = 1 and an
				// empty npcSpawnPos list.
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
			}
		}
		foreach (var field in initial)
			field.Key.SetValue(null, field.Value is Array a ? a.Clone() : field.Value is ICollection c ? Activator.CreateInstance(c.GetType(), c) : field.Value);
		PlayerPrefs.file = prefsFile;
		Engine.loading = true;
		Game game = Build();
		// Debug mode is set after Build and before Engine.Load, so it is already in place when
		// loading runs.
		game.turnOnDebugMode = debugMode;
		Engine.Load();
		return game;
	}

	/// <summary>
	/// Position is local, so with a null parent, as for every root object here, it is also the
	/// world position.
	/// </summary>
	static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0) {
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false) {
		var box = Add<BoxCollider>(go);
		box.size = new Vector3(x, y, z);
		box.isTrigger = trigger;
		return box;
	}

	static AudioSource Sound(GameObject go, string clip) {
		var source = Add<AudioSource>(go);
		source.clip = new AudioClip { name = clip };
		return source;
	}

	static Text Label(string name, Transform parent, string text) {
		var label = Add<Text>(Obj(name, parent));
		label.text = text;
		return label;
	}

	static Image Picture(string name, Transform parent) { return Add<Image>(Obj(name, parent)); }

	/// <summary>
	/// Every tappable object also gets an Image, so Look prints it as "image [button]". A null
	/// onClick leaves the button without a listener, for callers that add their own component's
	/// Click afterwards.
	/// </summary>
	static Button Tap(string name, Transform parent, UnityAction onClick) {
		GameObject go = Obj(name, parent);
		Add<Image>(go);
		var button = Add<Button>(go);
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	static GameObject Prefab(GameObject go) {
		Engine.Prefab(go);
		return go;
	}

	/// <summary>
	/// The player tag is "PLAYER". PlayerController is added after the Health, HoverController and
	/// Rigidbody that its Awake looks up, and HoverController comes after the Rigidbody it reads.
	/// </summary>
	static GameObject Car(string name, Vector3 position) {
		GameObject car = Obj(name, null, position.x, position.y, position.z);
		car.tag = "PLAYER";
		Add<Rigidbody>(car);
		Box(car, 2, 1, 4);
		Add<HoverController>(car);
		Add<Health>(car);
		Add<PlayerController>(car);
		Add<Renderer>(Obj("Body", car.transform));
		return car;
	}

	/// <summary>
	/// Police weigh 1000 and are capped at top speed 25, against the player's default 30. The back
	/// raycaster is turned 180° to face backwards. Ten projectiles are pooled inactive, each with a
	/// trigger box and no gravity.
	/// </summary>
	static GameObject Police(string name, Vector3 position, GameObject explosion) {
		GameObject police = Obj(name, null, position.x, position.y, position.z);
		Add<Rigidbody>(police).mass = 1000;
		Box(police, 2, 1, 4);
		Add<HoverController>(police).topSpeed = 25;
		Add<Health>(police);
		var npc = Add<HoverNPC>(police);
		npc.visibilityMask = 1 << WorldLayer;
		npc.explosion = explosion;
		npc.shootSound = Sound(police, "shot");
		npc.body = Obj("Body", police.transform);
		npc.rend = Add<Renderer>(npc.body);
		Add<NavMeshAgent>(Obj("Nav", police.transform, 0, 0, 1));
		npc.firePoints = new[] { Obj("Fire Point", police.transform, 0, 0, 4).transform };
		npc.forwardRaycasters = new[] { Obj("Front Ray", police.transform).transform };
		Transform back = Obj("Back Ray", police.transform).transform;
		back.localRotation = Quaternion.Euler(0, 180, 0);
		npc.backwardRaycasters = new[] { back };
		npc.projectilePool = Obj("Projectiles", police.transform).transform;
		for (int i = 0; i < 10; i++) {
			GameObject shot = Obj("Projectile", npc.projectilePool);
			Box(shot, 0.3f, 0.3f, 0.3f, true);
			Add<Rigidbody>(shot).useGravity = false;
			shot.SetActive(false);
		}
		return police;
	}

	static Game Build() {
		GameObject gameObject = Obj("Game", null);
		Game game = Add<Game>(gameObject);
		Add<Inputs>(gameObject);

		// A box 2000 × 1 × 2000 centred at y = −0.5, z = 500 has its top at y = 0. It covers z
		// from −500 to 1500, which takes in the star road up to z = 1005 and the checkpoints.
		GameObject ground = Obj("Ground", null, 0, -0.5f, 500);
		ground.layer = WorldLayer;
		Box(ground, 2000, 1, 2000);
		// The wall spans x 11 to 13, y 0 to 6 and z 60 to 100, beside the road.
		GameObject wall = Obj("Wall", null, 12, 3, 80);
		wall.layer = WorldLayer;
		Box(wall, 2, 6, 40);

		GameObject cameraObject = Obj("Main Camera", null, 0, 5, -8);
		cameraObject.tag = "MainCamera";
		Add<Camera>(cameraObject);
		Add<GameCamera>(cameraObject);
		Add<AudioListener>(cameraObject);
		Add<CameraRig>(cameraObject);

		// The playing car starts at the Respawn point (0, 1, 0). The three car prefabs are built
		// at the origin and only serve as carObjects.
		GameObject car = Car("Car", new Vector3(0, 1, 0));
		game.respawn = Obj("Respawn", null, 0, 1, 0).transform;
		// Top speeds are 30 (default), 40 and 50. The upgrades need 0, 5 and 10 stars, and
		// Upgrade.Check unlocks when collected ≥ required, so the first car is unlocked from the
		// start.
		game.carObjects = new[] { Prefab(Car("Car", Vector3.zero)), Prefab(Car("Sport Car", Vector3.zero)), Prefab(Car("Super Car", Vector3.zero)) };
		game.carObjects[1].GetComponent<HoverController>().topSpeed = 40;
		game.carObjects[2].GetComponent<HoverController>().topSpeed = 50;
		game.upgrades = new[] { new Upgrade { starsRequired = 0 }, new Upgrade { starsRequired = 5 }, new Upgrade { starsRequired = 10 } };

		GameObject stars = Obj("Star Road", null);
		for (int i = 0; i < StarCount; i++) {
			GameObject star = Obj("Star", stars.transform, 0, 1, 10 + i * 5);
			Box(star, 2, 2, 2, true);
			Add<Renderer>(star);
			var collectable = Add<Collectable>(star);
			collectable.collectParticles = Add<ParticleSystem>(star);
			collectable.collectParticles.duration = 0.5f;
			collectable.sound = Sound(star, "pickup");
			collectable.marker = Obj("Marker", star.transform, 0, 2, 0).transform;
			collectable.lod = Add<Renderer>(Obj("Lod", star.transform));
		}

		// One explosion prefab, with particles lasting 2 s, is shared by both scene police and the
		// spawner's police prefab.
		GameObject explosion = Prefab(Obj("Explosion", null));
		Add<ParticleSystem>(explosion).duration = 2;
		Police("Police 1", new Vector3(-10, 1, 60), explosion);
		Police("Police 2", new Vector3(10, 1, 140), explosion);
		GameObject spawner = Obj("NPC Spawner", null, -30, 1, -50);
		var npcSpawner = Add<NPCSpawner>(spawner);
		npcSpawner.npcObject = Prefab(Police("Police", Vector3.zero, explosion));
		npcSpawner.unlockID = 1;
		npcSpawner.playerMask = 1 << WorldLayer;
		Add<Renderer>(spawner);

		GameObject waypoints = Obj("Waypoints", null);
		Add<Waypoints>(waypoints);
		// Six waypoints alternate x = −15 and +15 at height 12 and z = 0, 100, … 500.
		// Waypoints.points also holds the parent, giving seven entries.
		for (int i = 0; i < 6; i++) Obj("Waypoint", waypoints.transform, i % 2 == 0 ? -15 : 15, 12, i * 100);
		Checkpoint first = null, last = null;
		// Checkpoints 1 to 4 stand at z = 50, 200, 350 and 500. They are chained in order and the
		// last links back to the first, forming a ring.
		for (int i = 0; i < 4; i++) {
			GameObject go = Obj("Checkpoint " + (i + 1), null, 0, 2, 50 + i * 150);
			Box(go, 10, 4, 2, true);
			Checkpoint checkpoint = Add<Checkpoint>(go);
			if (last != null) last.next = checkpoint;
			else first = checkpoint;
			last = checkpoint;
		}
		last.next = first;

		GameObject mapCamera = Obj("Map Camera", null, 0, 120, 0);
		// The map camera looks straight down from 120 up. The car marker follows the scene car at
		// 100 above it.
		mapCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
		Add<Camera>(mapCamera);
		Add<MapCamera>(mapCamera);
		var marker = Add<CarMarker>(Obj("Car Marker", null));
		marker.target = car.transform;
		marker.offset = new Vector3(0, 100, 0);

		GameObject siren = Obj("Siren", null, 8, 3, 30);
		Sound(siren, "siren");
		var light = Add<LightAmbulance>(siren);
		light.flare = Add<LensFlare>(siren);
		light.rotSpeed = 6;
		light.maxIntensity = 1;
		light.clips = new[] { new AudioClip { name = "siren a" }, new AudioClip { name = "siren b" } };
		// The fade runs from 1 at time 0 down to 0 at time 1.
		light.fadeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
		var beacon = Add<ConstantRotation>(Obj("Beacon", siren.transform, 0, 1, 0));
		beacon.rotationVector = Vector3.up;
		// The beacon turns 180° per second about the vertical axis.
		beacon.rotationSpeed = 180;
		Add<PlayRandomSound>(Obj("Radio", null, -8, 1, 20)).sounds = new[] { new AudioClip { name = "horn" }, new AudioClip { name = "bell" } };
		GameObject lamps = Obj("Street Lamps", null, 8, 0, 60);
		Add<AnimationObjectHandler>(lamps).objects = new[] { Obj("Lamp A", lamps.transform), Obj("Lamp B", lamps.transform) };
		Add<CommercialObject>(Obj("Billboard", null, -12, 4, 100));
		GameObject music = Obj("Music", null);
		Sound(music, "music").volume = 0.8f;
		Add<PauseSound>(music);
		var arrow = Add<Arrow>(Obj("Arrow", null, 0, 3, 0));
		Add<Renderer>(arrow.gameObject);
		arrow.arrowGradient = new Gradient();
		// Colour goes from green at 0 to red at 1. No alpha keys are given.
		arrow.arrowGradient.SetKeys(new[] { new GradientColorKey(Color.green, 0), new GradientColorKey(Color.red, 1) }, new GradientAlphaKey[0]);

		BuildUI(game);

		GameObject tutorial = Prefab(Obj("Tutorial", null));
		Label("Tutorial Text", tutorial.transform, "Drive into the stars; police chase you.");
		// Closing the tutorial uses destroyRoot; the tutorial stays a prefab until the game places
		// it.
		MenuButton(Tap("Close", tutorial.transform, null)).destroyRoot = true;
		game.tutorialobj = tutorial;
		return game;
	}

	static void BuildUI(Game game) {
		Transform canvas = Obj("Canvas", null).transform;
		GameObject hudObject = Obj("HUD", canvas);
		HUD hud = Add<HUD>(hudObject);
		hud.unlockParticles = Add<ParticleSystem>(hudObject);
		hud.unlockSound = Sound(hudObject, "unlock");
		// starsProgrss is spelled as the HUD field is, and the stars bar is built under it.
		hud.stars = Picture("Stars", hudObject.transform).gameObject;
		hud.starsProgrss = Picture("Stars Progress", hudObject.transform).gameObject;
		hud.starsBar = Picture("Stars Bar", hud.starsProgrss.transform);
		hud.healthGroup = Add<CanvasGroup>(Obj("Health", hudObject.transform));
		hud.healthBar = Picture("Health Bar", hud.healthGroup.transform);
		hud.reportedImage = Picture("Reported", hudObject.transform);
		// The reported image starts disabled and the respawn curtain inactive. Look shows "(image
		// hidden)" for the first and nothing for the second.
		hud.reportedImage.enabled = false;
		hud.respawnCurtain = Add<CanvasGroup>(Obj("Curtain", hudObject.transform));
		hud.respawnCurtain.gameObject.SetActive(false);
		game.fuelBar = Picture("Fuel", hudObject.transform);

		Transform controls = Obj("Controls", canvas).transform;
		game.controls = controls.gameObject;
		hud.joystick = Picture("Joystick", controls).gameObject;
		hud.landControls = Obj("Land Controls", controls);
		Add<NitroButton>(Picture("Nitro", hud.landControls.transform).gameObject);
		hud.flightControls = Picture("Flight Controls", controls).gameObject;
		// Flight and Land both call ToggleFlight, so either button switches modes.
		hud.flightMode = Tap("Flight", controls, hud.ToggleFlight).gameObject;
		hud.landMode = Tap("Land", controls, hud.ToggleFlight).gameObject;
		Button pause = Tap("Pause", controls, null);
		PauseButton pauseButton = Add<PauseButton>(pause.gameObject);
		// PauseButton can only be added once the button exists, so its Click is attached after Tap
		// with a null listener. Calibrate below does the same.
		pause.onClick.AddListener(pauseButton.Click);
		pauseButton.menu = BuildMenu();
		hud.rewardButton = Tap("Reward", controls, game.PlayRewardedVideo).gameObject;
		hud.reviveButton = Tap("Revive", controls, hud.Revive).gameObject;
		Tap("Reset", controls, game.ResetPlayer);
		Button calibrate = Tap("Calibrate", controls, null);
		calibrate.onClick.AddListener(Add<CalibrateButton>(calibrate.gameObject).Click);

		game.fuelScreen = Obj("Fuel Screen", canvas);
		Label("Out Of Fuel", game.fuelScreen.transform, "Out of fuel: watch an advert to refuel");
		Tap("Refuel", game.fuelScreen.transform, game.Refuel);

		game.unlockWarning = Add<CanvasGroup>(Obj("Unlock Warning", canvas));
		// Alpha 0 hides the warning while it stays active, so Look still lists it as "alpha 0.00".
		game.unlockWarning.alpha = 0;
		Label("Stars Needed", game.unlockWarning.transform, "");
		Label("Unlock Label", game.unlockWarning.transform, "stars needed to unlock this car");

		GameObject captions = Obj("Captions", canvas);
		CaptionManager captionManager = Add<CaptionManager>(captions);
		captionManager.topText = Label("Top Text", captions.transform, "");
		captionManager.centerText = Label("Center Text", captions.transform, "");
		captionManager.bottomText = Label("Bottom Text", captions.transform, "");
		captionManager.imageTips = new[] { Picture("Tip 0", captions.transform).gameObject, Picture("Tip 1", captions.transform).gameObject };
		foreach (GameObject tip in captionManager.imageTips) tip.SetActive(false);

		GameObject endScreenObject = Obj("End Screen", canvas);
		EndScreen endScreen = Add<EndScreen>(endScreenObject);
		endScreen.image = Picture("End Image", endScreenObject.transform);
		endScreen.image.color = Color.clear;
		endScreen.text = Label("End Text", endScreenObject.transform, "You collected the stars: the town is yours.");
		endScreen.text.enabled = false;
		// Continue only deactivates the end screen. Its image is clear, its text and button are
		// disabled and the whole object starts inactive, so a click finds nothing to tap until it
		// is shown and enabled.
		endScreen.button = Tap("Continue", endScreenObject.transform, () => endScreenObject.SetActive(false));
		endScreen.button.enabled = false;
		endScreenObject.SetActive(false);
		game.endScreen = endScreenObject;

		Add<FPS>(Label("FPS", canvas, "").gameObject);
	}

	static GameObject BuildMenu() {
		// The menu is built as a prefab. The panel order home, pause matches MenuState.Home = 0
		// and Pause = 1.
		GameObject menuObject = Prefab(Obj("Menu", null));
		Menu menu = Add<Menu>(menuObject);
		GameObject home = Obj("Home Panel", menuObject.transform);
		GameObject pause = Obj("Pause Panel", menuObject.transform);
		menu.menus = new[] { home, pause };

		HomeMenu homeMenu = Add<HomeMenu>(home);
		homeMenu.mainMenu = Obj("Main Menu", home.transform);
		// "Resume" exists both here and on the pause panel, so clicking it taps whichever enabled
		// button the search meets first.
		MenuButton(Tap("Play", homeMenu.mainMenu.transform, null)).exitMenu = true;
		homeMenu.gameMenu = Obj("Game Menu", home.transform);
		MenuButton(Tap("Resume", homeMenu.gameMenu.transform, null)).exitMenu = true;
		for (int i = 0; i < 3; i++) {
			// Car buttons get indexes 0 to 2, the same positions as carObjects and upgrades.
			Button button = Tap("Car " + (i + 1), homeMenu.gameMenu.transform, null);
			CarButton carButton = Add<CarButton>(button.gameObject);
			carButton.index = i;
			carButton.image = button.GetComponent<Image>();
			carButton.unlockText = Label("Unlock Text", button.transform, "");
			carButton.lockIcon = Picture("Lock", button.transform).gameObject;
			button.onClick.AddListener(carButton.Click);
		}
		Button link = Tap("Link", homeMenu.gameMenu.transform, null);
		ButtonOpenLink openLink = Add<ButtonOpenLink>(link.gameObject);
		// The store link is built from Game.BUNDLE_ID.
		openLink.link = "https://play.google.com/store/apps/details?id=" + Game.BUNDLE_ID;
		link.onClick.AddListener(openLink.Click);
		// These lambdas look up Game.Instance when tapped, not the Game being built, so they reach
		// whichever game is current at that time.
		Tap("Quit", homeMenu.gameMenu.transform, () => Game.Instance.Quit());

		MenuButton(Tap("Resume", pause.transform, null)).exitMenu = true;
		MenuButton(Tap("Home", pause.transform, null)).setState = MenuState.Home;
		OptionsScreen options = Add<OptionsScreen>(Obj("Options Screen", pause.transform));
		Tap("Options", pause.transform, options.OnClick);
		Tap("Full Res", options.transform, () => Game.Instance.SetFullRes());
		Tap("Half Res", options.transform, () => Game.Instance.SetHalfRes());
		Tap("Banner On", options.transform, () => Game.Instance.ShowBanner(true));
		Tap("Banner Off", options.transform, () => Game.Instance.ShowBanner(false));
		Tap("Fuel Banner On", options.transform, () => Game.Instance.ShowFuelBanner(true));
		Tap("Fuel Banner Off", options.transform, () => Game.Instance.ShowFuelBanner(false));
		// The options buttons sit under an inactive object, so Look and Click cannot reach them
		// until Options shows the screen.
		options.gameObject.SetActive(false);
		return menuObject;
	}

	/// <summary>
	/// A menu button gets its MenuButton component's Click as its listener; the caller then sets
	/// the field that chooses the action.
	/// </summary>
	static MenuButton MenuButton(Button button) {
		MenuButton menuButton = Add<MenuButton>(button.gameObject);
		button.onClick.AddListener(menuButton.Click);
		return menuButton;
	}
}

/// <summary>
/// The scene's camera rig: keeps the main camera behind and above the player's car.
/// </summary>
public class CameraRig : MonoBehaviour {
	void LateUpdate() {
		PlayerController car = PlayerController.instance;
		if (car == null) return;
		// A car at (0, 1, 0) facing +z puts the camera at (0, 5, −8), which is where Main Camera
		// is placed. The camera then looks at (0, 2, 0).
		transform.position = car.transform.position - car.transform.forward * 8 + Vector3.up * 4;
		transform.LookAt(car.transform.position + Vector3.up);
	}
}
