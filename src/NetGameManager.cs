/*
 * Runs one networked match round on top of Photon: once the room is joined, it spawns the local
 * player at a free start point, broadcasts the game start, keeps scores and ends the round.
 * StartGame sends an RPC that every client runs to build a fresh scoreboard and begin a countdown,
 * and damage and deaths then feed that scoreboard. Only the master client polls for the end, once
 * per second. When at most one player is alive it sends the ranked results and the end RPC to all
 * clients. Instance is set in Awake, and the player and matchmaking scripts reach the manager only
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetGameManager : Photon.MonoBehaviour {

    public static NetGameManager Instance { get; private set; }

    [SerializeField]
    private NetCameraRig m_CameraRig;
    public NetCameraRig CameraRig { get { return m_CameraRig; } }

    [SerializeField]
    private NetDialogs m_Dialog;
    public NetDialogs Dialog { get { return m_Dialog; } }

    /// <summary>
    /// Parent whose children are the spawn points; child order is the order in which
    /// FindFreeStartIndex tries them.
    /// </summary>
    [SerializeField]
    private Transform m_StartPositions;

    public bool IsGameRunning { get; private set; }
    public bool IsGameStarted { get; private set; }
    /// <summary>
    /// Set on room join, so DisconnectedFromPhoton shows its dialog only if this client had reached
    /// a room.
    /// </summary>
    public bool WasInRoom { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Called by PunMatchManager after joining. It spawns the player prefab through Photon at the
    /// first start point with nobody within 0.1 units, on group 0, then opens character selection.
    /// </summary>
    public void ConnectedRoom()
    {
        WasInRoom = true;

        Transform tr = m_StartPositions.GetChild( FindFreeStartIndex() );
        GameObject player = PhotonNetwork.Instantiate( "NetPrefabs/NetPlayer", tr.position, tr.rotation, 0 );

        m_Dialog.CharacterSelect();
    }

    /// <summary>
    /// The master calls this for each newly created player. The count includes that player itself,
    /// so a result above 1 means someone else stands on the same spot. Example: a newcomer and an
    /// existing player both at child 0 give a count of 2, and the first unoccupied start point is
    /// returned; otherwise the result is null.
    /// </summary>
    public Transform CheckPositionError(Vector3 position)
    {
        NetPlayer[] players = FindObjectsOfType<NetPlayer>();
        if (players.Where( p => Vector3.Distance( p.transform.position, position ) < 0.1f ).Count() > 1)
        {
            return m_StartPositions.GetChild( FindFreeStartIndex() );
        }
        return null;
    }

    /// <summary>
    /// Returns the first child index with no player within 0.1 units. Example: players on children
    /// 0 and 1 give 2. When every point is occupied it logs an error and returns 0, which stacks
    /// the player on the first spawn.
    /// </summary>
    private int FindFreeStartIndex()
    {
        NetPlayer[] players = FindObjectsOfType<NetPlayer>();

        for(int i=0; i<m_StartPositions.childCount; i++)
        {
            Vector3 tgt = m_StartPositions.GetChild( i ).position;
            if (players.Where(p => Vector3.Distance( p.transform.position, tgt ) < 0.1f).Count() == 0)
            {
                return i;
            }
        }
        Debug.LogError( "No startposition for player" );
        return 0;
    }

    /// <summary>
    /// Needs at least two players and every remote player ready; the calling client's own ready
    /// flag is not checked. Example: a host plus one ready guest gives true, and a host alone gives
    /// false.
    /// </summary>
    public bool CanStartGame()
    {
        NetPlayer[] players = FindObjectsOfType<NetPlayer>();
        if (players.Length < 2)
        {
            return false;
        }
        return players.Where( p => !p.photonView.isMine && !p.RoomPlayer.IsReady ).Count() == 0;
    }

    /// <summary>
    /// The master closes the room so nobody joins mid-round, and OnGameEnd reopens it. Targets.All
    /// includes the sender, so the caller also runs OnGameStarted.
    /// </summary>
    public void StartGame()
    {
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.room.IsOpen = false;
        }
        photonView.RPC( "OnGameStarted", PhotonTargets.All );
    }

    /// <summary>
    /// Runs on every client: it rebuilds the scoreboard from the players present now, sets the
    /// running flags and starts the local player's 3-second countdown, which matches the dialog's
    /// countdown.
    /// </summary>
    [PunRPC]
    private void OnGameStarted()
    {
        SetupScoreBoard();
        IsGameRunning = true;
        IsGameStarted = true;
        NetPlayer.LocalPlayer.StartGame( 3 );
        m_Dialog.ShowCountDown( 3 );
    }

    /// <summary>
    /// All three tables are keyed by Photon player ID, and every score starts at 0.
    /// </summary>
    private void SetupScoreBoard()
    {
        m_DiedOrder = new List<int>();
        m_ScoreBoard = new Dictionary<int, int>();
        m_NickNames = new Dictionary<int, string>();
        foreach(NetPlayer np in FindObjectsOfType<NetPlayer>())
        {
            m_ScoreBoard.Add( np.photonView.owner.ID, 0 );
            m_NickNames.Add(np.photonView.owner.ID, np.PlayerName);
        }
    }

    /// <summary>
    /// Ignored before the first round and for players who arrived after the scoreboard was built.
    /// Each damage point is worth 10 points, so 25 damage adds 250.
    /// </summary>
    public void Score_Damage(NetPlayer attacker, int amount)
    {
        if(m_ScoreBoard==null || !m_ScoreBoard.ContainsKey( attacker.photonView.owner.ID ))
        {
            return;
        }
        m_ScoreBoard[attacker.photonView.owner.ID] += amount*10;
    }

    /// <summary>
    /// Only SyncScore reads this list, to tell the survivor from the dead.
    /// </summary>
    public void Score_Died(NetPlayer died)
    {
        m_DiedOrder.Add( died.photonView.owner.ID );
    }

    private List<int> m_DiedOrder;
    private Dictionary<int, int> m_ScoreBoard;
    private Dictionary<int, string> m_NickNames;

    /// <summary>
    /// Ranks the first player still not in m_DiedOrder (the survivor) at the top, then everyone
    /// else by score, highest first. Example: A=300, B=500, C=100 with B and C dead gives A 300, B
    /// 500, C 100. The survivor's entry is removed from m_ScoreBoard here, and SetupScoreBoard
    /// rebuilds it next round.
    /// </summary>
    private void SyncScore()
    {
        List<string> names = new List<string>();
        List<int> scores = new List<int>();

        var alives = m_ScoreBoard.Select( kv => kv.Key ).Where( id => !m_DiedOrder.Contains( id ) );
        if (alives.Count() > 0)
        {
            int id = alives.First();
            names.Add( m_NickNames[id] );
            scores.Add( m_ScoreBoard[id] );
            m_ScoreBoard.Remove( id );
        }

        var restOrders = m_ScoreBoard.OrderByDescending( kv => kv.Value ).ToList();
        for(int i=0; i<restOrders.Count; i++)
        {
            names.Add( m_NickNames[restOrders[i].Key] );
            scores.Add( restOrders[i].Value );
        }
        photonView.RPC( "OnSyncScore", PhotonTargets.All, names.ToArray(), scores.ToArray() );
    }

    [PunRPC]
    private void OnSyncScore(string[] names, int[] scores)
    {
        Dialog.SyncScore( names, scores );
    }
    
    /// <summary>
    /// Seconds between end-of-round checks on the master.
    /// </summary>
    private const float GameEndCheckInterval = 1.0f;
    private float gameEndCheckTimer = 0.0f;

    /// <summary>
    /// The timer starts at 0, so the first check runs on the first frame that qualifies and then
    /// about once per second.
    /// </summary>
    private void Update()
    {
        if (!PhotonNetwork.inRoom)
        {
            return;
        }

        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        if (!IsGameRunning)
        {
            return;
        }

        if (gameEndCheckTimer <= 0) {
            CheckEndGame();
            gameEndCheckTimer = GameEndCheckInterval;
        } else {
            gameEndCheckTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Treats one or zero living players as the end, which also covers everyone dying together.
    /// Scores are sent before the end RPC so the results dialog has data.
    /// </summary>
    private void CheckEndGame()
    {
        NetPlayer[] players = FindObjectsOfType<NetPlayer>();
        if (players.Where(p=>p.IsAlive).Count()>1)
        {
            return;
        }
        SyncScore();
        photonView.RPC( "OnGameEnd", PhotonTargets.All );
    }

    /// <summary>
    /// Runs on all clients: it stops end polling, reopens the room on the master, shows the end
    /// dialog and has the local player disable its colliders on every client.
    /// </summary>
    [PunRPC]
    private void OnGameEnd()
    {
        IsGameRunning = false;
        if(PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.room.IsOpen = true;
        }
        m_Dialog.GameEnd();
        NetPlayer.LocalPlayer.GameEnd();
    }

    public void ReturnToMain()
    {
        PunMatchManager.Instance.GoBackToMainScene();
    }

    public void DisconnectedFromPhoton()
    {
        if (WasInRoom)
        {
            m_Dialog.DisconnectedFromPhoton();
        }
    }

    /// <summary>
    /// A host change during a running round is ignored. Otherwise the local player is set to not
    /// ready on all clients and the ready dialog is rebuilt, so readiness is gathered again.
    /// </summary>
    public void MasterClientChanged()
    {
        if (IsGameRunning)
        {
            return;
        }

        NetPlayer.LocalPlayer.RoomPlayer.PublishReady(false);
        m_Dialog.SetupReady();
    }
}
