// The single-player stage scene (stage1 shows the tutorial hint, other stages skip the tutorial): the
// player rig with bow and crossbow, the game manager, the tutorial, paths, spawners and enemies, tower
// spots with their switches, towers and bullets, power-ups, the thunder cloud and a barrel. The stage
// UI (gaze menus, pause, teleport...) is added last by StageUI.Build.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using static Scenes;

public static class StageScene
{
	/// <summary>
	/// The stage names this builder accepts; Build takes one of them.
	/// </summary>
	public static readonly string[] Names = { "stage1", "stage2" };

	/// <summary>Scene objects and prefabs by name (reaches inactive ones and prefabs too).</summary>
	public static readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();

	public static void Build(string stage)
	{
		// Emptied on every build, so no entry from the previous stage outlives its objects.
		Named.Clear();
		// A later object with the same name replaces the entry, which is why parts repeated per
		// prefab (model, FirePos, aim) go through Scenes.Obj and stay unlisted.
		GameObject N(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0) => Named[name] = Scenes.Obj(name, parent, x, y, z);
		GameObject P(string name) => Named[name] = Scenes.Prefab(name);
		GameObject Hide(GameObject go) { go.SetActive(false); return go; }
		// Box of size sx, sy, sz lifted by cy: Col(go, 1, 2, 1, 1) spans y 0 to 2.
		GameObject Col(GameObject go, float sx, float sy, float sz, float cy = 0, bool trigger = false)
		{
			var box = Scenes.Box(go, 1f, trigger);
			box.size = new Vector3(sx, sy, sz);
			box.center = new Vector3(0, cy, 0);
			return go;
		}
		AudioSource Audio(GameObject go, string clip = null, bool play = false)
		{
			var src = go.AddComponent<AudioSource>();
			// A null name leaves the source without a clip.
			src.clip = clip == null ? null : Scenes.Clip(clip);
			src.playOnAwake = play;
			return src;
		}
		AudioClip C(string name) => Scenes.Clip(name);
		TextMesh Text(string name, GameObject parent) => Scenes.Obj<TextMesh>(name, parent);
		GameObject Fx(string name, float life = 2f)
		{
			var fx = P(name);
			// Each effect prefab removes its own instances after life seconds, 2 by default.
			fx.AddComponent<DelayDestroy>().seconds = life;
			return fx;
		}
		// A gaze item: VRInteractiveItem and a box for the gaze ray.
		VRInteractiveItem Gaze(GameObject go) { Col(go, 1, 1, 0.2f); return go.AddComponent<VRInteractiveItem>(); }
		Engine.RegisterResource("audio/click", C("click"));

		// ---- player rig
		var player = N("Player", null, 0, 10, 0);
		player.tag = "Player";
		var cam = N("Main Camera", player);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<VRCameraFade>();
		var reticleImage = Scenes.Obj<Image>("GUIReticle", cam, 0, 0, 2);
		reticleImage.gameObject.tag = "GUIReticle";
		reticleImage.sprite = new Sprite { name = "reticle" };
		// Second reticle image with the same sprite and depth as the first.
		var reticle1 = Scenes.Obj<Image>("GUIReticle1", cam, 0, 0, 2);
		reticle1.gameObject.tag = "GUIReticle1";
		reticle1.sprite = reticleImage.sprite;
		var reticle = cam.AddComponent<Reticle>();
		Set(reticle, "m_Image", reticleImage);
		Set(reticle, "m_Camera", cam.transform);
		var vrInput = cam.AddComponent<VRInput>();
		var ray = cam.AddComponent<VREyeRaycaster>();
		ray.isCamera = true;
		Set(ray, "m_Camera", cam.transform);
		Set(ray, "m_Reticle", reticle);
		Set(ray, "m_VrInput", vrInput);
		// Layer 2 is excluded so the arrows, put on layer 2 in Arrow, never catch the gaze ray.
		Set(ray, "m_ExclusionLayers", (LayerMask)(1 << 2));
		var gear = N("TrackedRemote", player, 0.3f, -0.5f, 0.3f).AddComponent<OVRGearVrController>();

		// ---- game manager and the objects its scripts hold
		var gm = N("_GAME MANAGER_");
		gm.AddComponent<Image>().sprite = new Sprite { name = "reticle hover" };
		var sm = gm.AddComponent<ScoreManager>();
		var mm = gm.AddComponent<ModeManager>();
		var bm = gm.AddComponent<BuildingManager>();
		var em = gm.AddComponent<EnemyManager>();
		var pm = gm.AddComponent<PowerUpManager>();
		var wm = gm.AddComponent<WeaponsManager>();
		N("AnalyticsManager").AddComponent<AnalyticsManager>();
		MusicManager Music(string name, bool play)
		{
			var go = N(name);
			// All music loops; only MenuMusic starts on awake.
			Audio(go, name, play).loop = true;
			return go.AddComponent<MusicManager>();
		}
		var menuMusic = Music("MenuMusic", true);
		var gameMusic = Music("GameMusic", false);
		var overMusic = Music("GameOverMusic", false);

		// ---- effects and arrows
		var enemyHit = Fx("EnemyHit");
		var spark = Fx("Spark");
		var shootFx = Fx("ShootEffect");
		GameObject Arrow(string name, string type)
		{
			var a = P(name);
			// Layer 2 keeps arrows out of the eye raycaster.
			a.layer = 2;
			var rb = a.AddComponent<Rigidbody>();
			rb.useGravity = false;
			// Kinematic and gravity-free: the arrow is moved by its script, not by physics.
			rb.isKinematic = true;
			Col(a, 0.15f, 0.15f, 0.15f);
			Audio(a, "whoosh");
			var an = a.AddComponent<Animator>();
			an.AddState("idle", 1, true);
			// twang and break play once, on the HitTwang and HitBreak triggers.
			an.AddState("twang", 0.5f, false, "HitTwang");
			an.AddState("break", 0.5f, false, "HitBreak");
			var model = Scenes.Obj("model", a);
			Scenes.Obj("shaft", model);
			Scenes.Obj("flame", model);
			var ac = a.AddComponent<ArrowController>();
			ac.arrowType = type;
			ac.EnemyHit = enemyHit;
			ac.sparkEffect = spark;
			ac.arrowHitSoft = C("hitSoft");
			ac.arrowHitTwang = C("twang");
			ac.switchPushed = C("switchPushed");
			ac.powerUpHit = C("powerUpHit");
			ac.towerTargetHit = C("towerTargetHit");
			return a;
		}
		var arrow = Arrow("Arrow", "Normal");
		var fireArrow = Arrow("FireArrow", "Fire");
		var iceArrow = Arrow("IceArrow", "Ice");

		// ---- bow and crossbow (at the eye, firing along the view)
		var weapons = N("BowAndArrow", cam);
		var bow = N("bow", weapons);
		var bowAnim = bow.AddComponent<Animator>();
		bowAnim.AddState("release", 0.2f);
		bowAnim.AddState("pull", 1f);
		Audio(bow);
		var bc = bow.AddComponent<BowController>();
		bc.fire_pos = Scenes.Obj("FirePos", bow, 0, 0, 0.5f).transform;
		// The nock shares the fire position's z of 0.5.
		bc.arrowNock = Scenes.Obj("ArrowNock", bow, 0, 0, 0.5f).transform;
		bc.stringJoint = Scenes.Obj("StringJoint", bow, 0, 0, 0.3f).transform;
		bc.arrow_prefab = bc.normalArrow = arrow;
		bc.gameManager = gm;
		bc.anim = bowAnim;
		bc.speedMod = 1;
		bc.damage = 10;
		bc.shootSpeed = 30;
		bc.powerUpCD = 20;
		bc.shootEffect = shootFx;
		bc.drawArrow = C("draw");
		bc.releaseArrow = C("release");
		// Starts hidden; WeaponsManager holds both weapons.
		var crossbow = Hide(N("crossbow", weapons));
		var xAnim = crossbow.AddComponent<Animator>();
		// After release the crossbow goes to loaded on its own.
		xAnim.AddState("release", 0.5f, false, null, "loaded");
		xAnim.AddState("loaded", 1f, true);
		// readyAgain fires at 0.45, just before the 0.5 release ends.
		xAnim.AddEvent("release", 0.45f, "readyAgain");
		Audio(crossbow);
		var xc = crossbow.AddComponent<CrossbowController>();
		xc.fire_pos = Scenes.Obj("FirePos", crossbow, 0, 0, 0.5f).transform;
		xc.arrowNock = Scenes.Obj("ArrowNock", crossbow, 0, 0, 0.5f).transform;
		xc.arrow_prefab = xc.normalArrow = arrow;
		xc.gameManager = gm;
		xc.anim = xAnim;
		// ogSpeedMod starts equal to speedMod.
		xc.speedMod = xc.ogSpeedMod = 1;
		xc.damage = 30;
		xc.shootSpeed = 60;
		xc.powerUpCD = 20;
		xc.shootEffect = shootFx;
		xc.drawArrow = C("draw");
		xc.releaseArrow = C("crossbowRelease");
		wm.bowAndArrow = bow;
		wm.crossBow = crossbow;

		var uni = N("UniversalMenu").AddComponent<ShowUniversalMenu>();
		uni.pausePanel = Hide(N("PausePanel"));
		uni.book = Hide(N("Book"));
		uni.visibleController = Hide(N("VisibleController"));
		uni.BowAndArrow = weapons;

		// ---- world
		Col(N("ground", null, 0, -0.5f, 0), 300, 1, 300);
		// Castle box spans y 0 to 7.
		Col(N("castle", null, 0, 3.5f, -2), 8, 7, 8);
		var door = Col(N("door", null, 0, 1.5f, 2.5f), 2, 3, 1);
		Col(N("archerTower", null, 0, 8.5f, 0), 2, 1, 2);
		Col(N("woodenbox", null, -4, 8, 10), 2, 2, 2);
		Col(N("Target", null, -6, 10, 12), 2, 2, 0.5f);
		var doorBreak = N("DoorBreak", null, 0, 1.5f, 3);
		doorBreak.AddComponent<ParticleSystem>().playOnAwake = false;
		GameObject Path(string name, params float[] xyz)
		{
			var p = N(name);
			// Coordinates come in x, y, z triples, so node i / 3 takes xyz[i..i+2]; a length that
			// is not a multiple of 3 throws.
			for (int i = 0; i < xyz.Length; i += 3)
				Scenes.Obj<PathNode>("node" + i / 3, p, xyz[i], xyz[i + 1], xyz[i + 2]);
			return p;
		}
		// Both ground paths run from z 60 in to z 15.
		var path = Path("Path", 0, 0, 60, 4, 0, 45, 0, 0, 30, 0, 0, 15);
		var path2 = Path("Path2", -10, 0, 60, -8, 0, 40, -3, 0, 20, 0, 0, 15);
		Path("JukePath", 10, 0, 60, 0, 0, 45, 8, 0, 30, 0, 0, 15);
		Path("FlyingPath", 0, 6, 60, 0, 6, 30, 0, 6, 12);
		Path("GameOverNodes", 0, 0, 4, 0, 0, 0);
		// Three final spots at z 8, x -2, 0 and 2.
		em.finalSpots = Path("FinalSpots", -2, 0, 8, 0, 0, 8, 2, 0, 8).transform;

		// ---- enemies: child 0 aim point (Headshot below it), 1 body, 2 animated model, 3 health bar
		var death = Fx("Death");
		var coins = Fx("Coins");
		var coinsLess = Fx("CoinsLess");
		var frozen = Fx("Frozen");
		var burning = Fx("Burning");
		var lightning = Fx("Lightning");
		var powerFx = Fx("PowerUpFx");
		GameObject PowerUp(string name, GameObject newArrow)
		{
			var p = Col(P(name), 1.5f, 1.5f, 1.5f);
			var pu = p.AddComponent<PowerUp>();
			pu.onActivate = powerFx;
			pu.newArrow = newArrow;
			return p;
		}
		var powerFire = PowerUp("powerupFire", fireArrow);
		var powerIce = PowerUp("powerupIce", iceArrow);
		var powerHealth = PowerUp("powerupHealth", null);
		GameObject Enemy(string name, string body, string model, bool legacy, int difficulty, float speed, float health, int damage)
		{
			// Box 1 by 2 by 1 lifted by 1, spanning y 0 to 2.
			var e = Col(P(name), 1, 2, 1, 1);
			e.tag = "Enemy";
			Audio(e, "grunt");
			var aim = Scenes.Obj("aim", e, 0, 1, 0);
			// At 1.4 above the aim point, i.e. 2.4 above the root, over the top of the body box.
			Col(Scenes.Obj("Headshot", aim, 0, 1.4f, 0), 0.6f, 0.6f, 0.6f);
			Scenes.Obj(body, e);
			var anim = Scenes.Obj(model, e);
			anim.AddComponent<EnemyAnimations>().attackHit = C("attackHit");
			Audio(anim, "footstep");
			// Legacy models get an Animation with named clips; the others get an Animator with
			// states and events.
			if (legacy)
			{
				var a = anim.AddComponent<Animation>();
				// Walk is also the default clip.
				a.AddClip(a.clip = new AnimationClip("Walk", 1f, WrapMode.Loop), "Walk");
				a.AddClip(new AnimationClip("Run", 1f, WrapMode.Loop), "Run");
				a.AddClip(new AnimationClip("Attack", 1f, WrapMode.Loop), "Attack");
				a.AddClip(new AnimationClip("Get Hit", 0.5f), "Get Hit");
				a.AddClip(new AnimationClip("Death", 2f, WrapMode.ClampForever), "Death");
			}
			else
			{
				var a = anim.AddComponent<Animator>();
				a.AddState("Walk", 1f, true, "Walk");
				a.AddState("Run", 1f, true, "Run");
				a.AddState("Attack", 1f, true, "Attack");
				a.AddState("Get Hit", 0.3f, false, "Get Hit", "Walk");
				a.AddState("Die", 1f, false, "Die");
				// DamageTower fires halfway through each attack; Die near the end of the death
				// state.
				a.AddEvent("Attack", 0.5f, "DamageTower");
				a.AddEvent("Die", 0.9f, "Die");
			}
			// Made fourth, after aim, body and model, to keep the child order noted above.
			var bar = Scenes.Obj("hpBar", e, 0, 3, 0);
			var en = e.AddComponent<Enemy>();
			en.hpBarRoot = bar;
			en.hpBarFill = Scenes.Obj<Image>("fill", bar);
			en.animatedBody = anim;
			en.animRoot = anim.transform;
			en.difficulty = difficulty;
			en.speed = speed;
			en.health = health;
			en.healthGrowth = 5;
			en.enemyDamage = damage;
			en.moneyValue = 5;
			en.attackingCD = 1;
			en.deathPrefab = death;
			en.coinParticle = coins;
			en.coinParticleLess = coinsLess;
			en.frozenPrefab = frozen;
			en.burningParticle = burning;
			en.lightningPrefab = lightning;
			en.powerUpFire = powerFire;
			en.powerUpIce = powerIce;
			en.powerUpHealth = powerHealth;
			en.powerUpClip = C("powerUp");
			en.dying = C("dying");
			en.onhit = C("onhit");
			en.attackNoise = C("attack");
			return e;
		}
		// Arguments after the legacy flag: difficulty, speed, health, damage.
		var goblin = Enemy("Goblin", "body", "Goblin_rouge", false, 1, 8, 20, 10);
		var cyclops = Enemy("Cyclops", "body", "cyclop_soldier", true, 2, 4, 60, 20);
		var golem = Enemy("Golem", "golem", "golem", false, 3, 3, 100, 30);
		// The crystal box on the golem points back at the golem's Enemy.
		Col(Scenes.Obj("CrystalShot", golem, 0.8f, 3.6f, 0), 0.5f, 0.5f, 0.5f).AddComponent<Crystal>().enemy = golem.GetComponent<Enemy>();
		var boss = Enemy("BossDemon", "body", "demon", false, 40, 2, 400, 100);
		var rogue = Enemy("Rogue", "body", "Goblin_stealth", false, 1, 10, 15, 5);
		var bird = Enemy("Bird", "bird", "bird_model", false, 2, 6, 10, 5);
		sm.enemyPrefabs = new[] { goblin, cyclops, golem, boss, rogue, bird };

		// ---- UI stats, tutorial, win text
		var stats = N("UI Stats", null, 0, 13, 8);
		var statsItem = Gaze(stats);
		var pulse = stats.AddComponent<Pulse>();
		pulse.limit = 1;
		pulse.damp = 10;
		var trigger = stats.AddComponent<triggerStart>();
		Set(trigger, "m_InteractiveItem", statsItem);
		sm.moneyText = N("MoneyText", stats);
		sm.moneyText.AddComponent<TextMesh>();
		sm.wavesText = N("WaveText", stats);
		sm.wavesText.AddComponent<TextMesh>();
		var healthBar = N("HealthBar", stats, 0, -0.5f, 0);
		for (int i = 0; i < 12; i++)
			Scenes.Obj("segment" + (i + 1), healthBar, i * 0.64f, 0, 0);
		var dialogs = N("UIDialogs");
		var intro = N("Intro", dialogs, -3, 10, 8);
		intro.AddComponent<Animator>().AddState("idle", 1f, true);
		// The same Animator that was just added.
		var introAnim = intro.GetComponent<Animator>();
		introAnim.AddState("grow", 0.3f, false, "Gaze1Grow");
		introAnim.AddState("shrink", 0.3f, false, "Gaze1Shrink");
		introAnim.AddState("close", 0.5f, false, "Close");
		var firstUI = Hide(N("FirstUI", null, -4, 9, 8));
		SkipTutorial Skip(GameObject go, bool really)
		{
			var s = go.AddComponent<SkipTutorial>();
			Set(s, "m_InteractiveItem", Gaze(go));
			s.actuallySkip = really;
			s.firstUI = firstUI;
			s.MenuMusic = menuMusic;
			s.GameMusic = gameMusic;
			return s;
		}
		// introClose only closes the intro; skipButton really skips.
		Skip(N("introClose", intro), false);
		var skipPanel = N("SkipPanel", dialogs, 3, 10, 8);
		Skip(N("skipButton", skipPanel), true);
		trigger.skipTutorial = skipPanel;
		var startButton = N("startButton", firstUI);
		var startTutorial = startButton.AddComponent<StartTutorial>();
		Set(startTutorial, "m_InteractiveItem", Gaze(startButton));
		startTutorial.UI_stats = stats;

		var spawners = N("EnemySpawner");
		var ap = N("arrowPointerObj", null, 0, 12, 6).AddComponent<ArrowPointer>();
		ap.gameObject.AddComponent<MeshRenderer>();
		ap.UIText = Hide(N("UIText"));
		Text("text", ap.UIText);
		ap.mainCam = cam;
		ap.arrowInstructions = N("ArrowInstructions", null, -6, 12, 12);
		ap.firstUI = firstUI;
		ap.bowAndArrow = weapons;
		ap.WinText = Hide(N("WinText"));
		ap.WinText.AddComponent<TextMesh>().text = "You win!";
		ap.tapThis = Hide(N("TapThis"));
		ap.UIDialogs = dialogs;
		ap.enemySpawner = spawners.transform;
		ap.UIStats = stats;
		ap.hint = Hide(N("Hint"));
		ap.hint.AddComponent<TextMesh>().text = "Hint";
		// Bow and crossbow share the one arrow pointer.
		bc.arrowPtr = xc.arrowPtr = ap.gameObject;

		// ---- power-ups, thunder cloud, barrel
		pm.fire_arrow = fireArrow;
		pm.ice_arrow = iceArrow;
		pm.powerUpCD = 20;
		pm.powerUpTimer = Hide(N("PowerUpTimer", cam, 0.5f, -0.4f, 1));
		Text("seconds", Scenes.Obj("timer", pm.powerUpTimer));
		// The bow shows the same timer object that PowerUpManager holds.
		bc.powerUpTimer = pm.powerUpTimer;
		var cloud = Col(N("ThunderCloud", null, -12, 14, 25), 4, 4, 4);
		cloud.AddComponent<ThunderCloud>().cost = 100;
		Audio(cloud, "thunder");
		var barrel = Col(N("Barrel", null, 5, 1, 25), 1.5f, 2, 1.5f);
		var bl = barrel.AddComponent<Barrel>();
		bl.explosion = Fx("Explosion");
		bl.radius = 8;
		bl.damage = 50;
		bl.power = 10;
		Audio(barrel, "explode");
		Scenes.Obj("barrelModel", barrel).AddComponent<MeshRenderer>();

		// ---- bullets and towers
		var cannonExplode = Fx("CannonExplode");
		var goopPuddle = Fx("GoopPuddle", 3);
		// Trigger box so enemies walk through the puddle.
		Col(goopPuddle, 3, 1, 3, 0, true).AddComponent<ParticleSystem>();
		goopPuddle.AddComponent<Goop>();
		var fireExplode = Fx("FireExplode", 0.5f);
		Col(fireExplode, 4, 4, 4, 0, true).AddComponent<ParticleSystem>();
		fireExplode.AddComponent<Burn>();
		var goopSpray = Fx("GoopSpray", 1);
		// Trigger 20 by 14 by 20 centred 6 below the spray, spanning y -13 to 1 around it.
		Col(goopSpray, 20, 14, 20, -6, true).AddComponent<ParticleSystem>();
		goopSpray.AddComponent<Goop>();
		GameObject Bullet(string name, string type, GameObject explode = null)
		{
			var b = P(name);
			Audio(b);
			var bu = b.AddComponent<Bullet>();
			bu.bulletType = type;
			bu.cannonExplode = explode;
			bu.goopPlacement = goopPuddle;
			bu.hitSound = C("bulletHit");
			return b;
		}
		// Box 2 by 6 by 2 lifted by 3 spans y 0 to 6; the turning head sits on top at 6.
		GameObject Tower(string name, string type, int cost, float damage, float cooldown, GameObject bullet, float radius = 0, GameObject next1 = null, GameObject next2 = null)
		{
			var t = Col(P(name), 2, 6, 2, 3);
			Audio(t);
			Scenes.Obj("model", t);
			var yrot = Scenes.Obj("Yrotate", t, 0, 6, 0);
			var tw = t.AddComponent<Tower>();
			tw.xRot = Scenes.Obj("xRot", yrot).transform;
			tw.bulletSpawn = Scenes.Obj("bulletSpawn", yrot, 0, 0.5f, 1);
			tw.displayBullet = Scenes.Obj("displayBullet", yrot, 0, 0.5f, 0.5f);
			// Shown in the tower's first frame only where UpgradeTower (StageUI) hides it at its Start.
			var ui = Col(Scenes.Obj("upgradeUI", t, 0, 8, 0), 1.5f, 1, 0.3f);
			// Only a tower with both upgrade prefabs gets the upgrade UI, so only RockTower,
			// GooTower and CannonTower show it.
			ui.SetActive(next1 != null && next2 != null);
			ui.AddComponent<UpgradeTarget>().tower = tw;
			Scenes.Obj("overlay", ui);
			Text("cost", ui);
			Text("label2", ui);
			tw.upgradeUI = ui;
			tw.upgradingText = Text("upgradingText", Scenes.Obj("upgradingPanel", t, 0, 9, 0)).gameObject;
			tw.towerType = type;
			tw.cost = cost;
			tw.damage = damage;
			tw.range = 10;
			tw.fireCooldown = cooldown;
			tw.bulletPrefab = bullet;
			tw.radius = radius;
			tw.nextLevelPrefab1 = next1;
			tw.nextLevelPrefab2 = next2;
			tw.firingAngle = 45;
			tw.gravity = 9.8f;
			tw.displayBulletCD = 1;
			tw.fireNoise = C("fire");
			tw.lockOn = C("lockOn");
			return t;
		}
		// Upgrade levels are built first because the base tower takes them as next1 and next2.
		var rockFire = Tower("RockFire", "Fire", 100, 20, 1.5f, Bullet("FireBullet", "fire"));
		var rockIce = Tower("RockIce", "Ice", 100, 15, 1.5f, Bullet("Icicle", "icicle"));
		var rockTower = Tower("RockTower", "Rock", 60, 10, 1.5f, Bullet("RockBullet", ""), 0, rockFire, rockIce);
		var gooPuddle = Tower("GooPuddle", "Puddle", 110, 9, 2, Bullet("GoopBall", "goop"));
		var gooSnow = Tower("GooSnow", "Snow", 110, 6, 2, Bullet("Snowball", "snow"));
		// GooTower fires the GoopSpray effect itself as its bullet.
		var gooTower = Tower("GooTower", "Goo", 80, 5, 2, goopSpray, 0, gooPuddle, gooSnow);
		var cannonFire = Tower("CannonFire", "Cannon", 150, 30, 3, Bullet("FireBall", "", fireExplode), 4);
		var lightningTower = Tower("LightningTower", "Lightning", 150, 2, 1, Bullet("Bolt", ""));
		var cannonTower = Tower("CannonTower", "Cannon", 120, 20, 3, Bullet("CannonBall", "", cannonExplode), 4, cannonFire, lightningTower);
		bm.towerPrefabs = new[] { rockTower, gooTower, cannonTower };
		bm.baseCooldown = 30;

		// ---- tower spots and the switches that build on them
		TowerSpot Spot(string name, float x, float z)
		{
			var s = N(name, null, x, 0, z).AddComponent<TowerSpot>();
			s.towerRock = Scenes.Obj("towerRock", s.gameObject);
			return s;
		}
		void Switch(string name, float x, float z, TowerSpot spot)
		{
			// Switch box at height 9.
			var sw = Col(N(name, null, x, 9, z), 1.5f, 1.5f, 0.5f);
			var on = Hide(Scenes.Obj("activated", sw));
			on.AddComponent<Animator>().AddState("idle", 1f, true);
			on.GetComponent<Animator>().AddState("activate", 0.5f, false, "Activate");
			Scenes.Obj("deactivated", sw);
			var pushed = Hide(Scenes.Obj("pushed", sw));
			pushed.AddComponent<Animator>().AddState("idle", 1f, true);
			pushed.GetComponent<Animator>().AddState("push", 0.5f, false, "Push");
			var targets = Scenes.Obj("targets", pushed, 0, -2.5f, 0);
			float tx = -1.5f;
			foreach (var (target, tower) in new[] { ("RockTarget", rockTower), ("GooTarget", gooTower), ("CannonTarget", cannonTower) })
			{
				// Targets at x -1.5, 0 and 1.5, 2.5 below the pushed state.
				var go = Col(Scenes.Obj(target, targets, tx, 0, 0), 1, 1, 0.3f);
				tx += 1.5f;
				var tt = go.AddComponent<TowerTarget>();
				tt.towerSpot = spot;
				tt.towerToBuild = tower;
				Text("Headline", go);
				Scenes.Obj("gray", go);
			}
			sw.AddComponent<BuildingSwitch>();
		}
		Switch("switch_system1", 10, 12, Spot("TowerSpot1", -6, 30));
		Switch("switch_system2", 14, 6, Spot("TowerSpot2", 6, 22));

		// ---- mode manager, score manager
		mm.Archery = true;
		mm.ShowRange = Hide(N("RangeMarker"));
		mm.buildingTime = 30;
		mm.enemySpawner = spawners.transform;
		mm.BuildingTimeText = N("BuildingTimeText");
		mm.BuildingTimeText.AddComponent<TextMesh>();
		mm.gearController = gear;

		sm.stageName = stage;
		sm.towerHealth = 1200;
		sm.money = 110;
		sm.bossLevel = 10;
		sm.healthBar = healthBar;
		sm.gameOver = Hide(N("GameOver"));
		sm.castleFire = Hide(N("CastleFire"));
		sm.gameMusic = gameMusic;
		sm.gameOverMusic = overMusic;
		sm.doorBreakPrefab = Fx("DoorBreakFx");
		sm.door = door.transform;
		sm.doorBreak = doorBreak;
		sm.doorBreakGeo = Hide(N("DoorBroken", null, 0, 1.5f, 2.5f));
		sm.thunderCloud = cloud;
		sm.EnemySpawner = spawners.transform;
		sm.paths = new[] { path.transform, path2.transform };

		// ---- waves: the spawners under EnemySpawner run one after another; waveSpawn is endless mode's
		var stageStart = N("StageStart", null, 0, 14, 10);
		stageStart.AddComponent<Animator>().AddState("idle", 1f, true);
		stageStart.GetComponent<Animator>().AddState("pop", 1f, false, "WaveStartPop", "idle");
		var digits = Scenes.Obj("number 3", Hide(Scenes.Obj("wave_start", stageStart)));
		// Children named "1" to "30", all hidden.
		for (int i = 1; i <= 30; i++)
			Hide(Scenes.Obj(i.ToString(), digits));
		sm.stageStart = stageStart;
		EnemySpawner Spawner(GameObject go, params (GameObject prefab, int num, float cd)[] comps)
		{
			// Every spawner starts inactive.
			var s = Hide(go).AddComponent<EnemySpawner>();
			s.gameManager = gm;
			s.stageStart = stageStart;
			s.pathStart = path.transform;
			// Shares the score manager's paths array rather than a copy.
			s.pathsToChoose = sm.paths;
			s.moneyPerLevel = 20;
			s.pointsToAdd = 5;
			s.warhornSound = C("warhorn");
			s.waveComps = new EnemySpawner.WaveComponent[comps.Length];
			for (int i = 0; i < comps.Length; i++)
				s.waveComps[i] = new EnemySpawner.WaveComponent { enemyPrefab = comps[i].prefab, num = comps[i].num, spawnCD = comps[i].cd };
			return s;
		}
		Spawner(N("Wave1", spawners), (goblin, 2, 1f));
		Spawner(N("Wave2", spawners), (cyclops, 1, 1f), (goblin, 1, 1f));
		sm.waveSpawn = P("waveSpawn");
		// Only waveSpawn picks a random path.
		Spawner(sm.waveSpawn, (goblin, 3, 1.5f)).chooseRandomPath = true;

		// The UI is added last, after every object it may look up in Named exists.
		StageUI.Build(stage);
	}
}
