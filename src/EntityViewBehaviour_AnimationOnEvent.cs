/*
 * Starts an animation when the entity is either dropped or deployed, as chosen by
 * AnimationEventTiming, by setting the animator's "Play" bool; nothing here sets it back to false.
 */
using UnityEngine;

public class EntityViewBehaviour_AnimationOnEvent : EntityBehaviourBase<EntityView> {

	#region Properties

    public Animator AnimatorOfAnimation;
    public enum EventType
    {
        OnDrop,
        OnDeploy
    }
    public EventType AnimationEventTiming;
    
    public override string BehaviourId
    {
        get { return "AnimationOnEvent"; }
    }
    #endregion

    #region Callbacks
    protected override void HandleEntityDeployed()
    {
        if(AnimationEventTiming == EventType.OnDeploy)
        {
            PlayAnimation();
        }
    }

    protected override void HandleEntityDropped()
    {
        if(AnimationEventTiming == EventType.OnDrop)
        {
            PlayAnimation();
        }
    }
    #endregion

    #region Functional
    private void PlayAnimation()
    {
        // The animator must define a bool parameter named "Play"; the transition it drives is set
        // up in the animator controller.
        AnimatorOfAnimation.SetBool("Play", true);
    }
    #endregion

    #region Destruction
    protected override void OnDestroyBehaviour()
    {
        
    }
    #endregion
}
