/*
 * Drives the single-player stage end to end. Each test starts a scene through Play, which clears
 * prefs and tracked analytics and seeds Random with 1. It then feeds device input lines and Engine
 * frame steps, and checks money, health, waves, object activation and logged output. Shoot, Spawn,
 * KillAll and RunUntil are built from these steps, and Call and Set reach spawner members by
 * reflection. Managers are looked up again on each use, so a test that restarts the scene partway
 * through sees the new instances, while static flags such as MenuManager.endlessMode outlive a
 * test and are reset in finally blocks.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The single-player stage: jobs 1-8 and 11-14, then the rules they rest on.</summary>
public class StageTests
{
	/// <summary>
	/// Found on every access rather than cached, so after a second Start in the same test (Job03,
	/// Rule_TowerTargetChoice) it returns the new scene's manager.
	/// </summary>
	static ScoreManager Sm => Play.Find<ScoreManager>();
	/// <summary>
	/// No fallback here: a name absent from StageScene.Named is not searched for in the scene,
	/// unlike the helper of the same name in StageUITests.
	/// </summary>
	static GameObject Named(string name) => StageScene.Named[name];

	static void Start(string stage = "stage2")
	{
		Play.Start(stage);
		// One frame is stepped after the scene starts, so its components have run once before a
		// test spawns into it or reads it.
		Engine.Step();
	}

	/// <summary>Looks at the object, draws for the given seconds and releases: the fired arrow.</summary>
	static ArrowController Shoot(string target, float hold = 1.2f)
	{
		// The aim is set again just before "up", so the arrow is released toward the target as it
		// stands at release time.
		Play.Input("look " + target, "down", "wait " + hold, "look " + target, "up");
		// Loaded arrows sit under the bow, and arrows that hit a body are parented to it
		// (Rule_HeadshotCrystalAndSecondFireHit checks golem.animRoot), so the newest unparented
		// arrow is the shot just fired.
		return Object.FindObjectsOfType<ArrowController>().Last(a => a.transform.parent == null);
	}

	static Enemy Spawn(string prefab, float x, float y, float z, float speed = 0)
	{
		var e = Object.Instantiate(Named(prefab), new Vector3(x, y, z), Quaternion.identity).GetComponent<Enemy>();
		// Speed defaults to 0 here, so the enemy stands where it was put unless a test gives it a
		// speed.
		e.speed = speed;
		return e;
	}

	static void KillAll()
	{
		// Stepping first lets enemies instantiated earlier be found. 10000 damage exceeds every
		// health used in these tests: a goblin has 20 plus 5 per wave, a golem 100.
		Engine.Step();
		foreach (Enemy e in Object.FindObjectsOfType<Enemy>()) e.TakeDamage(10000);
	}

	static void RunUntil(System.Func<bool> done, float seconds = 30)
	{
		// The bound is simulated time, not frames: t grows by Engine.FrameTime each step, so 30
		// seconds means at most 30 / FrameTime steps. The assert after the loop fails the test
		// when the condition never came true.
		for (float t = 0; t < seconds && !done(); t += Engine.FrameTime) Engine.Step();
		Assert.True(done());
	}

	/// <summary>
	/// GetMethod and GetField return null for an unknown name, so a misspelled member shows up here
	/// as a NullReferenceException rather than an assertion failure.
	/// </summary>
	static object Call(object target, string method) =>
		target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, null);
	static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

	/// <summary>Components are added while under budget and each one's first enemy fits it.</summary>
	static void WithinBudget(EnemySpawner.WaveComponent[] comps, int budget)
	{
		// Example: components (num 2, difficulty 3) then (num 2, difficulty 2) with budget 10.
		// Then before = 6 < 10, 6 + 2 = 8 fits, and 6 + 2 * 2 = 10 reaches the budget, so both
		// checks pass.
		int Diff(EnemySpawner.WaveComponent c) => c.enemyPrefab.GetComponent<Enemy>().difficulty;
		int before = comps.Take(comps.Length - 1).Sum(c => c.num * Diff(c));
		Assert.True(before < budget && before + Diff(comps.Last()) <= budget);
		Assert.True(before + comps.Last().num * Diff(comps.Last()) >= budget);
	}

	[Fact]
	public void Job01_BowShot()
	{
		Start();
		var goblin = Spawn("Goblin", 0, 0, 14);
		Engine.Step();
		int money = Sm.money;
		// No "up" yet: the bow is checked mid-draw after 1.2 s, when curPull has reached maxPull
		// to one decimal place.
		Play.Input("look Goblin(Clone)", "down", "wait 1.2");
		var bow = Play.Find<BowController>();
		Assert.True(bow.holding);
		Assert.Equal(bow.maxPull, bow.curPull, 1);
		Assert.True(bow.speedMod > 3);
		Play.Input("up");
		var arrow = Object.FindObjectsOfType<ArrowController>().Last();
		Assert.Null(arrow.transform.parent);
		Assert.False(arrow.GetComponent<Rigidbody>().isKinematic);
		Assert.True(arrow.damage > 70);
		// Two steps let physics set the velocity, after which the arrow must point along its
		// flight to within one degree.
		Engine.Step();
		Engine.Step();
		Assert.True(Vector3.Angle(arrow.transform.forward, arrow.GetComponent<Rigidbody>().velocity) < 1);
		Play.Input("wait 2");
		// Unity overloads == so that a destroyed object equals null, which Assert.Null would not
		// see; hence the == form used throughout.
		Assert.True(goblin == null);
		Assert.Equal(money + 2 * 5, Sm.money);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job02_CrossbowAndWeaponSwitch()
	{
		Start();
		var weapons = Play.Find<WeaponsManager>();
		Play.Input("dpad right", "click", "wait 0.6");
		// The crossbow is reached by "dpad right" and a click, and within 0.6 s it is showing with
		// a bolt loaded.
		Assert.Equal("crossbow", weapons.currentMode);
		Assert.False(Named("bow").activeSelf);
		var crossbow = Named("crossbow");
		var loaded = crossbow.GetComponentInChildren<ArrowController>();
		Assert.NotNull(loaded);
		Play.Input("look Target", "click");
		// The bolt leaves on a single click with a fixed 30 damage, with no draw time involved.
		Assert.Null(loaded.transform.parent);
		Assert.Equal(30, loaded.damage);
		// A click straight after a shot leaves the crossbow empty, and 0.6 s later it is loaded
		// again.
		Play.Input("click");
		Assert.Null(crossbow.GetComponentInChildren<ArrowController>());
		Play.Input("wait 0.6");
		Assert.NotNull(crossbow.GetComponentInChildren<ArrowController>());
		// Turning the controller on with a touch switches back to the bow and hides the crossbow.
		Play.Input("controller on", "touch 0.9");
		Assert.Equal("bow", weapons.currentMode);
		Assert.False(crossbow.activeSelf);
		// Left from the bow also ends on index 1, and the crossbow comes back already loaded.
		Play.Input("dpad left", "click", "wait 0.6");
		Assert.Equal(1, weapons.currentIndex);
		Assert.NotNull(crossbow.GetComponentInChildren<ArrowController>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job03_Tutorial()
	{
		Start("stage1");
		// The menu music plays until the intro is closed, then the game music takes over.
		Assert.True(Named("MenuMusic").GetComponent<AudioSource>().isPlaying);
		Play.Input("look introClose", "click");
		Assert.False(Named("Intro").activeSelf);
		Assert.True(Named("FirstUI").activeSelf);
		Assert.False(Named("MenuMusic").GetComponent<AudioSource>().isPlaying);
		Assert.True(Named("GameMusic").GetComponent<AudioSource>().isPlaying);
		Play.Input("look startButton", "click", "wait 0.5");
		var stats = Named("UI Stats");
		// Until it is looked at, UI Stats pulses above its rest scale. Gazing at it removes the
		// Pulse component, and the scale stays put from then on.
		Assert.True(stats.transform.localScale.x > 1.01f);
		Play.Input("look UI Stats", "wait 0.1");
		Assert.Null(stats.GetComponent<Pulse>());
		var scale = stats.transform.localScale;
		Play.Input("wait 0.3");
		Assert.Equal(scale, stats.transform.localScale);
		Assert.True(Named("SkipPanel") == null);

		// Shooting Target starts the game. The hint appears between 0.6 s and 1.6 s later, while
		// the first wave is still inactive.
		Shoot("Target", 0.8f);
		Play.Input("wait 0.6");
		Assert.True(Sm.gameInProgress);
		Assert.False(Named("Hint").activeSelf);
		Play.Input("wait 1");
		Assert.True(Named("Hint").activeSelf);
		Assert.True(Named("ArrowInstructions") == null);
		Assert.False(Named("Wave1").activeSelf);

		// The scene is started again to check the skip path: the skip button ends the tutorial at
		// once and opens wave 1.
		Start("stage1");
		Play.Input("look skipButton", "click");
		Assert.True(Play.Find<ArrowPointer>().allDone);
		Assert.True(Named("Wave1").activeSelf);
		Assert.False(Named("SkipPanel").activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job04_WavesAndWin()
	{
		Start();
		Shoot("Target", 0.8f);
		// The first wave begins within 8.8 s of the target shot, sounding the warhorn and showing
		// the countdown and "Wave: 1".
		Play.Input("wait 8.8");
		var wave1 = Named("Wave1");
		Assert.Contains(wave1.GetComponents<AudioSource>(), a => a.played.Any(c => c.name == "warhorn"));
		Assert.True(Named("StageStart").transform.Find("wave_start/number 3/1").gameObject.activeSelf);
		Assert.Equal("Wave: 1", Named("WaveText").GetComponent<TextMesh>().text);
		Assert.Equal(2, Object.FindObjectsOfType<Enemy>().Length);
		KillAll();
		RunUntil(() => Play.Find<EnemyManager>().getEnemyCount() == 0);
		int money = Sm.money;
		RunUntil(() => Named("Wave2").activeSelf);
		// The wave 1 bonus is 20 + round(5 * sqrt(1)) = 20 + 5 = 25 gold, paid by the time Wave2
		// activates.
		Assert.Equal(money + 20 + Mathf.RoundToInt(5 * Mathf.Sqrt(1)), Sm.money);
		Play.Input("wait 0.1");
		Assert.Equal(2, Sm.waves);
		// Wave 2's enemies come in two groups; each group is waited for and killed before the
		// next.
		for (int i = 0; i < 2; i++)
		{
			RunUntil(() => Object.FindObjectsOfType<Enemy>().Any(e => !e.dead));
			KillAll();
		}
		RunUntil(() => Named("WinText").activeSelf);
		// Play.Start cleared PlayerPrefs, so this key can only have been written by the win in
		// this run.
		Assert.Equal(1, PlayerPrefs.GetInt("stage2_beat"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job05_EndlessMode()
	{
		// The flag is static, so it is set before Start and cleared in finally so that later tests
		// see normal mode.
		MenuManager.endlessMode = true;
		try
		{
			Start();
			Engine.Step();
			var spawners = Named("EnemySpawner").transform;
			// In endless mode the spawner parent holds a single waveSpawn clone.
			Assert.Equal(1, spawners.childCount);
			Assert.Equal("waveSpawn(Clone)", spawners.GetChild(0).name);
			Shoot("Target", 0.8f);
			Play.Input("wait 10.8");
			Assert.Equal(3, Object.FindObjectsOfType<Enemy>().Length);
			KillAll();
			RunUntil(() => Sm.waves == 2);
			var next = spawners.GetChild(0).GetComponent<EnemySpawner>();
			Assert.Equal(1, spawners.childCount);
			// The new wave was built from a budget of (1 + 1) * 5 = 10, while spendingPoints
			// already holds (2 + 1) * 5 = 15.
			WithinBudget(next.waveComps, (1 + 1) * 5);
			Assert.Equal((2 + 1) * 5, next.spendingPoints);
			Assert.Empty(Engine.Exceptions);
		}
		finally { MenuManager.endlessMode = false; }
	}

	[Fact]
	public void Job06_Enemies()
	{
		Start();
		// With waves at 2, a new goblin gets 20 + 5 * 2 = 30 health, as asserted after the next
		// step.
		Sm.waves = 2;
		Transform Node0(string path) => GameObject.Find(path).transform.GetChild(0);
		var goblin = Spawn("Goblin", 0, 0, 0, 8);
		// Each enemy is placed on the first node of a path and is expected to take that path; the
		// bird, spawned high, takes FlyingPath.
		goblin.transform.position = Node0("Path").position;
		var cyclops = Spawn("Cyclops", -10, 0, 60, 6);
		cyclops.pathGO = GameObject.Find("Path2");
		var rogue = Spawn("Rogue", 0, 0, 0, 10);
		rogue.transform.position = Node0("JukePath").position;
		var bird = Spawn("Bird", 0, 6, 60, 6);
		Engine.Step();
		Assert.Equal(20 + 5 * 2, goblin.health);
		Assert.Equal("Path", goblin.pathGO.name);
		Assert.Equal("JukePath", rogue.pathGO.name);
		Assert.Equal("FlyingPath", bird.pathGO.name);
		// Freezing stops the cyclops within 0.1 s, and its speed of 6 is back within 15 s.
		cyclops.GetFrozen();
		Play.Input("wait 0.1");
		Assert.Equal(0, cyclops.speed);
		Play.Input("wait 15");
		Assert.Equal(6, cyclops.speed);
		var spots = Named("FinalSpots").transform;
		// By then enemies hold all three final spots and have struck the tower, which also removes
		// health bar segments.
		Assert.All(Enumerable.Range(0, 3), i => Assert.True(spots.GetChild(i).GetComponent<PathNode>().occupied));
		Assert.True(Sm.towerHealth < 1200 - 100);
		Assert.True(Named("HealthBar").transform.childCount < 12);
		// The cyclops damages the tower through an animation event on its Attack clip.
		Assert.Contains(cyclops.animatedBody.GetComponent<Animation>().GetClip("Attack").events, e => e.functionName == "DamageTower");
		int money = Sm.money;
		goblin.TakeDamage(1000);
		Play.Input("wait 1");
		Assert.True(goblin == null);
		Assert.Equal(money + 5, Sm.money);
		// Killing the goblin pays 5 gold, leaves three enemies counted and frees one of the three
		// spots.
		Assert.Equal(3, Play.Find<EnemyManager>().getEnemyCount());
		Assert.Equal(2, Enumerable.Range(0, 3).Count(i => spots.GetChild(i).GetComponent<PathNode>().occupied));

		// A second cyclops attacks beside the first; their shared clips keep one event of each kind.
		var second = Spawn("Cyclops", cyclops.transform.position.x, 0, cyclops.transform.position.z);
		second.pathGO = new GameObject("noPath");
		Play.Input("wait 0.1");
		var clips = cyclops.animatedBody.GetComponent<Animation>();
		money = Sm.money;
		// Both cyclops die together, paying 2 * 5 gold.
		cyclops.TakeDamage(1000);
		second.TakeDamage(1000);
		Play.Input("wait 1.5");
		Assert.Equal(money + 2 * 5, Sm.money);
		Assert.Equal(new[] { 2, 1, 1 }, new[] { "Walk", "Attack", "Death" }.Select(c => clips.GetClip(c).events.Length));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job07_GameOver()
	{
		Start();
		var cyclops = Spawn("Cyclops", 5, 0, 15, 6);
		cyclops.pathGO = new GameObject("noPath");
		var goblin = Spawn("Goblin", 0, 0, 15, 8);
		goblin.pathGO = new GameObject("noPath");
		// With 10 tower health left, the first hit from either attacker ends the game.
		Sm.towerHealth = 10;
		RunUntil(() => Sm.gameOverBool, 10);
		Assert.False(Named("door").activeSelf);
		Assert.True(Named("DoorBroken").activeSelf);
		Assert.True(Named("GameOver").activeSelf);
		Assert.True(Named("CastleFire").activeSelf);
		Assert.All(Named("HealthBar").transform.Cast<Transform>(), s => Assert.False(s.gameObject.activeSelf));
		Assert.True(Named("GameOverMusic").GetComponent<AudioSource>().isPlaying);
		Assert.True(cyclops.gameOver && goblin.gameOver);
		// Enemies switch to the GameOverNodes path once the game is over.
		Assert.Equal("GameOverNodes", goblin.pathGO.name);
		// Damage after game over must not track a second GameOverSingle event.
		Sm.TakeDamage(10);
		var logged = mixpanel.Mixpanel.Tracked.Where(t => t.Name == "GameOverSingle").ToList();
		Assert.Single(logged);
		Assert.Equal("Anonymous", logged[0].Properties["PlayerNameOne"].Data);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job08_BuildTowerWithSwitch()
	{
		Start();
		Shoot("Target", 0.8f);
		// With the starting 110 gold, switch_system1 is active once the game has started.
		Play.Input("wait 0.5");
		var sw = Named("switch_system1").GetComponent<BuildingSwitch>();
		Assert.True(sw.activated);
		Shoot("switch_system1");
		Play.Input("wait 0.5");
		Assert.True(sw.pushed);
		// The rock tower is offered at 60g. The cannon is grayed out with its collider off, so it
		// cannot be hit at this gold.
		Assert.Equal("60g", GameObject.Find("RockTarget").transform.Find("Headline").GetComponent<TextMesh>().text);
		var cannon = GameObject.Find("CannonTarget");
		Assert.True(cannon.transform.Find("gray").gameObject.activeSelf);
		Assert.False(cannon.GetComponent<BoxCollider>().enabled);
		var spot = Named("TowerSpot1").transform.position;
		Shoot("RockTarget");
		Play.Input("wait 0.5");
		// 110 - 60 leaves 50 gold. The spot is replaced by a RockTower at its exact position, and
		// the switch turns off at that gold.
		Assert.Equal(110 - 60, Sm.money);
		Assert.True(Named("TowerSpot1") == null);
		var tower = Play.Find<Tower>();
		Assert.Equal("RockTower(Clone)", tower.name);
		Assert.Equal(spot, tower.transform.position);
		Assert.False(sw.activated);
		// The pushed state clears by itself within 5 s.
		Play.Input("wait 5");
		Assert.False(sw.pushed);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job11_TowersFire()
	{
		Start();
		var tower = Object.Instantiate(Named("RockTower"), new Vector3(20, 0, 40), Quaternion.identity);
		var goblin = Spawn("Goblin", 25, 0, 45);
		Play.Input("wait 0.1");
		var bullet = Play.Find<Bullet>();
		// The rock tower aims its bullet at the goblin's first child, and the tower's display
		// bullet is hidden while that bullet is out.
		Assert.Same(goblin.transform.GetChild(0), bullet.target);
		Assert.False(tower.GetComponent<Tower>().displayBullet.activeSelf);
		Play.Input("wait 1.2");
		// One rock hit takes the goblin from 20 to 10 health.
		Assert.Equal(20 - 10, goblin.health);
		Assert.True(tower.transform.Find("Yrotate").rotation != Quaternion.identity);

		var lightning = Object.Instantiate(Named("LightningTower"), new Vector3(-20, 0, 40), Quaternion.identity);
		var a = Spawn("Cyclops", -20, 0, 45);
		var b = Spawn("Cyclops", -25, 0, 40);
		Play.Input("wait 0.1");
		var zap = lightning.GetComponent<Tower>();
		// The lightning tower registers on both cyclops in range and plays its fire sound once per
		// target.
		Assert.True(a.lightningTowers.Contains(zap) && b.lightningTowers.Contains(zap));
		Assert.Equal(2, zap.GetComponent<AudioSource>().played.Count(c => c == zap.fireNoise));

		var goo = Object.Instantiate(Named("GooTower"), new Vector3(-20, 0, -40), Quaternion.identity);
		var gooped = Spawn("Goblin", -20, 0, -35);
		Play.Input("wait 0.2");
		Assert.True(gooped.health < 20);
		// The goo tower damages the goblin within 0.2 s and logs "ENEMY GOOPED!".
		Assert.True(Play.Logged("ENEMY GOOPED!"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job12_PowerUps()
	{
		Start();
		var pm = Play.Find<PowerUpManager>();
		Object.Instantiate(Named("powerupFire"), new Vector3(0, 10, 10), Quaternion.identity);
		// The power-up was instantiated directly, so the spawned flag is set by hand.
		Play.Find<ModeManager>().powerUpSpawned = true;
		Shoot("powerupFire(Clone)", 0.8f);
		Play.Input("wait 0.5");
		Assert.True(pm.poweredUp);
		Assert.Equal(Named("FireArrow"), pm.currentArrow);
		Assert.True(pm.powerUpTimer.activeSelf);
		// The fire power-up lasts 20 seconds, shown on the timer, and arrows loaded in that time
		// are of type Fire.
		Assert.Equal("20", pm.powerUpTimer.GetComponentInChildren<TextMesh>().text);
		Play.Input("down");
		Assert.Equal("Fire", Named("bow").GetComponentInChildren<ArrowController>().arrowType);
		// After the 20 s, the power-up, its timer and the spawned flag are all cleared.
		Play.Input("up", "wait 20");
		Assert.False(pm.poweredUp);
		Assert.False(pm.powerUpTimer.activeSelf);
		Assert.False(Play.Find<ModeManager>().powerUpSpawned);

		Object.Instantiate(Named("powerupHealth"), new Vector3(0, 10, 10), Quaternion.identity);
		Shoot("powerupHealth(Clone)", 0.8f);
		Play.Input("wait 0.5");
		// The health power-up adds 20 to the 1200 tower health and a thirteenth bar segment.
		Assert.Equal(1200 + 20, Sm.towerHealth);
		Assert.Equal(13, Named("HealthBar").transform.childCount);

		var unused = Object.Instantiate(Named("powerupIce"), new Vector3(0, 10, 10), Quaternion.identity);
		Play.Find<ModeManager>().powerUpSpawned = true;
		// A power-up that is left alone is gone within 7.1 s and clears the spawned flag.
		Play.Input("wait 7.1");
		Assert.True(unused == null);
		Assert.False(Play.Find<ModeManager>().powerUpSpawned);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job13_ThunderCloud()
	{
		Start();
		var cloud = Named("ThunderCloud");
		Assert.True(cloud.activeSelf);
		float y = cloud.transform.position.y;
		Play.Input("wait 0.5");
		// The cloud rises about 0.5 units in 0.5 s.
		Assert.Equal(y + 0.5f, cloud.transform.position.y, 1);
		var goblins = new[] { Spawn("Goblin", 0, 0, 30), Spawn("Goblin", 5, 0, 40) };
		Engine.Step();
		Shoot("ThunderCloud");
		Play.Input("wait 0.5");
		Assert.All(goblins, g => Assert.True(g.dead));
		// Shooting the cloud costs 100 of the 110 gold and kills both goblins. Their 5 gold each
		// arrives within 2 s, bringing the total to 20.
		Assert.Equal(110 - 100, Sm.money);
		Assert.False(cloud.activeSelf);
		Play.Input("wait 2");
		Assert.Equal(110 - 100 + 2 * 5, Sm.money);

		Sm.increaseMoney(200);
		// Money goes to 20 + 200 = 220 and stays there: calling ActivateThunder directly charges
		// nothing, since the 100 is taken on the arrow hit.
		cloud.GetComponent<ThunderCloud>().ActivateThunder();
		Assert.Equal(220, Sm.money);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job14_Barrel()
	{
		Start();
		var goblin = Spawn("Goblin", 7, 0, 22);
		Engine.Step();
		// Before the game starts the barrel ignores hits: the goblin keeps its 20 health and the
		// collider stays on.
		Shoot("Barrel");
		Play.Input("wait 0.5");
		Assert.Equal(20, goblin.health);
		Assert.True(Named("Barrel").GetComponent<BoxCollider>().enabled);
		// Once Target has started the game, the barrel hit kills the goblin, turns off the
		// collider and removes the barrel within 2 s.
		Shoot("Target", 0.8f);
		Shoot("Barrel");
		Play.Input("wait 0.5");
		Assert.True(goblin.dead);
		Assert.False(Named("Barrel").GetComponent<BoxCollider>().enabled);
		Play.Input("wait 2");
		Assert.True(Named("Barrel") == null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Rule_WeakPullAndFireHalving()
	{
		Start();
		// A click without a draw fires an arrow of 10 damage.
		Play.Input("click");
		Assert.Equal(10, Object.FindObjectsOfType<ArrowController>().Last().damage);
		Sm.waves = 2;
		var normalArrow = Shoot("woodenbox", 0.5f);
		float normal = normalArrow.damage;
		// The 0.5 s hold enters the formula as t = 33/60. With waves at 2 the expected damage is
		// 10 * (1 + 1.1) * sqrt(3.08) + 12, about 36.85 + 12 = 48.85.
		float t = 33 / 60f;
		Assert.Equal(10 * (1 + 2 * t) * Mathf.Sqrt(1.4f * t * 4) + 2 * 2 * 3, normal, 2);
		var pm = Play.Find<PowerUpManager>();
		pm.poweredUp = true;
		pm.currentArrow = Named("FireArrow");
		Play.Input("wait 2");
		// A landed arrow loses its Rigidbody within 2 s.
		Assert.True(normalArrow.GetComponent<Rigidbody>() == null);
		// With a fire arrow loaded, the same draw does half the normal damage, while a click shot
		// stays at 10.
		Assert.Equal(normal / 2, Shoot("woodenbox", 0.5f).damage);
		Play.Input("click");
		Assert.Equal(10, Object.FindObjectsOfType<ArrowController>().Last().damage);
	}

	[Fact]
	public void Rule_HeadshotCrystalAndSecondFireHit()
	{
		Start();
		var golem = Spawn("Golem", 0, 0, 12);
		Engine.Step();
		// The golem starts at 100 health. A headshot takes exactly the arrow's damage, and the
		// arrow sticks to golem.animRoot.
		float d = Shoot("Headshot").damage;
		Play.Input("wait 0.5");
		Assert.Equal(100 - d, golem.health, 2);
		Assert.Same(golem.animRoot, Object.FindObjectsOfType<ArrowController>().First().transform.parent);
		float d2 = Shoot("CrystalShot").damage;
		Play.Input("wait 0.5");
		// A crystal hit deals twice the arrow's damage.
		Assert.Equal(100 - d - 2 * d2, golem.health, 2);

		var goblin = Spawn("Goblin", 3, 0, 14);
		goblin.health = 1000;
		var pm = Play.Find<PowerUpManager>();
		pm.poweredUp = true;
		pm.currentArrow = Named("FireArrow");
		Play.Input("look Goblin(Clone)", "down", "wait 1.2");
		// Marked as recently burned just before release, the goblin takes the fire arrow's damage
		// plus ten times that, and is not left burning.
		goblin.recentlyBurned = true;
		Play.Input("up");
		float fire = Object.FindObjectsOfType<ArrowController>().Last().damage;
		Play.Input("wait 0.4");
		Assert.Equal(1000 - fire - 10 * fire, goblin.health, 1);
		Assert.False(goblin.burning);
	}

	[Fact]
	public void Rule_BurnTicksAndRecovery()
	{
		Start();
		var goblin = Spawn("Goblin", 0, 0, 30);
		var golem = Spawn("Golem", 5, 0, 30);
		Engine.Step();
		// One burn deals 10 to the goblin and 10 * 5 = 50 to the golem within 2.2 s, and leaves
		// the goblin's recentlyBurned still set.
		goblin.GetBurned(1);
		golem.GetBurned(1);
		Play.Input("wait 1");
		Assert.True(goblin.burning);
		Play.Input("wait 1.2");
		Assert.Equal(20 - 10 * 1, goblin.health, 3);
		Assert.Equal(100 - 10 * 5, golem.health, 3);
		Assert.False(goblin.burning);
		Assert.True(goblin.recentlyBurned);
		// recentlyBurned clears 0.5 s later and health stays at 10, so no further ticks follow.
		Play.Input("wait 0.5");
		Assert.False(goblin.recentlyBurned);
		Assert.Equal(10, goblin.health, 3);
	}

	[Fact]
	public void Rule_FreezeOverridesSlow()
	{
		Start();
		var goblin = Spawn("Goblin", 0, 0, 30, 8);
		var boss = Spawn("BossDemon", 5, 0, 30, 2);
		var golem = Spawn("Golem", -5, 0, 30, 3);
		Engine.Step();
		// The goblin is slowed and then frozen. The boss ignores freezing and the golem ignores
		// slowing, so they keep speeds 2 and 3.
		goblin.GetSlowed();
		goblin.GetFrozen();
		boss.GetFrozen();
		golem.GetSlowed();
		Engine.Step();
		Assert.Equal(0, goblin.speed);
		Assert.Equal(0, goblin.animatedBody.GetComponent<Animator>().speed);
		Assert.Equal(2, boss.speed);
		Assert.Equal(3, golem.speed);
		// After 0.6 s the freeze ends but the slow remains: speed is 8 * 0.6 = 4.8 and the
		// animator is back to 1. After 0.5 s more, full speed 8 returns.
		Play.Input("wait 0.6");
		Assert.Equal(8 * 0.6f, goblin.speed, 3);
		Assert.Equal(1, goblin.animatedBody.GetComponent<Animator>().speed);
		Play.Input("wait 0.5");
		Assert.Equal(8, goblin.speed);
	}

	[Fact]
	public void Rule_FinalSpotWhenAllTaken()
	{
		Start();
		var spots = Named("FinalSpots").transform;
		Enemy Walker()
		{
			var e = Spawn("Goblin", 0, 0, 10, 8);
			e.pathGO = new GameObject("noPath");
			return e;
		}
		// With spot 0 taken, the next walker takes spot 1 and leaves spot 2 free.
		spots.GetChild(0).GetComponent<PathNode>().occupied = true;
		var second = Walker();
		Play.Input("wait 0.1");
		Assert.True(spots.GetChild(1).GetComponent<PathNode>().occupied);
		Assert.False(spots.GetChild(2).GetComponent<PathNode>().occupied);
		// With every spot marked, the last walker still goes to the last spot and ends within 0.2
		// units of it.
		spots.GetChild(2).GetComponent<PathNode>().occupied = true;
		var last = Walker();
		Play.Input("wait 2");
		Assert.True(Vector3.Distance(spots.GetChild(2).position, last.transform.position) < 0.2f);
		// Die frees the spot the dead enemy held.
		second.Die();
		Assert.False(spots.GetChild(1).GetComponent<PathNode>().occupied);
	}

	[Fact]
	public void Rule_PowerUpDrops()
	{
		Start();
		// Finds a seed whose first Random.Range(0, 19) is 12. Drop reseeds with it right before
		// Die, so each death rolls that same value.
		int seed = Enumerable.Range(0, 1000).First(s => { Random.InitState(s); return Random.Range(0, 19) == 12; });
		void Drop()
		{
			var e = Spawn("Goblin", 0, 0, 30);
			Engine.Step();
			Random.InitState(seed);
			e.Die();
			Engine.Step();
		}
		Drop();
		var dropped = Play.Find<PowerUp>();
		// That roll drops an ice arrow power-up, and a second drop while one exists still leaves a
		// single PowerUp.
		Assert.Equal(Named("IceArrow"), dropped.newArrow);
		Drop();
		Assert.Single(Object.FindObjectsOfType<PowerUp>());
		// With the old drop gone and the flag cleared, no drop is made while a power-up is active.
		Object.Destroy(dropped.gameObject);
		Play.Find<ModeManager>().powerUpSpawned = false;
		Play.Find<PowerUpManager>().poweredUp = true;
		Drop();
		Assert.Empty(Object.FindObjectsOfType<PowerUp>());
		Play.Find<PowerUpManager>().poweredUp = false;
		// Once the tower is below full health, the same roll drops a PowerUp with no new arrow.
		Sm.towerHealth -= 10;
		Drop();
		Assert.Null(Play.Find<PowerUp>().newArrow);
	}

	[Fact]
	public void Rule_HealthBarSegments()
	{
		Start();
		var bar = Named("HealthBar").transform;
		Sm.TakeDamage(90);
		Engine.Step();
		Assert.Equal(12, bar.childCount);
		Sm.TakeDamage(20);
		Engine.Step();
		Assert.Equal(11, bar.childCount);
		Sm.TakeDamage(91);
		Engine.Step();
		Assert.Equal(7, bar.childCount);
		Assert.Equal(1f / 12 * 6, Sm.bracket, 4);
	}

	[Fact]
	public void Rule_TowerTargetChoice()
	{
		Start();
		Object.Instantiate(Named("RockTower"), new Vector3(20, 0, 40), Quaternion.identity);
		// The goblins stand 8 and 6 units from the tower and the rogue 4. One bullet is fired, at
		// the nearer goblin rather than at the rogue, which is closest.
		Spawn("Goblin", 20, 0, 48);
		var near = Spawn("Goblin", 20, 0, 46);
		Spawn("Rogue", 20, 0, 44);
		Play.Input("wait 0.1");
		Assert.All(Object.FindObjectsOfType<Bullet>(), b => Assert.Same(near.transform.GetChild(0), b.target));
		Assert.Single(Object.FindObjectsOfType<Bullet>());

		Start();
		Object.Instantiate(Named("RockTower"), new Vector3(20, 0, 40), Quaternion.identity);
		// A lone goblin 12 units away draws no bullet within 0.5 s.
		Spawn("Goblin", 20, 0, 52);
		Play.Input("wait 0.5");
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
	}

	[Fact]
	public void Rule_BuildWithTooLittleGold()
	{
		Start();
		var spot = Named("TowerSpot1").GetComponent<TowerSpot>();
		var bm = Play.Find<BuildingManager>();
		// With no tower type selected, createTower builds nothing.
		spot.createTower();
		Assert.Null(Play.Find<Tower>());
		bm.SelectTowerType(Named("RockTower"));
		// 50 gold is under the rock's 60, so the build is refused with "NO MONEY" and gold and
		// spot are unchanged. At exactly 60 it succeeds and leaves 0.
		Sm.increaseMoney(50 - Sm.money);
		spot.createTower();
		Engine.Step();
		Assert.True(Play.Logged("NO MONEY"));
		Assert.Equal(50, Sm.money);
		Assert.True(spot != null);
		Assert.Null(Play.Find<Tower>());
		Sm.increaseMoney(10);
		spot.createTower();
		Engine.Step();
		Assert.Equal(0, Sm.money);
		Assert.True(spot == null);
		Assert.NotNull(Play.Find<Tower>());
	}

	[Fact]
	public void Rule_SwitchActivationAndOnePushed()
	{
		Start();
		var one = Named("switch_system1").GetComponent<BuildingSwitch>();
		var two = Named("switch_system2").GetComponent<BuildingSwitch>();
		void Money(int m) { Sm.money = m; Engine.Step(); }
		// Activation has a gap: 100 gold turns switch 1 on and 99 turns it off. It then stays off
		// at 100 until 101, which also turns switch 2 on.
		Money(100);
		Assert.True(one.activated);
		Money(99);
		Assert.False(one.activated);
		Money(100);
		Assert.False(one.activated);
		Money(101);
		Assert.True(one.activated && two.activated);
		// A hit before gameInProgress is set is ignored.
		one.hitByArrow();
		Assert.False(one.pushed);
		Sm.gameInProgress = true;
		// Only one switch stays pushed: pushing two releases one and makes two the current switch,
		// and hitting a pushed switch again releases it.
		one.hitByArrow();
		two.hitByArrow();
		Assert.False(one.pushed);
		Assert.True(two.pushed);
		Assert.Equal(two, Play.Find<BuildingManager>().currentSwitch);
		Assert.False(Named("switch_system1").transform.GetChild(2).gameObject.activeSelf);
		two.hitByArrow();
		Assert.False(two.pushed);
	}

	[Fact]
	public void Rule_EndlessDifficultyCurve()
	{
		Start();
		var spawners = Named("EnemySpawner").transform;
		// Each tuple gives a wave, its budget and the difficulties that wave must not use;
		// difficulty 40 must also appear at wave 10.
		foreach (var (wave, budget, forbidden) in new[] { (2, 30, new[] { 2, 3, 40 }), (4, 60, new[] { 3, 40 }), (9, 200, new[] { 40 }), (10, 400, new int[0]) })
		{
			var s = Object.Instantiate(Named("waveSpawn"), spawners).GetComponent<EnemySpawner>();
			// The spawner is instantiated outside the scene's setup, so its scoreManager field is
			// filled by reflection before makeNewWave is called.
			Set(s, "scoreManager", Sm);
			Sm.waves = wave;
			s.spendingPoints = budget;
			Call(s, "makeNewWave");
			// The composition is read from the last child of the spawner parent after makeNewWave,
			// not from s.
			var comps = spawners.GetChild(spawners.childCount - 1).GetComponent<EnemySpawner>().waveComps;
			var diffs = comps.Select(c => c.enemyPrefab.GetComponent<Enemy>().difficulty).ToList();
			WithinBudget(comps, budget);
			Assert.DoesNotContain(diffs, forbidden.Contains);
			if (wave == 10) Assert.Contains(40, diffs);
			Engine.Step();
		}
	}
}
