/*
 * Xunit tests that run one example Unity scene per test and check game rules against its static
 * state: Game, Inputs, Collectable, PlayerController and HoverNPC. Each test calls Scene.Start
 * first, then drives the scene through Host, either with text commands such as "axis", "tilt",
 * "key" and "click" or by advancing simulated time with Wait. It then asserts on components found
 * by name. Find returning null is how several tests check that an object is hidden or was never
 * opened.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on, each on a fresh example scene.
public class RuleTests {
	static GameObject Find(string name) { return Host.Find(name); }
	static void Wait(float seconds) { Host.Wait(seconds); }
	/// <summary>
	/// Reads the Health from PlayerController.instance on every access, so it always refers to the
	/// car of the scene that Scene.Start just built.
	/// </summary>
	static Health CarHealth { get { return PlayerController.instance.GetComponent<Health>(); } }

	/// <summary>
	/// Stores the last GameState it receives, which lets the SetState test check that a state
	/// change reaches a plain component.
	/// </summary>
	class StateListener : MonoBehaviour {
		public GameState heard;
		void OnGameStateChanged(GameState state) { heard = state; }
	}

	[Fact]
	public void ObjectPool_SpawnsReusesKillsAndTakesObjectsBackKeepingArraysPacked() {
		Scene.Start();
		Transform parent = new GameObject("Pool").transform;
		for (int i = 0; i < 3; i++) new GameObject("Item").transform.parent = parent;
		// The pool takes the three existing children of parent as its objects.
		var pool = new ObjectPool(false, parent);
		GameObject a = pool.Spawn(Vector3.one, Quaternion.identity), b = pool.Spawn(Vector3.zero, Quaternion.identity), c = pool.Spawn(Vector3.zero, Quaternion.identity);
		Assert.True(a.activeSelf);
		Assert.Equal(Vector3.one, a.transform.position);
		Assert.Null(a.transform.parent);
		// With all three objects active, a fourth Spawn reuses the oldest one, a, and moves it to
		// the end of the active array, giving [b, c, a].
		Assert.Same(a, pool.Spawn(Vector3.zero, Quaternion.identity));
		Assert.Equal(new[] { b, c, a }, pool.activeObjects);
		c.GetComponent<ObjectPoolInstance>().Destroy();
		Assert.False(c.activeSelf);
		Assert.Same(parent, c.transform.parent);
		// Returning c closes the gap, so active objects stay packed at the front and the tail
		// slots are null.
		Assert.Equal(new[] { b, a, null }, pool.activeObjects);
		Assert.Equal(new[] { c, null, null }, pool.inactiveObjects);
		Assert.Same(c, pool.Spawn(Vector3.zero, Quaternion.identity));
		// Before this call the active array is [b, a, c], so Kill with no argument retires b, the
		// first and oldest entry.
		pool.Kill();
		Assert.Equal(new[] { a, c, null }, pool.activeObjects);
		Assert.Equal(new[] { b, null, null }, pool.inactiveObjects);
		pool.Kill(a);
		Assert.Equal(new[] { c, null, null }, pool.activeObjects);
		Assert.Equal(new[] { b, a, null }, pool.inactiveObjects);
		pool.KillAll();
		Assert.Equal(pool.allObjects, pool.inactiveObjects);
		Assert.False(c.activeSelf);
		// With the first argument true and a capacity of 1, the pool returns null once it is full
		// instead of recycling an active object.
		var guarded = new ObjectPool(true, new GameObject("Item"), parent, 1);
		Assert.NotNull(guarded.Spawn(Vector3.zero, Quaternion.identity));
		Assert.Null(guarded.Spawn(Vector3.zero, Quaternion.identity));
	}

	[Fact]
	public void Inputs_MergeKeysTouchAndTiltWithDeadZoneSensitivityCalibrationAndNitro() {
		Scene.Start();
		Wait(0.1f);
		Game.useTilt = true;
		Inputs.touchSteer = new Vector2(0.1f, 0);
		Host.Run("axis Horizontal 0.5");
		Host.Run("tilt 0.2 0.03 0");
		Wait(Host.Frame);
		// Tilt adds 0.3 on top of the 0.5 axis and 0.1 touch inputs, while the 0.03 forward tilt
		// falls inside the dead zone and leaves y at 0.
		Assert.Equal(0.9f, Inputs.steer.x, 3);
		Assert.Equal(0, Inputs.steer.y);
		Host.Run("click Calibrate");
		Host.Run("tilt 0.2 0.1 0");
		Wait(Host.Frame);
		// Calibrating at x tilt 0.2 cancels the tilt share, leaving only 0.5 + 0.1 = 0.6.
		Assert.Equal(0.6f, Inputs.steer.x, 3);
		Assert.Equal(0.105f, Inputs.steer.y, 3);
		Host.Run("press Nitro");
		Wait(0.1f);
		Assert.True(Inputs.nitro);
		Host.Run("lift Nitro");
		Wait(0.1f);
		Assert.False(Inputs.nitro);
		// Both the Nitro button and the LeftShift key set Inputs.nitro.
		Host.Run("key LeftShift");
		Wait(Host.Frame);
		Assert.True(Inputs.nitro);
	}

	[Fact]
	public void SetState_PausesOnlyFromPlayResumesOnlyFromPausedStatesAndBroadcasts() {
		Scene.Start();
		Wait(0.1f);
		StateListener listener = new GameObject("Listener").AddComponent<StateListener>();
		// Menu and Dialog do not stop time, so timeScale is still 1 after them.
		Game.SetState(GameState.Menu);
		Game.SetState(GameState.Dialog);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(GameState.Dialog, listener.heard);
		Game.SetState(GameState.Action);
		Game.SetState(GameState.HighScore);
		Assert.Equal(0, Time.timeScale);
		Game.SetState(GameState.Menu);
		Assert.Equal(0, Time.timeScale);
		// Setting Menu a second time leaves previousState at HighScore.
		Game.SetState(GameState.Menu);
		Assert.Equal(GameState.HighScore, Game.previousState);
		Game.SetState(GameState.Pause);
		Game.SetState(GameState.Action);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(GameState.Action, listener.heard);
	}

	[Fact]
	public void Stars_SavedListReloadsUnparsedEntriesAsUncollectedAndCollectClampsAtTotal() {
		Scene.Start();
		// The request for 500 stars is clamped to the scene's star count, and the saved list ends
		// up with no "0" entries.
		Collectable.Collect(500);
		Assert.Equal(Scene.StarCount, Collectable.GetCollected());
		Assert.DoesNotContain("0", PlayerPrefs.GetString("Collected"));
		string prefs = Path.GetTempFileName();
		// The entry "x" cannot be parsed and reloads as uncollected, so the "1,x,0,1" list gives a
		// count of 2, with children 0 and 3 hidden and child 1 shown.
		File.WriteAllText(prefs, "Collected=1,x,0,1\n");
		Scene.Start(prefs);
		Transform road = Find("Star Road").transform;
		Assert.Equal(2, Collectable.GetCollected());
		Assert.False(road.GetChild(0).gameObject.activeSelf);
		Assert.True(road.GetChild(1).gameObject.activeSelf);
		Assert.False(road.GetChild(3).gameObject.activeSelf);
	}

	[Fact]
	public void Ending_OpensOnceWhenTheCountFirstReaches190() {
		Scene.Start();
		Wait(0.1f);
		Collectable.Collect(189);
		Wait(0.1f);
		Assert.Null(Find("End Screen"));
		Collectable.Collect(1);
		Wait(0.1f);
		// The end screen is hidden by hand, so that the next assertion shows it does not open
		// again past 190.
		Find("End Screen").SetActive(false);
		Collectable.Collect(5);
		Wait(0.1f);
		Assert.Null(Find("End Screen"));
	}

	[Fact]
	public void Police_FreezeWhilePausedOrOutOfFuel() {
		Scene.Start();
		// pauseTimer holds the police still, and the car placed 6 units ahead stays undamaged for
		// the first 3 seconds.
		HoverNPC.pauseTimer = 4;
		Wait(0.1f);
		HoverNPC npc = HoverNPC.npcs[0];
		PlayerController.instance.transform.position = npc.transform.position + npc.transform.forward * 6;
		Wait(3);
		Assert.Equal(100, CarHealth.current);
		Wait(3);
		Assert.True(CarHealth.current < 100);
		// With no fuel, the police stop dealing damage, so health stays at the value it had 0.2
		// seconds after the fuel ran out.
		Game.fuel = 0;
		Wait(0.2f);
		float health = CarHealth.current;
		Wait(3);
		Assert.Equal(health, CarHealth.current);
	}

	[Fact]
	public void Police_DieAtZeroHealthAndComeBackAfter20SecondsWhereTheCarWasOutOfSight() {
		Scene.Start();
		Wait(0.5f);
		HoverNPC npc = HoverNPC.npcs[1];
		Health health = npc.GetComponent<Health>();
		health.Set(0);
		Wait(0.1f);
		Assert.True(npc.isDead);
		Assert.NotNull(Find("Explosion(Clone)"));
		Assert.False(npc.body.activeSelf);
		Assert.False(npc.GetComponent<Collider>().enabled);
		// The npc revives at the second position, and the list then starts at (50, 1, 50), so the
		// entries before it are removed.
		PlayerController.npcSpawnPos.AddRange(new[] { new Vector3(0, 1, 30), new Vector3(-40, 1, -40), new Vector3(50, 1, 50) });
		Wait(19.5f);
		Assert.True(npc.isDead);
		Wait(0.5f);
		Assert.False(npc.isDead);
		Assert.Equal(100, health.current);
		Assert.True(npc.body.activeSelf && npc.GetComponent<Collider>().enabled);
		Assert.True(Vector3.Distance(new Vector3(-40, 1, -40), npc.transform.position) < 3);
		Assert.Equal(new Vector3(50, 1, 50), PlayerController.npcSpawnPos[0]);
	}

	[Fact]
	public void Police_EscapeFromAWallAhead() {
		Scene.Start();
		HoverNPC.pauseTimer = 100;
		Wait(0.1f);
		HoverNPC npc = HoverNPC.npcs[0];
		// The npc starts 0.1 from x 10 and moves along +x at 10 per second, so ending below x 9
		// after one second shows it turned back.
		npc.transform.position = new Vector3(9.9f, 1, 80);
		npc.transform.rotation = Quaternion.Euler(0, 90, 0);
		npc.GetComponent<Rigidbody>().velocity = Vector3.right * 10;
		Wait(1);
		Assert.True(npc.transform.position.x < 9);
	}

	[Fact]
	public void Menu_EscapeOpensItOnlyInPlayAndLeavesIt() {
		Scene.Start();
		Wait(0.1f);
		Host.Run("key Escape");
		Wait(0.1f);
		Host.Run("release Escape");
		Assert.Equal(GameState.Menu, Game.state);
		Assert.NotNull(Find("Pause Panel"));
		Host.Run("key Escape");
		Wait(0.1f);
		Host.Run("release Escape");
		Assert.Equal(GameState.Action, Game.state);
		Assert.Null(Find("Menu(Clone)"));
		Game.SetState(GameState.Dialog);
		Host.Run("key Escape");
		Wait(0.1f);
		Assert.Null(Find("Menu(Clone)"));
	}

	[Fact]
	public void HealthBar_ShowsBelowFullFadesOverASecondAtFullAndComesBack() {
		Scene.Start();
		Wait(0.1f);
		// At 50 health the bar is fully opaque; back at full health it fades to about half by 0.5
		// seconds and is gone by 1.1 seconds.
		CarHealth.Set(50);
		Wait(Host.Frame);
		CanvasGroup group = Find("Health").GetComponent<CanvasGroup>();
		Assert.Equal(1, group.alpha);
		CarHealth.Set(100);
		Wait(0.5f);
		Assert.InRange(group.alpha, 0.45f, 0.55f);
		Wait(0.6f);
		Assert.Null(Find("Health"));
		CarHealth.Set(90);
		Wait(Host.Frame);
		Assert.Equal(1, group.alpha);
		Assert.NotNull(Find("Health"));
	}

	[Fact]
	public void Upgrade_LocksAgainBelowItsStarsAndTheSpawnerRemovesItsPolice() {
		Scene.Start();
		Wait(0.1f);
		Collectable.Collect(5);
		Wait(0.5f);
		Assert.NotNull(Find("Police(Clone)"));
		// Reset locks upgrade 1 again, which unlocked at 5 stars, and removes its police, while
		// upgrade 0 stays unlocked.
		Collectable.Reset();
		Wait(0.1f);
		Assert.False(Game.Instance.upgrades[1].unlocked);
		Assert.True(Game.Instance.upgrades[0].unlocked);
		Assert.Null(Find("Police(Clone)"));
	}

	[Fact]
	public void Health_ClampsRaisesOnDamageOnlyWhenLoweredAndTakesPooledHits() {
		Scene.Start();
		Wait(0.1f);
		Health health = CarHealth;
		int damaged = 0;
		health.onDamage += () => damaged++;
		// Values are clamped to 0–100, and onDamage fires only when health falls: once for 100 to
		// 0, and not for 0 to 0 or 0 to 30.
		health.Set(150);
		Assert.Equal(100, health.current);
		health.Set(-5);
		Assert.Equal(0, health.current);
		health.Set(0);
		health.Set(30);
		Assert.Equal(1, damaged);
		var shot = new GameObject("Shot");
		Engine.Prefab(shot);
		shot.AddComponent<BoxCollider>().isTrigger = true;
		var pool = new ObjectPool(false, shot, new GameObject("Shots").transform, 2);
		GameObject hit = pool.Spawn(health.transform.position + Vector3.forward * 10, Quaternion.identity);
		// The shot travels 10 units at 60 per second, takes 10 health, fires onDamage once more
		// and goes back to its pool inactive.
		hit.AddComponent<Rigidbody>().velocity = Vector3.back * 60;
		Wait(0.3f);
		Assert.Equal(20, health.current);
		Assert.Equal(2, damaged);
		Assert.False(hit.activeSelf);
	}

	[Fact]
	public void PlayerController_DrainsFuelToExactlyZeroStopsAndRespawnsAndRevives() {
		Scene.Start();
		// Under full throttle the fuel drains to exactly 0 within 3.1 seconds, and after 3 more
		// seconds the car has coasted to a stop.
		Game.fuel = 0.05f;
		Host.Run("axis Vertical 1");
		Wait(3.1f);
		Assert.Equal(0f, Game.fuel);
		Assert.NotEmpty(PlayerController.npcSpawnPos);
		Wait(3);
		Rigidbody body = PlayerController.instance.GetComponent<Rigidbody>();
		Assert.True(body.velocity.magnitude < 0.1f);
		PlayerController.instance.Respawn();
		// Respawn puts the car back at (0, 1, 0) with zero velocity.
		Assert.Equal(new Vector3(0, 1, 0), body.position);
		Assert.Equal(Vector3.zero, body.velocity);
		CarHealth.Set(0);
		Wait(Host.Frame);
		Assert.Equal(0, PlayerController.healthPercent);
		PlayerController.instance.Revive();
		Wait(Host.Frame);
		Assert.Equal(1, PlayerController.healthPercent);
	}
}
