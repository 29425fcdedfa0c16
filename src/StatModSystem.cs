/*
 * Keeps stat modifiers grouped by stat name and works out each stat's current value from them.
 * Update advances every stored mod. Mods report ticks through OnStatModTicked and report expiry
 * back to RemoveStatMod, which drops them and announces both the expiry and the new stat value.
 * Additive mods are inserted at the front of a stat's list and multiplicative ones appended, so
 * GetStatValue applies all additions before any multiplication.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatModSystem
{
    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without a null check even when
    /// nobody has subscribed.
    /// </summary>
    public event Action<IStatMod, OriginDefinition> OnStatModTicked = (IStatMod statMod, OriginDefinition origin) => { };
    public event Action<string> OnStatModExpired = (string statName) => { };
    public event Action<string, float> OnStatModValueChanged = (string statName, float statValue) => { };

#region Init

    public StatModSystem()
    {
        StatModCollection = new Dictionary<string, List<IStatMod>>();
    }

    #endregion

#region mono behaviour methods

    public void Update()
    {
        // Mods are copied into a separate list first, because a mod that expires during its update
        // reaches RemoveStatMod, which removes it from the stored list; removing from a list being
        // enumerated with foreach throws.
        List<IStatMod> allUniqueStatModsInCollection = new List<IStatMod>();
        foreach (string key in StatModCollection.Keys)
        {
            foreach (IStatMod statMod in StatModCollection[key])
            {
                allUniqueStatModsInCollection.Add(statMod);
            }
        }

        allUniqueStatModsInCollection.ForEach((IStatMod x) =>
        {
            x.UpdateStatMod();
        });
    }

    void FireOnTick(IStatMod statModTicking)
    {
        OnStatModTicked(statModTicking, statModTicking.Origin);
    }

    void FireOnExpired(IStatMod statModExpiring)
    {
        OnStatModExpired(statModExpiring.StatName);
    }

#endregion

#region methods

    public void AddStatMod(StatModDefinition definition, OriginDefinition origin)
    {
        IStatMod statMod = CreateStatModByType(definition.Type);

        // StatModType.None and any unhandled type yield no mod, so nothing is stored and no value
        // change is raised.
        if (statMod == null)
        {
            return;
        }

        statMod.Setup(definition, origin);
        // Expiry removes the mod through RemoveStatMod, and each tick is forwarded as
        // OnStatModTicked.
        statMod.OnExpired += RemoveStatMod;
        statMod.OnTick += FireOnTick;

        if (!StatModCollection.ContainsKey(statMod.StatName))
        {
            StatModCollection.Add(statMod.StatName, new List<IStatMod>());
        }

        switch (definition.InfluenceType)
        {
            case StatModInfluenceType.Multiplicative:
                StatModCollection[statMod.StatName].Add(statMod);
                break;
            case StatModInfluenceType.Additional:
                StatModCollection[statMod.StatName].Insert(0, statMod);
                break;
            // An unhandled influence type is logged, and the mod, although already set up and
            // subscribed, is never stored or updated.
            default:
                Debug.LogError("Unhandled StatModInfluenceType: " + definition.InfluenceType);
                break;
        }

        // Raised after every add, with the value recomputed from the whole list.
        OnStatModValueChanged(statMod.StatName, GetStatValue(statMod.StatName));
    }

    public void OverrideStatMod(StatModDefinition statMod, OriginDefinition origin, StatModOverrideType overrideType)
    {
        switch (overrideType)
        {
            case StatModOverrideType.Replace:
                // Replace removes only the first mod in that stat's list, whatever definition it
                // came from, before adding the new one.
                RemoveStatMod(statMod.StatName);
                AddStatMod(statMod, origin);
                break;
            case StatModOverrideType.ResetLifeTime:
                if (!HasStat(statMod.StatName))
                {
                    AddStatMod(statMod, origin);
                }
                else
                {
                    // With an existing stat, ResetLifeTime adds nothing. Every ticking mod for the
                    // stat gets the new Duration counted on from its current elapsed time, while
                    // timed and permanent mods are left alone.
                    foreach (IStatMod existingStatMod in StatModCollection[statMod.StatName])
                    {
                        if (existingStatMod is TickingStatMod)
                        {
                            TickingStatMod ticking = existingStatMod as TickingStatMod;
                            ticking.MakeItRunForDuration(statMod.Duration);
                        }
                    }
                }
                break;

            // Other override types change nothing.
            default:
                break;
        }
    }

    IStatMod CreateStatModByType(StatModType type)
    {
        IStatMod statMod = null;

        switch (type)
        {
            case StatModType.Permanent:
                statMod = new PermanentStatMod();
                break;

            case StatModType.Timed:
                statMod = new TimedStatMod();
                break;

            case StatModType.Ticking:
                statMod = new TickingStatMod();
                break;

            case StatModType.None:
             return null;

            default:
                Debug.LogError("Unhandled StatModType: " + type);
                break;
        }

        return statMod;
    }

    /// <summary>
    /// The stat name must already be a key, or the dictionary lookup throws; if the mod is not in
    /// the list, the expiry and value-change events are still raised.
    /// </summary>
    public void RemoveStatMod(IStatMod statModToRemove)
    {
        statModToRemove.OnExpired -= RemoveStatMod;
        StatModCollection[statModToRemove.StatName].Remove(statModToRemove);

        FireOnExpired(statModToRemove);
        OnStatModValueChanged(statModToRemove.StatName, GetStatValue(statModToRemove.StatName));
    }

    public void RemoveStatMod(StatModDefinition statModDef)
    {
        IStatMod statModToRemove = null;

        if (!StatModCollection.ContainsKey(statModDef.StatName))
        {
            return;
        }

        // The loop keeps overwriting the match, so when several mods match, only the last one in
        // the list is removed.
        foreach (IStatMod statMod in StatModCollection[statModDef.StatName])
        {
            if (statMod.MatchesStatModDefinition(statModDef))
            {
                statModToRemove = statMod;
            }
        }

        if (statModToRemove != null)
        {
            RemoveStatMod(statModToRemove);
        }
    }

    /// <summary>
    /// Removes the front entry, which is the newest additive mod if there is one, otherwise the
    /// oldest multiplicative one.
    /// </summary>
    void RemoveStatMod(string statName)
    {

        IStatMod statModToRemove = null;
        if (StatModCollection.ContainsKey(statName) && StatModCollection[statName].Count > 0)
        {
            statModToRemove = StatModCollection[statName][0];
        }

        if (statModToRemove != null)
        {
            RemoveStatMod(statModToRemove);
        }
    }

    /// <summary>
    /// Keys are never removed, so a stat whose mods have all gone keeps an empty list and reports
    /// false here.
    /// </summary>
    public bool HasStat(string statName)
    {
        return StatModCollection.ContainsKey(statName) && StatModCollection[statName].Count > 0;
    }

    /// <summary>
    /// Starts at 0 and walks the list in order. If additive mods 3 and 5 and then a multiplicative
    /// 2 are added, the list is [5, 3, ×2] and the result is (0 + 5 + 3) × 2 = 16. Multiplicative
    /// mods on their own leave the value at 0 for finite values, and an unknown stat returns 0.
    /// </summary>
    public float GetStatValue(string stat)
    {
        float value = 0;

        if (StatModCollection.ContainsKey(stat))
        {
            foreach (IStatMod statMod in StatModCollection[stat])
            {
                switch (statMod.Definition.InfluenceType)
                {
                    case StatModInfluenceType.Multiplicative:
                        value *= statMod.Value;
                        break;
                    case StatModInfluenceType.Additional:
                        value += statMod.Value;
                        break;
                    default:
                        Debug.LogError("Unhandled StatModInfluenceType: " + statMod.Definition.InfluenceType);
                        break;
                }
            }
        }

        return value;
    }

#endregion

#region Fields

    /// <summary>
    /// Keyed by stat name; each list holds its additive mods before its multiplicative ones.
    /// </summary>
    private Dictionary<string, List<IStatMod>> StatModCollection;

#endregion

}
