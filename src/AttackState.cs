/*
 * When its flags are set, this animator state behaviour writes EnterID or ExitID into the
 * animator's "AttackID" integer on state entry or exit. On every entry it also zeroes the
 * MotionTimer of an AttackController on the animator's object.
 */
using UnityEngine;

public class AttackState : StateMachineBehaviour
{
    public bool IsSetEnterID;
    public int  EnterID;

    public bool IsSetExitID;
    public int  ExitID;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (IsSetEnterID)
        {
            animator.SetInteger("AttackID", EnterID);
        }

        if (animator.TryGetComponent(out AttackController attack))
        {
            attack.MotionTimer = 0;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (IsSetExitID)
        {
            animator.SetInteger("AttackID", ExitID);
        }
    }
}
