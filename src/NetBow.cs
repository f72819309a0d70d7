/*
 * Turns trigger or mouse input into a draw and release of an arrow, and keeps all clients in step.
 * Only the local owner reads input. It sends RPCs on the player's PhotonView that carry the
 * arguments StartHold and Release take. While an arrow is held, curPull and speedMod grow each
 * frame, and the arrow is pinned to the nock. On release, the arrow is unparented, placed where
 * the sender aimed, and fired. The bow's scale and offset are chosen by whether a controller is
 * connected, and this is checked again every frame.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class NetBow : MonoBehaviour {
	public Transform fire_pos;
    public Transform arrowNock;
    public NetArrow arrow_prefab;
    private NetArrow arrow;
	public float maxPull = 1.5f;
	public float drift = 3f;
	public float speedMod;
	private float curPull;
	private float ogSpeedMod;


	private bool holding;
	private AudioSource audioSrc;

    public Transform stringJoint;
    public GameObject shootEffect;
    public float shootSpeed;

    public AudioClip drawArrow;
    public AudioClip releaseArrow;

    public GameObject arrowPtr;

    private Reticle reticle;

	private Animator anim;

	public bool IsVisible { private set; get; }
	private NetPlayer m_Player;
	private GameObject m_BowModel;

	public float SizeWithoutController;
	public float SizeWithController;
	public Vector3 DeltaBowPositionWithController;
	bool m_IsControllerSize;
	[SerializeField] Transform m_Parent;

	void Awake () {
        m_Player = GetComponentInParent<NetPlayer>();
		reticle = FindObjectOfType<Reticle>();
		
		ogSpeedMod = speedMod;
		audioSrc = GetComponentInChildren<AudioSource>();
		anim = GetComponentInChildren<Animator>();

		m_BowModel = GetComponentInChildren<SkinnedMeshRenderer>().gameObject;

		CheckBowSize(true);
	}

	void Update () {
		// The trigger on the active Oculus controller and the left mouse button are treated as the
		// same input.
		var btnDown = OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active) || Input.GetMouseButtonDown(0);
		var btnUp = Input.GetMouseButtonUp(0) || OVRInput.GetUp(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active);

		if ( holding ) {
			// Hiding the bow in the middle of a draw also releases the arrow. Clients that do not
			// own this bow never send anything; they only animate the draw.
			if (m_Player.photonView.isMine && (btnUp || !IsVisible)) {
				SendRelease();
			} else {
				UpdateHold();
			}
		}

		else if (m_Player.photonView.isMine && btnDown && IsVisible)
			SendStartHold();

		
		CheckBowSize();
	}
	
	public void SetVisible(bool visible) {
        IsVisible = visible;
        if ((m_BowModel.gameObject.activeSelf != IsVisible))
			m_BowModel.gameObject.SetActive(IsVisible);
	} 
	 	 
	void CheckBowSize(bool initial = false) {
		// Bows of remote players always use the size without a controller, because isMine is false
		// for them.
		bool isControllerConnected = m_Player.photonView.isMine && NetGameManager.Instance.CameraRig.IsContorllerConnected;

		if (initial || (m_IsControllerSize != isControllerConnected)) {
			m_IsControllerSize = isControllerConnected;
			transform.localScale = Vector3.one * (m_IsControllerSize ? SizeWithController : SizeWithoutController);
			m_Parent.localPosition = m_IsControllerSize ? DeltaBowPositionWithController : Vector3.zero;
		}
	}

    void SendStartHold() {
        // The owner allocates the view id and sends it, so every client's copy of the arrow gets
        // the same PhotonView id.
        int viewId = PhotonNetwork.AllocateViewID();
        m_Player.photonView.RPC("OnStartHold", PhotonTargets.All, viewId);
    }

    void SendRelease() {
        m_Player.photonView.RPC("OnRelease", PhotonTargets.All, speedMod, fire_pos.position, fire_pos.forward);
    }

	void UpdateHold() {
		// At 1.4 per second, the default maxPull of 1.5 is reached after about 1.07 s. After that,
		// neither curPull nor speedMod grows any further.
		if (curPull >= maxPull) {
			return;
		}

		curPull += Time.deltaTime * 1.4f;
		speedMod += Time.deltaTime;

		arrow.transform.position = arrowNock.position;

		anim.Play("pull", -1, curPull);
	}

	public void StartHold(int viewId) {
        arrow = GameObject.Instantiate(arrow_prefab, fire_pos.position, fire_pos.rotation);
        arrow.GetComponent<PhotonView>().viewID = viewId;
        

        audioSrc.PlayOneShot(drawArrow);

        arrow.transform.SetParent(transform);

		holding = true;
	}


	public void Release(float remoteSpeedMod, Vector3 pos, Vector3 forward) {
		if (arrow == null) {
			return;
		}

		audioSrc.Stop();

        var effect = Instantiate(shootEffect, fire_pos.position, Quaternion.Euler(fire_pos.eulerAngles.x, fire_pos.eulerAngles.y, fire_pos.eulerAngles.z));
        effect.transform.parent = fire_pos;
		
        audioSrc.PlayOneShot(releaseArrow);

        anim.Play("release");
        arrow.GetComponent<AudioSource>().Play();
        // The 0.2 threshold uses this client's own pull, but the speed uses the sender's speedMod.
        // For example, a speedMod of 2 and a shootSpeed of 30 give 30 units/s along forward. A tap
        // shorter than about 0.14 s fires with only the unit forward vector.
        Vector3 v = curPull > 0.2f ? remoteSpeedMod /2 * forward * shootSpeed : forward;

        arrow.transform.SetParent(null);

        // The sender's fire position overrides the local one, so all copies start from the same
        // point.
        arrow.transform.position = pos;

        arrow.Fire(v, m_Player);

		// Resets the draw state so the next draw starts from zero.
		speedMod = ogSpeedMod;
		curPull = 0;
		arrow = null;

		holding = false;
	}
}
