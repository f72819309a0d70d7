// Stand-in for Photon PUN (classic API): an in-process game server stand-in, not the real networking.
// This process is the local client; the other players in a room are simulated through PhotonServer
// (the host's and tests' API). Only the members the game's files call are here.
// View ids: a player's ids are ID * 1000 + 1..999; ids below 1000 belong to the scene (owner null,
// mine for the master client). An RPC runs here when its targets include the local client; what it
// would deliver to simulated players is recorded in PhotonServer.Sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum DisconnectCause { ExceptionOnConnect }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public interface IPunPrefabPool
{
	GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
	void Destroy(GameObject gameObject);
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

public class PhotonStream
{
	readonly List<object> data = new List<object>();
	readonly bool writing;
	int next;

	public PhotonStream(bool write, object[] incoming)
	{
		writing = write;
		if (incoming != null) data.AddRange(incoming);
	}

	public bool isWriting { get { return writing; } }
	public bool isReading { get { return !writing; } }
	public void SendNext(object value) { data.Add(value); }
	public object ReceiveNext() { return data[next++]; }
	public object[] ToArray() { return data.ToArray(); }
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool PublishUserId;
}

public class TypedLobby { }

public class PhotonPlayer
{
	internal Room room;

	internal PhotonPlayer(bool isLocal, string nickName)
	{
		IsLocal = isLocal;
		NickName = nickName;
		ID = -1;
	}

	public int ID { get; internal set; }
	public string NickName { get; set; }
	public bool IsLocal { get; private set; }
	public bool IsMasterClient { get { return room != null && room.master == this; } }

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'{2}", ID, NickName, IsMasterClient ? " (master)" : "");
	}
}

public class Room
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer master;
	internal int lastId;

	internal Room(string name, byte maxPlayers)
	{
		Name = name;
		MaxPlayers = maxPlayers;
		IsOpen = true;
	}

	public string Name { get; private set; }
	public bool IsOpen { get; set; }
	public byte MaxPlayers { get; private set; }
	public int PlayerCount { get { return players.Count; } }
	internal bool HasSpace { get { return MaxPlayers == 0 || players.Count < MaxPlayers; } }
}

public class SceneManagerHelper
{
	public static string ActiveSceneName { get { return SceneManager.GetActiveScene().name; } }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	[SerializeField] int viewIdField;

	public int viewID { get { return viewIdField; } set { viewIdField = value; } }

	public PhotonPlayer owner { get { return PhotonServer.FindPlayer(viewIdField / 1000); } }

	public bool isMine
	{
		get
		{
			PhotonPlayer o = owner;
			return PhotonNetwork.offlineMode || (o != null ? o.IsLocal : PhotonNetwork.isMasterClient);
		}
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonServer.SendRpc(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonServer.SendRpc(this, methodName, PhotonTargets.All, targetPlayer, parameters);
	}
}

public static class PhotonNetwork
{
	public static bool autoJoinLobby = true;
	/// <summary>
	/// A plain field in this stub: setting it true sends no OnConnectedToMaster callback, unlike
	/// PUN, whose offlineMode setter sends that callback at once.
	/// </summary>
	public static bool offlineMode;
	public static IPunPrefabPool PrefabPool;

	public static PhotonPlayer player { get { return PhotonServer.local; } }
	public static bool connected { get { return offlineMode || PhotonServer.state >= PhotonServer.State.ConnectedToMaster; } }
	public static bool connecting { get { return PhotonServer.state == PhotonServer.State.Connecting; } }
	public static bool connectedAndReady
	{
		get { return offlineMode || PhotonServer.state == PhotonServer.State.ConnectedToMaster || PhotonServer.state == PhotonServer.State.Joined; }
	}
	public static bool inRoom { get { return PhotonServer.state == PhotonServer.State.Joined; } }
	public static bool isMasterClient { get { return offlineMode || (inRoom && PhotonServer.local.IsMasterClient); } }
	public static Room room { get { return inRoom ? PhotonServer.local.room : null; } }

