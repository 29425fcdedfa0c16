using System;
using UnityEngine;

/// <summary>
/// Sits on an animation's last state; entering that state means the animation has finished.
/// </summary>
public class AnimatorFinished : StateMachineBehaviour
{
    public event Action OnStateEntered;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnStateEntered != null)
        {
            OnStateEntered();
        }
    }
}
