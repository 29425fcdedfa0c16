/*
 * Stat modifier row. GetStatModDefForId looks the row up in GlobalAppData by ID and builds a
 * StatModDefinition, parsing the string fields into enums and scaling duration by level.
 */
using UnityEngine;
using Warzone.Helper;

public class StatModData : baseData
{
    public StatModData() { }

    public string name { get; set; }
    public string statName { get; set; }
    public string valueType { get; set; }
    public float value { get; set; }
    public float duration { get; set; }
    public float durationChangePerLevel { get; set; }
    public string type { get; set; }
    public string influenceType { get; set; }
    public float tickInterval { get; set; }
    public string influenceTarget { get; set; }

    public static StatModDefinition GetStatModDefForId(string id, int effectValue = 0, int level = 1)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown id.
        var data = GlobalAppData.instance.statModsDictionary[id];
        var def = new StatModDefinition()
        {
            StatName = data.statName,
            Value = data.value,
            Duration = data.DurationForLevel(level),
            TickInterval = data.tickInterval,
            Type = EnumHelper.ParseValue<StatModType>(data.type),
            InfluenceType = EnumHelper.ParseValue<StatModInfluenceType>(data.influenceType),
            InfluenceTarget = EnumHelper.ParseValue<InfluenceTarget>(data.influenceTarget),
            UniqueId = id
        };
        // RelativeToDamage values act as multipliers: value 0.25 with effectValue 200 gives 50.
        // With the default effectValue of 0, the result is 0.
        if (data.valueType == "RelativeToDamage")
        {
            def.Value *= effectValue;
        }
        return def;
    }

    /// <summary>
    /// Scales the base duration with baseData's GetLevelSpecificValue using the Power increase
    /// type.
    /// </summary>
    public float DurationForLevel(int level)
    {
        return GetLevelSpecificValue(duration, level, 0.5f, 1.1f, false, LevelIncreaseType.Power);
    }


}
