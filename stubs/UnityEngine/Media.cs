// Stand-in for Unity's sound, rendering, UI and web built-ins: AudioSource/AudioClip, Renderer and
// its kinds, ParticleSystem, Material, Sprite, TextMesh, Camera, Canvas, UnityEngine.UI (Graphic,
// Image, Text), UnityEngine.Events (UnityEvent, UnityAction), UnityEngine.VR.InputTracking and WWW.
// There is no sound and no drawing here: they hold the state the game sets (an AudioSource keeps the
// clips it played, for tests). WWW makes a real HTTP GET. Only the members the game, the other
// stand-ins and the host use.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	// ---------------------------------------------------------------- sound

	// An asset: a name and a length in seconds.
	public class AudioClip : Object
	{
		float m_Length;

		// Host API: a clip of `length` seconds.
		public AudioClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		public float length => m_Length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;

		// For tests: every clip started by Play or PlayOneShot, in order.
		public readonly List<AudioClip> played = new List<AudioClip>();

		bool m_Playing;
		float m_Time;
		bool m_Awake;

		// Real-time seconds, like sound: a paused game (time scale 0) does not stop it.
		public bool isPlaying => m_Playing && enabled && gameObject.activeInHierarchy;

		// Starts clip from its beginning (nothing without a clip or while disabled).
		public void Play()
		{
			if (clip == null || !enabled || !gameObject.activeInHierarchy)
				return;
			m_Playing = true;
			m_Time = 0f;
			played.Add(clip);
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		// Plays clip over what plays (scaled by volumeScale); it does not change isPlaying.
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
				played.Add(clip);
		}

		public void Stop()
		{
			m_Playing = false;
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (!m_Awake)
			{
				m_Awake = true;
				if (playOnAwake && !m_Playing)
					Play();
			}
			if (!m_Playing || loop)
				return;
			m_Time += Time.unscaledDeltaTime;
			if (clip == null || m_Time >= clip.length)
				m_Playing = false;
		}
	}

	// ---------------------------------------------------------------- rendering

	public class Material : Object
	{
	}

	public class Sprite : Object
	{
	}

	// Not a Behaviour in Unity, but it has its own enabled flag.
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set => m_Enabled = value;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		// Host API (Unity: main.playOnAwake): the system plays from the moment its object is active.
		public bool playOnAwake = true;

		// 0: not played yet, 1: playing.
		int m_State;

		public bool isPlaying => m_State == 1 || (m_State == 0 && playOnAwake && gameObject.activeInHierarchy);

		public void Play()
		{
			m_State = 1;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		// The first enabled Camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
					if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.CompareTag("MainCamera"))
						return camera;
				return null;
			}
		}
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;

		// Nothing is drawn, so there is nothing to bring up to date.
		public static void ForceUpdateCanvases()
		{
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		float m_FillAmount = 1f;

		// Kept in 0..1.
		public float fillAmount
		{
			get => m_FillAmount;
			set => m_FillAmount = Mathf.Clamp01(value);
		}
	}

	public class Text : Graphic
	{
		public string text = "";
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		// The listeners, in the order added (a copy made by Instantiate shares the event with them).
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in m_Listeners.ToArray())
				call();
		}
	}
}

namespace UnityEngine.VR
{
	public static class InputTracking
	{
		// For tests: how many times Recenter was called.
		public static int recenterCount { get; private set; }

		// There is no headset: recentering only counts and says so.
		public static void Recenter()
		{
			recenterCount++;
			Debug.Log("InputTracking.Recenter");
		}
	}
}

// The game names these two namespaces in `using` directives and uses nothing from them. A namespace
// exists for the compiler only if it holds a type, so each holds one empty placeholder.
namespace UnityEngine.Networking
{
	public static class NetworkingPlaceholder { }
}

namespace UnityEngine.SocialPlatforms
{
	public static class SocialPlatformsPlaceholder { }
}

namespace UnityEngine
{
	// ---------------------------------------------------------------- web

	// An HTTP GET started by the constructor; `yield return www` waits until it is done.
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly object m_Lock = new object();
		bool m_Done;
		string m_Text = "";
		string m_Error;

		public WWW(string url)
		{
			Task.Run(() => Fetch(url));
		}

		async Task Fetch(string url)
		{
			string text = "", error = null;
			try
			{
				using (HttpResponseMessage response = await s_Client.GetAsync(url))
				{
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			lock (m_Lock)
			{
				m_Text = text;
				m_Error = error;
				m_Done = true;
			}
		}

		bool isDone { get { lock (m_Lock) return m_Done; } }

		// The body ("" until done).
		public string text { get { lock (m_Lock) return m_Text; } }

		// null on success; the failure or the HTTP status otherwise.
		public string error { get { lock (m_Lock) return m_Error; } }

		public override bool keepWaiting => !isDone;
	}
}
