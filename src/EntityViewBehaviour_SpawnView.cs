/*
 * Plays a spawn animation when the model's stat-mod system ticks the SpawnUnit stat while the
 * behaviour is enabled. Only the Animation view type is handled; any other SpawnViewType logs an
 * error and shows nothing.
 */
using UnityEngine;
using Warzone;

public class EntityViewBehaviour_SpawnView : EntityBehaviourBase<EntityView>
{
    public Animator SpawnAnimator;
    public SpawnViewType SpawnViewType;
    private readonly string ANIMATOR_SPAWN_TRIGGERNAME = "spawn";
    public override string BehaviourId
    {
        get
        {
            return "SpawnView";
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        Model.OnStatModSystemTick += HandleStatModTicked;
    }

    /// <summary>
    /// Declared virtual, so a subclass can override it. Ticks that arrive while IsEnabled is false
    /// are dropped, not queued.
    /// </summary>
    protected virtual void HandleStatModTicked(string statName, float statValue)
    {
        if (!IsEnabled)
        {
            return;
        }
        if (statName == "SpawnUnit")
        {
            HandleSpawnUnitTriggered();
        }
    }

    private void HandleSpawnUnitTriggered()
    {
        switch (SpawnViewType)
        {
            case SpawnViewType.Animation:
                PlaySpawnAnimation();
                break;
            default:
                Debug.LogError("SpawnView: Unhandled SpawnViewType: " + SpawnViewType);
                break;
        }
    }

    private void PlaySpawnAnimation()
    {
        SpawnAnimator.SetTrigger(ANIMATOR_SPAWN_TRIGGERNAME);
    }
}
