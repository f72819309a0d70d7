// The stage's gaze UI, added last by StageScene.Build (same build, so every stage object is there):
// the tower menu, bow and arrow upgrades, tower upgrade labels, pause menu and book, teleport and
// view switch, scene buttons, and the controller / gaze switching on the player rig.
using System.Reflection;
using UnityEngine;
using VRStandardAssets.Utils;
using static Scenes;

public static class StageUI
{
	public static void Build(string stage)
	{
		var named = StageScene.Named;
		GameObject cam = named["Main Camera"], rig = named["BowAndArrow"], remote = named["TrackedRemote"];
		GameObject gm = named["_GAME MANAGER_"], ap = named["arrowPointerObj"];
		GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
		// A gaze item on go (a box unless it has a collider) and a script wired to it.
		T On<T>(GameObject go) where T : MonoBehaviour
		{
			if (go.GetComponent<Collider>() == null) Scenes.Box(go);
			var item = go.GetComponent<VRInteractiveItem>() ?? go.AddComponent<VRInteractiveItem>();
			var script = go.AddComponent<T>();
			typeof(T).GetField("m_InteractiveItem", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(script, item);
			return script;
		}
		T Gaze<T>(string name, GameObject parent, float x, float y, float z) where T : MonoBehaviour => On<T>(Scenes.Obj(name, parent, x, y, z));

		// ---- controller and gaze switching
		var bind = rig.AddComponent<ArrowParent>();
		bind.mainCam = cam.transform;
		bind.controllerModel = remote.transform;
		Set(rig.AddComponent<UIMovement>(), "m_Camera", cam.transform);
		rig.AddComponent<RotateWithController>().modelToFollow = remote;
		var controllerRay = remote.AddComponent<VREyeRaycaster>();
		Set(controllerRay, "m_Camera", remote.transform);
		Set(controllerRay, "m_Reticle", cam.GetComponent<Reticle>());
		Set(controllerRay, "m_VrInput", cam.GetComponent<VRInput>());
		Set(controllerRay, "m_ExclusionLayers", (LayerMask)(1 << 2));
		controllerRay.enabled = false;
		Scenes.Obj<RaycasterManager>("RaycasterManager");
		Scenes.Obj<ThrottleProcessing>("Throttle");
		cam.AddComponent<VRTrackingReset>();

		// ---- tower upgrade labels (children 1 and 2 of the upgradeUI of each tower with two next levels)
		foreach (GameObject tower in named.Values)
		{
			if (tower.GetComponent<Tower>()?.nextLevelPrefab2 == null) continue;
			Transform ui = tower.transform.Find("upgradeUI");
			ui.gameObject.AddComponent<UpgradeTower>();
			for (int choice = 1; choice <= 2; choice++)
			{
				GameObject label = ui.GetChild(choice).gameObject;
				label.transform.localPosition = new Vector3(choice == 1 ? -1.3f : 1.3f, 0, 0);
				On<HighlightHover>(label).choice = choice;
			}
		}

		// ---- tower menu: display (child 0) with headline, arrows, choose button and the item lists
		var menu = Scenes.Obj("TowerMenu").AddComponent<UpgradingUI>();
		var display = Scenes.Obj("display", menu.gameObject, 0, 8, 2);
		var anim = display.AddComponent<Animator>();
		anim.AddState("towerUI", 0.5f);
		anim.AddState("popUp", 0.5f, false, "PopUp", "towerUI");
		menu.headline = Scenes.Obj<TextMesh>("headline", display, 0, 1.3f, 0);
		menu.listOfItems = Scenes.Obj("Items", display);
		GameObject List(string name, params string[] items)
		{
			var list = Scenes.Obj(name, menu.listOfItems);
			foreach (string item in items) Hidden(Scenes.Obj(item, list));
			return list;
		}
		menu.currentSelection = List("FirstTowers", "Rock", "Goop", "Cannon").transform.GetChild(0).gameObject;
		menu.currentSelection.SetActive(true);
		List("RockUpgrades", "Rock", "Goop", "Cannon");
		List("GoopUpgrades", "Max");
		List("CannonUpgrades", "Max");
		var arrows = Scenes.Obj("ArrowUpgrades", menu.listOfItems);
		foreach (var (name, type) in new[] { ("Fire Arrow", "fire"), ("Ice Arrow", "ice") })
		{
			var up = On<UpgradeArrow>(Hidden(Scenes.Obj(name, arrows)));
			up.arrowType = type;
			up.bowController = named["bow"].GetComponent<BowController>();
			up.fireArrow = named["FireArrow"];
			up.iceArrow = named["IceArrow"];
		}
		menu.rockPrefab = named["RockTower"];
		menu.goopPrefab = named["GooTower"];
		menu.cannonPrefab = named["CannonTower"];
		Gaze<SwipeUpgrade>("R", display, 1.5f, 0, 0).isRight = true;
		Gaze<SwipeUpgrade>("L", display, -1.5f, 0, 0);
		Gaze<ChooseTowerUI>("choose", display, 0, -1.3f, 0);
		Hidden(display);

		// ---- bow and arrow upgrades (building area)
		var arrowUpgrade = Gaze<ArrowUpgrade>("arrowUpgrade", null, -3, 9, -5).gameObject;
		Hidden(Scenes.Obj("glow", arrowUpgrade));
		On<GlowChild>(arrowUpgrade);
		var bowUpgrade = Gaze<UpgradeBow>("bowUpgrade", null, 3, 9, -5);
		bowUpgrade.bowUpgradeUI = Hidden(Scenes.Obj("bowUpgradeUI", bowUpgrade.gameObject, 0, 1, 0));
		Scenes.Obj<TextMesh>("text", bowUpgrade.bowUpgradeUI);
		bowUpgrade.bowAndArrow = named["bow"];
		bowUpgrade.upgradeCost = 100;

		// ---- pause menu, book, a tip panel (items usable from the tower are tagged alwaysActivated)
		T Always<T>(T script) where T : Component { script.tag = "alwaysActivated"; return script; }
		// Resume shows the current weapon again, so pausing hides that (not the rig).
		named["UniversalMenu"].GetComponent<ShowUniversalMenu>().BowAndArrow = named["bow"];
		Always(Gaze<ResumeGame>("resume", named["PausePanel"], -2, 11, 5));
		Always(Gaze<OpenBook>("bookButton", named["PausePanel"], 0, 11, 5));
		Always(Gaze<QuitToMenu>("quitButton", named["PausePanel"], 2, 11, 5));
		var page1 = Scenes.Obj("page1", named["Book"]);
		var page2 = Hidden(Scenes.Obj("page2", named["Book"]));
		Always(Gaze<BookPage>("nextPage", page1, 1, 11.5f, 4)).pageToOpen = page2;
		Always(Gaze<CloseInfobook>("closeBook", page2, -1, 11.5f, 4)).pageToClose = named["Book"];
		var tip = Scenes.Obj("BookTip", null, -6, 11, -4);
		Scenes.Obj("openBookTip", tip, -1, 0, 0).AddComponent<MenuComponent>().type = "openPanel";
		Scenes.Obj("gotIt", tip, 1, 0, 0).AddComponent<MenuComponent>().type = "nextPanel";
		var intro = named["introClose"].AddComponent<MenuAnimate>();
		Set(intro, "m_InteractiveItem", named["introClose"].GetComponent<VRInteractiveItem>());
		intro.trigGrow = "Gaze1Grow";
		intro.trigShrink = "Gaze1Shrink";

		// ---- scene changes: game over (play again, menu) and win (endless)
		var loading = Hidden(Scenes.Obj("LoadingScreen", null, 0, 10, 1));
		var again = Always(Gaze<PlayAgain>("playAgain", named["GameOver"], -1.5f, 10, -8));
		again.sceneName = stage;
		again.loadingScreen = loading;
		var toMenu = Always(Gaze<GoToScene>("menuButton", named["GameOver"], 1.5f, 10, -8));
		toMenu.sceneName = "menu";
		toMenu.loadingScreen = loading;
		var endless = Always(Gaze<GoToScene>("playEndless", named["WinText"], 0, 2, 0));
		endless.sceneName = stage;
		endless.affectEndless = endless.endless = true;
		endless.loadingScreen = loading;

		// ---- teleport between tower and building area (archerTower + (0, 9.6, 0) is the player's place), next wave
		Transform archer = named["archerTower"].transform;
		archer.position = new Vector3(0, 0.4f, 0);
		archer.GetComponent<BoxCollider>().center = new Vector3(0, 8.1f, 0);
		var tpText = Hidden(Scenes.Obj("tpHereText", null, 0, 12, 0));
		Scenes.Obj<TextMesh>("text", tpText);
		var highlight = Hidden(Scenes.Obj("highlightBox"));
		var cube = Scenes.Obj("Cube", null, 8, 9, 0);
		cube.tag = "alwaysActivated";
		foreach (GameObject go in new[] { named["archerTower"], cube })
		{
			var tp = On<teleportHere>(go);
			tp.gameManager = gm;
			tp.bowAndArrow = rig;
			tp.tpHereText = tpText;
			tp.arrowPointer = ap;
			tp.highlightBox = highlight;
		}
		var view = Scenes.Obj<SwitchPos>("ViewSwitch");
		view.towerPos = Scenes.Obj("TowerPos", null, 0, 10, 0).transform;
		view.bowAndArrow = rig;
		view.UIStats = named["UI Stats"];
		view.arrowPointer = ap;
		view.UIDialogs = named["UIDialogs"];
		view.stageStart = named["StageStart"];
		var next = Gaze<sendNextWave>("nextwave", null, -8, 9, 0);
		Hidden(Scenes.Obj("prompt", next.gameObject, 0, 1, 0));
		next.enemySpawner = named["EnemySpawner"].transform;
		view.nextWave = next.gameObject;
	}
}
