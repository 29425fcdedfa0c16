/*
 * Keeps an entity's model in step across Photon clients, with the master client deciding and other
 * clients applying through the matching PunRPC methods. Every SyncWindow seconds UpdateSync
 * broadcasts each attack handler's target plus a lifeline, and SyncAttackHandlerTarget and
 * SyncAggroTarget push changes as they happen. Health and conquer status go to every client by RPC
 * in multiplayer and straight to the model in single player. Targets travel as photon view ids,
 * with -1 for none, and are resolved back through Level.Instance; AssignId sets this entity's view
 * id.
 */
using UnityEngine;

public class Entity : Photon.PunBehaviour
{
    public EntityModel Model;
    public EntityController Controller;
    public EntityView View;

    public Collider2D BodyCollider;
    [System.NonSerialized]
    public string EntityId;

    /// <summary>
    /// Seconds gathered towards the next periodic sync; UpdateSync carries any leftover past
    /// SyncWindow into the next window.
    /// </summary>
    float CurrentSyncTime = 0;
    float TimeSinceLastLifeLine = 0;
    float SyncWindow = .25f;

    float LifeLineWindow = 20.0f;

    /// <summary>
    /// With the default overrideId of -1 a view id is generated for this entity; any other value is
    /// registered to it as given, e.g. AssignId(1005) registers and uses 1005. Either way the
    /// result is written to photonView.viewID.
    /// </summary>
    public void AssignId(int overrideId = -1, bool useSeededRandom = true)
    {
        int idToAssign;
        if (overrideId == -1)
            idToAssign = PhotonViewIdGenerator.GenerateIdForEntity(this, useSeededRandom);
        else
        {
            idToAssign = overrideId;
            PhotonViewIdGenerator.RegisterIdToEntity(this, idToAssign);
        }

        this.photonView.viewID = idToAssign;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

    }

    public void Update()
    {
        UpdateSync();
    }

    /// <summary>
    /// Sync every [SyncWindow] seconds
    /// </summary>
    public void UpdateSync()
    {
        if (this.photonView != null && this.photonView.viewID == 0)
            return;

        // Only the master client of a multiplayer game broadcasts.
        if (GameManager.IsSinglePlayer || !PhotonNetwork.isMasterClient)
            return;

        // Entities held by the player and ghosts are not synced, and their timer does not advance.
        if (this.Model.CurrentActionState == EntityActionState.HeldByPlayer || Model.IsGhost)
            return;

        CurrentSyncTime += Time.deltaTime;

        // Example: with 0.24 s gathered and a 0.03 s frame, 0.27 reaches the 0.25 window, a sync
        // runs and 0.02 s carries over.
        if (CurrentSyncTime < SyncWindow)
            return;

        CurrentSyncTime -= SyncWindow; // Don't reset to zero to make different entities sync in different frames

        foreach (AttackHandler handler in Model.AttackHandlers)
        {
            // Handlers are addressed by their position in AttackHandlers, so the list must have
            // the same order on every client for RPCSyncAttackHandlerTarget to reach the right
            // one.
            int handlerIndex = this.Model.AttackHandlers.IndexOf(handler);

            int targetId = -1; //Code for sync null entity
            if (handler.CurrentAttackTarget != null)
                targetId = handler.CurrentAttackTarget.photonView.viewID;

            // Without a photonView the entity removes its model, unless it is a ghost, and ends
            // the sync pass.
            if (this.photonView == null)
            {
                if (this != null && !this.Model.IsGhost)
                    this.Model.Remove();

                return;
            }

            this.photonView.RPC("RPCSyncAttackHandlerTarget", PhotonTargets.All, handlerIndex, targetId);
        }

        this.photonView.RPC("RPCSendLifeLine", PhotonTargets.All);
    }

    [PunRPC]
    public void RPCSendLifeLine()
    {
        TimeSinceLastLifeLine = 0;
    }

