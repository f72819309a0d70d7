using UnityEngine;

/// <summary>
/// Add this script to any parent game object of a child PhotonView object. It takes localPosition/rotation/scale of the child and applies it to its parent.
/// Also PhotonView is used to OnPhotonSerializeView synchronization.
/// </summary>
[RequireComponent(typeof(PhotonView))]
[AddComponentMenu("Photon Networking/Photon Transform View Child")]
public class PhotonTransformViewChild : MonoBehaviour, IPunObservable
{
    #region Variables

    #region Serialized In Editor

    /// <summary>
    /// Targeted transform. Not neccesarily a parent of the child transform.
    /// </summary>
    [SerializeField]
    private Transform m_TargetTransform;

    #endregion

    #region Private Variables

    /// <summary>
    /// Cached local position. Used to get a delta of local position between OnPhotonSerializeView calls to send position offset. Also it is used for prediction.
    /// </summary>
    private PhotonTransformViewPositionControl m_PositionControl;

    /// <summary>
    /// Cached local rotation. Used to get a delta of local rotation between OnPhotonSerializeView calls to send rotation offset. Also it is used for prediction.
    /// </summary>
    private PhotonTransformViewRotationControl m_RotationControl;

    /// <summary>
    /// Cached local position. Used to get a delta of local scale between OnPhotonSerializeView calls to send scale offset. Also it is used for prediction.
    /// </summary>
    private PhotonTransformViewScaleControl m_ScaleControl;

    /// <summary>
    /// Cached PhotonView. This script requires PhotonView.
    /// </summary>
    private PhotonView m_PhotonView;

    /// <summary>
    /// Tells if this object got any synchronization data from the network.
    /// </summary>
    private bool m_ReceivedNetworkUpdate = false;

    /// <summary>
    /// Helps to mitigate lag on network receive.
    /// </summary>
    private bool m_firstTake = false;

    /// <summary>
    /// Model for the synchronized position. This script requires this model to be set properly.
    /// </summary>
    [SerializeField]
    private PhotonTransformViewPositionModel m_PositionModel = new PhotonTransformViewPositionModel();

    /// <summary>
    /// Model for the synchronized rotation. This script requires this model to be set properly.
    /// </summary>
    [SerializeField]
    private PhotonTransformViewRotationModel m_RotationModel = new PhotonTransformViewRotationModel();

    /// <summary>
    /// Model for the synchronized scale. This script requires this model to be set properly.
    /// </summary>
    [SerializeField]
    private PhotonTransformViewScaleModel m_ScaleModel = new PhotonTransformViewScaleModel();
    #endregion

    #endregion

    #region Properties

    public Transform TargetTransform
    {
        get
        {
            // Falls back to this object's transform when unset. All values read and written are
            // local-space, relative to the target's parent.
            return m_TargetTransform == null ? transform : m_TargetTransform;
        }
    }

    #endregion

    #region MonoBehaviour Methods

    #region Awake

    /// <summary>
    /// Caching components on desired GameObject.
    /// </summary>
    private void Awake()
    {
        m_PhotonView = GetComponent<PhotonView>();
        m_PositionControl = new PhotonTransformViewPositionControl( m_PositionModel );
        m_RotationControl = new PhotonTransformViewRotationControl( m_RotationModel );
        m_ScaleControl = new PhotonTransformViewScaleControl( m_ScaleModel );
    }

    #endregion

    #region OnEnable

    /// <summary>
    /// Make a mental note when script just turned on.
    /// This is really important to make sure interpolation doesn't interfere.
    /// </summary>
    private void OnEnable()
    {
        // Each enable makes the next received state apply directly instead of being smoothed, so a
        // re-enabled object does not glide from a stale pose.
        m_firstTake = true;
    }

    #endregion

    #region Update

    /// <summary>
    /// Main component's logic based on Photon's view IsMine propertie.
    /// Handles extrapolation or smoothing of other's users position/rotation/scale.
    /// </summary>
    private void Update()
    {
        // The owner is the source of the state, so only non-owners interpolate, and only while
        // connected.
        if (m_PhotonView == null || m_PhotonView.isMine == true || PhotonNetwork.connected == false)
        {
            return;
        }

        UpdatePosition();
        UpdateRotation();
        UpdateScale();
    }

