// The stage's gaze UI (jobs 9, 10, 15-18, 24, 25), played through the stage scene and device input,
// then the rules those jobs rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using Xunit;

public class StageUITests
{
	/// <summary>
	/// Falls back to GameObject.Find for names outside StageScene.Named. That lookup returns only
	/// active objects, which is what the null checks on buttons rely on.
	/// </summary>
	static GameObject Named(string name) => StageScene.Named.TryGetValue(name, out GameObject go) ? go : GameObject.Find(name);
	/// <summary>
	/// Transform.Find also reaches inactive children, such as the book pages.
	/// </summary>
	static GameObject Under(string parent, string path) => Named(parent).transform.Find(path).gameObject;
	/// <summary>
	/// These are looked up on every access, so after a scene reload (Job18, PlayAgain_ByArrowHit)
	/// they return the new instances.
	/// </summary>
	static ScoreManager Score => Play.Find<ScoreManager>();
	static ModeManager Mode => Play.Find<ModeManager>();
	static UpgradingUI Menu => Play.Find<UpgradingUI>();
	static Image Reticle => GameObject.FindWithTag("GUIReticle").GetComponent<Image>();

	static void Stage(int money = 110)
	{
		Play.Start("stage2");
		Play.Input("wait 0.1");
		// Money is overwritten after the scene has run 0.1 s, so each test starts from the amount
		// it passes in.
		Score.money = money;
	}

	/// <summary>Builds the prefab on the spot as the switches do; the tower is ModeManager's current one.</summary>
	static Tower Build(string spot, string prefab)
	{
		Play.Find<BuildingManager>().SelectTowerType(Named(prefab));
		Named(spot).GetComponent<TowerSpot>().createTower();
		Play.Input("wait 0.1");
		// The tower is read from ModeManager after 0.1 s rather than searched for among all
		// towers.
		return Mode.currentTower.GetComponent<Tower>();
	}

