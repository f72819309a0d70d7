/*
 * Handles Photon matchmaking for the scene: Start sets the nickname and launches a coroutine that
 * connects, tries a random room and creates one if none is found. When the room is joined it hands
 * off to NetGameManager.ConnectedRoom. Each step sets a flag and waits frame by frame until a PUN
 * callback clears it, so callbacks for success and failure must both clear the flags.
 * GoBackToMainScene disconnects, clears the flags, stops matching and loads the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PunMatchManager : MonoBehaviour {
    public static PunMatchManager Instance { get; private set; }

    /// <summary>
    /// Joined with the match type into Photon's game version: 1 and "normal" give "1.normal", and
    /// only clients with the same string meet.
    /// </summary>
    public int Version = 1;
    /// <summary>
    /// Cast to byte in CreateRoom, so it must stay within 0 to 255.
    /// </summary>
    public int MaxPlayer = 3;
    public int ReturnSceneIndex;

    private bool connectingToMaster = false;
    private bool joiningOrCreating = false;
    private bool hasStarted = false;
    private Coroutine MatchingCoroutine;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Lobby joining is off, and the nickname comes from a PlatformInitialize in the scene when its
    /// ID is non-empty.
    /// </summary>
    public virtual void Start()
    {
        // 身内にしか見せないので
        PhotonNetwork.autoJoinLobby = false;

        PlatformInitialize pf = FindObjectOfType<PlatformInitialize>();
        if(pf!=null && !string.IsNullOrEmpty(pf.m_myOculusID))
        {
            PhotonNetwork.player.NickName = pf.m_myOculusID;
        }

        StartFindMatch();
    }

    private void OnDisconnectedFromPhoton()
    {
        UnityEngine.Debug.Log( "OnDisconnectedFromPhoton() was called by PUN." );
        NetGameManager.Instance.DisconnectedFromPhoton();
    }

    public void OnMasterClientSwitched(PhotonPlayer player)
    {
        UnityEngine.Debug.Log( "OnMasterClientSwitched: " + player );
        UnityEngine.Debug.Log( "player.IsLocal: " + player.IsLocal );
        NetGameManager.Instance.MasterClientChanged();
    }

    /// <summary>
    /// Clears the wait flags and offline mode so the next matching attempt starts from scratch.
    /// </summary>
    private void Reset()
    {
        connectingToMaster = false;
        joiningOrCreating = false;
        PhotonNetwork.offlineMode = false;
        hasStarted = false;
    }

    /// <summary>
    /// Keeps the handle so GoBackToMainScene can stop a match that is still pending.
    /// </summary>
    public Coroutine StartFindMatch(string gameType="normal")
    {
        MatchingCoroutine = StartCoroutine( Connnect( gameType ) );
        return MatchingCoroutine;
    }

    /// <summary>
    /// Each loop repeats until its state is reached: a failed connection calls ConnectUsingSettings
    /// again, and a failed random join falls back to CreateRoom.
    /// </summary>
    public IEnumerator Connnect(string matchType)
    {
        while (!PhotonNetwork.connectedAndReady)
        {
            connectingToMaster = true;
            PhotonNetwork.ConnectUsingSettings( this.Version + "." + matchType );
            while (connectingToMaster)
            {
                yield return null;
            }
        }
        // Example: with no open room, OnPhotonRandomJoinFailed clears the flag, CreateRoom
        // follows, and OnJoinedRoom clears it again to end the loop; a failed creation goes back
        // to another random join.
        while (!PhotonNetwork.inRoom)
        {
            joiningOrCreating = true;
            PhotonNetwork.JoinRandomRoom();
            while (joiningOrCreating)
            {
                yield return null;
            }
            Debug.Log( "Room Found? : " + PhotonNetwork.inRoom );
            if (!PhotonNetwork.inRoom)
            {
                joiningOrCreating = true;
                PhotonNetwork.CreateRoom( null, new RoomOptions() { MaxPlayers = (byte)MaxPlayer, PublishUserId = true }, null );
                while (joiningOrCreating)
                {
                    yield return null;
                }
            }
        }
        Debug.Log( "Connected to room!" );

        MatchingCoroutine = null;

        NetGameManager.Instance.ConnectedRoom();
    }

    /// <summary>
    /// The coroutine is stopped so it does not keep waiting after the disconnect, and the round
    /// time is logged only if an AnalyticsManager exists.
    /// </summary>
    public void GoBackToMainScene()
    {
        if (PhotonNetwork.connected || PhotonNetwork.connecting)
        {
            PhotonNetwork.Disconnect();
        }
        Reset();
        if(MatchingCoroutine!=null)
        {
            StopCoroutine( MatchingCoroutine );
        }

        if (FindObjectOfType<AnalyticsManager>()) FindObjectOfType<AnalyticsManager>().LogMultiStartRound( Time.timeSinceLevelLoad, true );

        SceneManager.LoadScene( "menu" );
    }

    public virtual void OnConnectedToMaster()
    {
        connectingToMaster = false;
        Debug.Log( "OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room. Calling: PhotonNetwork.JoinRandomRoom();" );
    }

    public virtual void OnJoinedLobby()
    {
        Debug.Log( "OnJoinedLobby(). This client is connected and does get a room-list, which gets stored as PhotonNetwork.GetRoomList(). This script now calls: PhotonNetwork.JoinRandomRoom();" );
    }

    /// <summary>
    /// Only releases the wait; the coroutine itself issues CreateRoom.
    /// </summary>
    public virtual void OnPhotonRandomJoinFailed()
    {
        Debug.Log( "OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one. Calling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);" );
        joiningOrCreating = false;
        return;
    }

    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError("Cause: " + cause);
        connectingToMaster = false;
    }

    public void OnJoinedRoom()
    {
        Debug.Log( "OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running. For reference, all callbacks are listed in enum: PhotonNetworkingMessage" );
        joiningOrCreating =false;
    }

    public void OnPhotonCreateRoomFailed()
    {
        Debug.Log( "OnPhotonCreateRoomFailed() called by PUN." );
        joiningOrCreating = false;
    }
}