	/// <summary>
	/// The gameVersion argument is ignored in this stub, unlike PUN, which uses it to keep clients
	/// of different game versions apart. Here connecting fails only when PhotonServer.Reachable is
	/// false.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (PhotonServer.state != PhotonServer.State.Disconnected) {
			Debug.LogWarning("ConnectUsingSettings: already connected or connecting.");
			return false;
		}
		PhotonServer.state = PhotonServer.State.Connecting;
		PhotonServer.Later(() => {
			if (!PhotonServer.Reachable) {
				PhotonServer.state = PhotonServer.State.Disconnected;
				PhotonServer.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				PhotonServer.Broadcast("OnDisconnectedFromPhoton");
				return;
			}
			PhotonServer.state = PhotonServer.State.ConnectedToMaster;
			PhotonServer.Broadcast(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
		});
		return true;
	}

	public static bool JoinRandomRoom()
	{
		if (!CanJoin("JoinRandomRoom")) {
			return false;
		}
		PhotonServer.Later(() => {
			Room r = PhotonServer.rooms.FirstOrDefault(x => x.IsOpen && x.HasSpace);
			if (r == null) {
				PhotonServer.state = PhotonServer.State.ConnectedToMaster;
				PhotonServer.Broadcast("OnPhotonRandomJoinFailed");
				return;
			}
			PhotonServer.Enter(PhotonServer.local, r);
			PhotonServer.state = PhotonServer.State.Joined;
			PhotonServer.Broadcast("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>
	/// Only MaxPlayers is read from roomOptions. PublishUserId and typedLobby are ignored in this
	/// stub, unlike PUN, which publishes user ids when asked and places the room in the given
	/// lobby.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanJoin("CreateRoom")) {
			return false;
		}
		PhotonServer.Later(() => {
			if (roomName != null && PhotonServer.rooms.Any(x => x.Name == roomName)) {
				PhotonServer.state = PhotonServer.State.ConnectedToMaster;
				PhotonServer.Broadcast("OnPhotonCreateRoomFailed");
				return;
			}
			Room r = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions != null ? roomOptions.MaxPlayers : (byte)0);
			PhotonServer.rooms.Add(r);
			PhotonServer.Enter(PhotonServer.local, r);
			PhotonServer.state = PhotonServer.State.Joined;
			PhotonServer.Broadcast("OnJoinedRoom");
		});
		return true;
	}

	static bool CanJoin(string call)
	{
		if (PhotonServer.state != PhotonServer.State.ConnectedToMaster) {
			Debug.LogError(call + ": the client is not connected to the master server (or is in a room).");
			return false;
		}
		PhotonServer.state = PhotonServer.State.Joining;
		return true;
	}

	public static void Disconnect()
	{
		if (PhotonServer.state == PhotonServer.State.Disconnected) {
			return;
		}
		PhotonServer.LoseConnection();
		PhotonServer.Later(() => PhotonServer.Broadcast("OnDisconnectedFromPhoton"));
	}

	/// <summary>
	/// The group argument is ignored in this stub, unlike PUN, where it names the interest group
	/// that the object's updates are sent to.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (!inRoom && !offlineMode) {
			Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": the client is not in a room.");
			return null;
		}
		return PhotonServer.Spawn(player, prefabName, position, rotation);
	}

	public static int AllocateViewID()
	{
		return PhotonServer.Allocate(player.ID);
	}

	public static void UnAllocateViewID(int viewID)
	{
		PhotonServer.UsedIds.Remove(viewID);
	}
}

/// <summary>
/// The in-process server's other side, for the host and the tests only: simulated players join,
/// own objects, send RPCs and stream updates, and leave.
/// </summary>
public static class PhotonServer
{
	internal enum State { Disconnected, Connecting, ConnectedToMaster, Joining, Joined }

