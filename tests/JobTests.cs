/*
 * xUnit tests that restart the example scene with Scene.Start, advance simulated time with
 * Host.Wait and drive the game with Host.Run commands (click, axis, touch, net), then check static
 * game state and named objects. Tests that pass a temporary prefs file start the scene twice on
 * that file, so the second run shows what the first one saved. Host.Run returns the command's
 * output, which some tests compare with an empty string or a "not shown" message. The police test
 * reaches private HoverNPC members by reflection, and the link test captures Console output to
 * read what OpenURL prints.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of the game, each on a fresh example scene, driven as the example drives it.
public class JobTests {
	static GameObject Find(string name) { return Host.Find(name); }
	static void Wait(float seconds) { Host.Wait(seconds); }
	/// <summary>
	/// Read anew on each use, so after a car change it follows whichever car
	/// PlayerController.instance now holds.
	/// </summary>
	static Transform Car { get { return PlayerController.instance.transform; } }

	[Fact]
	public void Start_LoadsSettingsShowsTutorialOnlyOnFirstLaunchAndLoadsAds() {
		string prefs = Path.GetTempFileName();
		// The lines use the key=value form that the PlayerPrefs file setter parses.
		File.WriteAllText(prefs, "UseTilt=1\nEnableSound=0\n");
		// Giving the file makes PlayerPrefs load UseTilt and EnableSound from it before the game
		// reads its settings.
		Scene.Start(prefs);
		Wait(0.1f);
		Assert.True(Game.useTilt);
		Assert.False(Game.soundEnabled);
		Assert.Equal(GameState.Action, Game.state);
		Assert.NotNull(Find("Tutorial(Clone)"));
		Assert.True(Game.interstitial.IsLoaded() && Game.videoAd.IsLoaded());
		// The second start uses the same file, so whatever the first run saved there keeps the
		// tutorial from appearing again.
		Scene.Start(prefs);
		Wait(0.1f);
		Assert.Null(Find("Tutorial(Clone)"));
	}

	[Fact]
	public void Start_InDebugModeWipesSavedDataAndUsesDebugFuel() {
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "Init=1\nCollected=1,1,1\n");
		// The second argument starts in debug mode; the asserts show it discards the saved
		// Collected list and shows the tutorial even though the file already holds keys.
		Scene.Start(prefs, true);
		Wait(0.1f);
		Assert.Equal(0, Collectable.GetCollected());
		Assert.NotNull(Find("Tutorial(Clone)"));
		// A range rather than exactly 0.2, because fuel also drains while the car stands still
		// (see the fuel test), so the 0.1 s wait uses a little.
		Assert.InRange(Game.fuel, 0.19f, 0.2f);
	}

	[Fact]
	public void GameStates_PauseMutesAndStopsTimeThenActionResumes() {
		Scene.Start();
		Wait(0.1f);
		AudioSource music = Find("Music").GetComponent<AudioSource>();
		Game.SetState(GameState.Pause);
		Wait(0.1f);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, music.volume);
		Assert.EndsWith("Pause", Find("FPS").GetComponent<Text>().text);
		// Passing through Dialog before Action checks that resuming restores time and music even
		// when the previous state was not Pause.
		Game.SetState(GameState.Dialog);
		Wait(0.1f);
		Game.SetState(GameState.Action);
		Wait(0.1f);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0.8f, music.volume);
	}

	[Fact]
	public void Settings_QuitSavesThemAndTiltHidesTheJoystick() {
		string prefs = Path.GetTempFileName();
		Scene.Start(prefs);
		Wait(0.1f);
		// Set directly rather than through the options screen; the wait gives the controls a frame
		// to react by removing the joystick.
		Game.useTilt = true;
		Game.tiltSensitivity = 8;
		Wait(0.1f);
		Assert.Null(Find("Joystick"));
		Host.Run("click Pause");
		Wait(0.1f);
		// An empty reply means the button was visible and was clicked; a hidden button replies
		// "<name> is not shown".
		Assert.Equal("", Host.Run("click Home"));
		Wait(0.1f);
		Assert.Equal("", Host.Run("click Quit"));
		Assert.True(Application.quitRequested);
		// Restarting on the same file proves that quitting wrote the tilt settings to the prefs.
		Scene.Start(prefs);
		Wait(0.1f);
		Assert.True(Game.useTilt);
		Assert.Equal(8, Game.tiltSensitivity);
	}

	[Fact]
	public void Driving_KeyboardDrivesAndTurnsTheCar() {
		Scene.Start();
		Host.Run("axis Vertical 1");
		// With full throttle for 2 simulated seconds the car must pass z = 20; the steering check
		// then allows a wide 30 to 60 degree band.
		Wait(2);
		Assert.True(Car.position.z > 20);
		Host.Run("axis Horizontal 1");
		Wait(0.5f);
		Assert.InRange(Car.eulerAngles.y, 30, 60);
	}

	[Fact]
	public void Driving_TouchControlsDriveTurnAndLetGoOfTheCar() {
		Scene.Start();
		Host.Run("touch 0 0 1");
		Wait(2);
		Assert.True(Car.position.z > 10);
		Host.Run("touch 0.5 0 1");
		Wait(1);
		Assert.True(Car.position.x > 1);
		// This last touch lets go of the controls; 3 s of coasting must bring the rigidbody below
		// 1 unit per second.
		Host.Run("touch 0 0 0");
		Wait(3);
		Assert.True(Car.GetComponent<Rigidbody>().velocity.magnitude < 1);
	}

	[Fact]
	public void Flight_ButtonSwitchesControlsAndTheCarAndPoliceFly() {
		Scene.Start();
		Wait(0.1f);
		Host.Run("click Flight");
		// Throttle is held only long enough to climb; after releasing it the car must still be
		// above y = 5, and every police hover controller is switched off while the player flies.
		Host.Run("axis Vertical 1");
		Wait(0.5f);
		Assert.True(PlayerController.instance.flight);
		Assert.NotNull(Find("Flight Controls"));
		Assert.Null(Find("Land Controls"));
		Assert.NotNull(Find("Land"));
		Host.Run("axis Vertical 0");
		Wait(1);
		Assert.True(Car.position.y > 5);
		Assert.All(HoverNPC.npcs, npc => Assert.False(npc.GetComponent<HoverController>().enabled));
		Host.Run("click Land");
		Wait(0.1f);
		Assert.False(PlayerController.instance.flight);
		Assert.NotNull(Find("Land Controls"));
	}

	[Fact]
	public void Stars_DrivingCollectsThemAndTheyStayCollectedNextRun() {
		string prefs = Path.GetTempFileName();
		Scene.Start(prefs);
		Host.Run("axis Vertical 0.3");
		// At throttle 0.3 the car reaches the first star within 1.2 s; the star counts at once but
		// stays active, and it is gone only after another 0.6 s.
		Wait(1.2f);
		GameObject star = Find("Star Road").transform.GetChild(0).gameObject;
		Assert.Equal(1, Collectable.GetCollected());
		Assert.True(star.activeSelf);
		Wait(0.6f);
		Assert.False(star.activeSelf);
		Assert.StartsWith("1,1,", PlayerPrefs.GetString("Collected"));
		Scene.Start(prefs);
		Wait(0.1f);
		// After the restart the counter equals 200 minus the stars still in the scene, so
		// collected stars are not recreated and the road holds 200 in total.
		Assert.Equal(Collectable.GetCollected(), 200 - Find("Star Road").GetComponentsInChildren<Collectable>().Length);
		Assert.True(Collectable.GetCollected() >= 2);
		Game.SaveGame();
		// SaveGame writes one comma-separated entry per star, 200 in all.
		Assert.Equal(200, PlayerPrefs.GetString("Collected").Split(',').Length);
	}

	[Fact]
	public void RewardedVideo_ButtonShowsOnlineAndGrantsAStar() {
		Scene.Start();
		Host.Run("net off");
		Wait(0.1f);
		// Loading while offline leaves the video ad unloaded, so the Reward button stays hidden
		// and the click is refused.
		Game.videoAd.LoadAd(null, Game.ADMOB_VIDEO);
		Wait(0.1f);
		Assert.Equal("Reward is not shown\n", Host.Run("click Reward"));
		Host.Run("net on");
		Wait(0.1f);
		// Once online the button shows; a click grants one star and the video ad is loaded again.
		Assert.Equal("", Host.Run("click Reward"));
		Assert.Equal(1, Collectable.GetCollected());
		Assert.True(Game.videoAd.IsLoaded());
	}

	[Fact]
	public void Cars_UnlockWithStarsAndButtonsChangeCarOrWarn() {
		Scene.Start();
		Wait(0.1f);
		// Five stars unlock the second upgrade and also fire the HUD particles and the Reported
		// image.
		Collectable.Collect(5);
		Wait(0.1f);
		Assert.True(Game.Instance.upgrades[1].unlocked);
		Assert.True(Find("HUD").GetComponent<ParticleSystem>().isPlaying);
		Assert.True(Find("Reported").GetComponent<Image>().enabled);
		Host.Run("click Pause");
		Wait(0.1f);
		Host.Run("click Home");
		Wait(0.1f);
		// The locked third car shows its progress, 5 of the 10 stars it needs.
		Assert.Equal("5/10", Find("Car 3").GetComponentInChildren<Text>().text);
		Assert.False(Find("Car 2").transform.GetChild(1).gameObject.activeSelf);
		Host.Run("click Car 3");
		Wait(0.1f);
		// Clicking a locked car shows the warning at full alpha with the number of stars needed;
		// after 3.5 s it has faded to 0.
		Assert.Equal(1, Game.Instance.unlockWarning.alpha);
		Assert.Equal("10", Find("Stars Needed").GetComponent<Text>().text);
		Wait(3.5f);
		Assert.Equal(0, Game.Instance.unlockWarning.alpha);
		Host.Run("click Car 2");
		Wait(0.1f);
		// The second car is unlocked, so clicking it replaces the player with a Sport Car
		// instance.
		Assert.Equal("Sport Car(Clone)", PlayerController.instance.name);
	}

	[Fact]
	public void Fuel_RunsOutToTheFuelScreenAndRefuelBringsItBack() {
		Scene.Start();
		Wait(1);
		Assert.True(Game.Instance.fuelBar.fillAmount < 1);
		// Almost empty, so within 1 s fuel is clamped at 0 and the fuel screen replaces the
		// controls.
		Game.fuel = 0.01f;
		Wait(1);
		Assert.Equal(0, Game.fuel);
		Assert.NotNull(Find("Fuel Screen"));
		Assert.Null(Find("Controls"));
		Host.Run("click Refuel");
		Wait(0.1f);
		// Refuel fills to about 3 and loads the next interstitial.
		Assert.InRange(Game.fuel, 2.99f, 3);
		Assert.Null(Find("Fuel Screen"));
		Assert.NotNull(Find("Controls"));
		Assert.True(Game.interstitial.IsLoaded());
		Scene.Start();
		Host.Run("net off");
		Wait(0.1f);
		// Refuelling while offline must not stop the interstitial from loading once the network
		// returns.
		Game.Instance.Refuel();
		Host.Run("net on");
		Wait(0.1f);
		Assert.True(Game.interstitial.IsLoaded());
	}

	[Fact]
	public void Banners_OptionsShowAndHideThem() {
		Scene.Start();
		Wait(0.1f);
		Host.Run("click Pause");
		Wait(0.1f);
		Host.Run("click Options");
		Host.Run("click Banner Off");
		Host.Run("click Fuel Banner On");
		// Each banner has its own On and Off buttons, and the two are set to opposite states in
		// both directions.
		Assert.False(Game.banner.visible);
		Assert.True(Game.fuelBanner.visible);
		Host.Run("click Banner On");
		Host.Run("click Fuel Banner Off");
		Assert.True(Game.banner.visible);
		Assert.False(Game.fuelBanner.visible);
	}

	[Fact]
	public void Ending_At190StarsFadesInImageThenTextAndButton() {
		Scene.Start();
		Wait(0.1f);
		// 190 stars trigger the ending: over the first 2.1 s the image reaches full alpha while
		// text and button stay off, and both are on after another 2.5 s.
		Collectable.Collect(190);
		Wait(0.1f);
		EndScreen end = Find("End Screen").GetComponent<EndScreen>();
		Assert.False(end.text.enabled);
		Wait(2.1f);
		Assert.Equal(1, end.image.color.a);
		Assert.False(end.button.enabled);
		Wait(2.5f);
		Assert.True(end.text.enabled && end.button.enabled);
		Assert.Equal(1, end.text.color.a);
	}

	[Fact]
	public void Police_ChaseAndShootTheCarWithPooledProjectiles() {
		Scene.Start();
		// Fifteen seconds of chasing must cost the car at least 30 health and keep the first
		// police car within 20 units, with no engine errors logged.
		Wait(15);
		Assert.True(PlayerController.instance.GetComponent<Health>().current <= 70);
		Assert.True(Vector3.Distance(HoverNPC.npcs[0].transform.position, Car.position) < 20);
		Assert.Empty(Engine.errors);
		HoverNPC npc = HoverNPC.npcs[0];
		// Private state is set by reflection so the steering check runs with a known forward speed
		// of 20; a point 5 units behind must fail it and a point 5 units ahead must pass it.
		typeof(HoverNPC).GetField("localVelocity", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(npc, Vector3.forward * 20);
		MethodInfo steerable = typeof(HoverNPC).GetMethod("IsPointWithingSteeringRadius", BindingFlags.NonPublic | BindingFlags.Instance);
		Vector3 at = npc.transform.position, ahead = npc.transform.forward;
		Assert.False((bool)steerable.Invoke(npc, new object[] { at - ahead * 5 }));
		Assert.True((bool)steerable.Invoke(npc, new object[] { at + ahead * 5 }));
	}

	[Fact]
	public void Spawner_SpawnsPoliceOutOfSightOnceUnlocked() {
		Scene.Start();
		Wait(0.5f);
		// No police spawn before five stars are collected; after the fifth, one appears within 0.5
		// s.
		Assert.Null(Find("Police(Clone)"));
		Collectable.Collect(5);
		Wait(0.5f);
		Assert.NotNull(Find("Police(Clone)"));
	}

	[Fact]
	public void Health_HitsShowTheBarAndReviveFillsItBehindTheCurtain() {
		Scene.Start();
		Wait(1.5f);
		// At 1.5 s the health display is still hidden because the car has not been hit.
		Assert.Null(Find("Health"));
		Health health = PlayerController.instance.GetComponent<Health>();
		health.Set(0);
		Wait(0.1f);
		Assert.Equal(0, Find("Health Bar").GetComponent<Image>().fillAmount);
		Host.Run("click Revive");
		// During the 2.5 s after Revive, health is still 0 and the button is already hidden;
		// health reaches 100 by 4 s, and the curtain is gone half a second later.
		Wait(2.5f);
		Assert.Equal(0, health.current);
		Assert.Equal("Revive is not shown\n", Host.Run("click Revive"));
		Wait(1.5f);
		Assert.Equal(100, health.current);
		Wait(0.5f);
		Assert.Null(Find("Curtain"));
		Car.position = new Vector3(5, 1, 50);
		// No wait is needed: Reset moves the car at once, and Assert.Equal goes through
		// Vector3.Equals, so the position must be exactly (0, 1, 0).
		Host.Run("click Reset");
		Assert.Equal(new Vector3(0, 1, 0), Car.position);
	}

	[Fact]
	public void HudPauseProgress_StarsBarFillsWhilePoliceArePaused() {
		Scene.Start();
		Wait(0.1f);
		// Pausing the police for 30 s hides the Stars display and shows the Stars Bar at about
		// three quarters; once the pause ends, Stars returns and the progress view is removed.
		HoverNPC.pauseTimer = Time.time + 30;
		Wait(0.1f);
		Assert.Null(Find("Stars"));
		Assert.InRange(Find("Stars Bar").GetComponent<Image>().fillAmount, 0.75f, 0.76f);
		Wait(30);
		Assert.NotNull(Find("Stars"));
		Assert.Null(Find("Stars Progress"));
	}

	[Fact]
	public void Captions_ShowAtEachPositionExpireAndHide() {
		Scene.Start();
		Wait(0.1f);
		// The caption lasts 1 s, so after one more second the bottom text is disabled; the image
		// tip is checked only for showing and then for being removed by HideCaptions.
		CaptionManager.ShowText("Go", 1, Color.red, CaptionPosition.CenterBottom);
		CaptionManager.ShowImageTip(1, 5);
		Wait(0.1f);
		Text bottom = Find("Bottom Text").GetComponent<Text>();
		Assert.True(bottom.enabled);
		Assert.Equal("Go", bottom.text);
		Assert.NotNull(Find("Tip 1"));
		Wait(1);
		Assert.False(bottom.enabled);
		CaptionManager.ShowText("Top", 5, Color.white, CaptionPosition.CenterTop);
		Wait(0.1f);
		Assert.True(Find("Top Text").GetComponent<Text>().enabled);
		CaptionManager.HideCaptions();
		// One frame is enough for HideCaptions to disable the text and remove the tip.
		Wait(Host.Frame);
		Assert.False(Find("Top Text").GetComponent<Text>().enabled);
		Assert.Null(Find("Tip 1"));
	}

	[Fact]
	public void Menus_PauseOpensPausePanelAndButtonsSwitchOrLeave() {
		Scene.Start();
		Wait(0.1f);
		Host.Run("click Pause");
		Wait(0.1f);
		Assert.Equal(GameState.Menu, Game.state);
		Assert.NotNull(Find("Pause Panel"));
		// Options and Home answer without a wait, and Home replaces the pause panel with the game
		// menu while the main menu stays absent.
		Host.Run("click Options");
		Assert.NotNull(Find("Options Screen"));
		Host.Run("click Home");
		Wait(0.1f);
		Assert.Null(Find("Pause Panel"));
		Assert.NotNull(Find("Game Menu"));
		Assert.Null(Find("Main Menu"));
		Host.Run("click Resume");
		Wait(0.1f);
		Assert.Equal(GameState.Action, Game.state);
		Assert.Null(Find("Menu(Clone)"));
		// After resuming, Close dismisses the tutorial opened by this first launch.
		Host.Run("click Close");
		Wait(0.1f);
		Assert.Null(Find("Tutorial(Clone)"));
	}

	[Fact]
	public void Arrow_PointsAtTheCheckpointColouredByDistanceAndCheckpointsAdvance() {
		Scene.Start();
		Wait(0.1f);
		// From (-50, 1, 50) the checkpoint the last step drives to at (0, 1, 50) lies straight
		// along +x, so the arrow's yaw should be about 90 degrees.
		Car.position = new Vector3(-50, 1, 50);
		Wait(0.1f);
		Transform arrow = Find("Arrow").transform;
		Assert.InRange(arrow.eulerAngles.y, 89, 91);
		Assert.Equal(Color.green, arrow.GetComponent<Renderer>().material.color);
		Car.position = new Vector3(0, 1, -1000);
		Wait(0.1f);
		// A thousand units away the colour shifts away from green, shown by a red channel above
		// 0.3.
		Assert.True(arrow.GetComponent<Renderer>().material.color.r > 0.3f);
		Car.position = new Vector3(0, 1, 50);
		Wait(0.1f);
		Assert.Equal("Checkpoint 2", Checkpoint.current.name);
	}

	[Fact]
	public void CamerasAndMarkers_FollowTheCar() {
		Scene.Start();
		Host.Run("axis Vertical 1");
		Wait(1);
		Vector3 car = Car.position;
		// Assert.Equal compares exact floats through Equals, so the map camera must copy the car's
		// x and z exactly at height 120, and the marker must sit exactly 100 above.
		Assert.Equal(new Vector3(car.x, 120, car.z), Find("Map Camera").transform.position);
		Assert.Equal(car + new Vector3(0, 100, 0), Find("Car Marker").transform.position);
	}

	[Fact]
	public void Effects_RotationSirenRandomSoundAnimationObjectsAndCommercial() {
		Scene.Start();
		Wait(0.5f);
		// After 0.5 s the beacon has turned to about 90 degrees of yaw.
		Assert.InRange(Find("Beacon").transform.eulerAngles.y, 89, 91);
		Assert.True(Find("Radio").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0, Find("Siren").GetComponent<LensFlare>().brightness);
		Car.position = new Vector3(8, 1, 36);
		float brightest = 0;
		// The siren flashes, so the brightest of 30 frames near it must be above 0, whereas at the
		// start it was 0 while the car was far away.
		for (int i = 0; i < 30; i++, Wait(Host.Frame)) brightest = Mathf.Max(brightest, Find("Siren").GetComponent<LensFlare>().brightness);
		Assert.True(brightest > 0);
		Find("Street Lamps").GetComponent<AnimationObjectHandler>().DisableObject(1);
		Assert.Null(Find("Lamp B"));
		Game.Instance.isCommercial = true;
		// With isCommercial set, a new billboard copy is destroyed within 0.1 s.
		Object.Instantiate(Find("Billboard"));
		Wait(0.1f);
		Assert.Null(Find("Billboard(Clone)"));
	}

	[Fact]
	public void LinkResolutionAndConnection_ReachTheDevice() {
		Scene.Start();
		Wait(0.1f);
		var output = new StringWriter();
		TextWriter console = System.Console.Out;
		// OpenURL only prints to the console, so output is captured until the click and then
		// restored.
		System.Console.SetOut(output);
		Host.Run("click Pause");
		Wait(0.1f);
		Host.Run("click Home");
		Wait(0.1f);
		Host.Run("click Link");
		System.Console.SetOut(console);
		Assert.Contains("[app] open https://play.google.com/store/apps/details?id=" + Game.BUNDLE_ID, output.ToString());
		Game.Instance.SetHalfRes();
		// Half resolution halves the default 1280-pixel width to 640, and full resolution restores
		// it.
		Assert.Equal(640, Screen.width);
		Game.Instance.SetFullRes();
		Assert.Equal(1280, Screen.width);
		// The net command's reply reports the connectivity that the game sees.
		Assert.Contains("HasInternet False", Host.Run("net off"));
		Assert.Contains("HasInternet True", Host.Run("net on"));
	}
}
