/*
 * Marks an area where players may drop entities or cards. It tracks which player slots may drop
 * here, shows a blocking mesh to the local player when they may not, and precomputes waypoint
 * paths from the zone's start waypoints to the enemy base. SetupForEntity must run first: it
 * builds the allowed slot list and the win conditions, and it binds entities whose destruction or
 * side switch rebuilds that list. It also hooks path precalculation to the level's player
 * creation. Each rebuild raises OnPlayersAllowedToDropChanged, and the mesh visibility follows the
 * level's hand and selection events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MisaLio.Helpers;
using UnityEngine;

public class DropZone : MonoBehaviour
{
    /// <summary>
    /// Per-slot entries, each of which may carry a condition on an owned entity.
    /// GetInitialWaypointsForPlayer checks that condition, while path precalculation uses every
    /// entry for the slot.
    /// </summary>
    [SerializeField] private List<InitialWaypointsForPlayer> InitialWaypointsPerPlayer = null;

    /// <summary>
    /// Raised after every rebuild of PlayersAllowedToDrop; starting from an empty delegate lets it
    /// be invoked without a null check.
    /// </summary>
    public event Action OnPlayersAllowedToDropChanged = () => { };

    public bool AllowForPlayerOnEntitySetup = false;
    public List<WinZoneConditionConfig> WinZoneConditionConfigs = null;

    /// <summary>
    /// Built once from WinZoneConditionConfigs on the first SetupForEntity call and null until
    /// then; the destroy and recalculation handlers iterate it.
    /// </summary>
    private List<WinZoneCondition> WinZoneConditions = null;
    private List<MeshRenderer> DropBlockMeshes = null;
    private List<Animator> DropBlockMeshAnimators = null;
    /// <summary>
    /// Maps slot to (initial waypoint to path to the enemy base); filled once, when the level
    /// reports players created.
    /// </summary>
    private Dictionary<PlayerSlot, Dictionary<Waypoint, List<Waypoint>>> ShortestPathPerPlayerPerWaypointMapping = null;

    public Collider2D Collider { get; set; }

    public List<PlayerSlot> PlayersAllowedToDrop { get; set; }
    public List<Entity> EntitiesBoundTo { get; private set; }

    public bool LocalPlayerCanDropHere
    {
        get
        {
            if (PlayersAllowedToDrop == null)
            {
                return false; //we dont even have created player yet...
            }
            return PlayersAllowedToDrop.Contains(GameManager.Instance.LocalPlayerFaction);
        }
    }

    public void Start()
    {
        Collider = GetComponentInChildren<Collider2D>();
        // The meshes are gathered only once, and each one gets the Animator on its own game
        // object. The zone then starts hidden.
        if (DropBlockMeshes == null)
        {
            var meshRendererComponentsInChildren = GetComponentsInChildren<MeshRenderer>();
            DropBlockMeshes = new List<MeshRenderer>(meshRendererComponentsInChildren);
            DropBlockMeshAnimators = new List<Animator>();
            foreach (var mesh in DropBlockMeshes)
            {
                var animator = mesh.gameObject.GetComponent<Animator>();
                DropBlockMeshAnimators.Add(animator);
            }
        }

        Hide();
    }

    /// <summary>
    /// May be called several times, once per bound entity or with null. The first call creates the
    /// lists and win conditions, and later calls only add to them. WinZoneConditionConfigs must be
    /// set by the first call, since the loop reads it.
    /// </summary>
    public void SetupForEntity(Entity entity)
    {
        if (EntitiesBoundTo == null)
        {
            EntitiesBoundTo = new List<Entity>();
        }
        if (PlayersAllowedToDrop == null)
        {
            PlayersAllowedToDrop = new List<PlayerSlot>();
        }

        if (WinZoneConditions == null)
        {
            WinZoneConditions = new List<WinZoneCondition>();
            foreach (var treeConfig in WinZoneConditionConfigs)
            {
                var winZoneCondition = new WinZoneCondition();
                winZoneCondition.Setup(this, treeConfig);
                WinZoneConditions.Add(winZoneCondition);
            }
        }

        if (entity != null)
        {
            EntitiesBoundTo.Add(entity);
            // Example: an entity owned by Player1 adds Player1 once; a second Player1 entity or a
            // Neutral one adds nothing.
            if (AllowForPlayerOnEntitySetup)
            {
                if (!PlayersAllowedToDrop.Contains(entity.Model.PlayerSlotBelongingTo))
                {
                    if (entity.Model.PlayerSlotBelongingTo != PlayerSlot.Neutral)
                    {
                        PlayersAllowedToDrop.Add(entity.Model.PlayerSlotBelongingTo);
                    }
                }
            }
            entity.Model.OnDestroyed += HandleBoundEntityDestroyed;
            entity.Model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
        }

        // Hooked only on the first call, so the paths are computed once. That call must come
        // before the level raises OnPlayersCreated, or no paths exist.
        if (ShortestPathPerPlayerPerWaypointMapping == null)
        {
            ShortestPathPerPlayerPerWaypointMapping = new Dictionary<PlayerSlot, Dictionary<Waypoint, List<Waypoint>>>();
            Level.Instance.OnPlayersCreated += PreCalculateShortestPaths;
        }
        // Removing before adding keeps a single subscription however often this runs, so one level
        // event triggers one visibility update.
        Level.Instance.OnEntitiesInHandAmountChanged -= HandleEntitiesInHandAmountChanged;
        Level.Instance.OnEntitiesInHandAmountChanged += HandleEntitiesInHandAmountChanged;
        Level.Instance.OnCardsSelectedAmountChanged -= HandleCardsSelectedAmountChanged;
        Level.Instance.OnCardsSelectedAmountChanged += HandleCardsSelectedAmountChanged;
    }

    private void HandlePlayerSideSwitched(Entity ignoredEntity, PlayerSlot oldSlot, PlayerSlot newSlot)
    {
        RecalculatePlayersAllowedTpDrop();
    }

    /// <summary>
    /// Only AllowOtherPlayerOnDestroy conditions are told about the loss; every condition is then
    /// re-evaluated by the rebuild.
    /// </summary>
    private void HandleBoundEntityDestroyed(Entity entity)
    {
        foreach (var treeCondition in WinZoneConditions)
        {
            if (treeCondition.WinType == DropZoneType.AllowOtherPlayerOnDestroy)
            {
                treeCondition.RegisterDestroyedEntity(entity);
            }
        }
        RecalculatePlayersAllowedTpDrop();
    }

    /// <summary>
    /// Rebuilds the list from scratch for Player1 and Player2 only, dropping entries added at
    /// setup, then notifies listeners such as DropZoneHandler.
    /// </summary>
    private void RecalculatePlayersAllowedTpDrop()
    {
        PlayersAllowedToDrop.Clear();
        List<PlayerSlot> allPlayerSlots = new List<PlayerSlot>
        {
            PlayerSlot.Player1,
            PlayerSlot.Player2
        };
        foreach (var playerSlot in allPlayerSlots)
        {
            bool canDrop = CalculatePlayerAllowedToDrop(playerSlot);
            if (canDrop)
            {
                PlayersAllowedToDrop.Add(playerSlot);
            }
        }

        OnPlayersAllowedToDropChanged();
    }

    /// <summary>
    /// Folds the conditions left to right, starting from true: AND can turn the result false, OR
    /// can turn it true again, and other influence types leave it unchanged. Example: [AND false,
    /// OR true] gives true &amp;&amp; false = false, then false || true = true. With no conditions
    /// the slot is not allowed.
    /// </summary>
    private bool CalculatePlayerAllowedToDrop(PlayerSlot playerSlot)
    {
        if (WinZoneConditions.Count == 0)
        {
            return false;
        }
        bool conditionMet = true;
        foreach (var condition in WinZoneConditions)
        {
            bool conditionFulfilled = condition.EvaluateConditionMetForPlayer(Level.Instance.GetPlayerForSlot(playerSlot));
            switch (condition.InfluenceType)
            {
                case ConditionInfluenceType.AND:
                    conditionMet = conditionMet && conditionFulfilled;
                    break;
                case ConditionInfluenceType.OR:
                    conditionMet = conditionMet || conditionFulfilled;
                    break;
            }
        }

        return conditionMet;
    }

    public void Show()
    {
        SetMeshVisibility(true);
    }

    public void Hide()
    {
        SetMeshVisibility(false);
    }

    public void UpdateVisibilityAfterOwnerChange()
    {
        UpdateMeshVisibility();
    }

    private void HandleEntitiesInHandAmountChanged(int newAmount, int ignoredCosts)
    {
        UpdateMeshVisibility();
    }

    private void HandleCardsSelectedAmountChanged(int newAmount, int ignoredCost)
    {
        UpdateMeshVisibility();
    }

    /// <summary>
    /// When the local player may drop here, the mesh is hidden; otherwise it shows only while they
    /// hold a card or entity and no spell. Example: local Player2, a zone allowing only Player1,
    /// one card selected and no spell held makes the mesh visible.
    /// </summary>
    private void UpdateMeshVisibility()
    {
        if (LocalPlayerCanDropHere)
        {
            SetMeshVisibility(false);
        }
        else
        {
            bool holdsEntityOrCard = Level.Instance.CardsSelectedByLocalPlayer.Count != 0 ||
                                    Level.Instance.EntitiesHeldByLocalPlayer.Count != 0;
            bool localPlayerAllowedToDrop = false;
            if (PlayersAllowedToDrop != null)
            {
                localPlayerAllowedToDrop =
                    PlayersAllowedToDrop.Contains(GameManager.Instance.LocalPlayerFaction);
            }
            bool holdsShieldSpell = Level.Instance.PlayerIsHoldingSpell; 
            SetMeshVisibility(holdsEntityOrCard && !localPlayerAllowedToDrop && !holdsShieldSpell);
        }
    }

    /// <summary>
    /// Visibility goes through each animator's visible bool rather than by enabling the renderers
    /// directly.
    /// </summary>
    private void SetMeshVisibility(bool newState)
    {
        foreach (var animator in DropBlockMeshAnimators)
        {
            animator.SetBool("visible", newState);
        }
    }

    /// <summary>
    /// Runs once because it unsubscribes itself first; a second run would throw, since
    /// Dictionary.Add rejects the existing slot keys.
    /// </summary>
    private void PreCalculateShortestPaths()
    {
        Level.Instance.OnPlayersCreated -= PreCalculateShortestPaths;

        var playerPathsP1 = CalculateShortestPathsForPlayer(PlayerSlot.Player1);
        var playerPathsP2 = CalculateShortestPathsForPlayer(PlayerSlot.Player2);

        ShortestPathPerPlayerPerWaypointMapping.Add(PlayerSlot.Player1, playerPathsP1);
        ShortestPathPerPlayerPerWaypointMapping.Add(PlayerSlot.Player2, playerPathsP2);
    }
    /// <summary>
    /// Targets the waypoint nearest the enemy main base and finds a shortest path to it from every
    /// initial waypoint configured for this slot, ignoring the entries' ownership conditions. A
    /// waypoint listed twice for the same slot makes Add throw.
    /// </summary>
    private Dictionary<Waypoint, List<Waypoint>> CalculateShortestPathsForPlayer(PlayerSlot playerSlot)
    {
        Dictionary<Waypoint, List<Waypoint>> wayPointMapping = new Dictionary<Waypoint, List<Waypoint>>();

        PlayerSlot enemySlot = Player.GetEnemySlotForSlot(playerSlot);
        var enemyPlayer = Level.Instance.GetPlayerForSlot(enemySlot);
        Waypoint destinationWaypoint =
            WaypointHandler.Instance.FindClosestWaypoint(enemyPlayer.MainBase.transform.position);

        var applyingInitialWayPoints = InitialWaypointsPerPlayer.FindAll(x => x.PlayerSlot == playerSlot);
        List<Waypoint> initialWaypoints = new List<Waypoint>();
        applyingInitialWayPoints.ForEach(x =>
        {
            x.InitialPathWaypoints.ForEach(y =>
            {
                initialWaypoints.Add(y);
            });
        });
        foreach (var initiaWaypoint in initialWaypoints)
        {
            List<Waypoint> shortestPathtoEnemyBase =
            WaypointHandler.Instance.FindShortesPathBetweenWaypoints((initiaWaypoint), destinationWaypoint);

            wayPointMapping.Add((initiaWaypoint), shortestPathtoEnemyBase);
        }
        return wayPointMapping;
    }

    /// <summary>
    /// Throws KeyNotFoundException if paths are not yet precalculated or the waypoint is not an
    /// initial waypoint of that slot.
    /// </summary>
    public List<Waypoint> GetShortestPathForWaypointForPlayer(PlayerSlot slot, Waypoint waypoint)
    {
        return ShortestPathPerPlayerPerWaypointMapping[slot][waypoint].AsHardCopy();
    }

    private void OnDestroy()
    {
        Level.Instance.OnEntitiesInHandAmountChanged -= HandleEntitiesInHandAmountChanged;
        Level.Instance.OnCardsSelectedAmountChanged -= HandleCardsSelectedAmountChanged;

        if (EntitiesBoundTo != null)
        {
            foreach (var entity in EntitiesBoundTo)
            {
                entity.Model.OnDestroyed -= HandleBoundEntityDestroyed;
                entity.Model.OnSwitchPlayerSide -= HandlePlayerSideSwitched;
            }
        }
    }

    /// <summary>
    /// Unconditional entries for the slot always count. A conditional entry counts only when the
    /// player's ownership of the named entity among its NeutralEntities equals OwnConditionState.
    /// Example: OwnConditionState false and no matching entity gives false == false, so the entry
    /// is added. Each waypoint returned was precomputed for the same slot.
    /// </summary>
    public List<Waypoint> GetInitialWaypointsForPlayer(PlayerSlot slot)
    {
        var returnList = new List<Waypoint>();
        Player player = Level.Instance.GetPlayerForSlot(slot);
        foreach (var initialWaypoint in InitialWaypointsPerPlayer)
        {
            if (initialWaypoint.PlayerSlot == slot)
            {
                if (string.IsNullOrEmpty(initialWaypoint.ConditionalOwnedEntityId))
                {
                    initialWaypoint.InitialPathWaypoints.ForEach(x =>
                    {
                        returnList.Add(x);
                    });
                }
                else
                {
                    bool playerOwnsEntity = false;
                    player.NeutralEntities.ForEach(x =>
                    {
                        if (x.EntityId == initialWaypoint.ConditionalOwnedEntityId)
                        {
                            playerOwnsEntity = true;
                        }
                    });
                    bool shouldAddBecauseEntityStatus = playerOwnsEntity == initialWaypoint.OwnConditionState;
                    if (shouldAddBecauseEntityStatus)
                    {
                        initialWaypoint.InitialPathWaypoints.ForEach(x =>
                        {
                            returnList.Add(x);
                        });
                    }
                }
            }
        }
        return returnList;
    }
}