	public class SentRpc
	{
		public PhotonPlayer To;
		public string Method;
		public object[] Args;
	}

	/// <summary>RPCs delivered to simulated players (they have no copies of their own here).</summary>
	public static readonly List<SentRpc> Sent = new List<SentRpc>();
	/// <summary>Last values the local client wrote for each of its views (by view id), sent each frame while others are in its room.</summary>
	public static readonly Dictionary<int, object[]> Written = new Dictionary<int, object[]>();
	/// <summary>False makes connecting fail (OnFailedToConnectToPhoton, then OnDisconnectedFromPhoton).</summary>
	public static bool Reachable = true;

	internal static State state;
	internal static PhotonPlayer local = new PhotonPlayer(true, "");
	internal static readonly List<Room> rooms = new List<Room>();
	/// <summary>View ids allocated and not yet released.</summary>
	public static readonly HashSet<int> UsedIds = new HashSet<int>();
	static readonly Dictionary<int, int> lastSubId = new Dictionary<int, int>();
	static readonly Dictionary<PhotonPlayer, List<GameObject>> owned = new Dictionary<PhotonPlayer, List<GameObject>>();
	static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
	static Runner runner;

	/// <summary>Another player joins the local client's room (null when it is closed or full); before the local client is in a room, it joins or creates an open room that the local client will find.</summary>
	public static PhotonPlayer Join(string nickName)
	{
		Room r;
		if (PhotonNetwork.inRoom) {
			r = local.room;
			if (!r.IsOpen || !r.HasSpace) {
				return null;
			}
		} else {
			r = rooms.FirstOrDefault(x => x.IsOpen && x.HasSpace);
			if (r == null) {
				r = new Room(Guid.NewGuid().ToString(), 0);
				rooms.Add(r);
			}
		}
		PhotonPlayer p = new PhotonPlayer(false, nickName);
		Enter(p, r);
		return p;
	}

	/// <summary>A simulated player leaves: its objects are removed (through PrefabPool when set); a master hands the role to the lowest remaining ID and the local client gets OnMasterClientSwitched.</summary>
	public static void Leave(PhotonPlayer player)
	{
		if (player.IsLocal) {
			throw new ArgumentException("Leave is for simulated players; the local client calls PhotonNetwork.Disconnect.");
		}
		List<GameObject> objects;
		if (owned.TryGetValue(player, out objects)) {
			owned.Remove(player);
			foreach (GameObject go in objects) {
				if (go == null) {
					continue;
				}
				if (PhotonNetwork.PrefabPool != null) {
					PhotonNetwork.PrefabPool.Destroy(go);
				} else {
					UnityEngine.Object.Destroy(go);
				}
			}
		}
		Room r = player.room;
		bool wasMaster = player.IsMasterClient;
		Exit(player);
		if (wasMaster && r != null && r == local.room && r.master != null) {
			Broadcast("OnMasterClientSwitched", r.master);
		}
	}

	/// <summary>The local client loses its connection: it leaves its room and gets OnDisconnectedFromPhoton at once.</summary>
	public static void DropConnection()
	{
		if (state == State.Disconnected) {
			return;
		}
		LoseConnection();
		Broadcast("OnDisconnectedFromPhoton");
	}

	/// <summary>An object instantiated by that player: its views get ids of the player's range; OnPhotonInstantiate runs on the local copy.</summary>
	public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
	{
		return Spawn(owner, prefabName, position, rotation);
	}

	/// <summary>That player sends an RPC to the local client: the method runs on the local copy of the view.</summary>
	public static void RPC(PhotonPlayer sender, PhotonView view, string method, params object[] args)
	{
		Execute(view, method, args, sender);
	}

	/// <summary>That player's stream update: OnPhotonSerializeView in reading mode on the view's observed components (the IPunObservable components of its object).</summary>
	public static void Stream(PhotonPlayer sender, PhotonView view, params object[] values)
	{
		Serialize(view, new PhotonStream(false, values), sender);
	}

