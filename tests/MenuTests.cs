using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu and intro scenes, the platform check, analytics, the player count and small behaviours.</summary>
public class MenuTests : IDisposable
{
	Process server;
	HttpListener fake;

	public void Dispose()
	{
		// These are statics, so they would otherwise carry from one test into the next.
		MenuManager.endlessMode = false;
		Engine.FrameTime = 1f / 60f;
		if (server != null && !server.HasExited) server.Kill();
		fake?.Close();
	}

	/// <summary>Runs long frames (the count is polled every 5 s) until done, for at most 20 s of real time.</summary>
	static bool Until(Func<bool> done)
	{
		// Frames of 0.1 s reach the 5 s poll in 50 steps.
		Engine.FrameTime = 0.1f;
		var watch = Stopwatch.StartNew();
		while (!done())
		{
			// Returning false lets the caller's Assert fail instead of hanging when the count
			// never arrives.
			if (watch.Elapsed.TotalSeconds > 20) return false;
			Engine.Step();
			// Gives the HTTP threads a chance to run between frames.
			Thread.Yield();
		}
		return true;
	}

	static string CountText() => Play.Find<CCUText>().GetComponent<TextMesh>().text;

	[Fact]
	public void Job19_MenuNavigation()
	{
		Play.Start("menu");
		var menu = Play.Find<MenuManager>();
		Play.Input("look Play", "click", "look Endless", "click", "wait 0.1");
		Assert.Equal("Endless Stages", menu.currentUI.name);
		Assert.Null(GameObject.Find("Mode"));
		Assert.True(MenuManager.endlessMode);

		Play.Input("back");
		Assert.Equal("Mode", menu.currentUI.name);
		Assert.Null(GameObject.Find("Endless Stages"));
		Assert.Empty(Engine.Exceptions);

		// Normal is chosen first and backed out of, so the stage must still be launched with the
		// endless flag from the second choice.
		Play.Input("look Normal", "click", "wait 0.1", "back", "look Endless", "click", "wait 0.1", "look Endless 1", "click", "wait 0.1");
		Assert.Equal(StageScene.Names[0], SceneManager.GetActiveScene().name);
		Assert.True(Play.Find<ScoreManager>().endlessMode);
		var launched = mixpanel.Mixpanel.Tracked.Last(e => e.Name == "StageLaunched").Properties;
		Assert.Equal(StageScene.Names[0], launched["StageSelected"].Data);
		Assert.Equal(true, launched["EndlessMode"].Data);
	}

	[Fact]
	public void MenuBack_StepsBackOneScreenAtATime_AndAsksToQuitOnTheFirstDialog()
	{
		Play.Start("menu");
		// Set beforehand so the test proves that choosing Normal clears the flag.
		MenuManager.endlessMode = true;
		var menu = Play.Find<MenuManager>();
		Play.Input("look Play", "click", "look Normal", "click", "wait 0.1");
		Assert.Equal("Stages", menu.currentUI.name);
		Assert.False(MenuManager.endlessMode);

		// The counter is static and other tests may already have raised it, so only the change is
		// checked.
		int asked = OVRManager.confirmQuitRequests;
		Play.Input("back");
		Assert.Equal("Mode", menu.currentUI.name);
		Play.Input("back");
		Assert.Equal("Main Dialog", menu.currentUI.name);
		Assert.Equal(asked, OVRManager.confirmQuitRequests);
		Play.Input("back");
		Assert.Equal(asked + 1, OVRManager.confirmQuitRequests);
		Assert.NotNull(GameObject.Find("Main Dialog"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job20_Intro()
	{
		Play.Start("intro");
		var splash = GameObject.Find("Splash").GetComponent<AudioSource>();
		// The splash sound starts between 2.9 s and 3.1 s, and the menu is loaded by 4.1 s.
		Engine.Run(2.9f);
		Assert.Empty(splash.played);
		Engine.Run(0.2f);
		Assert.True(splash.isPlaying);
		Engine.Run(1f);
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.Single(mixpanel.Mixpanel.Tracked, e => e.Name == "GameLaunched");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job21_EntitlementCheck()
	{
		Play.Start("fade");
		var first = Play.Find<PlatformInitialize>();
		var second = Scenes.Obj<PlatformInitialize>("Platform (reloaded)");
		Engine.Run(1);
		Assert.True(Engine.QuitRequested);
		Assert.True(Play.Logged("not passed"));
		Assert.Equal("fade", SceneManager.GetActiveScene().name);
		Assert.Equal("", first.m_myOculusID);
		// The == of UnityEngine.Object makes a destroyed object equal null. Assert.Null would
		// check only the reference.
		Assert.True(second == null);
		Assert.Single(Engine.Log, l => l.Contains("Core.Initialize"));
	}

	[Fact]
	public void Job22_Analytics()
	{
		Play.Start("intro");
		var first = AnalyticsManager.Instance;
		Engine.Run(4.5f);
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		// The same instance survives the scene change and no duplicate is left behind.
		Assert.Same(first, Play.Find<AnalyticsManager>());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AnalyticsManager>());

		Play.Input("look Duel", "click");
		var launched = mixpanel.Mixpanel.Tracked.Single(e => e.Name == "StageLaunched").Properties;
		Assert.Equal("multiplayerDuel", launched["StageSelected"].Data);
		Assert.Equal(false, launched["EndlessMode"].Data);
		Assert.Single(mixpanel.Mixpanel.Tracked, e => e.Name == "GameLaunched");
	}

	[Fact]
	public void Job23_PlayerCount()
	{
		server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "CcuServer.dll")}\" {Play.CcuPort}")
			{ RedirectStandardOutput = true, UseShellExecute = false });
		// The server's first output line is taken as the sign that it is listening.
		Assert.NotNull(server.StandardOutput.ReadLine());
		Play.Start("menu");
		Assert.True(Until(() => CountText() == MenuScenes.CountPrefix + "1"));

