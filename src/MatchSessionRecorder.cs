/*
 * Records a match as a list of timed actions: card plays by either player and kills of entities,
 * each stamped with the level's total elapsed game time. Setup publishes the instance through the
 * static Instance field. ReadyForNewMatch clears the list and subscribes to the level's
 * card-played, entity-created and entity-removed events. Each created entity's damage event is
 * watched, and a kill is recorded when the entity's health is at or below zero. Cleanup and
 * Destroy both unsubscribe from the level events.
 */
using System.Collections.Generic;
using UnityEngine;
using TrueSync;

public class MatchSessionRecorder
{
    public static MatchSessionRecorder Instance;

    public List<RecordableAction> RecordedActions;

    readonly bool RecordKills = true;

    public void Setup()
    {
        Instance = this;

        RecordedActions = new List<RecordableAction>();
    }

    void RecordEntityKillAction(EntityKillActionConfig killActionConfig)
    {
        if (!RecordKills)
        {
            return;
        }

        // Kill entries fill the card fields with neutral values: an empty card id, level -1, the
        // Neutral slot and no spawn position.
        RecordableAction killDataAction = new RecordableAction()
        {
            Type = RecordableAction.ActionType.EntityKill,
            TimeActionWasPerformed = Level.Instance.TotalGameTimePassed,
            PlayedCardId = string.Empty,
            LevelPlayedOn = -1,
            SlotPlayingCard = PlayerSlot.Neutral,
            SpawnPosition = null,
            EntityPhotonViewId = killActionConfig.EntityPhotonViewId
        };

        AddAction(killDataAction);
    }

    void RecordCardPlayAction(CardPlayActionConfig cardPlayActionConfig)
    {
        // Only x and y of the spawn position are kept; z is dropped.
        SpawnVector spawnPos = new SpawnVector() { x = cardPlayActionConfig.SpawnPosition.x, y = cardPlayActionConfig.SpawnPosition.y };

        // An EntityPhotonViewId of -1 marks that no entity is tied to this card play.
        RecordableAction cardDataAction = new RecordableAction()
        {
            Type = RecordableAction.ActionType.CardPlay,
            TimeActionWasPerformed = Level.Instance.TotalGameTimePassed,
            PlayedCardId = cardPlayActionConfig.CardId,
            LevelPlayedOn = cardPlayActionConfig.CardLevel,
            SlotPlayingCard = cardPlayActionConfig.PlayerSlot,
            SpawnPosition = spawnPos,
            EntityPhotonViewId = -1
        };

        AddAction(cardDataAction);
    }

    void AddAction(RecordableAction newRecordAction)
    {
        RecordedActions.Add(newRecordAction);
    }

    public void ReadyForNewMatch()
    {
        // Replaces the list, so actions from a previous match are dropped. Each call adds the
        // subscriptions again, so pair it with Cleanup before calling it a second time.
        RecordedActions = new List<RecordableAction>();

        Level.Instance.OnPlayerUsedCard += RecordCardPlayAction;
        Level.Instance.OnEntityCreated += HookToCreatedEntity;
        Level.Instance.OnEntityRemovedFromPlay += UnhookFromDestroyedEntity;
    }

    void HookToCreatedEntity(Entity newEntity, Entity ignoredMaster)
    {
        // Per-entity hook that UnhookFromDestroyedEntity removes when the entity leaves play.
        newEntity.Model.OnEntityDamaged += HandleUnitDamaged;
    }

    void UnhookFromDestroyedEntity(Entity removedEntity)
    {
        removedEntity.Model.OnEntityDamaged -= HandleUnitDamaged;
    }

    void HandleUnitDamaged(Entity damagedEntity, float healthChange, bool arg3)
    {
        // Health is checked after the damage is applied, so the hit that brings health to 0 or
        // below is recorded as the kill, keyed by the entity's Photon view id.
        if (damagedEntity.Model.CurrentHealth <= 0)
        {
            EntityKillActionConfig killDataAction = new EntityKillActionConfig()
            {
                EntityPhotonViewId = damagedEntity.photonView.viewID,
            };

            RecordEntityKillAction(killDataAction);
        }
    }

    void UnregisterFromEvents()
    {
        // Guards against teardown when the level no longer exists; the per-entity damage hooks are
        // not removed here.
        if (Level.Instance != null)
        {
            Level.Instance.OnPlayerUsedCard -= RecordCardPlayAction;
            Level.Instance.OnEntityCreated -= HookToCreatedEntity;
            Level.Instance.OnEntityRemovedFromPlay -= UnhookFromDestroyedEntity;
        }
    }

    public void Cleanup()
    {
        UnregisterFromEvents();
    }

    public void Destroy()
    {
        UnregisterFromEvents();
    }

    public class RecordableAction
    {
        public ActionType Type;

        public float TimeActionWasPerformed;
        public string PlayedCardId;
        public int LevelPlayedOn;

        public PlayerSlot SlotPlayingCard;
        public SpawnVector SpawnPosition;
        public int EntityPhotonViewId;

        public enum ActionType
        {
            CardPlay,
            EntityKill
        }
    }

    public struct CardPlayActionConfig
    {
        public string CardId;
        public int CardLevel;
        public Vector3 SpawnPosition;

        public PlayerSlot PlayerSlot;
    }

    public struct EntityKillActionConfig
    {
        public int EntityPhotonViewId;
    }
}
