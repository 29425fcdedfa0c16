/*
 * Collects Entity components whose colliders a 2D circle cast around a point hits, skipping
 * entities on the Interactable or Hidden layers, ghosts and entities held by a player. The enemy
 * variant runs the same search and keeps only entities whose model belongs to a different player
 * slot than the one given.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PhysicsCastHelper
{
	private static readonly List<string> IGNORED_LAYERS = new List<string> { "Interactable", "Hidden" };

    //-------------------------------------------------
	public static List<Entity> GetEnemyEntitiesForPlayerInCircularArea(Vector3 posInWorldSpace, float radius, PlayerSlot playerSlot)
	{
		var entitiesInArea = GetEntitesInCircularArea(posInWorldSpace, radius);
	    var enemies = entitiesInArea.FindAll(x => x.Model.PlayerSlotBelongingTo != playerSlot);
		return enemies;
	}

	//-------------------------------------------------
	public static List<Entity> GetEntitesInCircularArea(Vector3 posInWorldSpace, float radius)
	{
		var entities = new List<Entity>();
        var hits = Physics2D.CircleCastAll(posInWorldSpace, radius, Vector3.forward);
        foreach (var hit in hits)
		{
		    // Only the hit collider's own GameObject is searched for an Entity, and each collider
		    // is handled on its own, so an entity with several hit colliders can be added once per
		    // collider.
		    var entity = hit.collider.gameObject.GetComponent<Entity>();
			if (entity != null)
			{
                bool hasIgnoredLayer = IGNORED_LAYERS.Contains(LayerMask.LayerToName(entity.gameObject.layer));
                bool isGhost = entity.Model.IsGhost;
                if(hasIgnoredLayer || isGhost)
                    continue;

                if (entity.Model.CurrentActionState != EntityActionState.HeldByPlayer)
                {
                    entities.Add(entity);
                }
			}
		}
        return entities;
	}
}
