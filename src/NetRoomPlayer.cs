/*
 * Lobby state for a player on the same object as NetPlayer: ready flag, chosen model, name and
 * host markers, and voice chat. The owner records voice and sends samples to the other clients by
 * RPC, and remote copies play them. Ready and model choices go out through Publish methods that
 * broadcast RPCs. A client that creates another player's object asks that owner to resend these
 * values, so late joiners catch up.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetRoomPlayer : Photon.MonoBehaviour {

    public GameObject RootObject;
    public GameObject ReadyObject;
    public GameObject HostObject;
    public TextMesh NameHudEnemy;
    public TextMesh NameHudMine;

    /// <summary>
    /// Index into Models; only remote copies show the chosen model.
    /// </summary>
    public int ModelIndex = 0;
    public GameObject[] Models;

    [SerializeField]
    private Locus.VoiceChat.VoicePlayer m_VoicePlayer = null;

    [SerializeField]
    private Locus.VoiceChat.VoiceRecorder m_VoiceRecorder = null;


    /// <summary>
    /// Runs on each client for every player object it creates. For remote objects it asks the owner
    /// for its current state, and the master rechecks the waiting dialog because a new, unready
    /// player has arrived.
    /// </summary>
    public void OnPhotonInstantiate( PhotonMessageInfo info )
    {
        SetupInitial();
        if (!photonView.isMine)
        {
            // 後から来た人に
            photonView.RPC( "SendInfoToNewComer", photonView.owner );
            if (PhotonNetwork.isMasterClient)
            {
                NetGameManager.Instance.Dialog.TryBackToWaiting();
            }
        }
    }

    /// <summary>
    /// Also rerun on revive. The owner records but does not play voice and sees only its own name
    /// HUD, while remote copies play voice and show a host badge if their owner is master.
    /// </summary>
    public void SetupInitial()
    {
        if (photonView.isMine)
        {
            m_VoicePlayer.enabled = false;
            m_VoiceRecorder.enabled = true;
            m_VoiceRecorder.OnSendData = ReadAudioData;

            RootObject.SetActive( false );

            NameHudMine.text = GetComponent<NetPlayer>().PlayerName;
            NameHudMine.gameObject.SetActive( true );
            NameHudEnemy.gameObject.SetActive( false );
        }
        else
        {
            m_VoicePlayer.enabled = true;
            m_VoiceRecorder.enabled = false;

            ReadyObject.SetActive( false );
            HostObject.SetActive( photonView.owner.IsMasterClient );

            NameHudEnemy.text = GetComponent<NetPlayer>().PlayerName;
            NameHudMine.gameObject.SetActive( false );
            NameHudEnemy.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Runs on the owner and answers only info.sender, so other clients are not notified again.
    /// </summary>
    [PunRPC]
    public void SendInfoToNewComer(PhotonMessageInfo info)
    {
        photonView.RPC( "OnPlayerReady", info.sender, IsReady );
        photonView.RPC( "OnCharacterChange", info.sender, ModelIndex );
    }

    public void PublishCharacterChange(int index)
    {
        photonView.RPC( "OnCharacterChange", PhotonTargets.All, index );
    }

    /// <summary>
    /// Every client stores the index, but only remote copies swap the visible model; an index
    /// outside Models hides all of them.
    /// </summary>
    [PunRPC]
    private void OnCharacterChange(int index)
    {
        this.ModelIndex = index;
        if (!photonView.isMine)
        {
            for(int i=0; i<Models.Length; i++)
            {
                Models[i].SetActive( ModelIndex == i );
            }
        }
    }

    /// <summary>
    /// Called at round start, so ready must be set again for the next round.
    /// </summary>
    public void RoomPhaseEnded()
    {
        ReadyObject.SetActive( false );
        HostObject.SetActive( false );
        IsReady = false;
    }

    public bool IsReady = false;

    /// <summary>
    /// Sets the flag locally before the broadcast so local checks see it at once.
    /// </summary>
    public void PublishReady(bool isReady)
    {
        IsReady = isReady;
        photonView.RPC( "OnPlayerReady", PhotonTargets.All, IsReady );
    }

    /// <summary>
    /// The owner only stores the value. A remote master always shows the host marker. On the master
    /// client, a remote player becoming ready tries to show the start button, and becoming unready
    /// returns to waiting.
    /// </summary>
    [PunRPC]
    public void OnPlayerReady(bool isReady)
    {
        IsReady = isReady;
        if (photonView.isMine)
        {
            return;
        }
        if(photonView.owner.IsMasterClient)
        {
            ReadyObject.SetActive( false );
            HostObject.SetActive( true );
        }
        else if (IsReady)
        {
            ReadyObject.SetActive( true );
            if (PhotonNetwork.isMasterClient)
            {
                NetGameManager.Instance.Dialog.TryShowStartButton();
            }
        }
        else
        {
            ReadyObject.SetActive( false );
            if (PhotonNetwork.isMasterClient)
            {
                NetGameManager.Instance.Dialog.TryBackToWaiting();
            }
        }
    }

    /// <summary>
    /// Recorder callback on the owner; it sends each chunk and its length to the other clients
    /// only.
    /// </summary>
    private void ReadAudioData(byte[] data, int length)
    {
        photonView.RPC( "OnAudioData", PhotonTargets.Others, data, length );
    }

    [PunRPC]
    private void OnAudioData(byte[] data, int length)
    {
        m_VoicePlayer.OnNewSample( data, length );
    }
}
