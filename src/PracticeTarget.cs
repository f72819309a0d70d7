/*
 * When a locally owned arrow enters the trigger, broadcasts that arrow's OnAttackSuccess RPC to
 * all clients with this target's position and 0, then raises OnShoot.
 */
using UnityEngine;
using UnityEngine.Events;

public class PracticeTarget : MonoBehaviour {

    public UnityEvent OnShoot;
    
    private void OnTriggerEnter(Collider other)
    {
        var arrow = other.GetComponent<NetArrow>();
        if(arrow == null)
        {
            return;
        }

        // Only the arrow's owner reacts, so a hit sends one RPC instead of one per client.
        if(!arrow.photonView.isMine)
        {
            return;
        }

        arrow.photonView.RPC("OnAttackSuccess", PhotonTargets.All, transform.position, 0);
        if (OnShoot != null)
        {
            OnShoot.Invoke();
        }
    }
}
