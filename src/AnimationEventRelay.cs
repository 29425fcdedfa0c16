/*
 * Forwards Unity animator events to a component on another GameObject. Each event method finds the
 * target's IAnimationEventTarget through GetComponentWithInterface on every call, then passes it
 * the name stored at a fixed position in EventNames.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationEventRelay : MonoBehaviour
{
    [System.Serializable]
    public class EventTargetGameObject
    {
        public GameObject EventTargetGO;

        public IAnimationEventTarget AnimationEventTarget
        {
            get
            {
                return Warzone.Helper.GameObjectExtensions.GetComponentWithInterface<IAnimationEventTarget>(EventTargetGO);
            }
        }
    }

    public EventTargetGameObject EventTarget;
    /// <summary>
    /// The list is read by position: AnimatorEventOne uses element 0, Two uses 1 and Three uses 2.
    /// It must have an entry for every event that is wired up.
    /// </summary>
    public List<string> EventNames;

    #region animator event implementations

    public void AnimatorEventOne()
    {
        EventTarget.AnimationEventTarget.HandleEventWithName(EventNames[0]);
    }

    public void AnimatorEventTwo()
    {
        EventTarget.AnimationEventTarget.HandleEventWithName(EventNames[1]);
    }

    public void AnimatorEventThree()
    {
        EventTarget.AnimationEventTarget.HandleEventWithName(EventNames[2]);
    }

    #endregion
}
