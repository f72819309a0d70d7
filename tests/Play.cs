using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene as the program does, with a fixed seed, and gives device input.</summary>
public static class Play
{
	/// <summary>
	/// A free loopback port for the player-count server, set before any scene starts: NetStatistic
	/// reads its setting once per run.
	/// </summary>
	public static readonly int CcuPort;

	static Play()
	{
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		CcuPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		System.Environment.SetEnvironmentVariable("CCU_SERVER", "127.0.0.1:" + CcuPort);
	}

	public static void Start(string scene)
	{
		Engine.Echo = false;
		mixpanel.Mixpanel.Tracked.Clear();
		PlayerPrefs.DeleteAll();
		Random.InitState(1);
		Host.Start(scene);
	}

	/// <summary>Device events, as the start reads them from standard input.</summary>
	public static void Input(params string[] lines)
	{
		foreach (string line in lines) Host.Apply(line);
	}

	public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

	public static bool Logged(string text) => Engine.Log.Any(l => l.Contains(text));
}
