// The start: does the engine host's part. Loads the named scene, runs frames at a fixed step, each
// no sooner than its time on the clock, and takes device input from standard input, one event a
// line (see Host.Apply).
using System;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("usage: <scene: fade|intro|menu|stage1|stage2|NetScene> [seconds]");
			return 2;
		}
		float seconds = args.Length > 1 ? float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 0f;
		Engine.RealTime = true;
		Host.Start(args[0]);
		string line;
		while (!Engine.QuitRequested && (seconds <= 0 || Time.unscaledTime < seconds) && (line = Console.ReadLine()) != null)
			Host.Apply(line);
		if (seconds > 0) Engine.Run(seconds - Time.unscaledTime);
		Console.WriteLine(Host.Screen());
		return 0;
	}
}
