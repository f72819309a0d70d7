// Builder of the duel scene `NetScene` (blank placeholders): the match and game managers, the pool,
// start positions, the camera rig with its two raycasters and reticle, the dialogs with their
// NetButtons, and the `NetPrefabs/NetPlayer` prefab (bow, damage parts, bars, voice, views).
using System.Collections.Generic;
using Locus.VoiceChat;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using static Scenes;

public static class NetScene
{
	/// <summary>
	/// Registered again at every Build, since the resource table can be emptied between runs while
	/// s_Player, being static, survives.
	/// </summary>
	public const string PlayerPath = "NetPrefabs/NetPlayer";
	static GameObject s_Player;

	/// <summary>
	/// Two keys at times 0 and 1, so Curve(0.8f, 1) rises from 0.8 at the start to 1 at the end.
	/// </summary>
	static AnimationCurve Curve(float from, float to) => new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to));

	/// <summary>
	/// A NetButton with a 0.3 box, hover and idle renderers and exactly one click listener.
	/// </summary>
	static GameObject Button(string name, GameObject parent, float x, float y, UnityAction onClick)
	{
		var go = Obj(name, parent, x, y);
		Box(go, 0.3f);
		var button = go.AddComponent<NetButton>();
		button.HoverRenderer = Obj<MeshRenderer>("Hover", go);
		button.IdleRenderer = Obj<MeshRenderer>("Idle", go);
		button.OnClick = new UnityEvent();
		button.OnClick.AddListener(onClick);
		return go;
	}

	static HealthBar Bar(string name, GameObject parent, float y)
	{
		var bar = Obj<HealthBar>(name, parent, 0, y);
		// The fill image is wired into the bar's "filledImage" field by name, not through a public
		// member.
		return Set(bar, "filledImage", Obj<Image>("Fill", bar.gameObject));
	}

	/// <summary>The networked player: its views are the root, HeadDummy and Bow (each synced by PhotonTransformViewChild).</summary>
	static GameObject MakePlayer()
	{
		var arrowGo = Prefab("NetArrow");
		// Layer 2 is the layer both raycasters in Build exclude (mask 1 << 2), so a flying arrow
		// never blocks the gaze or controller ray.
		arrowGo.layer = 2;
		arrowGo.AddComponent<PhotonView>();
		var arrow = arrowGo.AddComponent<NetArrow>();
		arrowGo.AddComponent<Rigidbody>();
		// A trigger box, long along z: 0.1 by 0.1 by 0.6.
		Box(arrowGo, 1, true).size = new Vector3(0.1f, 0.1f, 0.6f);
		var fly = arrowGo.AddComponent<AudioSource>();
		fly.playOnAwake = false;
		fly.clip = Clip("arrowFly");
		arrow.arrowHit = Clip("arrowHit");
		arrow.EnemyHit = Prefab("HitEffect");

		var root = Prefab("NetPlayer");
		root.AddComponent<PhotonView>();
		var player = root.AddComponent<NetPlayer>();
		var room = root.AddComponent<NetRoomPlayer>();
		root.AddComponent<AudioSource>().playOnAwake = false;
		player.OnHit = Clip("hit");
		player.OnDead = Clip("dead");
		player.RoomPlayer = room;
		player.CamRigPos = Obj("CamRigPos", root).transform;
		// Head height 1.6 matches the CenterEyeAnchor height in Build.
		player.HeadDummy = Obj<PhotonTransformViewChild>("HeadDummy", root, 0, 1.6f).transform;

		var bowGo = Obj("Bow", root, 0, 1.5f, 0.3f);
		bowGo.AddComponent<PhotonTransformViewChild>();
		bowGo.AddComponent<AudioSource>().playOnAwake = false;
		var holder = Obj("BowParent", bowGo);
		var bowAnim = Obj<SkinnedMeshRenderer>("BowModel", holder).gameObject.AddComponent<Animator>();
		bowAnim.AddState("idle", 1, true);
		bowAnim.AddState("pull", 1);
		// After 0.3 the release state falls back to idle without a trigger.
		bowAnim.AddState("release", 0.3f, next: "idle");
		var bow = Set(bowGo.AddComponent<NetBow>(), "m_Parent", holder.transform);
		bow.fire_pos = Obj("FirePos", holder, 0, 0, 0.3f).transform;
		bow.arrowNock = Obj("ArrowNock", holder, 0, 0, 0.1f).transform;
		bow.arrow_prefab = arrow;
		bow.shootEffect = Prefab("ShootEffect");
		bow.drawArrow = Clip("draw");
		bow.releaseArrow = Clip("release");
		bow.speedMod = 1;
		bow.shootSpeed = 60;
		bow.SizeWithoutController = 1;
		bow.SizeWithController = 0.7f;
		bow.DeltaBowPositionWithController = new Vector3(0, 0, 0.1f);
		player.Bow = bow;

		var model = Obj<Animator>("PlayerModel", root);
		model.AddState("Idle", 1, true);
		model.AddState("Hit", 0.5f, trigger: "Hit", next: "Idle");
		model.AddState("Dead", 1, trigger: "Dead");
		model.AddState("Revive", 0.5f, trigger: "Revive", next: "Idle");
		player.PlayerModel = model.gameObject;
		// Three models, one for each of the three character buttons built in Build.
		room.Models = new[] { Obj("Model0", model.gameObject), Obj("Model1", model.gameObject), Obj("Model2", model.gameObject) };
		var head = Obj<DamagePart>("Head", model.gameObject, 0, 1.6f);
		// A head hit counts 50 against 25 for the body.
		head.DamangeAmount = 50;
		Box(head.gameObject, 0.4f, true);
		var body = Obj<DamagePart>("Body", model.gameObject, 0, 1.1f);
		body.DamangeAmount = 25;
		Box(body.gameObject, 1, true).size = new Vector3(0.6f, 0.8f, 0.4f);
		player.TargetModel = Obj("TargetModel", root, 0, 1.1f);
		player.HealthBarOwn = Bar("HealthBarOwn", root, 0.9f);
		player.HealthBarEnemy = Bar("HealthBarEnemy", root, 2.1f);

		room.RootObject = Obj("RoomUI", root, 0, 2.3f);
		room.ReadyObject = Obj("ReadyMarker", room.RootObject);
		room.HostObject = Obj("HostMarker", room.RootObject, 0, 0.2f);
		room.NameHudEnemy = Obj<TextMesh>("NameHudEnemy", root, 0, 2.5f);
		room.NameHudMine = Obj<TextMesh>("NameHudMine", root, 0, 0.7f, 0.5f);
		var voice = Obj("Voice", root);
		Set(room, "m_VoicePlayer", voice.AddComponent<VoicePlayer>(), "m_VoiceRecorder", voice.AddComponent<VoiceRecorder>());
		return root;
	}

	public static void Build()
	{
		// The player prefab is made once per process and reused by every later Build.
		if (!s_Player)
		{
			// A new engine run is a new application: the pool's static path table starts empty.
			PunPooling.PathToGo.Clear();
			s_Player = MakePlayer();
		}
		// Registered before anything in the scene can load it by PlayerPath.
		Engine.RegisterResource(PlayerPath, s_Player);

		Obj<AnalyticsManager>("AnalyticsManager");
		var gmGo = Obj("NetGameManager");
		gmGo.AddComponent<PhotonView>().viewID = 1;
		var gm = gmGo.AddComponent<NetGameManager>();
		Obj<PunMatchManager>("PunMatchManager");
		Box(Obj("Floor", null, 0, -0.05f)).size = new Vector3(40, 0.1f, 40);
		var starts = Obj("StartPositions");
		Obj("Start0", starts, 0, 0, -5);
		// Start0 faces +z toward the origin; Start1 at z 5 turned 180 and Start2 at x 5 turned -90
		// face it too.
		Obj("Start1", starts, 0, 0, 5).transform.rotation = Quaternion.Euler(0, 180, 0);
		Obj("Start2", starts, 5, 0, 0).transform.rotation = Quaternion.Euler(0, -90, 0);

		var rig = Obj<NetCameraRig>("NetCameraRig");
		var cam = Obj<Camera>("CenterEyeAnchor", rig.gameObject, 0, 1.6f).gameObject;
		cam.tag = "MainCamera";
		var input = cam.AddComponent<VRInput>();
		cam.AddComponent<NetMouseSimulation>();
		var reticle = Obj<Reticle>("Reticle", cam);
		var image = Obj<Image>("ReticleImage", reticle.gameObject, 0, 0, 2);
		Set(reticle, "m_Image", image, "m_Camera", cam.transform);
		var fps = Obj<TextFPSCounter>("FPSText", cam, 0.4f, 0.4f, 1);
		fps.text = fps.GetComponent<Text>();
		var hand = Obj<OVRGearVrController>("RightHandAnchor", rig.gameObject, 0.2f, 1.2f, 0.3f);
		var pointer = Obj("ControllerPointer", hand.gameObject);
		// Both raycasters share the reticle and input and ignore layer 2, where the arrows live.
		NetVREyeRaycaster Ray(GameObject from) => Set(from.AddComponent<NetVREyeRaycaster>(), "m_Camera", from.transform,
			"m_ExclusionLayers", (LayerMask)(1 << 2), "m_Reticle", reticle, "m_VrInput", input);
		var gaze = Ray(cam);
		var handRay = Ray(hand.gameObject);
		// Only the gaze ray runs at first; the rig gets both as m_NonControllerRaycaster and
		// m_ControllerRaycaster.
		handRay.enabled = false;
		var changer = image.gameObject.AddComponent<ReticleChanger>();
		changer.Raycaster = gaze;
		changer.ReticleOn = new Sprite { name = "ReticleOn" };
		changer.ReticleOff = new Sprite { name = "ReticleOff" };
		Set(rig, "m_GearController", hand, "m_NonConrollerBowTransform", Obj("BowAnchor", cam, 0, -0.1f, 0.3f).transform,
			"m_ConrollerBowTransform", Obj("ControllerBowAnchor", hand.gameObject, 0, 0, 0.1f).transform, "m_Head", cam.transform,
			"m_NonControllerRaycaster", gaze, "m_ControllerRaycaster", handRay);

		var d = Obj<NetDialogs>("Dialogs", rig.gameObject, 0, 1.6f, 3);
		GameObject Panel(string name)
		{
			var p = Obj(name, d.gameObject);
			// Only the Connecting panel starts shown; every other panel starts hidden.
			p.SetActive(name == "Connecting");
			return p;
		}
		var connecting = Panel("Connecting");
		var select = Panel("CharacterSelect");
		for (int i = 0; i < 3; i++)
		{
			// A fresh copy per pass: a lambda capturing i itself would see 3 after the loop and
			// pass the wrong character.
			int index = i;
			// Buttons sit at x -0.8, 0 and 0.8.
			Button("Character" + (i + 1), select, -0.8f + 0.8f * i, 0, () => d.CharacterChange(index));
		}
		var result = Panel("Result");
		var scores = result.AddComponent<ResultCanvas>();
		scores.Names = new List<TextMesh>();
		scores.Scores = new List<TextMesh>();
		for (int i = 0; i < 3; i++)
		{
			// Rows at y 0.4, 0.1 and -0.2, names on the left at x -0.3 and scores on the right at
			// x 0.3.
			scores.Names.Add(Obj<TextMesh>("Name" + i, result, -0.3f, 0.4f - 0.3f * i));
			scores.Scores.Add(Obj<TextMesh>("Score" + i, result, 0.3f, 0.4f - 0.3f * i));
		}
		Button("CloseResultButton", result, 0, -0.9f, d.CloseResult);
		var lost = Panel("Lost");

		var waiting = Panel("Waiting");
		var drift = waiting.AddComponent<WaitingCanvas>();
		drift.XCurve = Curve(0, 1);
		drift.YCurve = Curve(1, 0);
		drift.MoveAmountMultiplier = 0.3f;
		drift.PracticeShotClip = Clip("practiceShot");
		Set(drift, "m_AudioSource", waiting.AddComponent<AudioSource>());
		var pulse = waiting.AddComponent<SimpleSizeAnim>();
		pulse.XCurve = pulse.YCurve = pulse.ZCurve = Curve(0.8f, 1);
		var target = Obj<PracticeTarget>("PracticeTarget", waiting, 0, 0.8f);
		Box(target.gameObject, 0.5f, true);
		target.OnShoot = new UnityEvent();
		target.OnShoot.AddListener(drift.SpeedUp);

		var ready = Button("ReadyButton", d.gameObject, -0.4f, -0.6f, d.SendReady);
		var start = Button("StartButton", d.gameObject, 0.4f, -0.6f, d.StartGameButton);
		// Ready and Start begin hidden, unlike the panels, whose visibility Panel sets.
		ready.SetActive(false);
		start.SetActive(false);
		var countDown = Panel("CountDown");
		Set(countDown.AddComponent<CountDownCanvas>(), "m_Text", Obj<TextMesh>("CountText", countDown), "m_StartEffect", Obj("StartEffect", countDown),
			"m_TextAnimYRotCurve", Curve(0, 1), "m_CountBeepClip", Clip("beep"), "m_StartClip", Clip("go"));
		var disconnected = Panel("Disconnected");
		Button("DisconnectedMenuButton", disconnected, 0, -0.3f, gm.ReturnToMain);
		var pause = Panel("PauseMenu");
		Button("ResumeButton", pause, -0.4f, 0.5f, d.TogglePause);
		Button("PauseMenuButton", pause, 0.4f, 0.5f, d.ReturnToMainButton);

		Set(d, "m_Connecting", connecting, "m_CharacterSelect", select, "m_Result", result, "m_Lost", lost, "m_Waiting", waiting,
			"m_ReadyButton", ready, "m_StartGameButton", start, "m_CountDown", countDown, "m_Disconnected", disconnected,
			"m_Reticle", reticle, "m_ContollerVisibleRoot", pointer, "m_ClickClip", Clip("click"), "m_PauseMenu", pause);
		Set(gm, "m_CameraRig", rig, "m_Dialog", d, "m_StartPositions", starts.transform);

		// Last, so the managers are awake when the warm-up instantiates players.
		Obj<PunPooling>("PunPooling").PrefabToSpawn.Add(new PunPooling.WarmPrefab { Prefab = s_Player, Count = 2 });
	}
}
