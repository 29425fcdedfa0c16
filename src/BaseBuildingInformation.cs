using System.Collections.Generic;

/// <summary>
/// What the AI knows about one base building (tower or main base): the building itself, and the
/// units of the attacking player that target it or are nearest to it.
/// </summary>
public class BaseBuildingInformation
{
    public UnitInformation UnitInformation { get; private set; }

    private readonly Entity Building;
    private readonly Player AttackingPlayer;

    public BaseBuildingInformation(Entity building, Player attackingPlayer)
    {
        Building = building;
        AttackingPlayer = attackingPlayer;
        UnitInformation = new UnitInformation(building);
    }

    public float RemainingHealth
    {
        get { return UnitInformation.RemainingHealth; }
    }

    /// <summary>
    /// The attacking player's units whose aggro target, or one of whose weapons' attack target,
    /// is this building.
    /// </summary>
    public UnitGroupInformation EnemyUnitsTargettingThisBaseBuilding
    {
        get
        {
            List<Entity> attackers = new List<Entity>();
            foreach (Entity unit in AttackerUnits)
            {
                bool targets = unit.Model.CurrentAggroTarget == Building;
                if (!targets && unit.Model.AttackHandlers != null)
                {
                    targets = unit.Model.AttackHandlers.Exists(x => x.CurrentAttackTarget == Building);
                }
                if (targets)
                {
                    attackers.Add(unit);
                }
            }
            return new UnitGroupInformation(attackers);
        }
    }

    /// <summary>
    /// The attacking player's unit nearest to this building; null when it has none.
    /// </summary>
    public UnitInformation NearestEnemyUnit
    {
        get
        {
            Entity nearest = null;
            float nearestSqrDistance = float.MaxValue;
            foreach (Entity unit in AttackerUnits)
            {
                float sqrDistance = (unit.transform.position - Building.transform.position).sqrMagnitude;
                if (sqrDistance < nearestSqrDistance)
                {
                    nearestSqrDistance = sqrDistance;
                    nearest = unit;
                }
            }
            return nearest == null ? null : new UnitInformation(nearest);
        }
    }

    private List<Entity> AttackerUnits
    {
        get { return AttackingPlayer == null ? new List<Entity>() : AttackingPlayer.PlayedEntities; }
    }
}
