/*
 * Gives the owning player 1 energy point every EnergyGenerationSpeed seconds, starting once the
 * entity is dropped. Setup looks up the player from the entity's slot; a neutral entity only logs
 * an error and gets no target player.
 */
using UnityEngine;

public class EntityControlBehaviour_CreateEnergy : EntityBehaviourBase<EntityController>
{
    public override string BehaviourId { get { return "CreateEnergy"; } }

    private Player TargetPlayer;

    private float TimeSinceLastEngeryGenerated;

    private bool GenerateEnergy;

    /// <summary>
    /// Seconds per energy point; 0.5 gives 2 points per second.
    /// </summary>
    private float EnergyGenerationSpeed = 0.5f;

    protected override void Setup(EntityModel model, EntityController controller)
    {
        base.Setup(model, controller);

        if (Model.PlayerSlotBelongingTo != PlayerSlot.Neutral)
        {
            TargetPlayer = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);
        }
        else
        {
            Debug.LogError("CreateEnegery: Behaviour not allowed on neutral entity!");
        }
    }

    protected override void UpdateBehaviour()
    {
        if (!GenerateEnergy)
            return;

        TimeSinceLastEngeryGenerated += Time.deltaTime;

        if (TimeSinceLastEngeryGenerated >= EnergyGenerationSpeed)
        {
            // Subtracting instead of resetting keeps the leftover time, so 0.52 leaves 0.02. At
            // most one point is given per frame.
            TimeSinceLastEngeryGenerated -= EnergyGenerationSpeed;
            GiveEnergyToPlayer();
        }
    }

    private void GiveEnergyToPlayer()
    {
        TargetPlayer.AdjustEnergyPoints(1);
    }

    protected override void OnDestroyBehaviour()
    {
        
    }

    protected override void HandleEntityDropped()
    {
        // Restarts the accumulator and turns generation on; no method in this class sets it back
        // to false.
        TimeSinceLastEngeryGenerated = 0;
        GenerateEnergy = true;
    }

    protected override void HandleEntityDeployed()
    {
        
    }
}
