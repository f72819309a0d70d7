/*
 * Drives a networked arrow: it stays still until Fire gives it a velocity and gravity, then it
 * turns to face its flight path. The owning client alone tests for hits and broadcasts them
 * through RPCs, so every copy scores, plays the hit sound, spawns the effect and removes itself.
 * If nothing is hit, the arrow is destroyed after ten seconds.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;

public class NetArrow : Photon.MonoBehaviour {

	public GameObject EnemyHit;
	private bool b_fire;
	public float arrow_speed = 10f;
	private Rigidbody rb;
	public AudioClip arrowHit;
	private AudioSource audioSrc;
	private NetPlayer ownerPlayer;


	// Use this for initialization
	void Awake () {
		rb = GetComponent<Rigidbody>();
		// Gravity stays off until Fire, so the arrow does not drop while it sits on the bow.
		rb.useGravity = false;
		this.audioSrc = this.GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		if ( b_fire ) {
			// Facing the velocity each frame makes the arrow tip downward along its falling arc.
			transform.rotation = Quaternion.LookRotation(rb.velocity);
		}
	}

	void OnTriggerEnter(Collider col) {
		// Only the owning client tests hits, so each hit is reported once rather than once per
		// client.
		if (!photonView.isMine) {
			return;
		}

		var tg = col.GetComponent<DamagePart>();

		if (tg == null) {
			return;
		}
		if (ownerPlayer == null || !ownerPlayer.IsAlive) {
			return;
		}

        // Ignores parts owned by the same Photon player as the arrow, so players cannot hit
        // themselves.
        if (tg.Owner.photonView.owner == photonView.owner) {
            return;
        }


        Debug.Log("Damage : " + tg.DamangeAmount + " Owner : " + tg.Owner.photonView.owner);
        tg.Owner.photonView.RPC("OnGetHit", PhotonTargets.All, tg.DamangeAmount);

        // This is sent on the arrow's own view so that every client's copy of this arrow plays the
        // effect and is removed.
        photonView.RPC("OnAttackSuccess", PhotonTargets.All, col.transform.position, tg.DamangeAmount);
	}

	[PunRPC]
	public void OnAttackSuccess (Vector3 effectPos, int damage) {
		NetGameManager.Instance.Score_Damage(ownerPlayer, damage);

		audioSrc.PlayOneShot(arrowHit);
		// Raises the hit effect half a unit above the struck collider's position.
		Vector3 effectOffset = new Vector3(0f, 0.5f);
   		Instantiate(EnemyHit, effectPos + effectOffset, Quaternion.Euler(-90, 0, 0));
   		Destroy(gameObject);
   		StartCoroutine(DestroyArrow(-1f));
   	}


	public void Fire (Vector3 velocity, NetPlayer player) {
		ownerPlayer = player;
		rb.useGravity = true;
		b_fire = true;
		rb.velocity = velocity;
		transform.rotation = Quaternion.LookRotation(velocity);
		// This is the fallback lifetime for an arrow that never triggers a hit.
		StartCoroutine(DestroyArrow(10.0f));
	}

	IEnumerator DestroyArrow (float time) {
		// A negative time destroys at once; the view id is released with the destroy, as a
		// coroutine stops when its object is destroyed.
		if (time > 0f) {
			yield return new WaitForSeconds(time);
		}
		PhotonNetwork.UnAllocateViewID(photonView.viewID);
		Destroy(gameObject);
		yield return null;
	}
}
