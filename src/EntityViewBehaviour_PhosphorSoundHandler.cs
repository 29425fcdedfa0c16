/*
 * Plays a launch sound when the entity is dropped, and an impact sound whenever the model raises
 * the generic event named PhosphorImpactDamage. The event subscription is made in Setup and
 * removed in OnDestroyBehaviour.
 */
using UnityEngine;
using Warzone;

public class EntityViewBehaviour_PhosphorSoundHandler : EntityBehaviourBase<EntityView>
{
    public AudioSource LaunchSound;
    public AudioSource ImpactSound;
    public override string BehaviourId
    {
        get
        {
            return "PhosphorSoundHandler";
        }
    }
    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnGenericEvent += HandleGenericEvent;
    }

    private void HandleGenericEvent(string eventName, object ignoredValue)
    {
        if (eventName == "PhosphorImpactDamage")
        {
            ImpactSound.Play();
        }
    }

    protected override void HandleEntityDropped()
    {
        LaunchSound.Play();
    }

    protected override void OnDestroyBehaviour()
    {
        base.OnDestroyBehaviour();
        Model.OnGenericEvent -= HandleGenericEvent;
    }
}
