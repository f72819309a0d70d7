using System.Linq;
using Locus.VoiceChat;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using Xunit;

/// <summary>The duel scene: the local client plays through the scene; other players are PhotonServer's.</summary>
public class NetTests
{
	static NetDialogs Dialogs => NetGameManager.Instance.Dialog;
	static bool Shown(string panel) => Dialogs.transform.Find(panel).gameObject.activeSelf;
	static Transform StartPos(int i) => GameObject.Find("StartPositions").transform.GetChild(i);
	/// <summary>
	/// Unity's Vector3 == allows a tiny tolerance, so positions that went through transforms still
	/// compare equal; on failure the message shows both vectors.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, expected + " != " + actual);

	/// <summary>Starts the scene and runs until the local client is in its room.</summary>
	static NetPlayer Connect(params string[] input)
	{
		Play.Start("NetScene");
		Play.Input("wait 0.2");
		Play.Input(input);
		return NetPlayer.LocalPlayer;
	}

	/// <summary>Another player joins and instantiates his NetPlayer at a start position; his copy here.</summary>
	static NetPlayer Join(string name, int start) => Spawn(PhotonServer.Join(name), start);

	static NetPlayer Spawn(PhotonPlayer p, int start)
	{
		PhotonServer.Instantiate(p, NetScene.PlayerPath, StartPos(start).position, StartPos(start).rotation);
		// First throws if no NetPlayer is owned by p, so a failed instantiate fails right here.
		return Object.FindObjectsOfType<NetPlayer>().First(n => n.photonView.owner == p);
	}

	/// <summary>We choose a character, Bob joins and is ready, and we press start.</summary>
	static (NetPlayer me, NetPlayer bob) StartRound()
	{
		NetPlayer me = Connect("look Character1", "click");
		NetPlayer bob = Join("Bob", 1);
		Rpc(bob, bob, "OnPlayerReady", true);
		Play.Input("look StartButton", "click");
		return (me, bob);
	}

	static PhotonPlayer Owner(Component c) => c.GetComponent<PhotonView>().owner;
	/// <summary>
	/// The sender is from's owner; the RPC runs on on's view.
	/// </summary>
	static void Rpc(Component from, Component on, string method, params object[] args) =>
		PhotonServer.RPC(Owner(from), on.GetComponent<PhotonView>(), method, args);
	static object[][] Sent(Component to, string method) =>
		PhotonServer.Sent.Where(s => s.To == Owner(to) && s.Method == method).Select(s => s.Args).ToArray();

