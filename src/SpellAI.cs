/*
 * Event-driven spell AI that casts attack spells from its hand when the best spell's score beats a
 * threshold. An enemy card play starts a search over clusters of all non-base enemy units, with a
 * threshold of 1. Attacks on its own buildings score the group targeting that building, with a
 * threshold of 0.3 for damage or aggro, and 1 when more than three units target a shooting tower.
 * A spell's score sums, for each unit, the damage as a fraction of that unit's health, capped at
 * 1, times the unit's cost over the spell's cost. The best spell is played at the centre of its
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Best spell found so far, with its cast position and its score.
/// </summary>
public class SpellStrike
{
    public UnitInformation unitInformation;
    public Vector2 position;
    public float worthiness;
}

public class SpellAI : PlayerAIBase
{

    public override void Setup(Player controlledPlayer)
    {
        base.Setup( controlledPlayer);
        // Bot data must load after base.Setup, because SetupWithData writes to ControlledPlayer.
        // The bot id is fixed.
        SetupWithData("m_test");
    }

    /// <summary>
    /// Empty because this AI acts only through its event hooks.
    /// </summary>
    public override void UpdateAIBehaviour()
    {

    }
    #region Play Logic Controller

    protected override void HandlePlayerUsedCard(Player player, UnitInformation unitInfo)
    {
        if (player == EnemyPlayer)
        {
            PlaceSpellWithMinWorthiness(1f, null);
        }
    }

    protected override void HandleOwnBaseBuildingStartsShooting(BaseBuildingInformation baseBuildingInfo)
    {
        UnitGroupInformation unitGroup = baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding;
        // Only groups of four or more units trigger a cast here.
        if(unitGroup.UnitInformations.Count>3)
        {
            PlaceSpellWithMinWorthinessOnGroup(1, unitGroup);
        }
    }

    protected override void HandleOwnBaseBuildingDamaged(BaseBuildingInformation baseBuildingInfo)
    {
        PlaceSpellWithMinWorthiness(0.3f, baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding);
 
    }
    protected override void HandleOwnBaseBuildingIsAggroedByUnit(BaseBuildingInformation baseBuildingInfo)
    {
        PlaceSpellWithMinWorthiness(0.3f, baseBuildingInfo.EnemyUnitsTargettingThisBaseBuilding);
    }

    void PlaceSpellWithMinWorthinessOnGroup(int minWorthiness,  UnitGroupInformation unitGroup)
    {
        PlaceSpellWithMinWorthiness(minWorthiness,unitGroup );

    }
    void PlaceSpellWithMinWorthiness(float minWorthiness , UnitGroupInformation entitiesAttacking =null)
    {
        SpellStrike strike =null;
        List<UnitInformation> spells = GetPlayableCardUnitInfosOfType(UnitStatus.AttackSpell);
        if (entitiesAttacking == null)
        {
            strike = FindSpellWithHighestValue( spells);
        }
        else {
            strike = FindSpellWithHighestValueForGroup(spells, entitiesAttacking);
        }

        // A strike is always returned. When no spell scores above zero, its worthiness stays 0 and
        // unitInformation stays null, so any non-negative threshold prevents a cast.
        if(strike.worthiness >minWorthiness)
        {
            PlayCard(strike.unitInformation, strike.position);
        }

    }
    SpellStrike FindSpellWithHighestValueForGroup(List<UnitInformation> spells, UnitGroupInformation unitGroup)
    {
       return  FindSpellWithHighestValue( spells,unitGroup);
        
    }
    SpellStrike FindSpellWithHighestValue( List<UnitInformation> spells,UnitGroupInformation unitGroup =null)
    {
        // Starts at 0, so only strictly positive scores replace it, and the first of several equal
        // scores is kept.
        SpellStrike highestStrike = new SpellStrike();
        highestStrike.worthiness = 0;
        foreach (UnitInformation spell in spells)
        {
            if(unitGroup== null)
            {
                List<Entity> enemyEntities = new List<Entity>();
                // Enemy units are clustered again for each spell, because the cluster radius is
                // that spell's area damage radius. Base entities are left out.
                EnemyPlayer.OwnedEntities.ForEach(x => { if (!EnemyPlayer.BaseEntitites.Contains(x)) enemyEntities.Add(x); });
                List<Cluster> enemyClusters = ClusterSystem.CalculateClustersForEntities( enemyEntities, spell.AreaDamageRadius);
                foreach (Cluster cluster in enemyClusters)
                {
                    UnitGroupInformation unitGroupInfo = GetUnitGroupFromCluster(cluster);
                    float currentWorth = GetSpellWorthForGroup(spell, unitGroupInfo);
                    if (currentWorth > highestStrike.worthiness)
                    {
                        highestStrike.position = cluster.Centre;
                        highestStrike.unitInformation = spell;
                        highestStrike.worthiness = currentWorth;

                    }
                }
            }
            else
            {
               
                float currentWorth = GetSpellWorthForGroup(spell, unitGroup);
                if (currentWorth > highestStrike.worthiness)
                {
                    // With a fixed group, the target is the centre of all its entities rather than
                    // a cluster centre.
                    highestStrike.position = ClusterSystem.CalculateCenterOfEnties(unitGroup.EntitiesRepresenting);
                    highestStrike.unitInformation = spell;
                    highestStrike.worthiness = currentWorth;
                }

            }
        }

        return highestStrike;
    }
    protected float GetSpellWorthForGroup(UnitInformation spell, UnitGroupInformation unitGroupInfo)
    {
        float spellWorth = 0;
        if(spell.UniqueID== "ud_3_05") //Fireball
        {
            foreach (UnitInformation unitInfo in unitGroupInfo.UnitInformations)
            {
                // Example: 800 damage against a unit with 400 max health clamps to 1, and with a
                // unit cost of 4 and a spell cost of 2 that unit adds 2 to the worth.
                spellWorth += Mathf.Clamp(spell.Damage / unitInfo.MaxHealth, 0, 1) * unitInfo.CostPerSingleUnit / spell.CostPerSingleUnit;
            }
        }
        else
        {
            foreach (UnitInformation unitInfo in unitGroupInfo.UnitInformations)
            {
                spellWorth += Mathf.Clamp(spell.Damage / unitInfo.MaxHealth, 0, 1) * unitInfo.CostPerSingleUnit / spell.CostPerSingleUnit;
            }
        }
        return spellWorth;

    }

    #endregion

    UnitGroupInformation GetUnitGroupFromCluster(Cluster cluster)
    {
        return new UnitGroupInformation(cluster.EntitiesInCluster);
    }


    protected override void HandleUnitEnteredAreaAtPos(UnitInformation newUnitInfo, AreaPosition pos)
    {
      
    }

    protected override void HandleGameTimeChanged(float newGameTime)
    {
        
    }
}
