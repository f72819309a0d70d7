/*
 * Networked avatar for one participant, with its hit points, bow, models and health bars. The
 * owning client makes the head and bow follow the camera rig and calls the RPCs. Every client
 * applies the same hit, death, start, end and revive RPCs to its own copy, so all views agree.
 * Colliders under DamagePart stay off until a round's countdown ends and turn off again on death
 * or round end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetPlayer : Photon.MonoBehaviour {

    /// <summary>
    /// Awake copies this into m_MaxHp, so the inspector value is both the starting and the maximum
    /// HP.
    /// </summary>
    public int Hp = 100;

    public static NetPlayer LocalPlayer { get; private set; }

    public Transform CamRigPos;
    public Transform HeadDummy;
    public NetBow Bow;
    public GameObject PlayerModel;
    public GameObject TargetModel;
    public HealthBar HealthBarOwn;
    public HealthBar HealthBarEnemy;

    public NetRoomPlayer RoomPlayer;

    private int m_MaxHp;

    public AudioClip OnHit;
    public AudioClip OnDead;

    private AudioSource m_AudioSource;

    private bool m_CanShoot;

    public bool IsAlive { get { return Hp > 0; } }

    /// <summary>
    /// Falls back to "Player " plus the Photon ID when no nickname is set, e.g. "Player 2".
    /// </summary>
    public string PlayerName { get { return string.IsNullOrEmpty( photonView.owner.NickName ) ? "Player " + photonView.owner.ID : photonView.owner.NickName; } }

    private Animator m_Animator;

    /// <summary>
    /// Animation events are switched off so the model's clips cannot call script methods.
    /// </summary>
    private void Awake()
    {
        m_MaxHp = Hp;
        m_Animator = PlayerModel.GetComponentInChildren<Animator>();
        m_Animator.fireEvents = false;
        m_AudioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Photon callback after network creation. The owner becomes LocalPlayer and snaps the camera
    /// rig to this spawn. Its own copy shows only its health bar and hides the body, while remote
    /// copies show the enemy bar and models.
    /// </summary>
    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (photonView.isMine)
        {
            LocalPlayer = this;
            NetGameManager.Instance.CameraRig.transform.position = CamRigPos.position;
            NetGameManager.Instance.CameraRig.transform.rotation = transform.rotation;
            Bow.SetVisible( NetGameManager.Instance.Dialog.IsBowVisible );
        }

        HealthBarOwn.gameObject.SetActive( photonView.isMine );
        HealthBarEnemy.gameObject.SetActive( !photonView.isMine );

        PlayerModel.SetActive( !photonView.isMine );
        TargetModel.SetActive( !photonView.isMine );

        // Only the master checks for spawn overlap, so a relocation is decided once and sent to
        // everyone.
        if (PhotonNetwork.isMasterClient)
        {
            CheckPositionError();
        }

        foreach(DamagePart dp in GetComponentsInChildren<DamagePart>())
        {
            dp.GetComponent<Collider>().enabled = false;
        }
    }

    /// <summary>
    /// If the manager reports an overlap, the player is moved to the returned point on all clients.
    /// The RPC is buffered so clients that join later also apply it.
    /// </summary>
    private void CheckPositionError()
    {
        Transform tr = NetGameManager.Instance.CheckPositionError(transform.position);
        if(tr == null)
        {
            return;
        }
        photonView.RPC( "CorrectPositionError", PhotonTargets.AllBuffered, tr.position, tr.rotation );
    }

    /// <summary>
    /// The owner also moves the camera rig, since OnPhotonInstantiate placed it at the old spawn.
    /// </summary>
    [PunRPC]
    private void CorrectPositionError(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        if (photonView.isMine)
        {
            NetGameManager.Instance.CameraRig.transform.position = CamRigPos.position;
            NetGameManager.Instance.CameraRig.transform.rotation = transform.rotation;
        }
    }

    public void StartGame(float time)
    {
        photonView.RPC( "OnStartGame", PhotonTargets.All, time );
    }

    /// <summary>
    /// As a coroutine RPC it hides the room markers and shows the bow at once, then enables the
    /// colliders after time seconds (3 from NetGameManager), so no hits land during the countdown.
    /// </summary>
    [PunRPC]
    private IEnumerator OnStartGame(float time)
    {
        RoomPlayer.RoomPhaseEnded();
        Bow.SetVisible(true);
        yield return new WaitForSeconds(time);
        foreach (DamagePart dp in GetComponentsInChildren<DamagePart>())
        {
            dp.GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Only the owner copies the rig's head and bow transforms; remote copies leave them untouched
    /// here.
    /// </summary>
    private void Update()
    {
        if (photonView.isMine)
        {
            NetCameraRig rig = NetGameManager.Instance.CameraRig;

            HeadDummy.transform.position = rig.Head.position;
            HeadDummy.transform.rotation = rig.Head.rotation;

            Bow.transform.position = rig.BowFollowTransform.position;
            Bow.transform.rotation = rig.BowFollowTransform.rotation;
        }
    }

    /// <summary>
    /// Ignored once dead, so further hits cannot trigger death again. HP can go below zero: 100 HP
    /// and 120 damage leave -20, which counts as dead.
    /// </summary>
    [PunRPC]
    private void OnGetHit(int damage)
    {
        if(!IsAlive)
        {
            return;
        }
        Hp -= damage;
        if (photonView.isMine)
        {
            HealthBarOwn.SetHealth( Hp, m_MaxHp );
        }
        else
        {
            HealthBarEnemy.SetHealth( Hp, m_MaxHp );
        }
        if (IsAlive) {
            if(m_Animator.enabled)
            {
                m_Animator.SetTrigger( "Hit" );
            }
            m_AudioSource.PlayOneShot( OnHit );
        } else {
            OnDied();
        }
    }

    /// <summary>
    /// Runs on every client for this player, so each client's NetGameManager records the death. The
    /// bow is hidden only on remote copies, and the owner gets the death dialog instead.
    /// </summary>
    private void OnDied()
    {
        NetGameManager.Instance.Score_Died( this );
        m_Animator.SetTrigger( "Dead" );
        m_AudioSource.PlayOneShot( OnDead );

        if (!photonView.isMine)
        {
            Bow.SetVisible( false );
        }

        foreach (DamagePart dp in GetComponentsInChildren<DamagePart>())
        {
            dp.GetComponent<Collider>().enabled = false;
        }

        if (photonView.isMine)
        {
            NetGameManager.Instance.Dialog.PlayerDied();
        }
    }

    public void GameEnd()
    {
        photonView.RPC( "OnGameEnd", PhotonTargets.All );
    }

    [PunRPC]
    private void OnGameEnd()
    {
        foreach (DamagePart dp in GetComponentsInChildren<DamagePart>())
        {
            dp.GetComponent<Collider>().enabled = false;
        }
    }

    /// <summary>
    /// Broadcasts a revive: each copy regains full HP, remote copies show the bow again, and
    /// SetupInitial restores the room HUD.
    /// </summary>
    public void ReviveAndToNextGame()
    {
        photonView.RPC( "OnRevive", PhotonTargets.All );
    }

    [PunRPC]
    private void OnRevive()
    {
        if(!photonView.isMine)
        {
            Bow.SetVisible( true );
        }
        Hp = m_MaxHp;
        if (photonView.isMine)
        {
            HealthBarOwn.SetHealth( Hp, m_MaxHp );
        }
        else
        {
            HealthBarEnemy.SetHealth( Hp, m_MaxHp );
        }
        m_Animator.SetTrigger( "Revive" );
        RoomPlayer.SetupInitial();
    }

    /// <summary>
    /// Called over RPC on this player's view and passed to the bow unchanged.
    /// </summary>
    [PunRPC]
    public void OnStartHold(int viewID)
    {
        Bow.StartHold( viewID );
    }

    [PunRPC]
    public void OnRelease(float speedMod, Vector3 pos, Vector3 forward)
    {
        Bow.Release( speedMod, pos, forward );
    }
}
