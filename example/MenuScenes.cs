// Builders of the `menu` and `intro` scenes, and of `fade`, the first scene of a run, with the
// entitlement check and fadeControl, which loads the intro (blank placeholders: the objects, names,
// tags and wiring the scripts use).
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using static Scenes;

public static class MenuScenes
{
	public const string CountPrefix = "Players online: ";

	/// <summary>`Player` (tag Player) with `Main Camera` (tag MainCamera) at head height, which fades in on start.</summary>
	static GameObject Rig()
	{
		var player = Scenes.Obj("Player");
		player.tag = "Player";
		var cam = Scenes.Obj("Main Camera", player, 0, 1.6f);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<VRCameraFade>();
		Scenes.Obj<AnalyticsManager>("Analytics");
		return cam;
	}

	static AudioSource Audio(GameObject go, string clip, bool playOnAwake)
	{
		var audio = go.AddComponent<AudioSource>();
		audio.clip = Scenes.Clip(clip, 3f);
		audio.playOnAwake = playOnAwake;
		return audio;
	}

	/// <summary>The first scene: the entitlement check, and the view fades in, then fadeControl loads the intro.</summary>
	public static void BuildFade()
	{
		Rig();
		Scenes.Obj<PlatformInitialize>("Platform");
		Audio(Scenes.Obj<fadeControl>("Fade").gameObject, "intro music", true);
	}

	/// <summary>The splash: WaitPlayAudio plays its sound after a delay and loads the menu.</summary>
	public static void BuildIntro()
	{
		Rig();
		var splash = Scenes.Obj<WaitPlayAudio>("Splash", null, 0, 1.6f, 4);
		splash.delay = 3f;
		Audio(splash.gameObject, "splash", false);
		Scenes.Obj<SlowGrow>("Logo", splash.gameObject).growth = 0.1f;
		Scenes.Obj<DelayDestroy>("Hint", splash.gameObject, 0, -1).seconds = 2f;
	}

