/*
 * Drives one entity's model and its modular behaviours from a Unity component. Initialize must be
 * called first. It runs Setup, which applies the ghost or player-slot material, orients the entity
 * and its rotation-unaffected root, sets up the behaviours, hides a ghost's shadow and scales the
 * health of single-player enemy bases. It then runs ConnectEvents, which routes damage-over-time
 * ticks into ReceiveWeaponEffect. Unity's per-frame Update then updates the behaviours, and
 * OnDestroy removes the DoT subscription.
 */
using System;
using TrueSync;
using UnityEngine;

public class EntityController : ModularBehaviour<EntityController>
{
    private const string LOG_TAG = "EntityController";
    /// <summary>
    /// Serialized so the model can be assigned in the Unity inspector.
    /// </summary>
    [SerializeField]
    public EntityModel Model;

    public virtual void Initialize()
    {
        // Setup runs before ConnectEvents, so DoT ticks only reach the controller once the model
        // and behaviours are prepared.
        Setup();
        ConnectEvents();
    }

    protected virtual void Setup()
    {
        UpdateMaterial();

        if (Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
        {
            // Player2 entities are turned 180 degrees about the z axis, so they face the opposite
            // way to Player1 entities.
            Model.OwnEntity.transform.Rotate(Vector3.forward,180f);
        }

        if (Model.RotationUnaffectedRoot)
        {
            // The root is corrected in single-player for every Player2 entity. In multiplayer it
            // is corrected only when the entity's slot differs from the local player's faction.
            // For example, a local Player2 viewing a Player1 entity gets the correction.
            bool hasToCorrectRot = false;

            if (GameManager.IsSinglePlayer)
            {
                if (Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
                {
                    hasToCorrectRot = true;
                }
            }
            else if (GameManager.IsMultiplayer)
            {
                if (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player1 &&
                    Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
                {
                    hasToCorrectRot = true;
                }
                else if (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player2 &&
                         Model.PlayerSlotBelongingTo == PlayerSlot.Player1)
                {
                    hasToCorrectRot = true;
                }
            }

            if (hasToCorrectRot)
            {
                Vector3 currRot = Model.RotationUnaffectedRoot.transform.localRotation.eulerAngles;

                // Adds 180 to the z Euler angle, so a local z of 0 becomes 180 and 90 becomes 270.
                Vector3 calcedRot = currRot + new Vector3(0f,0f,180f);
                Model.RotationUnaffectedRoot.transform.localRotation = Quaternion.Euler(calcedRot);
            }
        }

        // Behaviours are set up with this controller as their handler, after the material and
        // orientation changes above.
        SetupBehaviours(Model, this);


        if (Model.IsGhost && Model.Shadow != null)
        {
            Model.Shadow.SetActive(false);
        }

        // Applies only to Player2 base buildings in single-player. MaxHealth gets a permanent
        // multiplicative mod, then current health is set to the new maximum so the base starts
        // full. For example, a factor of 1.5 on a max of 1000 gives 1500 current and max health.
        if (Model.EntityConfig.EntityType == EntityType.Base && GameManager.IsSinglePlayer && Model.PlayerSlotBelongingTo == PlayerSlot.Player2)
        {
            float hpFactor = GameManager.Instance.CurrentMatchConfig.EnemyBaseBuildingHPFactor;
            StatModDefinition smd = StatModDefinition.GetPermamentModWithName("MaxHealth", hpFactor,StatModInfluenceType.Multiplicative);
            Model.AddStatMod(smd, OriginDefinition.GetStandardUndefinedOrigin());
            Model.CurrentHealth = (FP)Model.MaxHealth;
        }


    }

    private void UpdateMaterial()
    {
        if (Model.IsGhost)
        {
            Model.SetupMaterialForTargetSlot(MaterialTarget.Ghost);
        }
        else
        {
           Model.SetupMaterialForCurrentPlayerSlot();
        }
    }

    protected virtual void ConnectEvents()
    {
        Model.OnDoTTicked += HandleDoT;
    }

    private void HandleDoT(WeaponEffect damage, OriginDefinition origin)
    {
        // DoT ticks are converted to DamageOriginInfo and go through ReceiveWeaponEffect, so they
        // pass the same game-over, destroyed and shield-arc checks as direct hits.
        DamageOriginInfo orig = DamageOriginInfo.GetFromOriginDef(origin);
        ReceiveWeaponEffect(damage, orig);
    }

    protected virtual void DisconnectEvents()
    {
        Model.OnDoTTicked -= HandleDoT;
    }

    public void Update()
    {
        UpdateController();
    }

    public virtual void UpdateController()
    {
        UpdateBehaviours();
    }

    #region Damage and Death

    public void ReceiveWeaponEffect(WeaponEffect effect, DamageOriginInfo damageOrigin)
    {
        // A missing Level counts as the game not being over.
        bool isGameOver = Level.Instance != null && Level.Instance.CurrentGameState == MatchState.Over;
        bool isDestroyed = Model.IsDestroyed;

        if (isGameOver || isDestroyed)
        {
            return;
        }

        // Shields without the LimitedArc flag treat every hit as inside the arc. Limited-arc
        // shields test the origin position against the entity's transform.
        bool isInShieldArc = true;
        if (Model.EntityConfig.ShieldInfo.Type.HasFlag(ShieldType.LimitedArc))
        {
            isInShieldArc = Model.EntityConfig.ShieldInfo.TestIfInShieldArc(Model.OwnEntity.transform, damageOrigin.OriginPos);
        }

        Model.ApplyWeaponEffect(effect, damageOrigin, isInShieldArc);
    }

    private void Kill()
    {
        Model.Kill();
    }

    #endregion

    #region Cleanup

    public void OnDestroy()
    {
        // Unity calls this when the component is destroyed, and it removes the DoT handler that
        // ConnectEvents added.
        DisconnectEvents();
    }

    #endregion
}
