// The host's side of the start: registers the scenes, starts the engine stand-in and turns device
// events (one a line) into input for the device stand-ins. The tests use it the same way.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host
{
	/// <summary>Forgets everything the stand-ins hold, registers the scenes and loads the first one.</summary>
	public static void Start(string scene)
	{
		Engine.Reset();
		OVRInput.Reset();
		OVRGearVrController.connected = false;
		PhotonServer.Reset();
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CCU_SERVER")))
			Environment.SetEnvironmentVariable("CCU_SERVER", "127.0.0.1:5055");
		Scenes.Register();
		Engine.Start(scene, typeof(ScoreManager).Assembly);
	}

	/// <summary>
	/// One device event: wait &lt;seconds&gt;, look &lt;object name&gt;, down, up, click, back,
	/// key &lt;KeyCode&gt;, controller on|off, dpad left|right, touch &lt;x&gt;, pause on|off,
	/// axis &lt;name&gt; &lt;value&gt;.
	/// </summary>
	public static void Apply(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "look": Look(arg); break;
			case "down": Fire(true); break;
			case "up": Fire(false); break;
			case "click": Fire(true); Fire(false); break;
			case "back": Press(() => Engine.SetKey(KeyCode.Escape, true), () => Engine.SetKey(KeyCode.Escape, false)); break;
			case "key":
				var key = Enum.Parse<KeyCode>(arg, true);
				Press(() => Engine.SetKey(key, true), () => Engine.SetKey(key, false));
				break;
			case "controller": OVRGearVrController.connected = arg == "on"; Engine.Step(); break;
			case "dpad":
				var button = arg == "left" ? OVRInput.Button.DpadLeft : OVRInput.Button.DpadRight;
				Press(() => OVRInput.SetButton(button, true), () => OVRInput.SetButton(button, false));
				break;
			case "touch":
				OVRInput.SetAxis2D(OVRInput.Axis2D.PrimaryTouchpad, new Vector2(float.Parse(arg, CultureInfo.InvariantCulture), 0));
				Press(() => OVRInput.SetButton(OVRInput.Button.PrimaryTouchpad, true), () => OVRInput.SetButton(OVRInput.Button.PrimaryTouchpad, false));
				OVRInput.SetAxis2D(OVRInput.Axis2D.PrimaryTouchpad, Vector2.zero);
				break;
			case "pause": Engine.SetPaused(arg == "on"); Engine.Step(); break;
			case "axis":
				string[] axis = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Engine.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
				Engine.Step();
				break;
			default: Console.Error.WriteLine("unknown event: " + line); break;
		}
	}

	/// <summary>What a player would see: the scene, the view's direction (Euler angles) and the texts shown in it.</summary>
	public static string Screen()
	{
		string view = Camera.main != null ? "view " + Camera.main.transform.eulerAngles + " | " : "";
		var shown = UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => t.text != "").Select(t => t.name + ": " + t.text.Replace("\n", " "))
			.Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.enabled && t.text != "").Select(t => t.name + ": " + t.text.Replace("\n", " ")));
		return "[" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "] " + view + string.Join(" | ", shown);
	}

	/// <summary>Turns the head (the main camera) toward the named object's collider, or its position.</summary>
	public static void Look(string name)
	{
		GameObject target = GameObject.Find(name);
		Camera cam = Camera.main;
		if (target == null || cam == null)
		{
			Console.Error.WriteLine("nothing to look at: " + name);
			return;
		}
		Collider col = target.GetComponent<Collider>();
		cam.transform.LookAt(col != null ? col.bounds.center : target.transform.position);
		Engine.Step();
	}

	static void Fire(bool pressed)
	{
		Engine.SetMouseButton(0, pressed);
		OVRInput.SetButton(OVRInput.Button.PrimaryIndexTrigger, pressed);
		Engine.Step();
	}

	static void Press(Action down, Action up)
	{
		down();
		Engine.Step();
		up();
		Engine.Step();
	}
}
