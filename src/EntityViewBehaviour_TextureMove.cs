/*
 * Scrolls the main texture offset of one material on every update while the MoveTexture flag is
 * set, and MoveCondition decides that flag. Always sets it at Setup. OnEntityMove follows whether
 * the action state is Moving. OnEntityInWindwalkForLocalPlayer follows the InWindwalk generic
 * value for entities of the local player's faction. Whatever the condition, a player-side switch
 * sets the flag for any non-neutral owner, and destruction clears it.
 */
using UnityEngine;

public class EntityViewBehaviour_TextureMove : EntityBehaviourBase<EntityView> {
    public enum MoveTextureCondition {
        Always,
        IsOnAnyPlayerSide,
        OnEntityMove,
        OnEntityInWindwalkForLocalPlayer
    }
    /// <summary>
    /// IsOnAnyPlayerSide has no check of its own; it only starts scrolling through the player-side
    /// switch handler, which applies to every condition.
    /// </summary>
    public MoveTextureCondition MoveCondition;

    public Renderer TargetRenderer;
    public int MaterialIndex;
    public float Speed;

    [Range(-1f, 1f)]
    public float OffsetX;
    [Range(-1f, 1f)]
    public float OffsetY;

    // Control flags
    private bool MoveTexture = false;

    public override string BehaviourId {
        get {
            return "MoveTexture";
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler) {
        base.Setup(model, behaviourHandler);

        Model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
        MoveTexture = false;

        if (MoveCondition == MoveTextureCondition.Always) {
            MoveTexture = true;
        }
        Model.OnCurrentActionStateChanged += HandleActionStateChanged;
        Model.OnDestroyed += HandleUnitDestroyed;
        Model.GenericData.OnValueChanged += HandleGenericValueChanged;
    }

    private void HandleGenericValueChanged(string valueName) {
        if(valueName == "InWindwalk") {
            if (MoveCondition == MoveTextureCondition.OnEntityInWindwalkForLocalPlayer
                && Model.PlayerSlotBelongingTo == GameManager.Instance.LocalPlayerFaction) {
                bool isInWindwalk = Model.GenericData.GetBool("InWindwalk");
                // Leaving windwalk sets the offset back to zero, so the texture returns to its
                // starting position instead of stopping partway through a scroll.
                if (!isInWindwalk) {
                    // Reset to zero instance
                    TargetRenderer.materials[MaterialIndex].SetTextureOffset("_MainTex", Vector2.zero);
                }
                MoveTexture = isInWindwalk;
            }
        }
    }

    private void HandleUnitDestroyed(Entity ignoredEntity) {
        // Detaches itself on the first destroy notification, so later notifications have no effect
        // here.
        Model.OnDestroyed -= HandleUnitDestroyed;
        MoveTexture = false;
    }

    private void HandleActionStateChanged(EntityActionState newState) {
        switch (newState) {
            case EntityActionState.Moving:
                if (MoveCondition == MoveTextureCondition.OnEntityMove) {
                    MoveTexture = true;
                }
                break;
            default:
                if (MoveCondition == MoveTextureCondition.OnEntityMove) {
                    MoveTexture = false;
                }
                break;
        }
    }

    protected override void UpdateBehaviour() {
        if (MoveTexture) {
            UpdateTexturePos();
        }
    }

    private void UpdateTexturePos() {
        // The offset moves by the direction times Speed per second. OffsetX 0.5, Speed 2 and
        // deltaTime 0.02 add 0.02 to x this frame.
        float xOffset = OffsetX * Time.deltaTime * Speed;
        float yOffset = OffsetY * Time.deltaTime * Speed;
        // Renderer.materials returns instanced copies, so the scroll affects only this renderer.
        // The offset is read and written back each frame, so it accumulates over time.
        Vector2 oldOffset = TargetRenderer.materials[MaterialIndex].GetTextureOffset("_MainTex");
        TargetRenderer.materials[MaterialIndex].SetTextureOffset("_MainTex", new Vector2(oldOffset.x + xOffset, oldOffset.y + yOffset));
    }

    /// <summary>
    /// Any side switch restarts scrolling unless the new owner is neutral, whatever MoveCondition
    /// says.
    /// </summary>
    private void HandlePlayerSideSwitched(Entity ignoredEntity, PlayerSlot ignoredOldSlot, PlayerSlot ignoredNewSlot) {
        MoveTexture = true;
        if (Model.PlayerSlotBelongingTo == PlayerSlot.Neutral) {
            MoveTexture = false;
        }
    }

    protected override void HandleUnitDesroyed(Entity obj) {
        Model.OnSwitchPlayerSide -= HandlePlayerSideSwitched;
    }
}
