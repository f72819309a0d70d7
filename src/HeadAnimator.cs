/*
 * Each late frame, turns this object smoothly toward the head dummy's level forward direction.
 * While IdleFinder reports idle, it also overrides the head bone with the dummy's rotation plus a
 * fixed Euler offset.
 */
using UnityEngine;

public class HeadAnimator : MonoBehaviour {

    [SerializeField]
    private Transform m_HeadDummy;

    [SerializeField]
    private Transform m_HeadBone;

    [SerializeField]
    private Vector3 m_HeadDelta;

    [SerializeField]
    private Animator m_Animator;
    private IdleFinder m_IdleFinder;

	// Use this for initialization
	void Awake () {
        m_IdleFinder = m_Animator.GetBehaviour<IdleFinder>();
	}

    private void LateUpdate()
    {
        Vector3 forward = m_HeadDummy.forward;
        forward.y = 0;
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(forward), Time.deltaTime * 3f);

        // LateUpdate runs after the Animator, so this bone write survives the current frame's
        // animation pose.
        if (m_IdleFinder.IsInIdleState)
        {
            m_HeadBone.rotation = m_HeadDummy.rotation * Quaternion.Euler(m_HeadDelta);
        }
    }
}