		// The private report address is read and given a different device id, so the server counts
		// a second player.
		string report = (string)typeof(NetStatistic).GetField("CCU_URL", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		using (var http = new HttpClient())
			http.GetStringAsync(report.Replace(SystemInfo.deviceUniqueIdentifier, "another-device")).Wait();
		Assert.True(Until(() => CountText() == MenuScenes.CountPrefix + "2"));

		server.Kill();
		server.WaitForExit();
		Assert.True(Until(() => CountText() == MenuScenes.CountPrefix + "Fetching..."));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PlayerCount_NonNumericKeepsTheLastCount_FailureOrZeroShowsFetching()
	{
		string answer = "3";
		var served = new ConcurrentDictionary<string, int>();
		fake = new HttpListener();
		fake.Prefixes.Add($"http://127.0.0.1:{Play.CcuPort}/");
		fake.Start();
		Task.Run(() =>
		{
			while (fake.IsListening)
			{
				HttpListenerContext context;
				// GetContext throws once Dispose closes the listener, which ends this loop.
				try { context = fake.GetContext(); } catch (Exception) { return; }
				string body = context.Request.Url.AbsolutePath.Contains("ConnectCount") ? answer : "OK";
				served.AddOrUpdate(body, 1, (_, n) => n + 1);
				// The "404" answer also gets a 404 status, so this case is a failed request and
				// not a non-numeric body.
				if (body == "404") context.Response.StatusCode = 404;
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		});
		Play.Start("menu");
		Assert.True(Until(() => CountText() == MenuScenes.CountPrefix + "3"));

		answer = "lots";
		// Waiting for two serves makes sure the game has read at least one "lots" answer before
		// the text is checked.
		Assert.True(Until(() => served.GetValueOrDefault("lots") >= 2));
		Assert.Equal(MenuScenes.CountPrefix + "3", CountText());

		answer = "404";
		Assert.True(Until(() => CountText() == MenuScenes.CountPrefix + "Fetching..."));
		Assert.Equal(-1, NetStatistic.Instance.CurrentCCU);

		answer = "0";
		Assert.True(Until(() => served.GetValueOrDefault("0") >= 2));
		Assert.Equal(0, NetStatistic.Instance.CurrentCCU);
		Assert.Equal(MenuScenes.CountPrefix + "Fetching...", CountText());
	}

	[Fact]
	public void Job35_SmallBehaviours()
	{
		Play.Start("intro");
		Engine.Run(1);
		Assert.Equal(1.1f, GameObject.Find("Logo").transform.localScale.x, 2);
		Assert.Equal(1f, GameObject.Find("Logo").transform.localScale.z);
		Assert.NotNull(GameObject.Find("Hint"));
		Engine.Run(1.1f);
		Assert.Null(GameObject.Find("Hint"));
		Assert.Empty(Engine.Exceptions);

		Play.Start("menu");
		Play.Input("wait 0.1");
		var canvas = Play.Find<VRStandardAssets.Utils.VRCameraUI>().GetComponent<Canvas>();
		Assert.True(canvas.enabled);
		Assert.Equal(short.MaxValue, canvas.sortingOrder);
		Transform title = GameObject.Find("Title").transform, player = GameObject.Find("Player").transform;
		Assert.True(Vector3.Angle(title.right, player.position - title.position) < 1);
		Transform count = GameObject.Find("Player Count").transform;
		Vector3 toCamera = Camera.main.transform.position - count.position;
		toCamera.y = 0;
		// The height is dropped so only the yaw toward the camera is compared.
		Assert.True(Vector3.Angle(count.forward, toCamera) < 1);

		Play.Input("look Play", "click");
		Transform frame = GameObject.Find("Mode").transform.Find("Frame");
		// Just after the click the frame is still half grown, and it reaches full size within 3 s.
		Assert.Equal(0.5f, frame.localScale.x, 1);
		Play.Input("wait 3");
		Assert.Equal(1f, frame.localScale.x);
		Assert.InRange(GameObject.Find("Guard").transform.eulerAngles.y, 89.5f, 90.5f);
		Assert.InRange(Quaternion.Angle(GameObject.Find("Head").transform.rotation, GameObject.Find("Head Dummy").transform.rotation), 4.5f, 5.5f);
		Play.Find<MovePlayerTo>().MoveTo(new Vector3(1, 2, 3));
		Assert.Equal(new Vector3(1, 2, 3), player.position);

		Rigidbody body = null;
		HealthBar bar = null;
		MusicManager music = null;
		Engine.Build(() =>
		{
			body = Scenes.Obj<Rigidbody>("Crate");
			body.useGravity = false;
			body.gameObject.AddComponent<ExplosionTest>();
			var fill = Scenes.Obj<Image>("Fill");
			bar = fill.gameObject.AddComponent<HealthBar>();
			// The field is private, so the image is set by reflection.
			typeof(HealthBar).GetField("filledImage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bar, fill);
			var audio = Scenes.Obj<AudioSource>("Music");
			audio.clip = Scenes.Clip("theme", 60);
			// With play on awake off, isPlaying reflects only PlayMusic and StopMusic.
			audio.playOnAwake = false;
			music = audio.gameObject.AddComponent<MusicManager>();
		});
		Engine.Run(0.1f);
		// Gravity is off, so the upward speed can come only from ExplosionTest.
		Assert.True(body.velocity.y > 0.3f);
		bar.SetHealth(30, 120);
		// 30 / 120 = 0.25.
		Assert.Equal(0.25f, bar.GetComponent<Image>().fillAmount);
		music.PlayMusic();
		Assert.True(music.GetComponent<AudioSource>().isPlaying);
		music.StopMusic();
		Assert.False(music.GetComponent<AudioSource>().isPlaying);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job35_ThunderCloudBob_AndRangeMarker()
	{
		Play.Start(StageScene.Names[0]);
		// Short frames keep the measured rise close to the time that was run.
		Engine.FrameTime = 0.05f;
		Transform cloud = Play.Find<ThunderCloud>().transform;
		float y = cloud.position.y;
		Engine.Run(1.5f);
		Assert.InRange(cloud.position.y - y, 1.4f, 1.6f);
		Engine.Run(2.5f);
		Assert.InRange(cloud.position.y - y, 1.9f, 2.1f);

		var modes = Play.Find<ModeManager>();
		Transform spot = GameObject.Find("TowerSpot1").transform;
		modes.activateRange(spot, 30);
		Assert.True(modes.ShowRange.activeSelf);
		Assert.Equal(spot.position + new Vector3(0, 0.3f, 0), modes.ShowRange.transform.position);
		// A range of 30 gives a scale of 3 on x and z.
		Assert.Equal(new Vector3(3, 0.1f, 3), modes.ShowRange.transform.localScale);
		// The marker stays up for about 7 s: it is still on at 6.9 s and off by 7.1 s.
		Engine.Run(6.9f);
		Assert.True(modes.ShowRange.activeSelf);
		Engine.Run(0.2f);
		Assert.False(modes.ShowRange.activeSelf);
	}
}
