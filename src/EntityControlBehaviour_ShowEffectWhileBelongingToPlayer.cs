/*
 * Fires the show or hide animator trigger as the entity changes player side. It shows when the
 * entity switches to SlotToShowEffectFor and hides when it leaves that slot.
 * CurrentlyShowingEffect prevents repeated triggers.
 */
using Zalvitia.Common;
using TrueSync;
using UnityEngine;
using Warzone.Helper;
using Warzone.Systems;

public class EntityControlBehaviour_ShowEffectWhileBelongingToPlayer : EntityBehaviourBase<EntityView>
{
    public PlayerSlot SlotToShowEffectFor;
    public Animator AnimationAnimator;
    public bool OnlyShowWhenDead;

    public string ShowTriggerName;
    public string HideTriggerName;

    private bool CurrentlyShowingEffect;

    public override string BehaviourId
    {
        get { return "ShowEffectWhileBelongingToPlayer"; }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        CurrentlyShowingEffect = false;
        Model.OnSwitchPlayerSide += HandlePlayerSideChanged;
    }

    private void HandlePlayerSideChanged(Entity ignoredEntity, PlayerSlot ignoredOldSlot, PlayerSlot newPlayerSlot)
    {
        // With OnlyShowWhenDead set, side switches of a living entity are ignored, so the flag and
        // the animator keep their earlier state.
        if (OnlyShowWhenDead && !Model.IsDestroyed)
        {
            return;
        }
        if (newPlayerSlot == SlotToShowEffectFor)
        {
            // The effect is already showing, so a repeated switch onto the slot sets no trigger
            // again.
            if (CurrentlyShowingEffect)
            {
                return;
            }
            CurrentlyShowingEffect = true;
            AnimationAnimator.SetTrigger(ShowTriggerName);
        }
        else
        {
            if (!CurrentlyShowingEffect)
            {
                return;
            }
            CurrentlyShowingEffect = false;
            AnimationAnimator.SetTrigger(HideTriggerName);
        }
    }
}