    /// <summary>
    /// Event-driven counterpart of the periodic sync: only the master client sends, and not while
    /// the entity is held by the player.
    /// </summary>
    public void SyncAttackHandlerTarget(AttackHandler handler, Entity targetEntity)
    {
        if (this.photonView.viewID == 0)
            return;

        if (this == null)
            return;

        if (PhotonNetwork.isMasterClient)
        {
            if (this.Model.CurrentActionState == EntityActionState.HeldByPlayer)
                return;

            int handlerIndex = this.Model.AttackHandlers.IndexOf(handler);

            int targetId = -1; //Code for sync null entity
            if (targetEntity != null)
                targetId = targetEntity.photonView.viewID;

            photonView.RPC("RPCSyncAttackHandlerTarget", PhotonTargets.All, handlerIndex, targetId);
        }
    }

    [PunRPC]
    public void RPCSyncAttackHandlerTarget(int handlerIndex, int targetViewId)
    {
        // The master client already holds the state it sent, so only other clients apply it.
        if (PhotonNetwork.isMasterClient)
            return;

        Entity targetEntity = Level.Instance.GetEntityWithPhotonId(targetViewId);

        // A handler index beyond this client's list is logged as an error and the target is
        // dropped.
        if (this.Model.AttackHandlers.Count > handlerIndex)
        {
            AttackHandler handler = this.Model.AttackHandlers[handlerIndex];
            handler.SyncCurrentTarget(targetEntity);
        }
        else
            Debug.LogError("[SSLog] Can't find attack handler with index:" + handlerIndex);
    }

    public void SyncAggroTarget(Entity targetEntity)
    {
        if (this.photonView.viewID == 0)
            return;

        if (this == null)
            return;

        if (PhotonNetwork.isMasterClient)
        {
            if (this.Model.CurrentActionState == EntityActionState.HeldByPlayer)
                return;

            int targetId = -1; //Code for sync null entity
            if (targetEntity != null)
                targetId = targetEntity.photonView.viewID;

            if (this.photonView == null)
            {
                if (this != null && !this.Model.IsGhost)
                    this.Model.Remove();

                return;
            }

            this.photonView.RPC("RPCSyncAggroTarget", PhotonTargets.All, targetId);
        }
    }

    [PunRPC]
    public void RPCSyncAggroTarget(int targetViewid)
    {
        if (this.photonView.viewID == 0)
            return;

        if (PhotonNetwork.isMasterClient)
            return;

        Entity aggroTargetEntity = Level.Instance.GetEntityWithPhotonId(targetViewid);

        Model.CurrentAggroTarget = aggroTargetEntity;
    }

    public void SendSetHealth(float newHealthVal, float newShieldVal, bool selfDamage)
    {
        if (this == null)
            return;

        if (this.photonView.viewID == 0)
            Model.SyncSetHealth(newHealthVal, newShieldVal, selfDamage);

        // In multiplayer the new values reach every client, this one included, through
        // RPCSetHealth; single player applies them directly.
        if (GameManager.IsMultiplayer)
        {
            if (this.photonView == null)
            {
                if (this != null && !this.Model.IsGhost)
                    this.Model.Remove();

                return;
            }

            this.photonView.RPC("RPCSetHealth", PhotonTargets.All, newHealthVal, newShieldVal, selfDamage);
        }
        else
            Model.SyncSetHealth(newHealthVal, newShieldVal, selfDamage);
    }

    [PunRPC]
    public void RPCSetHealth(float newHealthVal, float newShieldVal, bool selfDamage)
    {
        this.Model.SyncSetHealth(newHealthVal, newShieldVal, selfDamage);
    }

    /// <summary>
    /// Routes a conquer value like SendSetHealth: by RPC to every client in multiplayer, straight
    /// to the model otherwise.
    /// </summary>
    public void SyncSetConquerStatus(float newValue)
    {
        if (this == null)
            return;

        if (GameManager.IsMultiplayer)
        {
            if (this.photonView == null)
            {
                if (this != null && !this.Model.IsGhost)
                    this.Model.Remove();

                return;
            }

            this.photonView.RPC("RPCSetConquerStatus", PhotonTargets.All, newValue);
        }
        else
            this.Model.SyncedSetConquerStatus(newValue);
    }

    [PunRPC]
    public void RPCSetConquerStatus(float syncedValue)
    {
        float valueToSet = syncedValue;

        // Non-master clients flip the sign, so the value reads from the master's side: a sent 0.4
        // is stored as 0.4 on the master and as -0.4 on every other client.
        if (!PhotonNetwork.isMasterClient)
            valueToSet = -syncedValue;

        this.Model.SyncedSetConquerStatus(valueToSet);
    }
}
