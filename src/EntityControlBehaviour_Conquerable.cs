/*
 * Turns the entity into a capture point. Each frame it works out who occupies the area relative to
 * the local player, moves Model.ConquerStatus toward +1 for the local player or -1 for the other,
 * and sets CurrentConquerOwner at those extremes or back to NoOne at 0 or when the status sign
 * turns against the owner. Owner changes come back through OnCurrentConquerOwnerChanged, which
 * switches the entity's slot and may revive it. Positive status always means the local player, so
 * the sign depends on which client runs the code.
 */
using UnityEngine;

public class EntityControlBehaviour_Conquerable : EntityBehaviourBase<EntityController>
{
    public override string BehaviourId { get { return "Conquerable"; } }

    public Triggerable2DColliderRelay ConquerAreaColliderRelay;

    public float GainSpeed;

    public float LooseSpeed;

    public OccupationType CurrentOccupation;

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        CurrentOccupation = OccupationType.NoOne;

        // Marks the entity as conquerable in its GenericData.
        Model.GenericData.SetBool("IsConquerable", true);

        Model.OnCurrentConquerOwnerChanged += HandleCurrentConquerOwnerChanged;
    }

    private void HandleCurrentConquerOwnerChanged(OwnerType newOwner)
    {
        PlayerSlot newOwnerSlot = MapOwnerTypeToPlayerSlot(newOwner);

        Model.SwitchPlayer(newOwnerSlot);
        if (newOwnerSlot != PlayerSlot.Neutral)
        {
            // Revival is skipped while NeedsToRecoverAfterSwitch is set.
            if (!Model.GenericData.GetBool("NeedsToRecoverAfterSwitch"))
                Model.Revive();

            if (Model.GenericData.HasField("InactiveAfterGettingKilled"))
                Model.GenericData.SetBool("InactiveAfterGettingKilled", false);
        }

    }

    private PlayerSlot MapOwnerTypeToPlayerSlot(OwnerType ownerType)
    {
        switch (ownerType)
        {
            case OwnerType.NoOne:
                return PlayerSlot.Neutral;

            case OwnerType.LocalPlayer:
                // Without a GameManager, Player1 is taken as the local slot and Player2 as the
                // other.
                PlayerSlot playerSlot = PlayerSlot.Player1;

                if (GameManager.Instance != null)
                {
                    playerSlot = GameManager.Instance.LocalPlayerFaction;
                }

                return playerSlot;

            case OwnerType.OtherPlayer:
                PlayerSlot otherSlot = PlayerSlot.Player2;

                if (GameManager.Instance != null)
                {
                    otherSlot = Player.GetEnemySlotForSlot(GameManager.Instance.LocalPlayerFaction);
                }

                return otherSlot;

            default:
                Debug.LogError("Missing mapping for OwnerType: " + ownerType);
                return PlayerSlot.Neutral;
        }
    }

    protected override void UpdateBehaviour()
    {
        if (!IsEnabled)
            return;

        UpdateCurrentOccupation();
        UpdateConquerStatus();
        UpdateController(Model.ConquerStatus);
    }

    private void UpdateCurrentOccupation()
    {
        OccupationType occupationInquestion = OccupationType.NoOne;

        foreach (var unit in ConquerAreaColliderRelay.TrackedEntities)
        {
            OwnerType unitType = OwnerType.NoOne;
            PlayerSlot localPlayerSlot = PlayerSlot.Player1;

            if (GameManager.Instance != null)
            {
                localPlayerSlot = GameManager.Instance.LocalPlayerFaction;
            }

            // Units in windwalk don't count as occupants.
            if (unit.Model.GenericData.HasField("InWindwalk") && unit.Model.GenericData.GetBool("InWindwalk"))
            {
                continue;
            }

            // Any unit not in the local slot, neutral ones included, counts as the other player.
            if (unit.Model.PlayerSlotBelongingTo == localPlayerSlot)
            {
                unitType = OwnerType.LocalPlayer;
            }
            else
            {
                unitType = OwnerType.OtherPlayer;
            }

            // For example, one local unit and one enemy unit give Both, which leaves the status
            // unchanged this frame.
            switch (unitType)
            {
                case OwnerType.LocalPlayer:
                    if (occupationInquestion == OccupationType.NoOne)
                        occupationInquestion = OccupationType.LocalPlayer;
                    else if (occupationInquestion == OccupationType.OtherPlayer)
                        occupationInquestion = OccupationType.Both;
                    break;

                case OwnerType.OtherPlayer:
                    if (occupationInquestion == OccupationType.NoOne)
                        occupationInquestion = OccupationType.OtherPlayer;
                    else if (occupationInquestion == OccupationType.LocalPlayer)
                        occupationInquestion = OccupationType.Both;
                    break;
            }
        }

        CurrentOccupation = occupationInquestion;
    }

    private void UpdateConquerStatus()
    {
        float newConquerStatus = 0;

        switch (CurrentOccupation)
        {
            case OccupationType.NoOne:
                if (Model.CurrentConquerOwner == OwnerType.NoOne)
                {
                    // Decays toward zero. With status 0.3, LooseSpeed 2 and deltaTime 0.02, the
                    // step is -0.04. When the remaining status is no bigger than the step, the
                    // step becomes -status so it lands on exactly 0.
                    newConquerStatus = Mathf.Sign(Model.ConquerStatus) * -1.0f * Time.deltaTime * LooseSpeed;

                    if (Mathf.Abs(Model.ConquerStatus) <= Mathf.Abs(newConquerStatus))
                    {
                        newConquerStatus = -Model.ConquerStatus;
                    }
                }
                else
                {
                    // An owned point left empty drifts by the owner enum's integer value times
                    // GainSpeed per second.
                    newConquerStatus = ((int)Model.CurrentConquerOwner) * Time.deltaTime * GainSpeed;
                }
                break;

            case OccupationType.Both:
                break;

            case OccupationType.LocalPlayer:
                // The local player first undoes the other side's progress at LooseSpeed, and gains
                // at GainSpeed once the status is 0 or above; the other player's case mirrors
                // this.
                newConquerStatus = 1.0f * Time.deltaTime;

                if (Model.ConquerStatus < 0)
                {
                    newConquerStatus *= LooseSpeed;
                }
                else
                {
                    newConquerStatus *= GainSpeed;
                }
                break;

            case OccupationType.OtherPlayer:
                newConquerStatus = -1.0f * Time.deltaTime;

                if (Model.ConquerStatus > 0)
                {
                    newConquerStatus *= LooseSpeed;
                }
                else
                {
                    newConquerStatus *= GainSpeed;
                }
                break;
        }

        // UpdateController checks for exactly 1 and -1, so ownership is only taken when the status
        // lands on those values.
        Model.AdjustConquerStatus(newConquerStatus);
    }

    private void UpdateController(float conquerFill)
    {
        // For example, with owner OtherPlayer and the status rising to 0.1, the owner resets to
        // NoOne.
        if (conquerFill == 0)
        {
            Model.CurrentConquerOwner = OwnerType.NoOne;
        }
        else if (conquerFill > 0 && Model.CurrentConquerOwner == OwnerType.OtherPlayer)
        {
            Model.CurrentConquerOwner = OwnerType.NoOne;
        }
        else if (conquerFill < 0 && Model.CurrentConquerOwner == OwnerType.LocalPlayer)
        {
            Model.CurrentConquerOwner = OwnerType.NoOne;
        }
        else if (conquerFill == 1)
        {
            Model.CurrentConquerOwner = OwnerType.LocalPlayer;
        }
        else if (conquerFill == -1)
        {
            Model.CurrentConquerOwner = OwnerType.OtherPlayer;
        }
    }

    protected override void BehaviourEnabled()
    {
        base.BehaviourEnabled();

        // The collider and status are reset only when IsEnabled is still false after the base
        // call.
        if (IsEnabled)
            return;

        ConquerAreaColliderRelay.SetColliderEnabled(true);
        // Re-enabling starts the capture again from a neutral 0.
        Model.SetConquerStatus(0);
    }

    protected override void BehaviourDisabled()
    {
        base.BehaviourDisabled();

        if (!IsEnabled)
            return;

        ConquerAreaColliderRelay.SetColliderEnabled(false);
    }

    protected override void OnDestroyBehaviour()
    {
        Model.OnCurrentConquerOwnerChanged -= HandleCurrentConquerOwnerChanged;
    }

}