	public static void Reset()
	{
		rooms.Clear();
		UsedIds.Clear();
		lastSubId.Clear();
		owned.Clear();
		queue.Clear();
		Sent.Clear();
		Written.Clear();
		Reachable = true;
		state = State.Disconnected;
		local = new PhotonPlayer(true, "");
		PhotonNetwork.autoJoinLobby = true;
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.PrefabPool = null;
		if (runner != null) {
			UnityEngine.Object.DestroyImmediate(runner.gameObject);
		}
		runner = null;
	}

	internal static PhotonPlayer FindPlayer(int id)
	{
		if (id <= 0 || local.room == null) {
			return null;
		}
		return local.room.players.FirstOrDefault(p => p.ID == id);
	}

	internal static void Enter(PhotonPlayer p, Room r)
	{
		p.ID = ++r.lastId;
		p.room = r;
		r.players.Add(p);
		if (r.master == null) {
			r.master = p;
		}
	}

	static void Exit(PhotonPlayer p)
	{
		Room r = p.room;
		if (r == null) {
			return;
		}
		r.players.Remove(p);
		p.room = null;
		if (r.players.Count == 0) {
			rooms.Remove(r);
		} else if (r.master == p) {
			r.master = r.players.OrderBy(x => x.ID).First();
		}
	}

	internal static void LoseConnection()
	{
		queue.Clear();
		Exit(local);
		local.ID = -1;
		state = State.Disconnected;
	}

	internal static int Allocate(int ownerId)
	{
		int last;
		lastSubId.TryGetValue(ownerId, out last);
		for (int i = 0; i < 999; i++) {
			last = last % 999 + 1;
			if (UsedIds.Add(ownerId * 1000 + last)) {
				lastSubId[ownerId] = last;
				return ownerId * 1000 + last;
			}
		}
		throw new InvalidOperationException("No free view id for player " + ownerId);
	}

