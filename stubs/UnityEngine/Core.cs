// Stand-in for the Unity engine's core (objects, components, life cycle, transforms, time,
// coroutines, scenes, resources, input and the frame loop). Unity is not rebuilt: this is a plain
// host that runs the game's scripts the way Unity documents it, with no rendering. The static class
// Engine is the host's side (the start and the tests): scenes, assets, device input and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		readonly int m_Id = ++s_NextId;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get => m_Name; set => m_Name = value; }
		public int GetInstanceID() => m_Id;
		public override string ToString() => name + " (" + GetType().Name + ")";

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
		public override int GetHashCode() => m_Id;

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, default, default);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj) Engine.s_Destroys.Add((obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj)
		{
			if (obj) Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// DontDestroyOnLoad here moves the whole hierarchy by its root, even when the target
			// is a child object or a child's component; Unity applies it only to root GameObjects
			// and leaves a child where it is, with a warning.
			if (go) go.transform.root.gameObject.m_Scene = Engine.s_DontDestroyScene;
			Engine.s_Version++;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.FindAll(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => Engine.FindAll(type).ToArray();
	}

	public struct Scene
	{
		internal SceneData data;
		public string name => data?.name;
		public bool isLoaded => data != null && data.loaded;
	}

	internal class SceneData
	{
		public string name;
		public bool loaded = true;
	}

	public class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal SceneData m_Scene;
		bool m_ActiveSelf = true;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = Engine.s_ActiveScene;
			transform = new Transform();
			transform.m_GameObject = this;
			m_Components.Add(transform);
			Engine.s_Objects.Add(this);
			Engine.s_Version++;
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Scene scene => new Scene { data = transform.root.gameObject.m_Scene };
		internal bool IsLive => !m_Destroyed && transform.root.gameObject.m_Scene != null;
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			Engine.s_Version++;
			if (was != activeInHierarchy && IsLive) Engine.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			if (type.Assembly != typeof(Object).Assembly) Cloner.Defaults(c);
			m_Components.Add(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
		public T[] GetComponents<T>() => m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			void Walk(GameObject go)
			{
				if (!includeInactive && !go.activeInHierarchy) return;
				list.AddRange(go.GetComponents<T>());
				foreach (Transform child in go.transform) Walk(child.gameObject);
			}
			Walk(this);
			return list.ToArray();
		}
		/// <summary>
		/// No check of activity on the way up, so a component on an inactive parent is returned
		/// here; Unity's default GetComponentInParent skips inactive GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && (object)c is Object o && o) return c;
			}
			return default;
		}

		/// <summary>
		/// If no component has the method, nothing happens here; Unity's default
		/// SendMessageOptions.RequireReceiver logs an error in that case.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) Engine.Call(mb, methodName, value);
		}

		/// <summary>
		/// The whole name is compared as it stands, so a name containing '/' is not walked as a
		/// hierarchy path as Unity's GameObject.Find does.
		/// </summary>
		public static GameObject Find(string name) => Engine.ActiveObjects().FirstOrDefault(g => g.name == name && !g.m_Destroyed);
		/// <summary>
		/// A tag that is not defined gives null here, unlike Unity, which throws a UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.ActiveObjects().FirstOrDefault(g => g.tag == tag && !g.m_Destroyed);
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;
		public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null) => m_GameObject.SendMessage(methodName, value);
		public bool CompareTag(string t) => m_GameObject.tag == t;

		/// <summary>Per-frame work of a built-in component, after Update and before LateUpdate.</summary>
		internal virtual void EngineUpdate(float deltaTime) { }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (value == m_Enabled) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && m_GameObject.IsLive && m_GameObject.activeInHierarchy && mb.m_Awoken)
					Engine.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { m_Owner = this };
			c.m_Stack.Push(routine);
			m_Coroutines.Add(c);
			Engine.s_Coroutines.Add(c);
			Engine.Resume(c);
			return c;
		}
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.m_Done = true;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines) c.m_Done = true;
			m_Coroutines.Clear();
		}
		public void Invoke(string methodName, float time) => Engine.s_Invokes.Add((this, methodName, Time.time + time));
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, d = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public Transform root => m_Parent == null ? this : m_Parent.root;
		public int childCount => m_Children.Count;
		public Transform GetChild(int index) => m_Children[index];
		public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
		public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			m_Parent?.m_Children.Remove(this);
			m_Parent = p;
			p?.m_Children.Add(this);
			Engine.s_Version++;
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
			}
			if (wasActive != gameObject.activeInHierarchy && gameObject.IsLive) Engine.ActivationChanged(gameObject, !wasActive);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.m_Children.FirstOrDefault(c => c.gameObject.name == part && !c.m_Destroyed);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);

		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.Self ? rotation * translation : translation;
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
	}

	public enum Space { World, Self }

	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal Func<bool> m_Wait;
		internal int m_Frame;
		internal bool m_Done;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// These clocks advance only in Engine.Step, by the fixed Engine.FrameTime per frame, where
		/// Unity measures the real length of each frame.
		/// </summary>
		public static float time { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Application
	{
		/// <summary>
		/// Fixed values: this host always reports a running player outside the editor.
		/// </summary>
		public static bool isEditor => false;
		public static bool isPlaying => true;
		/// <summary>
		/// Quit only logs and sets the flag that stops Engine.Run; the process keeps running,
		/// whereas Unity closes the player.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Print(message?.ToString() ?? "Null");
		/// <summary>
		/// Unity does not prefix messages with their level; the prefix here marks warnings and
		/// errors in the plain-text Engine.Log.
		/// </summary>
		public static void LogWarning(object message) => Engine.Print("Warning: " + message);
		public static void LogError(object message) => Engine.Print("Error: " + message);
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
	}

	public static class Resources
	{
		/// <summary>
		/// Load looks only in the assets given to Engine.RegisterResource, not in Resources
		/// folders, and gives null for any other path.
		/// </summary>
		public static Object Load(string path) => Engine.s_Resources.TryGetValue(path, out Object o) ? o : null;
		public static T Load<T>(string path) where T : Object
		{
			Object o = Load(path);
			if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
			return o as T;
		}
	}

	/// <summary>Kept in a file beside the program, like a desktop player keeps them.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		public static string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.prefs");

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) s_Values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				return s_Values;
			}
		}
		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}
		/// <summary>
		/// The whole file is rewritten on every SetInt and DeleteAll, where Unity writes
		/// PlayerPrefs to disk on Save or when the application quits.
		/// </summary>
		static void Save() => File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value));
		public static void SetInt(string key, int value) => Set(key, value.ToString());
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}

	public static class SystemInfo
	{
		static string s_Id;
		/// <summary>Stable per machine: a hash of the machine id (or host name).</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id == null)
				{
					string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
					s_Id = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
				}
				return s_Id;
			}
		}
	}

	/// <summary>
	/// Values here run from 0 in declaration order, unlike Unity's KeyCode numbers (Backspace is 8
	/// and A is 97 there), so casting a key to int gives other results.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftShift, LeftControl, Mouse0, Mouse1
	}

	public enum CursorLockMode { None, Locked, Confined }

	/// <summary>
	/// Both values are only stored and have no effect on any pointer, unlike Unity, which locks or
	/// hides the system cursor.
	/// </summary>
	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}

	/// <summary>Device input that the host gives; Down and Up are true in the one frame of the change.</summary>
	public static class Input
	{
		internal static readonly Dictionary<object, (bool pressed, int frame)> s_Buttons = new Dictionary<object, (bool, int)>();
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		internal static void Set(object button, bool pressed)
		{
			if (Get(button) != pressed) s_Buttons[button] = (pressed, Time.frameCount + 1);
		}
		static bool Get(object button) => s_Buttons.TryGetValue(button, out var s) && s.pressed;
		static bool Changed(object button, bool to) => s_Buttons.TryGetValue(button, out var s) && s.pressed == to && s.frame == Time.frameCount;

		public static bool GetMouseButtonDown(int button) => Changed(button, true);
		public static bool GetMouseButtonUp(int button) => Changed(button, false);
		public static bool GetKeyDown(KeyCode key) => Changed(key, true);
		public static bool GetKeyUp(KeyCode key) => Changed(key, false);
		/// <summary>
		/// Gives the value the host last set through Engine.SetAxis, with no smoothing, and 0 for
		/// any name never set; Unity throws an ArgumentException for an axis that is not defined in
		/// the input settings.
		/// </summary>
		public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethod : Attribute
	{
		public RuntimeInitializeLoadType loadType { get; }
		public RuntimeInitializeOnLoadMethod() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
		public RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
	}

	namespace SceneManagement
	{
		public static class SceneManager
		{
			public static Scene GetActiveScene() => new Scene { data = Engine.s_ActiveScene };
			/// <summary>
			/// The load happens at the end of the current Engine.Step, and a name that was never
			/// registered with Engine.RegisterScene throws an ArgumentException out of Step, where
			/// Unity only logs an error for a scene that is not in the build.
			/// </summary>
			public static void LoadScene(string sceneName) => Engine.s_PendingScene = (sceneName, new AsyncOperation());
			public static AsyncOperation LoadSceneAsync(string sceneName)
			{
				// The returned operation offers only isDone and completes at once with the same
				// end-of-frame load; there is no progress or allowSceneActivation as in Unity.
				LoadScene(sceneName);
				return Engine.s_PendingScene.op;
			}
		}
	}

	/// <summary>The host's side: the start and the tests build scenes, give input and run frames here.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour target, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
		internal static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
		internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static SceneData s_ActiveScene, s_DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
		internal static (string name, AsyncOperation op) s_PendingScene;
		static int s_Suspend;
		internal static int s_Version;
		static int s_CacheVersion = -1;
		static GameObject[] s_Active;
		static readonly Dictionary<Type, Object[]> s_ByType = new Dictionary<Type, Object[]>();
		static readonly List<Component> s_Pending = new List<Component>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		public static readonly Dictionary<string, int> Layers = new Dictionary<string, int> { ["Default"] = 0, ["Ignore Raycast"] = 2, ["UI"] = 5 };
		/// <summary>Seconds of one frame.</summary>
		public static float FrameTime = 1f / 60f;
		public static bool QuitRequested { get; internal set; }
		/// <summary>Everything Debug printed (and the exceptions the scripts threw), in order.</summary>
		public static readonly List<string> Log = new List<string>();
		public static bool Echo = true;
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static void Print(string line)
		{
			Log.Add(line);
			if (Echo) Console.WriteLine(line);
		}

		/// <summary>Forgets every object, scene, asset, input and clock (for the next test).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) go.m_Destroyed = true;
			foreach (GameObject go in s_Objects) foreach (Component c in go.m_Components) c.m_Destroyed = true;
			s_Objects.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear(); s_Resources.Clear(); s_Scenes.Clear();
			s_Pending.Clear(); Log.Clear(); Exceptions.Clear();
			Input.s_Buttons.Clear(); Input.s_Axes.Clear();
			s_ActiveScene = null;
			s_DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
			s_PendingScene = default;
			s_Suspend = 0;
			s_Version++;
			QuitRequested = false;
			s_Clock.Restart();
			Time.time = Time.unscaledTime = Time.timeSinceLevelLoad = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Cursor.lockState = CursorLockMode.None;
		}

		public static void RegisterScene(string name, Action build) => s_Scenes[name] = build;
		public static void RegisterResource(string path, Object asset) => s_Resources[path] = asset;

		/// <summary>A GameObject outside any scene, to instantiate from: it gets no messages.</summary>
		public static GameObject MakePrefab(string name)
		{
			var go = new GameObject(name);
			go.m_Scene = null;
			s_Version++;
			return go;
		}

		/// <summary>Runs the [RuntimeInitializeOnLoadMethod] hooks of the given assemblies and loads the scene.</summary>
		public static void Start(string scene, params Assembly[] scripts)
		{
			MethodInfo[] hooks = scripts.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethod>() != null).ToArray();
			void RunHooks(RuntimeInitializeLoadType type)
			{
				foreach (MethodInfo m in hooks.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethod>().loadType == type)) m.Invoke(null, null);
			}
			s_ActiveScene = new SceneData { name = "" };
			RunHooks(RuntimeInitializeLoadType.BeforeSceneLoad);
			LoadNow(scene);
			RunHooks(RuntimeInitializeLoadType.AfterSceneLoad);
		}

		/// <summary>Builds scene content (or anything else) with messages held back until it is all wired.</summary>
		public static void Build(Action build)
		{
			s_Suspend++;
			try { build(); }
			finally { s_Suspend--; }
			Flush();
		}

		public static void SetMouseButton(int button, bool pressed) => Input.Set(button, pressed);
		public static void SetKey(KeyCode key, bool pressed) => Input.Set(key, pressed);
		public static void SetAxis(string name, float value) => Input.s_Axes[name] = value;
		/// <summary>The application paused (headset off, app in the background) or resumed: every running script gets OnApplicationPause.</summary>
		public static void SetPaused(bool paused)
		{
			foreach (MonoBehaviour mb in Running()) Call(mb, "OnApplicationPause", paused);
		}

		/// <summary>When set, each frame waits until its unscaled time has passed on the clock (the start; tests leave it off).</summary>
		public static bool RealTime;
		static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

		/// <summary>Runs frames for the given seconds of unscaled time, or until the game quits.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f && !QuitRequested; t += FrameTime) Step();
		}

		/// <summary>One frame: physics, Start, Update, invokes and coroutines, built-in components, LateUpdate, destroys and scene loads.</summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.unscaledTime += FrameTime;
			if (RealTime) System.Threading.Thread.Sleep(Math.Max(0, (int)(Time.unscaledTime * 1000 - s_Clock.ElapsedMilliseconds)));
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;

			Physics.Step(Time.deltaTime);
			foreach (MonoBehaviour mb in Running())
				if (!mb.m_Started && mb.m_Awoken)
				{
					mb.m_Started = true;
					Call(mb, "Start");
				}
			foreach (MonoBehaviour mb in Running()) if (mb.m_Started && Running(mb)) Call(mb, "Update");
			foreach (var inv in s_Invokes.Where(i => i.time <= Time.time).ToArray())
			{
				s_Invokes.Remove(inv);
				if (inv.target) Call(inv.target, inv.method);
			}
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && c.m_Frame < Time.frameCount && (c.m_Wait == null || c.m_Wait())) Resume(c);
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (GameObject go in ActiveObjects())
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && !(c is Behaviour b && !b.enabled))
						Guard(() => c.EngineUpdate(Time.deltaTime));
			foreach (MonoBehaviour mb in Running()) if (mb.m_Started && Running(mb)) Call(mb, "LateUpdate");

			foreach (var d in s_Destroys.Where(d => d.time <= Time.time).ToArray())
			{
				s_Destroys.Remove(d);
				if (d.obj) DestroyNow(d.obj);
			}
			if (s_PendingScene.name != null)
			{
				var pending = s_PendingScene;
				s_PendingScene = default;
				LoadNow(pending.name);
				pending.op.isDone = true;
			}
		}

		static void LoadNow(string name)
		{
			if (!s_Scenes.TryGetValue(name, out Action build)) throw new ArgumentException("No scene named " + name);
			foreach (GameObject go in s_Objects.Where(g => g.IsLive && g.transform.parent == null && g.m_Scene != s_DontDestroyScene).ToArray())
				DestroyNow(go);
			if (s_ActiveScene != null) s_ActiveScene.loaded = false;
			s_ActiveScene = new SceneData { name = name };
			s_Version++;
			Time.timeSinceLevelLoad = 0f;
			Build(build);
		}

		/// <summary>The live, active objects, worked out again only after the hierarchy changed.</summary>
		internal static GameObject[] ActiveObjects()
		{
			if (s_CacheVersion != s_Version)
			{
				s_CacheVersion = s_Version;
				s_ByType.Clear();
				s_Active = s_Objects.Where(g => g.IsLive && g.activeInHierarchy).ToArray();
			}
			return s_Active;
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			GameObject[] active = ActiveObjects();
			if (!s_ByType.TryGetValue(type, out Object[] found))
				s_ByType[type] = found = active.SelectMany(g => g.m_Components.Cast<Object>().Prepend(g)).Where(type.IsInstanceOfType).ToArray();
			return found.Where(o => !o.m_Destroyed);
		}

		static MonoBehaviour[] Running() => ActiveObjects().SelectMany(g => g.m_Components.OfType<MonoBehaviour>())
			.Where(mb => mb.enabled && !mb.m_Destroyed).ToArray();
		static bool Running(MonoBehaviour mb) => !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

		internal static void Added(Component c)
		{
			s_Version++;
			s_Pending.Add(c);
			if (s_Suspend == 0) Flush();
		}

		static void Flush()
		{
			if (s_Suspend > 0) return;
			while (s_Pending.Count > 0)
			{
				Component[] batch = s_Pending.ToArray();
				s_Pending.Clear();
				foreach (MonoBehaviour mb in batch.OfType<MonoBehaviour>())
					if (!mb.m_Destroyed && mb.gameObject.IsLive && mb.gameObject.activeInHierarchy && !mb.m_Awoken) Awaken(mb);
			}
		}

		static void Awaken(MonoBehaviour mb)
		{
			mb.m_Awoken = true;
			Call(mb, "Awake");
			if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (s_Suspend > 0)
			{
				if (nowActive) s_Pending.AddRange(go.GetComponentsInChildren<MonoBehaviour>());
				return;
			}
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (mb.m_Destroyed) continue;
				if (nowActive && mb.gameObject.activeInHierarchy)
				{
					if (!mb.m_Awoken) Awaken(mb);
					else if (mb.enabled) Call(mb, "OnEnable");
				}
				else if (!nowActive && mb.m_Awoken)
				{
					if (mb.enabled) Call(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			s_Version++;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, go.activeInHierarchy);
				go.transform.m_Parent?.m_Children.Remove(go.transform);
				go.m_Destroyed = true;
				s_Objects.Remove(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb && mb.m_Awoken && mb.gameObject.IsLive)
			{
				if (active && mb.enabled) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
			}
			c.m_Destroyed = true;
		}

		static MethodInfo Method(Type type, string name)
		{
			if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).LastOrDefault();
			return s_Methods[(type, name)] = m;
		}

		/// <summary>Calls a message by name (any access); an IEnumerator result runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m == null) return;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			Guard(() =>
			{
				if (m.Invoke(mb, args) is IEnumerator routine) mb.StartCoroutine(routine);
			});
		}

		internal static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Exceptions.Add(e);
				Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
		}

		internal static void Resume(Coroutine c)
		{
			c.m_Wait = null;
			while (!c.m_Done && c.m_Owner)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more = false;
				Guard(() => more = top.MoveNext());
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) c.m_Done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.m_Stack.Push(nested); continue; }
				float start = Time.time;
				c.m_Frame = Time.frameCount;
				c.m_Wait = y switch
				{
					WaitForSeconds w => () => Time.time - start >= w.m_Seconds - 1e-5f,
					Coroutine other => () => other.m_Done,
					AsyncOperation op => () => op.isDone,
					CustomYieldInstruction cy => () => !cy.keepWaiting,
					_ => null,
				};
				return;
			}
			c.m_Done = true;
		}
	}

	/// <summary>Instantiate: copies a hierarchy with its components' serialized fields.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>();
			GameObject copy = null;
			Engine.Build(() =>
			{
				SceneData scene = parent != null ? parent.root.gameObject.m_Scene : Engine.s_ActiveScene;
				copy = CopyTree(source, map);
				copy.name = source.name + "(Clone)";
				copy.m_Scene = scene;
				Engine.s_Version++;
				if (parent != null) copy.transform.SetParent(parent, false);
				if (placed)
				{
					copy.transform.position = position;
					copy.transform.rotation = rotation;
				}
				foreach (var pair in map.ToArray())
					if (pair.Key is Component from) CopyFields(from, pair.Value, map, from.GetType().Assembly == typeof(Object).Assembly);
			});
			return original is Component c ? (Object)map[c] : copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.m_Scene = null;
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				go.m_Components.Add(n);
				map[c] = n;
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
				Engine.Added(n);
			}
			foreach (Transform child in source.transform)
				CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		/// <summary>The engine's serializer gives a new script empty strings, arrays and lists, never null.</summary>
		internal static void Defaults(Component c)
		{
			for (Type t = c.GetType(); t != null && !s_EngineBases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) || f.GetValue(c) != null) continue;
					if (f.FieldType == typeof(string)) f.SetValue(c, "");
					else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
		}

		static readonly HashSet<Type> s_EngineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
		{
			for (Type t = from.GetType(); t != null && !s_EngineBases.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A script's HashSet, Dictionary and the like are not serialized: the copy keeps its own initial value.
					bool serialized = all || (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& !(f.FieldType.IsGenericType && f.FieldType.Assembly == typeof(List<>).Assembly && f.FieldType.GetGenericTypeDefinition() != typeof(List<>)));
					if (serialized) f.SetValue(to, CopyValue(f.GetValue(from), map, all));
				}
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool all)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
				case string _: return v;
				case Delegate _: return v;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, all), i);
					return arr;
				case IList list when v.GetType().IsGenericType:
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (object item in list) copy.Add(CopyValue(item, map, all));
					return copy;
			}
			Type type = v.GetType();
			if (type.IsPrimitive || type.IsEnum) return v;
			bool engine = type.Assembly == typeof(Object).Assembly;
			if (type.IsValueType && engine) return v;
			if (!engine && !type.IsSerializable) return type.IsValueType ? v : null;
			if (engine && !all) return v;
			object n = type.IsValueType ? v : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(v, n, map, all || engine);
			return n;
		}
	}
}