	[Fact]
	public void Job26_Matchmaking()
	{
		Play.Start("NetScene");
		// The pool's children are read before the client connects, because taking an object from
		// the pool moves it out from under the pool (see Job31_Pooling).
		GameObject[] pooled = Play.Find<PunPooling>().transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
		Play.Input("wait 0.2");
		NetPlayer me = NetPlayer.LocalPlayer;
		Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
		Assert.Equal(3, PhotonNetwork.room.MaxPlayers);
		Assert.Contains(me.gameObject, pooled);
		Near(StartPos(0).position, me.transform.position);
		Near(me.CamRigPos.position, NetGameManager.Instance.CameraRig.transform.position);
		Assert.True(Shown("CharacterSelect") && !Shown("Connecting"));
		// Bob asks for start 0, which the local player already holds. The master moves him to
		// start 1 and sends him exactly one CorrectPositionError.
		NetPlayer bob = Join("Bob", 0);
		Near(StartPos(1).position, bob.transform.position);
		Assert.Single(Sent(bob, "CorrectPositionError"));

		Play.Input("back", "look PauseMenuButton", "click", "wait 0.1");
		Assert.False(PhotonNetwork.connected);
		Assert.Equal(true, mixpanel.Mixpanel.Tracked.Last(e => e.Name == "MultiStartRound").Properties["Disconnected"].Data);
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void Job27_Room()
	{
		Play.Start("NetScene");
		// Bob joins before the local client connects, so he is master and the local client enters
		// as a non-master.
		PhotonPlayer host = PhotonServer.Join("Bob");
		Play.Input("wait 0.2");
		Assert.True(PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient);
		NetRoomPlayer bob = Spawn(host, 1).RoomPlayer, me = NetPlayer.LocalPlayer.RoomPlayer;
		Assert.True(bob.HostObject.activeSelf && !bob.ReadyObject.activeSelf);
		Assert.Equal("Bob", bob.NameHudEnemy.text);
		Assert.Single(Sent(bob, "SendInfoToNewComer"));
		Rpc(bob, bob, "OnCharacterChange", 2);
		Assert.Equal(new[] { false, false, true }, bob.Models.Select(m => m.activeSelf));

		Play.Input("look Character2", "click");
		Assert.True(Shown("ReadyButton") && !Shown("Waiting"));
		// The Character2 button selects model index 1.
		Assert.Equal(1, Sent(bob, "OnCharacterChange").Last()[0]);
		Play.Input("look ReadyButton", "click");
		Assert.True(me.IsReady && Shown("Waiting") && !Shown("ReadyButton"));
		Assert.Equal(true, Sent(bob, "OnPlayerReady").Last()[0]);

		PhotonPlayer carl = PhotonServer.Join("Carl");
		// Carl's request must be answered to Carl alone, once, with the current ready flag and
		// model index. Single fails on a repeat.
		PhotonServer.RPC(carl, me.photonView, "SendInfoToNewComer");
		Assert.Equal(true, PhotonServer.Sent.Single(s => s.To == carl && s.Method == "OnPlayerReady").Args[0]);
		Assert.Equal(1, PhotonServer.Sent.Single(s => s.To == carl && s.Method == "OnCharacterChange").Args[0]);

		// When the master leaves, the local client becomes master, its ready flag is cleared and
		// it waits for the others instead of showing Ready.
		PhotonServer.Leave(host);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.False(me.IsReady);
		Assert.True(Shown("Waiting") && !Shown("ReadyButton"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job28_DuelRound()
	{
		var (me, bob) = StartRound();
		// Starting closes the room to joiners. It reopens when the result screen shows.
		Assert.False(PhotonNetwork.room.IsOpen);
		Assert.True(Shown("CountDown"));
		// The countdown is 3 s, so the input waits 3.1 s before drawing.
		Rpc(bob, bob, "OnStartGame", 3f);
		Play.Input("wait 3.1", "look Body", "down", "wait 1.2", "up", "wait 0.5");
		Assert.True((float)Sent(bob, "OnRelease").Last()[0] > 2f);
		// One body hit takes 25 of Bob's 100 hp, so the enemy bar fills 75/100 = 0.75.
		Assert.Equal(75, bob.Hp);
		Assert.Equal(0.75f, bob.HealthBarEnemy.GetComponentInChildren<Image>().fillAmount, 3);

		Rpc(bob, me, "OnGetHit", 100);
		Assert.True(Shown("Lost"));
		Play.Input("wait 1.1");
		Assert.True(Shown("Result") && !Shown("Lost") && PhotonNetwork.room.IsOpen);
		var result = Dialogs.GetComponentInChildren<ResultCanvas>();
		// Bob survived, so he is listed first even though his score is 0. With two players the
		// third row is hidden.
		Assert.Equal(new[] { "Bob", "Player 1" }, result.Names.Take(2).Select(t => t.text));
		Assert.Equal(new[] { "0", "250" }, result.Scores.Take(2).Select(t => t.text));
		Assert.False(result.Names[2].gameObject.activeSelf);

		Play.Input("look CloseResultButton", "click");
		Assert.Equal(100, me.Hp);
		Assert.True(Shown("Waiting") && !Shown("Result"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job29_Practice()
	{
		Connect("look Character1", "click");
		var waiting = Dialogs.GetComponentInChildren<WaitingCanvas>();
		Play.Input("look PracticeTarget", "down");
		// The arrow still parented to the bow is the nocked one; its view id is read before
		// release.
		int arrowId = Object.FindObjectsOfType<NetArrow>().Single(a => a.transform.parent).photonView.viewID;
		Play.Input("wait 1.2", "up", "wait 0.3");
		Assert.DoesNotContain(arrowId, PhotonServer.UsedIds);
		Assert.Contains(waiting.GetComponent<AudioSource>().played, c => c == waiting.PracticeShotClip);
		Assert.NotNull(GameObject.Find("HitEffect(Clone)"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job30_Voice()
	{
		NetPlayer me = Connect();
		NetPlayer bob = Join("Bob", 1);
		byte[] sample = { 1, 2, 3 };
		me.GetComponentInChildren<VoiceRecorder>().Microphone(sample);
		// Bob's recorder belongs to a remote copy, so its input must not be sent. The Single at
		// the next assert fails if it is.
		bob.GetComponentInChildren<VoiceRecorder>().Microphone(new byte[] { 9 });
		Play.Input("wait 0.1");
		Assert.Equal(new object[] { sample, 3 }, Sent(bob, "OnAudioData").Single());
		// Three bytes arrive with a count of 2, so only the first two bytes are played.
		Rpc(bob, bob, "OnAudioData", new byte[] { 4, 5, 6 }, 2);
		Assert.Equal(new byte[] { 4, 5 }, bob.GetComponentInChildren<VoicePlayer>().Played.Single());
	}

	[Fact]
	public void Job31_Pooling()
	{
		Play.Start("NetScene");
		PunPooling pool = Play.Find<PunPooling>();
		GameObject[] warm = pool.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
		Assert.Equal(2, warm.Length);
		Assert.All(warm, w => Assert.False(w.activeSelf));
		Play.Input("wait 0.2");
		NetPlayer me = NetPlayer.LocalPlayer;
		GameObject bob = Join("Bob", 1).gameObject, carl = Join("Carl", 2).gameObject;
		// Pooled objects are handed out in order: the local player gets the first and Bob the
		// second. Carl, the third, is instantiated fresh.
		Assert.Equal(warm, new[] { me.gameObject, bob });
		Assert.DoesNotContain(carl, warm);
		Assert.True(bob.activeSelf && bob.transform.parent == null);
		Near(StartPos(1).position, bob.transform.position);

		PhotonServer.Leave(Owner(bob.transform));
		Assert.True(bob.transform.parent == pool.transform && !bob.activeSelf);
		// With a 0.5 s delay the object is still active at 0.3 s and is back in the pool by 0.6 s.
		pool.ReturnToPool(carl, 0.5f);
		Play.Input("wait 0.3");
		Assert.True(carl.activeSelf);
		Play.Input("wait 0.3");
		Assert.True(carl.transform.parent == pool.transform && !carl.activeSelf);
	}

	[Fact]
	public void Job32_TransformSync()
	{
		NetPlayer me = Connect();
		Transform head = Join("Bob", 1).HeadDummy;
		PhotonView view = head.GetComponent<PhotonView>();
		Quaternion turn = Quaternion.Euler(0, 30, 0);
		// The first stream snaps the head into place. The second is approached over time: after
		// one step x lies between 0.1 and 0.3 on its way to 1, and it arrives within a second.
		PhotonServer.Stream(view.owner, view, new Vector3(0, 1.7f, 0), turn, Vector3.one);
		Near(new Vector3(0, 1.7f, 0), head.localPosition);
		Assert.True(turn == head.localRotation);
		PhotonServer.Stream(view.owner, view, new Vector3(1, 1.7f, 0), turn, Vector3.one * 2);
		Engine.Step();
		Assert.InRange(head.localPosition.x, 0.1f, 0.3f);
		Play.Input("wait 1");
		Assert.Equal(1f, head.localPosition.x, 3);
		Assert.Equal(2f, head.localScale.x, 3);

		Near(Camera.main.transform.position, me.HeadDummy.position);
		Near(me.HeadDummy.localPosition, (Vector3)PhotonServer.Written[me.HeadDummy.GetComponent<PhotonView>().viewID][0]);
	}

	[Fact]
	public void Job33_DuelGazeAndRig()
	{
		NetPlayer me = Connect();
		NetCameraRig rig = NetGameManager.Instance.CameraRig;
		// Inactive children are included because one of the two raycasters is always disabled.
		NetVREyeRaycaster[] rays = rig.GetComponentsInChildren<NetVREyeRaycaster>(true);
		ReticleChanger reticle = Play.Find<ReticleChanger>();
		NetButton button = GameObject.Find("Character2").GetComponent<NetButton>();
		Play.Input("look Character2");
		Assert.True(button.HoverRenderer.enabled && !button.IdleRenderer.enabled);
		Assert.Same(reticle.ReticleOn, reticle.GetComponent<Image>().sprite);
		Play.Input("look Floor");
		Assert.True(!button.HoverRenderer.enabled && button.IdleRenderer.enabled);
		Assert.Same(reticle.ReticleOff, reticle.GetComponent<Image>().sprite);
		Play.Input("look Character2", "click");
		Assert.Equal("click", Dialogs.GetComponent<AudioSource>().played.Last().name);
		Assert.Equal(1, me.RoomPlayer.ModelIndex);

		Assert.True(rays[0].enabled && !rays[1].enabled);
		Play.Input("controller on");
		Assert.True(!rays[0].enabled && rays[1].enabled);
		Assert.Equal("ControllerBowAnchor", rig.BowFollowTransform.name);
		Near(rig.BowFollowTransform.position, me.Bow.transform.position);
		Assert.Equal(me.Bow.SizeWithController, me.Bow.transform.localScale.x);
		Play.Input("controller off");
		Assert.True(rays[0].enabled && !rays[1].enabled);
		Assert.Equal(me.Bow.SizeWithoutController, me.Bow.transform.localScale.x);
	}

	[Fact]
	public void Job34_DesktopHelpers()
	{
		Connect();
		Text fps = Play.Find<TextFPSCounter>().text;
		Play.Input("wait 0.6");
		Assert.Equal("60.00 FPS", fps.text);
		Assert.True(fps.color == Color.green);
		Play.Input("key F", "wait 0.6");
		Assert.Equal("", fps.text);
		Play.Input("key F");
		Engine.FrameTime = 1f / 20;
		// Frame time is restored in finally so a failing wait cannot leave later tests running at
		// 20 fps.
		try { Play.Input("wait 1.5"); }
		finally { Engine.FrameTime = 1f / 60; }
		Assert.True(fps.color == Color.red);

		Play.Input("key Tab");
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Play.Input("axis Horizontal 1", "wait 1");
		// Horizontal axis 1 held for 1 s turns the camera about 5 degrees.
		Assert.InRange(Camera.main.transform.eulerAngles.y, 4.5f, 5.5f);
		Play.Input("key Tab");
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
	}

	[Fact]
	public void Room_StartButtonOnlyWhenEveryOtherPlayerIsReady()
	{
		Connect();
		Assert.False(NetGameManager.Instance.CanStartGame());
		NetPlayer bob = Join("Bob", 1);
		Rpc(bob, bob, "OnPlayerReady", true);
		Assert.True(bob.RoomPlayer.ReadyObject.activeSelf);
		// Bob is ready, but the local player has not chosen a character, so Start stays hidden.
		Assert.False(Shown("StartButton"));
		Play.Input("look Character1", "click");
		Assert.True(Shown("StartButton") && !Shown("Waiting"));
		// A newly joined player who is not ready hides Start again.
		NetPlayer carl = Join("Carl", 2);
		Assert.True(Shown("Waiting") && !Shown("StartButton"));
		Rpc(carl, carl, "OnPlayerReady", true);
		Assert.True(Shown("StartButton"));
		Rpc(bob, bob, "OnPlayerReady", false);
		Assert.False(bob.RoomPlayer.ReadyObject.activeSelf);
		Assert.True(Shown("Waiting") && !Shown("StartButton"));
	}

	[Fact]
	public void Round_ScoresOrderedWhenNoOneSurvives()
	{
		var (me, bob) = StartRound();
		NetGameManager.Instance.Score_Damage(me, 25);
		NetGameManager.Instance.Score_Damage(bob, 50);
		Rpc(bob, bob, "OnGetHit", 100);
		Rpc(bob, me, "OnGetHit", 100);
		// A hit after death keeps hp at 0 rather than going negative.
		Rpc(bob, me, "OnGetHit", 10);
		Assert.Equal(0, me.Hp);
		Play.Input("wait 1.1");
		var result = Dialogs.GetComponentInChildren<ResultCanvas>();
		Assert.Equal(new[] { "Bob", "Player 1" }, result.Names.Take(2).Select(t => t.text));
		// Scores are damage × 10 (25 → 250, 50 → 500). With no survivor, rows are ordered by
		// score.
		Assert.Equal(new[] { "500", "250" }, result.Scores.Take(2).Select(t => t.text));
	}

	[Fact]
	public void Round_PauseLetsTheArrowGo_LostConnectionShowsDisconnected()
	{
		// Pressing back while drawing pauses the game and lets the arrow fly at more than 10 m/s.
		NetPlayer me = Connect("look Character1", "click", "down", "wait 0.5", "back");
		Assert.True(Shown("PauseMenu") && !me.Bow.IsVisible);
		Assert.Contains(Object.FindObjectsOfType<NetArrow>(), a => a.GetComponent<Rigidbody>().velocity.magnitude > 10);
		Play.Input("up", "back");
		Assert.True(!Shown("PauseMenu") && me.Bow.IsVisible);

		Play.Input("back");
		PhotonServer.DropConnection();
		Assert.True(Shown("Disconnected") && Shown("PauseMenu") && !Shown("Waiting"));
		Assert.False(me.Bow.IsVisible);
		Play.Input("look DisconnectedMenuButton", "click", "wait 0.1");
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void Matchmaking_UnreachableServerRetries()
	{
		Play.Start("NetScene");
		// The server is made unreachable after Start but before the first connect, so that attempt
		// fails with ExceptionOnConnect. The client stays on Connecting and succeeds once the
		// server is reachable again.
		PhotonServer.Reachable = false;
		Play.Input("wait 0.2");
		Assert.True(Play.Logged("Cause: ExceptionOnConnect"));
		Assert.True(Shown("Connecting") && !Shown("Disconnected"));
		PhotonServer.Reachable = true;
		Play.Input("wait 0.2");
		Assert.True(PhotonNetwork.inRoom && Shown("CharacterSelect"));
	}

	[Fact]
	public void Pooling_UnknownObjectsAreDestroyedOrRefused()
	{
		NetPlayer me = Connect();
		PunPooling pool = Play.Find<PunPooling>();
		var stranger = new GameObject("Stranger");
		// An object the pool never made is destroyed. A pooled object returned a second time is
		// destroyed too.
		pool.ReturnToPool(stranger);
		pool.ReturnToPool(me.gameObject);
		Assert.True(me.transform.parent == pool.transform);
		pool.ReturnToPool(me.gameObject);
		// Destroy takes effect at the end of the frame. After that step, Unity's == null reports
		// the destroyed objects.
		Engine.Step();
		Assert.True(stranger == null && me == null);
		Assert.Throws<System.Exception>(() => pool.GetFromPool(GameObject.Find("Floor"), Vector3.zero, Quaternion.identity));
		Assert.Null(PhotonNetwork.Instantiate("NetPrefabs/None", Vector3.zero, Quaternion.identity, 0));
		Assert.True(Play.Logged("no prefab NetPrefabs/None"));
	}
}