	internal static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject go;
		if (PhotonNetwork.PrefabPool != null) {
			go = PhotonNetwork.PrefabPool.Instantiate(prefabName, position, rotation);
		} else {
			GameObject prefab = Resources.Load<GameObject>(prefabName);
			go = prefab == null ? null : UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
		}
		if (go == null) {
			Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName);
			return null;
		}
		foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true)) {
			view.viewID = Allocate(owner.ID);
		}
		List<GameObject> list;
		if (!owned.TryGetValue(owner, out list)) {
			owned[owner] = list = new List<GameObject>();
		}
		list.Add(go);
		foreach (UnityEngine.MonoBehaviour mb in go.GetComponents<UnityEngine.MonoBehaviour>()) {
			Call(mb, "OnPhotonInstantiate", new object[] { new PhotonMessageInfo(owner) });
		}
		return go;
	}

	internal static void SendRpc(PhotonView view, string method, PhotonTargets target, PhotonPlayer targetPlayer, object[] args)
	{
		if (!PhotonNetwork.inRoom && !PhotonNetwork.offlineMode) {
			Debug.LogError("RPC " + method + " not sent: the client is not in a room.");
			return;
		}
		// Buffered targets act here like their unbuffered ones: nothing is kept for players who
		// join later, unlike PUN, whose server stores buffered RPCs and delivers them to later
		// arrivals. The ViaServer targets also run locally at once, not when the server echoes
		// them back as in PUN.
		bool toAll = target == PhotonTargets.All || target == PhotonTargets.AllBuffered
			|| target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer;
		bool toOthers = toAll || target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered;
		if (PhotonNetwork.inRoom) {
			foreach (PhotonPlayer p in local.room.players.Where(x => !x.IsLocal)) {
				bool hit = targetPlayer != null ? targetPlayer == p : toOthers || (target == PhotonTargets.MasterClient && p.IsMasterClient);
				if (hit) {
					Sent.Add(new SentRpc { To = p, Method = method, Args = args });
				}
			}
		}
		bool here = targetPlayer != null ? targetPlayer.IsLocal : toAll || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
		if (here) {
			Execute(view, method, args, local);
		}
	}

	// Runs the [PunRPC] method of that name (any access) on every MonoBehaviour of the view's object;
	// a trailing PhotonMessageInfo parameter gets the sender; an IEnumerator result runs as a coroutine.
	static void Execute(PhotonView view, string method, object[] args, PhotonPlayer sender)
	{
		if (view == null) {
			return;
		}
		args = args ?? new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>()) {
			MethodInfo m = FindMethods(mb.GetType(), method).FirstOrDefault(x => x.IsDefined(typeof(PunRPC), true) && Fits(x, args));
			if (m == null) {
				continue;
			}
			found = true;
			object[] callArgs = args;
			int n = m.GetParameters().Length;
			if (n > args.Length) {
				callArgs = new object[n];
				args.CopyTo(callArgs, 0);
				callArgs[n - 1] = new PhotonMessageInfo(sender);
			}
			IEnumerator routine = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, callArgs, null) as IEnumerator;
			if (routine != null) {
				mb.StartCoroutine(routine);
			}
		}
		if (!found) {
			Debug.LogError("PhotonView " + view.viewID + " has no method \"" + method + "\" marked [PunRPC] that takes these arguments.");
		}
	}

	static bool Fits(MethodInfo m, object[] args)
	{
		ParameterInfo[] ps = m.GetParameters();
		int n = ps.Length;
		if (n > 0 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo)) {
			n--;
		}
		if (n != args.Length) {
			return false;
		}
		for (int i = 0; i < n; i++) {
			Type t = ps[i].ParameterType;
			if (args[i] == null ? t.IsValueType : !t.IsInstanceOfType(args[i])) {
				return false;
			}
		}
		return true;
	}

	static IEnumerable<MethodInfo> FindMethods(Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(flags)) {
				if (m.Name == name) {
					yield return m;
				}
			}
		}
	}

	// Calls the named method (any access) if it takes no parameter or exactly these arguments.
	static void Call(UnityEngine.MonoBehaviour mb, string name, object[] args)
	{
		foreach (MethodInfo m in FindMethods(mb.GetType(), name)) {
			int n = m.GetParameters().Length;
			if (n == 0 || n == args.Length) {
				m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, n == 0 ? null : args, null);
				return;
			}
		}
	}

	// A callback to every active MonoBehaviour.
	internal static void Broadcast(string name, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>()) {
			if (mb != null) {
				Call(mb, name, args);
			}
		}
	}

	static void Serialize(PhotonView view, PhotonStream stream, PhotonPlayer sender)
	{
		foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>()) {
			IPunObservable observable = mb as IPunObservable;
			if (observable != null) {
				observable.OnPhotonSerializeView(stream, new PhotonMessageInfo(sender));
			}
		}
	}

	// The answer comes one frame later, from the hidden runner's Update.
	internal static void Later(Action action)
	{
		if (runner == null) {
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	class Runner : UnityEngine.MonoBehaviour
	{
		void Update()
		{
			if (this != runner) {
				return;
			}
			while (queue.Count > 0 && queue[0].Key < Time.frameCount) {
				Action action = queue[0].Value;
				queue.RemoveAt(0);
				action();
			}
			if (!PhotonNetwork.inRoom || local.room.PlayerCount < 2) {
				return;
			}
			// Every owned view is serialized each frame in this stub, unlike PUN, which does this
			// at its serialization send rate rather than once per frame.
			foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>()) {
				if (view.viewID != 0 && view.isMine) {
					PhotonStream stream = new PhotonStream(true, null);
					Serialize(view, stream, local);
					Written[view.viewID] = stream.ToArray();
				}
			}
		}
	}
}
