/*
 * Animator state behaviour that looks up the AIController on the animated object during each state
 * update.
 */
using UnityEngine;

public class AIBehaviour_Test : StateMachineBehaviour
{
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AIController ai = animator.GetComponent<AIController>();
    }
}
