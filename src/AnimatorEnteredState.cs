using System;
using UnityEngine;

/// <summary>
/// Sits on an animator state and reports entering it; StateId tells the states apart for code
/// that looks the behaviours up with GetBehaviours.
/// </summary>
public class AnimatorEnteredState : StateMachineBehaviour
{
    public string StateId;

    public event Action OnStateEntered;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnStateEntered != null)
        {
            OnStateEntered();
        }
    }
}
