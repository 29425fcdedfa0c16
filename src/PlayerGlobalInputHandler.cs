using System.Collections.Generic;
using TrueSync;
using UnityEngine;

namespace Warzone.Systems.Battle
{
    /// <summary>
    /// A player's input in a match: the units the player spawns and the chat messages sent. Input
    /// is queued and applied on the next synced tick for this handler's slot, so every client
    /// applies it at the same point of the match. The handler registers itself with the level.
    /// </summary>
    public class PlayerGlobalInputHandler : TrueSyncBehaviour
    {
        public PlayerSlot PlayerSlot;

        private struct QueuedUnit
        {
            public string EntityId;
            public Vector2 Position;
            public int UnitLevel;
            public int EnergyCost;
            public int MasterId;
            public bool IsPlayerCard;
        }

        private readonly List<QueuedUnit> queuedUnits = new List<QueuedUnit>();
        private readonly List<int> queuedMessages = new List<int>();

        public override void OnSyncedStart()
        {
            if (Level.Instance != null)
            {
                Level.Instance.RegisterPlayerInputHandler(this);
            }
        }

        /// <summary>
        /// spawningEntity is the unit that spawns this one (its id is the minion master id), or null.
        /// </summary>
        public void QueueUnitToSync(string entityId, Vector2 spawnPos, int unitLevel, int energyCost, Entity spawningEntity, bool isPlayerCard)
        {
            queuedUnits.Add(new QueuedUnit
            {
                EntityId = entityId,
                Position = spawnPos,
                UnitLevel = unitLevel,
                EnergyCost = energyCost,
                MasterId = spawningEntity != null ? spawningEntity.photonView.viewID : -1,
                IsPlayerCard = isPlayerCard
            });
        }

        /// <summary>
        /// msgId is already shifted up by one, so 0 never travels as a message.
        /// </summary>
        public void SyncMessage(int msgId)
        {
            queuedMessages.Add(msgId);
        }

        public override void OnSyncedUpdate()
        {
            if (Level.Instance == null)
            {
                return;
            }

            // Copies first: spawning can queue further units (spawners), which wait for the next tick.
            var units = new List<QueuedUnit>(queuedUnits);
            queuedUnits.Clear();
            foreach (var unit in units)
            {
                // Played cards replace the local player's ghosts, so only they clear them.
                Level.Instance.AddEntitiesForPlayerAtPos(unit.EntityId, PlayerSlot, unit.Position, unit.UnitLevel,
                    unit.IsPlayerCard, unit.EnergyCost, unit.MasterId, unit.IsPlayerCard);
            }

            foreach (var msgId in queuedMessages)
            {
                Level.Instance.ShowPlayerMessage(PlayerSlot, msgId);
            }
            queuedMessages.Clear();
        }
    }
}
