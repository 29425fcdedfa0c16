/*
 * Builds a per-level runtime configuration for a unit card from the static data held in
 * GlobalAppData. The GetConfigForUnitId overloads look up the unit record and pass it with a level
 * to GetConfigFromUnitData. That method copies scalar fields, converts floats to fixed-point FP
 * values, and merges colon-separated enum lists into flag values. It also resolves attack,
 * stat-mod and on-death effect IDs through the weapon, weapon-effect, attack and heal
 * dictionaries. Damage and heal records are both read through an intermediate string-keyed
 * dictionary, so one code path builds either kind of effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warzone.Helper;
using TrueSync;

public class EntityConfig
{
    public string UniqueID;
    public string Name;
    public int Level;
    public int CPCost;
    public int MaxHealth;
    public ShieldInfo ShieldInfo;
    public int AggroRange;
    public WeaponTargetType WeaponTargetType;
    public FP DeployTime;
    public FP MoveSpeed;
    public FP LifeTime;
    public float Weight;
    public string PrefabId;
    public UnitType UnitType;
    public CardType CardType;
    public EntityType EntityType;

    /// <summary>
    /// Copied from the Primary weapon's target types, and only set for troops and bases that list
    /// attacks.
    /// </summary>
    public UnitType AggroTypes;
    /// <summary>
    /// Bitwise union of the target types of every weapon, set on the same path as AggroTypes.
    /// </summary>
    public UnitType MergedWeaponTypes;

    /// <summary>
    /// Keyed by Primary or Secondary. It is an empty dictionary when the unit lists no attacks,
    /// filled for troops and bases, and left null for spells and other entity types that do list
    /// attacks.
    /// </summary>
    public Dictionary<WeaponType, WeaponConfig> WeaponConfigs;

    /// <summary>
    /// Null when the unit data lists no stat mods.
    /// </summary>
    public List<StatModDefinition> StatModEffects;

    /// <summary>
    /// Only assigned for the Spell entity type; null or unset otherwise.
    /// </summary>
    public WeaponConfig SpellConfig;

    public string SpawnUnitId;

    /// <summary>
    /// The factory overwrites this default with data.count.
    /// </summary>
    public int Count = 1;
    public int SpawnLevel;

    public string AIInfo;

    public int MaxMinions;

    public float MoveMinDistance;

    public float Size;

    public string UnparsedGenericData;

    public string OnDeathUnitSpawnId;

    /// <summary>
    /// Null unless onDeathDamageIDs is given; the three death-damage fields below are only filled
    /// in that case.
    /// </summary>
    public List<WeaponEffectDefinition> OnDeathDamageDefs;

    public float DeathDamageDelay;

    public bool IncreaseDeathDamageOverLifetime;

    public float DeathDamageIncreaseTime;

    public InHandAbilityType InHandAbility;

    public int Rarity;

    public int SkinIndex;

    /// <summary>
    /// True only when a Primary entry exists, is non-null and reports a minimum range.
    /// </summary>
    public bool HasAggroMinRange
    {
        get
        {
            if (!WeaponConfigs.ContainsKey(WeaponType.Primary))
            {
                return false;
            }
            var primaryConfig = WeaponConfigs[WeaponType.Primary];
            if (primaryConfig == null)
            {
                return false;
            }
            return primaryConfig.HasMinRange;
        }
    }
    /// <summary>
    /// Logs an error and returns 0 when there is no minimum range, so callers should check
    /// HasAggroMinRange first.
    /// </summary>
    public float AggroMinRange
    {
        get
        {
            if (!HasAggroMinRange)
            {
                Debug.LogError("EntityConfig: Trying to get aggro min range for a waepon config without a min range.");
                return 0;
            }
            var primaryConfig = WeaponConfigs[WeaponType.Primary];
            return primaryConfig.MinAttackRange;
        }
    }

    /// <summary>
    /// The level comes from the player's card collection entry with the same id, and the skin index
    /// stays at 0.
    /// </summary>
    public static EntityConfig GetConfigForUnitId(string unitId, ProfileData playerProfile)
    {
        unitData unitData = GlobalAppData.instance.unitsDictionary[unitId];
        return GetConfigFromUnitData(unitData, playerProfile.cardCollection[unitId].level);
    }

    public static EntityConfig GetConfigForUnitId(string unitId, int unitLevel, int skinIndex = 0)
    {
        unitData unitData = GlobalAppData.instance.unitsDictionary[unitId];
        return GetConfigFromUnitData(unitData, unitLevel, skinIndex);
    }

    /// <summary>
    /// Level feeds every scaled value: MaxHealth, SpawnLevel, the shield maximum, weapon effect
    /// totals and stat mods.
    /// </summary>
    public static EntityConfig GetConfigFromUnitData(unitData data, int level, int skinIndex = 0)
    {
        EntityConfig entityConfig = new EntityConfig();
        entityConfig.UniqueID = data.uniqueID;
        entityConfig.Name = data.name;
        entityConfig.Level = level;
        entityConfig.UnitType = EnumHelper.ParseValue<UnitType>(data.unitType);
        entityConfig.EntityType = EnumHelper.ParseValue<EntityType>(data.entityType);
        entityConfig.Count = data.count;

        entityConfig.DeployTime = FP.FromFloat(data.deployTime);
        entityConfig.CPCost = data.cost;
        entityConfig.MoveSpeed = FP.FromFloat(data.moveSpeed);
        entityConfig.MaxHealth = data.TotalMaxHealth(level);
        entityConfig.LifeTime = FP.FromFloat(data.lifetime);
        entityConfig.AggroRange = data.aggroRange;
        entityConfig.WeaponTargetType = EnumHelper.ParseValue<WeaponTargetType>(data.weaponTargetType);
        entityConfig.Weight = data.weight;
        entityConfig.CardType = EnumHelper.ParseValue<CardType>(data.cardType);
        entityConfig.SpawnUnitId = data.spawnUnitId;
        entityConfig.PrefabId = data.GetPrefabSkinForIndex(skinIndex);
        entityConfig.SpawnLevel = data.TotalSpawnLevel(level);
        entityConfig.MaxMinions = data.maxMinions;
        entityConfig.AIInfo = data.AIInfo;
        entityConfig.MoveMinDistance = data.stopAtRange;
        entityConfig.OnDeathUnitSpawnId = data.onDeathUnitSpawnID;
        entityConfig.UnparsedGenericData = data.genericData;
        entityConfig.Size = data.size;
        entityConfig.Rarity = data.rarity;
        entityConfig.SkinIndex = skinIndex;

        // A blank ability string keeps None instead of being parsed.
        entityConfig.InHandAbility = InHandAbilityType.None;
        if (!string.IsNullOrEmpty(data.inHandAbility))
        {
            entityConfig.InHandAbility = EnumHelper.ParseValue<InHandAbilityType>(data.inHandAbility);
        }

        // Each ':'-separated name is parsed and ORed in, so two names produce a flag value
        // containing both; a blank string leaves None.
        ShieldType entityShieldType = ShieldType.None;
        if (!string.IsNullOrEmpty(data.shieldType))
        {
            var parsedShieldTypes = DeserializationHelper.DeserializeElementList(data.shieldType, ':');
            foreach (var parsedShieldTypeString in parsedShieldTypes)
            {
                var parsedShieldType = EnumHelper.ParseValue<ShieldType>(parsedShieldTypeString);
                entityShieldType = entityShieldType | parsedShieldType;
            }
        }

        entityConfig.ShieldInfo = new ShieldInfo 
        {
            Type = entityShieldType,
            MaxAmount = data.TotalMaxShield(level),
            RegenSpeed = data.shieldRegenSpeed,
            RegenWaitTime = data.shieldRegenWaitTime,
            ArcSize = data.shieldArc
        };

        // Three cases: no attacks gives an empty weapon map, troops and bases get split weapons,
        // and spells get a single SpellConfig.
        if (data.attacks == null || data.attacks == string.Empty)
        {
            entityConfig.WeaponConfigs = new Dictionary<WeaponType, WeaponConfig>();
            entityConfig.SpellConfig = null;
        }
        else if (entityConfig.EntityType == EntityType.Troop || entityConfig.EntityType == EntityType.Base)
        {
            entityConfig.WeaponConfigs = new Dictionary<WeaponType, WeaponConfig>();
            string[] delimiterChars = { ":" };
            // Index 0 becomes the Primary weapon and every later index becomes Secondary. Because
            // Add refuses a repeated key, only one Secondary entry fits.
            string[] splitAttacks = data.attacks.Split(delimiterChars[0].ToCharArray());

            for (int i = 0; i < splitAttacks.Length; i++)
            {
                var currentAttackId = splitAttacks[i];
                var atkConfig = GetAttackConfigForId(currentAttackId, i, false, level);
                entityConfig.WeaponConfigs.Add(atkConfig.WeaponType, atkConfig);
            }
            // This read succeeds whenever the string is non-empty, because index 0 is always added
            // as Primary.
            entityConfig.AggroTypes = entityConfig.WeaponConfigs[WeaponType.Primary].AttackTargetTypes;

            UnitType mergedWeaponTypes = UnitType.None;
            // For example, a Primary weapon aimed at Ground and a Secondary aimed at Air merge to
            // Ground | Air.
            entityConfig.WeaponConfigs.ValuesAsList().ForEach(x => mergedWeaponTypes |= x.AttackTargetTypes);
            entityConfig.MergedWeaponTypes = mergedWeaponTypes;
        }
        else if (entityConfig.EntityType == EntityType.Spell)
        {
            // For spells the whole attacks string is used as one id and is not split.
            string spellId = data.attacks;
            entityConfig.SpellConfig = GetAttackConfigForId(spellId, 0, true, level);
        }


        if (data.statModEffects == null || data.statModEffects == string.Empty)
        {
            entityConfig.StatModEffects = null;
        }
        else
        {
            entityConfig.StatModEffects = new List<StatModDefinition>();
            // Each id is resolved with the unit's level, and the order of the string is kept.
            var splitStatModIds = data.statModEffects.Split(':');
            foreach (var splitStatModId in splitStatModIds)
            {
                var statModDef = StatModData.GetStatModDefForId(splitStatModId, level: level);
                entityConfig.StatModEffects.Add(statModDef);
            }
        }

        if (!string.IsNullOrEmpty(data.onDeathDamageIDs))
        {
            // Each id is resolved as a non-spell weapon effect at the unit's level.
            var deathDmgIds = DeserializationHelper.GetParsedListFromSerializedList<string>(data.onDeathDamageIDs);
            entityConfig.OnDeathDamageDefs = new List<WeaponEffectDefinition>();
            foreach (var deathDmgID in deathDmgIds)
            {
                var dmgDef = GetWeaponDefinitionForId(deathDmgID, false, level);
                entityConfig.OnDeathDamageDefs.Add(dmgDef);
            }
            entityConfig.DeathDamageDelay = data.OnDeathDamageDelay;
            entityConfig.IncreaseDeathDamageOverLifetime = data.bIncreaseDeathDamageOverLifetime;
            // The increase time is only copied when the flag is set; otherwise it stays 0.
            if (entityConfig.IncreaseDeathDamageOverLifetime)
            {
                entityConfig.DeathDamageIncreaseTime = data.deathDamageIncreaseTime;
            }
        }

        return entityConfig;
    }

    /// <summary>
    /// Looks up the weapon record and sets its slot from the index: 0 is Primary and any greater
    /// index is Secondary.
    /// </summary>
    private static WeaponConfig GetAttackConfigForId(string attackId, int attackIndex, bool isSpell, int level)
    {
        var data = GlobalAppData.instance.weaponsDictionary[attackId];
        List<string> parsedTargetFilter = null;
        if (data.targetFilter != null)
        {
            // A null filter leaves TargetFilter null, while an empty string splits into a list
            // holding one empty element.
            parsedTargetFilter = new List<string>( data.targetFilter.Split(':') );
        }

        var atkConfig = new WeaponConfig
        {
            WeaponType = attackIndex > 0 ? WeaponType.Secondary : WeaponType.Primary,
            AttackType = GetAttackTypeFromString(data.attackTypes),
            AttackRange = FP.FromFloat(data.range),
            MinAttackRange = data.minRange,
            AttackSpeed = FP.FromFloat(data.attackSpeed),
            FirstStrikeAttackSpeed = FP.FromFloat(data.initAttackSpeed),
            TurretRotationSpeed = FP.FromFloat(data.rotationSpeed),
            AttackTargetTypes = UnitType.None,
            WeaponEffectDefinition = GetWeaponDefinitionForId(data.actionDataID, isSpell, level),
            BurstFrequenz = data.burstFrequenz,
            TargetFilter = parsedTargetFilter,
            TargetFilterType = EnumHelper.ParseValue<TargetFilterType>(data.targetFilterType),
            AttackWhenNeutral = data.bAttackWhenNeutral,
            BurstCount = data.burstCount,
            Resettable = data.isResetable,
            PlayerSideFilter = DeserializationHelper.GetParsedListFromSerializedList<PlayerSlot>(data.playerSideFilter),
            ArcSize = data.arcSize
        };

        // Target types start at None and gain one flag per enabled bool, so a weapon with no flags
        // set targets nothing.
        if (data.bAttackBuilding) atkConfig.AttackTargetTypes |= UnitType.Building;
        if (data.bAttackAir) atkConfig.AttackTargetTypes |= UnitType.Air;
        if (data.bAttackGround) atkConfig.AttackTargetTypes |= UnitType.Ground;
        return atkConfig;
    }

    /// <summary>
    /// Combines ':'-separated attack type names into one flag value. The input must be non-null,
    /// since Split is called on it directly.
    /// </summary>
    private static AttackType GetAttackTypeFromString(string attackTypeRaw)
    {
        AttackType parsedAttackType = AttackType.None;
        var parsedAttackTypeStrings = attackTypeRaw.Split(':');
        foreach(var attackTypeString in parsedAttackTypeStrings)
        {
            var atkType = EnumHelper.ParseValue<AttackType>(attackTypeString);
            parsedAttackType = parsedAttackType | atkType;
        }
        return parsedAttackType;
    }

    /// <summary>
    /// A blank id returns a default definition silently; an id missing from weaponEffectsDictionary
    /// logs an error and also returns a default.
    /// </summary>
    private static WeaponEffectDefinition GetWeaponDefinitionForId(string dataId, bool isSpellDmg, int level)
    {
        if (dataId == null || dataId == string.Empty)
        {
            return new WeaponEffectDefinition();
        }

        if (!GlobalAppData.instance.weaponEffectsDictionary.ContainsKey(dataId))
        {
            Debug.LogError("Unable to get weapon effect definition for id: " + dataId);
            return new WeaponEffectDefinition();
        }
        var data  = GlobalAppData.instance.weaponEffectsDictionary[dataId];
        // Buildings are always included in the area-effect targets, and Air and Ground are added
        // per flag.
        var aoeTargetTypes = UnitType.Building;
        if (data.bAOETargetAir) aoeTargetTypes |= UnitType.Air;
        if (data.bAOETargetGround) aoeTargetTypes |= UnitType.Ground;

        var dict = GetDataAsDictionaryForId(dataId, level);

        // The effect kind is chosen only by the id prefix: "dd" means damage, and anything else is
        // treated as heal.
        var isDamageEffects = dataId.StartsWith("dd");

        // Takes DamageType if present, else HealType, matching whichever record kind
        // GetDataAsDictionaryForId found.
        var dealTypeString = GetCastedValueFromDicForAnyValueGiven<string>(dict, new List<string>() { "DamageType", "HealType" });

        var weaponDef = new WeaponEffectDefinition
        {
            EffectValue = GetCastedValueFromDicForAnyValueGiven<int>(dict, new List<string>() { "TotalDamage", "TotalHeal" }),
            BaseBuildingEffectValue = (int)GetCastedValueFromDic<float>(dict, "TotalTowerDamage"),
            AreaEffectRadius = GetCastedValueFromDicForAnyValueGiven<float>(dict, new List<string>() { "areaDamageRadius", "areaHealRadius" }),
            IsSpellEffect = isSpellDmg,
            StatMod = default(StatModDefinition),
            WeaponEffectType = isDamageEffects ? WeaponEffectType.DAMAGE : WeaponEffectType.HEAL,
            AreaOfEffectTargetTypes = aoeTargetTypes,
            OnlyUseStatModEffectDamage = false,
            EffectDealType = EnumHelper.ParseValue<WeaponEffectDealType>(dealTypeString),
            ArcSize = data.arcSize,
            ArcLength = data.arcLength
        };

        // The stat mod receives the resolved effect value as well as the level.
        var statModId = GetCastedValueFromDic<string>(dict, "statMod");
        if (statModId != null && statModId != string.Empty)
        {
            weaponDef.StatMod = StatModData.GetStatModDefForId(statModId, weaponDef.EffectValue, level);
        }
        return weaponDef;
    }

    /// <summary>
    /// Returns the value of the first listed key that is present. If none is present, it returns
    /// default(T), such as 0 or null.
    /// </summary>
    private static T GetCastedValueFromDicForAnyValueGiven<T>(Dictionary<string, object> dataDic, List<string> valueNames)
    {
        foreach (var valueName in valueNames)
        {
            if (dataDic.ContainsKey(valueName))
            {
                return GetCastedValueFromDic<T>(dataDic, valueName);
            }
        }
        return default(T);
    }

    private static T GetCastedValueFromDic<T>(Dictionary<string, object> dataDic, string valueName)
    {
        if (dataDic.ContainsKey(valueName))
        {
            // This is an unboxing cast, so the stored runtime type must match T exactly. That is
            // why TotalTowerDamage is stored as a float and read back as a float before the int
            // conversion.
            return (T)dataDic[valueName];
        }
        return default(T);
    }

    /// <summary>
    /// Checks attacks before heals, so an id present in both resolves as damage. The record's
    /// fields are flattened with ObjectToDictionary, then level-scaled totals and the type string
    /// are added under fixed keys. Returns null when neither dictionary has the id.
    /// </summary>
    private static Dictionary<string, object> GetDataAsDictionaryForId(string dataId, int level)
    {
        if (GlobalAppData.instance.attacksDictionary.ContainsKey(dataId))
        {
            damageData originalData = GlobalAppData.instance.attacksDictionary[dataId];
            var dict = GameDataLoader.ObjectToDictionary(originalData);
            dict.Add("TotalDamage", originalData.TotalDamage(level));
            dict.Add("TotalTowerDamage", (float)originalData.TotalTowerDamage(level));
            dict.Add("DamageType", originalData.damageType);
            return dict;
        }
        else if (GlobalAppData.instance.healsDictionary.ContainsKey(dataId))
        {
            healData originalData = GlobalAppData.instance.healsDictionary[dataId];
            var dict = GameDataLoader.ObjectToDictionary(originalData);
            dict.Add("TotalHeal", originalData.TotalHeal(level));
            dict.Add("HealType", originalData.healType);
            return dict;
        }
        Debug.LogError("EntityConfig: Couldn't find defition for weaponEffectId: " + dataId);
        return null;
    }

    /// <summary>
    /// Reads spawn-level rules from one fixed unit record's generic data and picks the entry whose
    /// rarity matches.
    /// </summary>
    public static int GetSpawnLevelForMirroredCard(int rarity, int mirrorLevel)
    {
        var mirrorData = GlobalAppData.instance.unitsDictionary["ud_3_12"];
        var parsedGenericDataMirror = mirrorData.GetParsedGenericData<SpawnLevelDef>();
        int spawnlevel = 1;
        var startLevelEntry = parsedGenericDataMirror.SpawnLevelInfos.Find(x => x.Rarity == rarity);
        if (startLevelEntry != null)
        {
            // For example, StartLevel 3 with mirrorLevel 2 gives 4, while StartLevel 1 with
            // mirrorLevel 0 clamps to 1. If no entry matches, the result stays 1.
            spawnlevel = Mathf.Max(1, startLevelEntry.StartLevel + mirrorLevel - 1);
        }
        return spawnlevel;
    }
}