    /// <summary>
    /// When this script is used outside of the Update function, these values can be set manually to make them in sync with networked object.
    /// </summary>
    /// <param name="speed"></param>
    /// <param name="turnSpeed"></param>
    public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
    {
        // Forwards to the position control only.
        m_PositionControl.SetSynchronizedValues( speed, turnSpeed );
    }

    /// <summary>
    /// Position update.
    /// </summary>
    private void UpdatePosition()
    {
        // Until a first state has been read, the local pose is left untouched.
        if (m_PositionModel.SynchronizeEnabled == false || m_ReceivedNetworkUpdate == false)
        {
            return;
        }

        TargetTransform.localPosition = m_PositionControl.UpdatePosition( TargetTransform.localPosition );
    }

    /// <summary>
    /// Rotation update.
    /// </summary>
    private void UpdateRotation()
    {
        if (m_RotationModel.SynchronizeEnabled == false || m_ReceivedNetworkUpdate == false)
        {
            return;
        }

        TargetTransform.localRotation = m_RotationControl.GetRotation( TargetTransform.localRotation );
    }

    /// <summary>
    /// Scale update.
    /// </summary>
    private void UpdateScale()
    {
        if (m_ScaleModel.SynchronizeEnabled == false || m_ReceivedNetworkUpdate == false)
        {
            return;
        }

        TargetTransform.localScale = m_ScaleControl.GetScale( TargetTransform.localScale );
    }

    #endregion

    #endregion

    #region Photon Methods

    /// <summary>
    /// Everything happens in here.
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="info"></param>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The same calls both write and read. The position, rotation, scale order must be the same
        // on sender and receiver, because a PhotonStream is read in the order it was written.
        m_PositionControl.OnPhotonSerializeView( TargetTransform.localPosition, stream, info );
        m_RotationControl.OnPhotonSerializeView( TargetTransform.localRotation, stream, info );
        m_ScaleControl.OnPhotonSerializeView( TargetTransform.localScale, stream, info );

        // The error gizmo is drawn only on receiving copies.
        if (m_PhotonView.isMine == false && m_PositionModel.DrawErrorGizmo == true)
        {
            DoDrawEstimatedPositionError();
        }

        if (stream.isReading == true)
        {
            m_ReceivedNetworkUpdate = true;

            // force latest data to avoid initial drift
            if (m_firstTake == true)
            {
                // The snap runs after the controls have read this stream, so the GetNetwork values
                // are the ones just received.
                m_firstTake = false;
                if (m_PositionModel.SynchronizeEnabled == true)
                {
                    TargetTransform.localPosition = m_PositionControl.GetNetworkPosition();
                }

                if (m_RotationModel.SynchronizeEnabled == true)
                {
                    TargetTransform.localRotation = m_RotationControl.GetNetworkRotation();
                }

                if (m_ScaleModel.SynchronizeEnabled == true)
                {
                    TargetTransform.localScale = m_ScaleControl.GetNetworkScale();
                }
            }
        }
    }

    #endregion

    #region Private Methods

    private void DoDrawEstimatedPositionError()
    {
        Vector3 targetPosition = m_PositionControl.GetNetworkPosition();
        if (TargetTransform.parent != null)
        {
            // Converts to world space by offset only; the parent's rotation and scale are not
            // applied.
            targetPosition = TargetTransform.parent.position + targetPosition; //origin is parent
        }

        // Lines last 2 seconds. Red joins the estimate to the actual pose, and vertical markers go
        // green at the actual pose and red at the estimate.
        Debug.DrawLine( targetPosition, TargetTransform.position, Color.red, 2f );
        Debug.DrawLine( TargetTransform.position, TargetTransform.position + Vector3.up, Color.green, 2f );
        Debug.DrawLine( targetPosition, targetPosition + Vector3.up, Color.red, 2f );
    }

    #endregion
}
