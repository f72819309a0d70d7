/*
 * Flags IsInIdleState while the Animator is inside the state this behaviour is attached to;
 * HeadAnimator polls it every frame.
 */
using UnityEngine;

public class IdleFinder : StateMachineBehaviour {

    public bool IsInIdleState { get; private set; }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        IsInIdleState = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        IsInIdleState = false;
    }
}