	/// <summary>
	/// The menu: `UI Dialogs` (child 0 `Main Dialog` first) with gaze buttons, a book, the player
	/// count, and the gaze rig (VRInput, VREyeRaycaster, Reticle, VRCameraUI) on the camera.
	/// </summary>
	public static void BuildMenu()
	{
		Engine.RegisterResource("audio/click", Scenes.Clip("click", 0.1f));
		var cam = Rig();
		cam.transform.parent.gameObject.AddComponent<MovePlayerTo>();
		var input = cam.AddComponent<VRInput>();
		var ui = Scenes.Obj<Canvas>("VRCameraUI", cam);
		ui.enabled = false;
		Set(ui.gameObject.AddComponent<VRCameraUI>(), "m_Canvas", ui);
		var image = Scenes.Obj<Image>("GUIReticle", ui.gameObject, 0, 0, 2);
		image.tag = "GUIReticle";
		image.sprite = new Sprite { name = "dot" };
		var original = Scenes.Obj<Image>("GUIReticle1", ui.gameObject);
		original.tag = "GUIReticle1";
		original.sprite = image.sprite;
		var reticle = ui.gameObject.AddComponent<Reticle>();
		Set(reticle, "m_Image", image);
		Set(reticle, "m_Camera", cam.transform);
		var ray = cam.AddComponent<VREyeRaycaster>();
		ray.isCamera = true;
		Set(ray, "m_Camera", cam.transform);
		Set(ray, "m_Reticle", reticle);
		Set(ray, "m_VrInput", input);
		Scenes.Obj<OVRGearVrController>("TrackedRemote", cam.transform.parent.gameObject);

		var gm = Scenes.Obj<Image>("_GAME MANAGER_").gameObject;
		gm.GetComponent<Image>().sprite = new Sprite { name = "hover" };
		var menu = gm.AddComponent<MenuManager>();
		var universal = gm.AddComponent<ShowUniversalMenu>();
		gm.AddComponent<MenuReticleManager>();
		gm.AddComponent<ModeManager>(); // ShowUniversalMenu reads Archery once the book pauses it

		var dialogs = Scenes.Obj("UI Dialogs", null, 0, 1.6f, 3);
		var loading = Scenes.Obj("Loading", null, 0, 1.6f, 2);
		loading.SetActive(false);
		GameObject Panel(string name, bool active)
		{
			var panel = Scenes.Obj(name, dialogs);
			var size = Scenes.Obj<SimpleSizeAnim>("Frame", panel, 0, 0, 0.1f);
			size.XCurve = size.YCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 1));
			size.ZCurve = new AnimationCurve(new Keyframe(0, 1));
			panel.SetActive(active);
			return panel;
		}
		GameObject Button(string name, GameObject panel, float x)
		{
			var button = Scenes.Obj(name, panel, x);
			Scenes.Box(button, 0.4f);
			button.AddComponent<VRInteractiveItem>();
			return button;
		}
		void Opens(GameObject button, GameObject panel)
		{
			var play = button.AddComponent<PlayButton>();
			Set(play, "m_InteractiveItem", button.GetComponent<VRInteractiveItem>());
			play.panelToOpen = panel;
		}
		void Stages(GameObject panel, string prefix, bool endless)
		{
			panel.AddComponent<ActivateEndless>().endless = endless;
			for (int i = 0; i < StageScene.Names.Length; i++)
			{
				var go = Button(prefix + (i + 1), panel, i - 0.5f).AddComponent<GoToScene>();
				go.sceneName = StageScene.Names[i];
				go.affectEndless = true;
				go.endless = endless;
				go.loadingScreen = loading;
			}
		}
		var main = Panel("Main Dialog", true);
		var mode = Panel("Mode", false);
		var normal = Panel("Stages", false);
		var endlessStages = Panel("Endless Stages", false);
		menu.currentUI = main;
		Opens(Button("Play", main, -0.75f), mode);
		Button("Duel", main, -0.25f).AddComponent<GoToScene>().sceneName = "NetScene";
		Button("Open Book", main, 0.25f).AddComponent<MenuComponent>().type = "openPanel";
		Opens(Button("Normal", mode, -0.25f), normal);
		Opens(Button("Endless", mode, 0.25f), endlessStages);
		Stages(normal, "Stage ", false);
		Stages(endlessStages, "Endless ", true);

		var book = Scenes.Obj("Book", null, 0, 1.6f, 2.5f);
		universal.book = book;
		var page1 = Scenes.Obj("Page 1", book);
		var page2 = Scenes.Obj("Page 2", book);
		page2.SetActive(false);
		Button("Next Page", page1, 0.5f).AddComponent<BookPage>().pageToOpen = page2;
		Button("Close Book", page2, 0.5f).AddComponent<CloseInfobook>().pageToClose = book;
		book.SetActive(false);

		var count = Scenes.Obj<TextMesh>("Player Count", null, 1.5f, 2.5f, 3);
		count.gameObject.AddComponent<CCUText>().Prefix = CountPrefix;
		count.gameObject.AddComponent<LookMainCam>();
		Scenes.Obj<BillboardObj>("Title", null, 0, 3, 4);

		var guard = Scenes.Obj("Guard", null, -2, 0, 4);
		var animator = guard.AddComponent<Animator>();
		animator.AddState("Idle", 2f, true);
		animator.AddBehaviour(new IdleFinder(), "Idle");
		var head = guard.AddComponent<HeadAnimator>();
		var dummy = Scenes.Obj("Head Dummy", null, -2, 1.7f, 4);
		dummy.transform.rotation = Quaternion.Euler(10, 90, 0);
		Set(head, "m_HeadDummy", dummy.transform);
		Set(head, "m_HeadBone", Scenes.Obj("Head", guard, 0, 1.7f).transform);
		Set(head, "m_HeadDelta", new Vector3(0, 0, 5));
		Set(head, "m_Animator", animator);
	}
}
