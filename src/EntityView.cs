/*
 * Presents an entity model in the scene. Initialize prepares the modular behaviours, enables fly
 * sounds only for non-ghost entities and subscribes to the model's drop, removal and
 * damage-over-time events, which OnDestroy unsubscribes again. Each frame a held entity is snapped
 * to the input drop handle plus its formation offset before the behaviours update. Model events
 * spawn effect prefabs, chosen from PrefabMapping by id and player slot, at the body or entity
 * position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ClassTemplates;

/// <summary>
/// Inspector entry binding an effect id to a prefab; PlacePrefabAtPosition takes the first entry
/// whose Id matches and whose TargetPlayers contains the entity's slot.
/// </summary>
[System.Serializable]
public class PrefabMapping
{
    public PrefabId Id;
    public GameObject Prefab;
    public List<PlayerSlot> TargetPlayers;
    /// <summary>
    /// When true, the spawned prefab's own rotation is multiplied by the entity's rotation, so the
    /// effect turns with the entity.
    /// </summary>
    public bool OrientateWithBody;
}

public class EntityView : ModularBehaviour<EntityView>
{
	#region common Properties
	
	private const string LOG_TAG = "EntityView";
	private PlayerSlot PlayerSlot
	{
		get
		{
			return Model.PlayerSlotBelongingTo;
		}
	}
    public EntityModel Model;
    public List<AudioSourceMapping> AudioSourcesMapping;
    public List<PrefabMapping> PrefabMapping;

    /// <summary>
    /// Offset from the drop handle that UpdateHeldPosition adds while the entity is held.
    /// </summary>
    public Vector2 FormationPos;
	#endregion

	#region Initialization
	/// <summary>
	/// Call once after Model is assigned; a second call would subscribe each handler twice, while
	/// OnDestroy removes each only once.
	/// </summary>
	public void Initialize()
    {
        Setup();
        ConnectEvents();
    }

    private void ConnectEvents()
    {
        Model.OnEntityDropped += HandleEntityDropped;
        Model.OnRemove += HandleEntityDestroyed;
        Model.OnDoTTicked += HandleDoTTicked;
    }

    private void HandleDoTTicked(WeaponEffect ignoredDamage, OriginDefinition origin)
    {
        PlacePrefabAtEntitiesPosition(PrefabId.DoTEffect, true);
    }

    private void Setup()
    {
        SetupBehaviours(Model, this);

        // Fly audio sources are enabled for real entities and disabled for ghosts, overriding the
        // inspector state.
        List<AudioSourceMapping> flySoundMapping = AudioSourcesMapping.FindAll(x => x.Id == EntityViewSoundId.Fly);
        if (flySoundMapping != null)
        {
            bool playFlySound = !Model.IsGhost;
            flySoundMapping.ForEach(x => x.AudioSource.enabled = playFlySound);
        }
    }

    #endregion

    #region Update
    public void Start()
    {

    }

    public void Update()
    {
        UpdateView();
    }

    private void UpdateView()
    {
        if(Model.CurrentActionState == EntityActionState.HeldByPlayer)
        {
            UpdateHeldPosition();
        }
        UpdateBehaviours();
    }
    #endregion

    #region Entity Callbacks
    private void HandleEntityDestroyed(Entity ourEntity)
    {
        ShowDeathAnimation();

        if(Model.RuinGO != null)
        {
            Instantiate(Model.RuinGO, transform.position, transform.rotation);
        }
    }

    private void HandleEntityDropped()
    {
        ShowSpawnAnimation();
    }
    #endregion

    #region Entity View
    public void UpdateHeldPosition()
    {
        // Example: a handle at (5, 2, -1) and FormationPos (1, -1) give (6, 1, 0); ToVector2 drops
        // the handle's z, and the Vector2 sum widens back with z = 0.
        Vector3 newDesiredPosition = InputHandler.Instance.UnitDropHandle.transform.position.ToVector2() + FormationPos;
        Model.OwnEntity.transform.position = newDesiredPosition;
    }

    /// <summary>
    /// Returns pos when it lies inside an allowed zone's bounds, otherwise the nearest point on the
    /// nearest such bounds; pos (10, 0) with one zone spanning x 0 to 4 gives (4, 0) at distance 6.
    /// With no allowed zone the result stays Vector3.zero.
    /// </summary>
    private Vector3 GetClosestPosInAllowedDropZones(Vector3 pos)
    {
        List<DropZone> allowedDropZones = Level.Instance.DropZones.FindAll(x => x.PlayersAllowedToDrop.Contains(Model.PlayerSlotBelongingTo));
        Vector3 closestPoint = Vector3.zero;
        float closestPointDistance = Mathf.Infinity;
        for (int i = 0; i < allowedDropZones.Count; i++)
        {
            DropZone curDropZone = allowedDropZones[i];
            Vector3 curClosestPointInBounds = curDropZone.Collider.bounds.ClosestPoint(pos);
            if (curDropZone.Collider.bounds.Contains(pos))
            {
                curClosestPointInBounds = pos;
            }
            Vector3 distFromPos = curClosestPointInBounds - pos;
            float curDist = distFromPos.magnitude;

            if (curDist < closestPointDistance)
            {
                closestPoint = curClosestPointInBounds;
                closestPointDistance = curDist;
            }
        }
        return closestPoint;
    }

    /// <summary>
    /// Tests against each allowed zone's axis-aligned collider bounds, not the collider shape
    /// itself, so the corners of a round zone's box also pass.
    /// </summary>
    private bool AllowedToDropPos(Vector3 pos)
    {
        List<DropZone> allowedDropZones = Level.Instance.DropZones.FindAll(x => x.PlayersAllowedToDrop.Contains(Model.PlayerSlotBelongingTo));
        foreach (DropZone curZone in allowedDropZones)
        {
            if (curZone.Collider.bounds.Contains(pos))
            {
                return true;
            }
        }

        return false;
    }

    public void ShowDeathAnimation()
    {
        // Entities flagged MinionGoHome leave without a death effect.
        if(Model.MinionGoHome){
            return;
        }
        PlacePrefabAtEntitiesPosition(PrefabId.DeathEffect, true);
    }

    public void ShowSpawnAnimation()
    {
        PlacePrefabAtEntitiesPosition(PrefabId.SpawnEffect,true);
    }

    /// <summary>
    /// spawnOnBody picks the Body's position when a Body exists, otherwise the entity root's
    /// position.
    /// </summary>
    private void PlacePrefabAtEntitiesPosition(PrefabId prefabId, bool spawnOnBody = false)
    {
        Vector3 prefabPosition = Model.OwnEntity.transform.position;
        if(spawnOnBody && Model.Body != null)
        {
            prefabPosition = Model.Body.transform.position;
        }

        PlacePrefabAtPosition(prefabId, prefabPosition);
    }

    private void PlacePrefabAtPosition(PrefabId prefabId, Vector3 pos)
    {
        // An id with no entries returns silently; an id whose entries all target other player
        // slots logs a warning before returning.
        List<PrefabMapping> curMapping = PrefabMapping.FindAll(x => x.Id == prefabId);
        if(curMapping == null || curMapping.Count <= 0)
        {
            return;
        }
        PrefabMapping applicableMapping = curMapping.Find(x => x.TargetPlayers.Contains(Model.PlayerSlotBelongingTo));
        if(applicableMapping == null)
        {
            Debug.LogWarning("No mapping defined for id " + prefabId + " for player " + Model.PlayerSlotBelongingTo);
            return;
        }
        GameObject generatedPrefab = Instantiate(applicableMapping.Prefab);
        generatedPrefab.transform.parent = null;
        generatedPrefab.transform.position = pos;
        if(applicableMapping.OrientateWithBody){
            generatedPrefab.transform.rotation *= Model.OwnEntity.transform.rotation;
        }
            
    }
    #endregion

    #region audio
    public void SetAudioActivation(EntityViewSoundId audioId, bool newActivationState)
    {
        AudioSourceMapping reqAudioElement = AudioSourcesMapping.Find(x=>x.Id == audioId);
        if(reqAudioElement == null)
        {
            return;
        }
        reqAudioElement.AudioSource.enabled = newActivationState;
    }
    #endregion

    public void SetFormationPos(Vector2 formationPos)
    {
        FormationPos = formationPos;
    }

    public void OnDestroy()
    {
        // Removes the three handlers ConnectEvents attached, so the destroyed view no longer
        // reacts to model events.
        Model.OnEntityDropped -= HandleEntityDropped;
        Model.OnRemove -= HandleEntityDestroyed;
        Model.OnDoTTicked -= HandleDoTTicked;
    }
}