	/// <summary>Draws the bow fully toward a point (a little above it, for the drop) and lets the arrow fly.</summary>
	static void Shoot(Vector3 at)
	{
		Transform cam = Camera.main.transform;
		// Flight time is distance / 74, and the aim is raised by 4.9 * t * t, half of 9.8 times t
		// squared. At 37 units, t = 0.5 and the aim goes 1.225 units higher.
		float t = Vector3.Distance(cam.position, at) / 74f;
		cam.LookAt(at + Vector3.up * 4.9f * t * t);
		// Waiting 0.6 s after release lets the arrow arrive before the caller checks the result.
		Play.Input("down", "wait 1.1", "up", "wait 0.6");
	}

	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);

	/// <summary>
	/// Single fails when there is no tower of that type or more than one.
	/// </summary>
	static Tower TowerOf(string type) => Object.FindObjectsOfType<Tower>().Single(t => t.towerType == type);

	[Fact]
	public void Job09_TowerMenuByGaze()
	{
		Stage(300);
		Play.Find<ArrowPointer>().firstTowerBuilt = true;
		GameObject spot = Named("TowerSpot1");
		// Nothing in src opens the menu at a spot (TowerSpot finds the menu but never calls it): opened here.
		Menu.setUp(spot.transform.position, "FirstTowers", spot);
		// The first-towers menu opens on Rock at 60g with no active "R" arrow. Choosing it leaves
		// 300 - 60 = 240 and removes the spot.
		Assert.Equal("Rock 60g", Menu.headline.text);
		Assert.Null(GameObject.Find("R"));
		Play.Input("look choose", "click");
		Tower rock = Mode.currentTower.GetComponent<Tower>();
		Assert.Equal("Rock", rock.towerType);
		Assert.Equal(240, Score.money);
		Assert.True(spot == null);

		Menu.setUp(rock.transform.position, "RockUpgrades", rock.gameObject);
		// In RockUpgrades, one step right shows Goop and two left from there show Cannon, so the
		// list wraps. Choosing Cannon costs 120, leaves 120 and hides the menu.
		Play.Input("look R", "click");
		Assert.Equal("Goop 80g", Menu.headline.text);
		Play.Input("look L", "click", "click");
		Assert.Equal("Cannon 120g", Menu.headline.text);
		Play.Input("look choose", "click");
		Assert.Equal("Cannon", Mode.currentTower.GetComponent<Tower>().towerType);
		Assert.Equal(120, Score.money);
		Assert.False(Menu.transform.GetChild(0).gameObject.activeSelf);
		// When reopened, the menu starts again from its first item, so one step right shows Goop
		// again.
		Menu.setUp(Mode.currentTower.transform.position, "RockUpgrades", Mode.currentTower);
		Play.Input("look R", "click");
		Assert.Equal("Goop 80g", Menu.headline.text);
		Play.Input("wait 0.1");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job10_TowerUpgrade()
	{
		Stage(500);
		ArrowPointer ap = Play.Find<ArrowPointer>();
		ap.firstTowerBuilt = true;
		Tower rock = Build("TowerSpot1", "RockTower");
		Tower goo = Build("TowerSpot2", "GooTower");
		Assert.False(rock.upgradeUI.activeSelf);

		// Shooting 3 units above a tower opens its upgrade UI with child 0 hidden; shooting the UI
		// itself upgrades the tower.
		Shoot(rock.transform.position + Vector3.up * 3);
		Assert.True(rock.upgradeUI.activeSelf);
		Assert.False(rock.upgradeUI.transform.GetChild(0).gameObject.activeSelf);
		Shoot(rock.upgradeUI.transform.position);
		Play.Input("wait 1");
		Tower fire = TowerOf("Fire");
		Assert.True(rock == null && fire != null);
		// The destroyed rock's fields can still be read from C#: its upgradeCost was raised to 12,
		// while 10 gold was charged, giving 500 - 60 - 80 - 10.
		Assert.Equal(12, rock.upgradeCost);
		Assert.Equal(500 - 60 - 80 - 10, Score.money);
		Shoot(fire.transform.position + Vector3.up * 3);
		// The fire tower reached this way shows "MAX LEVEL".
		Assert.Equal("MAX LEVEL", fire.upgradeCostText.text);

		Shoot(goo.transform.position + Vector3.up * 3);
		// The goo tower offers two branches at 110 gold each. Choosing label2 by gaze builds Snow
		// and finishes the tutorial.
		Assert.Equal("Puddle  110g", goo.upgradeUI.transform.GetChild(1).GetComponent<TextMesh>().text);
		Assert.Equal("Snow  110g", goo.upgradeUI.transform.GetChild(2).GetComponent<TextMesh>().text);
		Assert.False(ap.upgradedFirstTower);
		int money = Score.money;
		Play.Input("look label2", "click");
		Assert.Equal("Snow", Mode.currentTower.GetComponent<Tower>().towerType);
		Assert.Equal(money - 110, Score.money);
		Assert.True(ap.finishedTutorial && ap.UIText.activeSelf);
		Play.Input("wait 0.1");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job15_BowAndArrowUpgrades()
	{
		Stage(200);
		BowController bow = Named("bow").GetComponent<BowController>();
		TextMesh offer = Under("bowUpgrade", "bowUpgradeUI/text").GetComponent<TextMesh>();
		// The bow upgrade adds 20 damage for 100 gold, taking damage from 10 to 30 and gold from
		// 200 to 100; at 100 gold the next upgrade is refused.
		Play.Input("look bowUpgrade");
		Assert.Contains("(+20 damage)", offer.text);
		Play.Input("click");
		Assert.Equal(30, bow.damage);
		Assert.Equal(100, Score.money);
		Play.Input("click");
		Assert.Equal("Not enough gold!", offer.text);
		Assert.Equal(30, bow.damage);

		// Choosing an arrow from the arrow menu swaps the bow's arrow prefab and shows
		// "Purchased!", and the R arrow moves the menu to Ice Arrow.
		Play.Input("look arrowUpgrade", "click", "look Fire Arrow", "click", "wait 0.1");
		Assert.Same(Named("FireArrow"), bow.arrow_prefab);
		Assert.Equal("Purchased!", Menu.headline.text);
		Play.Input("look R", "click", "look Ice Arrow", "click", "wait 0.1");
		Assert.Same(Named("IceArrow"), bow.arrow_prefab);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job16_PauseBookQuit()
	{
		Stage();
		ShowUniversalMenu uni = Play.Find<ShowUniversalMenu>();
		int quits = OVRManager.confirmQuitRequests;
		// Back pauses the game: timeScale is 0, the bow is hidden, and the pause panel, controller
		// and reticle are shown.
		Play.Input("back");
		Assert.True(uni.paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Named("PausePanel").activeSelf && Named("VisibleController").activeSelf);
		Assert.False(Named("bow").activeInHierarchy);
		Assert.True(Reticle.enabled);

		Play.Input("look bookButton", "click");
		Assert.True(uni.bookOpen && Named("Book").activeSelf);
		// While the book is open, back closes only the book and makes no quit request.
		Play.Input("back");
		Assert.False(uni.bookOpen || Named("Book").activeSelf);
		Assert.Equal(quits, OVRManager.confirmQuitRequests);
		// The back press and the quit button together raise the quit requests by 2, and the game
		// stays paused.
		Play.Input("back", "look quitButton", "click");
		Assert.Equal(quits + 2, OVRManager.confirmQuitRequests);
		Assert.True(uni.paused);

		// Resuming restores timeScale 1 and the bow.
		Play.Input("look resume", "click");
		Assert.False(uni.paused || Named("PausePanel").activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Named("bow").activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job17_TeleportAndViews()
	{
		Stage();
		Transform player = Named("Player").transform;
		ArrowPointer ap = Play.Find<ArrowPointer>();
		GameObject rig = Named("BowAndArrow");
		// Clicking Cube teleports the player to (0, 10, 0).
		Play.Input("look Cube", "click", "wait 1");
		Near(new Vector3(0, 10, 0), player.position);

		ap.firstTowerBuilt = true;
		// After the first tower, looking away and back at Cube hides the bow rig. The click moves
		// the player to the building view at (7.11, 7.7, 3), facing 90 degrees.
		Play.Input("look Target", "look Cube");
		Assert.False(rig.activeSelf);
		Play.Input("click", "wait 1");
		Assert.True(Mode.Building && !Mode.Archery);
		Near(new Vector3(8 - 0.89f, 9 - 1.3f, 3), player.position);
		Assert.Equal(90f, player.eulerAngles.y, 2);
		Assert.True(Reticle.enabled);

		// In the building view archerTower is a teleport target. Clicking it returns to archery at
		// (0, 10, 0) facing 0, and reactivates Cube but not nextwave.
		Play.Input("look archerTower");
		Assert.Equal("TAP TO TELEPORT HERE!", GameObject.Find("tpHereText").GetComponentInChildren<TextMesh>().text);
		Play.Input("click", "wait 1");
		Assert.True(Mode.Archery && !Mode.Building && rig.activeSelf);
		Near(new Vector3(0, 10, 0), player.position);
		Assert.Equal(0f, player.eulerAngles.y, 2);
		Assert.True(GameObject.Find("Cube").GetComponent<VRInteractiveItem>().activated);
		Assert.False(GameObject.Find("nextwave").GetComponent<VRInteractiveItem>().activated);

		// From the building view, nextwave shows its child on gaze. Clicking it starts Wave1,
		// removes the button, closes the dialogs and puts the player at TowerPos.
		Play.Input("look Cube", "click", "wait 1", "look nextwave");
		Assert.True(GameObject.Find("nextwave").transform.GetChild(0).gameObject.activeSelf);
		Play.Input("click", "wait 1");
		Assert.True(Named("Wave1").activeSelf);
		Assert.Null(GameObject.Find("nextwave"));
		Assert.True(Mode.Archery && rig.activeSelf && !Named("UIDialogs").activeSelf);
		Near(GameObject.Find("TowerPos").transform.position, player.position);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job18_SceneChanges()
	{
		Stage();
		// After GameOver, back brings up playAgain. Clicking it shows the loading screen, resets
		// timeScale to 1 and reloads stage2 with a new ScoreManager.
		Score.GameOver();
		Play.Input("back");
		GameObject loading = GameObject.Find("playAgain").GetComponent<PlayAgain>().loadingScreen;
		ScoreManager first = Score;
		Play.Input("look playAgain", "click");
		Assert.True(loading.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.NotSame(first, Score);
		Assert.Equal("stage2", SceneManager.GetActiveScene().name);

		try
		{
			// The endless button after a win sets the static flag, which finally clears again for
			// later tests.
			Play.Find<ArrowPointer>().winGame();
			Play.Input("look playEndless", "click", "wait 0.1");
			Assert.True(MenuManager.endlessMode && Score.endlessMode);
		}
		finally { MenuManager.endlessMode = false; }

		Score.GameOver();
		// From the menu scene, Duel logs "multiplayerDuel" and opens NetScene.
		Play.Input("look menuButton", "click", "wait 0.1");
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Play.Input("look Duel", "click", "wait 0.1");
		Assert.True(Play.Logged("multiplayerDuel"));
		Assert.Equal("NetScene", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void Job24_ControllerAndGazeSwitching()
	{
		// Both levels are zeroed before the start, so the (1, 1) read afterwards was set by the
		// stage.
		OVRPlugin.cpuLevel = OVRPlugin.gpuLevel = 0;
		Stage();
		Transform rig = Named("BowAndArrow").transform, remote = Named("TrackedRemote").transform;
		VREyeRaycaster[] rays = Object.FindObjectsOfType<VREyeRaycaster>();
		VREyeRaycaster gaze = rays.Single(r => r.isCamera), pointer = rays.Single(r => !r.isCamera);
		Assert.Same(Named("Player").transform, rig.parent);
		Assert.True(rig.GetComponent<UIMovement>().enabled && gaze.enabled && !pointer.enabled);
		Assert.Equal((1, 1), (OVRPlugin.cpuLevel, OVRPlugin.gpuLevel));

		// With the controller on, the rig moves under the remote and follows it instead of the
		// view, and the pointer raycaster replaces gaze; aiming the remote at bowUpgrade hovers
		// it.
		Play.Input("controller on");
		Assert.Same(remote, rig.parent);
		Assert.True(rig.GetComponent<RotateWithController>().enabled && !rig.GetComponent<UIMovement>().enabled);
		Assert.True(pointer.enabled && !gaze.enabled);
		remote.LookAt(GameObject.Find("bowUpgrade").transform.position);
		Play.Input("wait 0.1");
		Assert.True(GameObject.Find("bowUpgrade").GetComponent<VRInteractiveItem>().IsOver);

		// Turning the controller off restores the gaze setup, and each pause change recenters
		// tracking once.
		Play.Input("controller off");
		Assert.Same(Named("Player").transform, rig.parent);
		Assert.True(gaze.enabled && !pointer.enabled);
		int recenters = UnityEngine.VR.InputTracking.recenterCount;
		Play.Input("pause on", "pause off");
		Assert.Equal(recenters + 2, UnityEngine.VR.InputTracking.recenterCount);
		Assert.Empty(Engine.Exceptions);

		// In the menu scene the reticle is hidden while the controller is on.
		Play.Start("menu");
		Play.Input("controller on");
		Assert.False(Reticle.enabled);
		Play.Input("controller off");
		Assert.True(Reticle.enabled);
	}

	[Fact]
	public void Job25_GazeItems()
	{
		Stage();
		GameObject opener = GameObject.Find("arrowUpgrade");
		VRInteractiveItem item = opener.GetComponent<VRInteractiveItem>();
		Animator intro = Named("Intro").GetComponent<Animator>();
		// Gazing shows child 0 and the hover reticle, and looking away restores both. A click
		// opens the menu and plays the click sound.
		Play.Input("look arrowUpgrade");
		Assert.True(item.IsOver && opener.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal("reticle hover", Reticle.sprite.name);
		Play.Input("look Target");
		Assert.False(item.IsOver || opener.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal("reticle", Reticle.sprite.name);
		Play.Input("look arrowUpgrade", "click");
		Assert.True(Menu.transform.GetChild(0).gameObject.activeSelf);
		Assert.Contains(opener.GetComponent<AudioSource>().played, c => c.name == "click");

		Menu.hide();
		Play.Input("look Target");
		// With activated false, the item ignores both gaze and clicks.
		item.activated = false;
		Play.Input("look arrowUpgrade", "click");
		Assert.False(item.IsOver || Menu.transform.GetChild(0).gameObject.activeSelf);

		// The intro animator plays grow while introClose is gazed at and shrink when the gaze
		// leaves.
		Play.Input("look introClose", "wait 0.1");
		Assert.True(intro.GetCurrentAnimatorStateInfo(0).IsName("grow"));
		Play.Input("look Target", "wait 0.1");
		Assert.True(intro.GetCurrentAnimatorStateInfo(0).IsName("shrink"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TowerMenu_ListWrapNoGoldAndMaxLevel()
	{
		Stage(70);
		GameObject spot = Named("TowerSpot1");
		Menu.setUp(spot.transform.position, "RockUpgrades", spot);
		Assert.Equal("Rock 60g", Menu.headline.text);
		Color plain = Menu.headline.color;
		// At 70 gold the second item is unaffordable: "No gold!" in red 165/255. Three forward
		// steps return to Rock in its plain color, so the list has three items, and one step back
		// from Rock wraps to Cannon.
		Menu.changeObject(true);
		Assert.Equal("No gold!", Menu.headline.text);
		Assert.Equal(new Color(165f / 255f, 0, 0), Menu.headline.color);
		Menu.changeObject(true);
		Menu.changeObject(true);
		Assert.Equal("Rock 60g", Menu.headline.text);
		Assert.Equal(plain, Menu.headline.color);
		Menu.changeObject(false);
		Assert.Equal("Cannon", Menu.currentSelection.name);

		// GoopUpgrades shows "Max level!" with the selection hidden. Choosing in it, and Fire
		// Arrow in ArrowUpgrades, leaves 70 gold and the spot in place.
		Menu.setUp(spot.transform.position, "GoopUpgrades", spot);
		Assert.Equal("Max level!", Menu.headline.text);
		Assert.False(Menu.currentSelection.activeSelf);
		Menu.chooseObject();
		Menu.setUp(spot.transform.position, "ArrowUpgrades", spot);
		Assert.Equal("Fire Arrow", Menu.headline.text);
		Menu.chooseObject();
		Play.Input("wait 0.1");
		Assert.True(spot != null && Score.money == 70);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TowerUpgrade_CostRoundingAndEndlessGrowth()
	{
		Stage(1000);
		Play.Find<ArrowPointer>().firstTowerBuilt = true;
		Tower rock = Build("TowerSpot1", "RockTower");
		// Upgrading the rock charges 10 (1000 - 60 - 10), shows "+10 damage!" and sets its cost to
		// 12. The Fire tower that replaces it starts with 20 damage and a cost of 10.
		rock.upgradeTower();
		Assert.Equal(12, rock.upgradeCost);
		Assert.Equal("+10 damage!", rock.upgradeCostText.text);
		Assert.Equal(1000 - 60 - 10, Score.money);
		Play.Input("wait 0.1");
		Tower fire = TowerOf("Fire");
		Assert.Equal((20f, 10), (fire.damage, fire.upgradeCost));

		// In endless mode the goo upgrade costs 18, and the Puddle gets 5 * 1.07 damage, range
		// 10.5, cooldown 1.9 and cost 18. The next level costs 31 and gets 5 * 1.07 * 1.07, 10.5 *
		// 1.05 = 11.025 and 1.8.
		Score.endlessMode = true;
		Tower goo = Build("TowerSpot2", "GooTower");
		goo.upgradeTower();
		Assert.Equal(18, goo.upgradeCost);
		Assert.Equal("+0 damage!", goo.upgradeCostText.text);
		Play.Input("wait 0.1");
		Tower puddle = TowerOf("Puddle");
		Assert.Equal(5 * 1.07f, puddle.damage, 3);
		Assert.Equal(10.5f, puddle.range, 3);
		Assert.Equal(1.9f, puddle.fireCooldown, 3);
		Assert.Equal(18, puddle.upgradeCost);
		Assert.Same(Named("GooPuddle"), puddle.nextLevelPrefab1);
		puddle.upgradeTower();
		Assert.Equal(31, puddle.upgradeCost);
		Play.Input("wait 0.1");
		Tower next = Object.FindObjectsOfType<Tower>().Single(t => t.towerType == "Puddle" && t != puddle);
		Assert.Equal(5 * 1.07f * 1.07f, next.damage, 3);
		Assert.Equal(11.025f, next.range, 3);
		Assert.Equal(1.8f, next.fireCooldown, 3);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TowerUpgrade_NotEnoughGoldAndMaxLevel()
	{
		Stage(200);
		Play.Find<ArrowPointer>().firstTowerBuilt = true;
		Tower rock = Build("TowerSpot1", "RockTower");
		// At 5 gold the upgrade UI shows 10g in red (1, 0.2, 0.2) with child 0 shown. upgradeTower
		// and buildTower(1) then build nothing and charge nothing.
		Score.money = 5;
		rock.upgradeTarget();
		Assert.Equal("10g", rock.upgradeCostText.text);
		Assert.Equal(new Color(1f, .2f, .2f), rock.upgradeCostText.color);
		Assert.True(rock.upgradeUI.transform.GetChild(0).gameObject.activeSelf);
		rock.upgradeTower();
		rock.buildTower(1);
		Play.Input("wait 0.1");
		Assert.Single(Object.FindObjectsOfType<Tower>());
		Assert.Equal((10, 5), (rock.upgradeCost, Score.money));

		Score.money = 500;
		// RockFire shows MAX LEVEL, and upgradeTower on it leaves two towers and 500 gold.
		Tower fire = Object.Instantiate(Named("RockFire"), Named("TowerSpot2").transform.position, Quaternion.identity).GetComponent<Tower>();
		Play.Input("wait 0.1");
		fire.upgradeTarget();
		Assert.Equal("MAX LEVEL", fire.upgradeCostText.text);
		Assert.True(fire.upgradeUI.transform.GetChild(0).gameObject.activeSelf);
		fire.upgradeTower();
		Play.Input("wait 0.1");
		Assert.Equal(2, Object.FindObjectsOfType<Tower>().Length);
		Assert.Equal(500, Score.money);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Book_PagesTipAndBackClosesIt()
	{
		Stage();
		ShowUniversalMenu uni = Play.Find<ShowUniversalMenu>();
		int quits = OVRManager.confirmQuitRequests;
		// The tip's book button pauses the game and opens the book. closeBook hides the book and
		// its page but keeps bookOpen until back, which makes no quit request.
		Play.Input("look openBookTip", "click");
		Assert.True(uni.paused && uni.bookOpen && Named("Book").activeSelf);
		Play.Input("look nextPage", "click");
		Assert.True(Under("Book", "page2").activeSelf && !Under("Book", "page1").activeSelf);
		Play.Input("look closeBook", "click");
		Assert.False(Named("Book").activeSelf || Under("Book", "page2").activeSelf);
		Assert.True(uni.bookOpen);
		Play.Input("back");
		Assert.False(uni.bookOpen);
		Assert.Equal(quits, OVRManager.confirmQuitRequests);
		// gotIt removes the tip, so the active-only lookup finds nothing.
		Play.Input("look gotIt", "click", "wait 0.1");
		Assert.Null(GameObject.Find("BookTip"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PlayAgain_ByArrowHit()
	{
		Stage();
		ScoreManager first = Score;
		first.GameOver();
		// Hitting playAgain with an arrow reloads the scene, and the new ScoreManager starts with
		// its game-over object hidden.
		Shoot(GameObject.Find("playAgain").transform.position);
		Assert.NotSame(first, Score);
		Assert.False(Score.gameOver.activeSelf);
	}
}
