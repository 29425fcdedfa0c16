/*
 * Abstract base that ties a player to a commander's hero settings and feeds the player's hero
 * energy. Setup must run first: it stores the commander id that CommanderData looks up, adds a
 * permanent energy generation stat mod, and loads the charge thresholds, per-stage unit ids and
 * level multiplier. Subclasses call base.Setup, subscribe to game events and pass amounts to
 * FillupHeroEnergie, which ignores them while a hero unit is on the field.
 */
using System.Collections.Generic;
using UnityEngine;

//  <Summary>Base class for all hero mechanics.</Summary>
public abstract class HeroMechanicBase : IHeroMechanic
{
    protected Player TargetPlayer;
    private string CommanderId { get; set; }
    /// <summary>
    /// Looked up on every access, so CommanderId must already be set.
    /// </summary>
    private CommanderData CommanderData => GlobalAppData.instance.commanderDataDictionary[CommanderId];
    public List<string> HeroUnitIdsPerStage { get; private set; }
    /// <summary>
    /// HeroUnitStage counts from 1, so stage 1 reads index 0.
    /// </summary>
    public string HeroUnitForCurrentStage => HeroUnitIdsPerStage[TargetPlayer.HeroUnitStage - 1];
    public List<float> HeroChargeThresholds { get; private set; }
    public List<float> HeroPowerPerStage { get; private set; }
    public List<float> HeroSizesPerStage { get; private set; }
    public float HeroPercentageLevelMultiplikator { get; private set; }

    public virtual void Setup(Player player, string commanderId)
    {
        // CommanderId and TargetPlayer are assigned first because the steps below read both.
        CommanderId     = commanderId;
        TargetPlayer    = player;
        TargetPlayer.AddStatMod(GetHeroEnergieGenerationSpeed(), TargetPlayer.GetPlayerOriginDef());
        HeroChargeThresholds            = CommanderData.GetAllHeroCharges();
        HeroUnitIdsPerStage             = CommanderData.GetAllHeroUnitIds();
        HeroPercentageLevelMultiplikator= CommanderData.heroPercentageLevelMultiplikator;
    }

    protected StatModDefinition GetHeroEnergieGenerationSpeed()
    {
        float val       = GlobalAppData.instance.commanderDataDictionary[CommanderId].heroPercentageFillupSpeed;
        return GetHeroEnergyGenerationSpeedWithValue(val);
    }

    /// <summary>
    /// Builds a permanent, additive, player-wide stat mod with no duration. It is static, so it can
    /// be used without a set-up mechanic.
    /// </summary>
    public static StatModDefinition GetHeroEnergyGenerationSpeedWithValue(float val)
    {
        return new StatModDefinition
        {
            StatName            = "HeroEnergyGenerationSpeed",
            Value               = val,
            Type                = StatModType.Permanent,
            InfluenceType       = StatModInfluenceType.Additional,
            InfluenceTarget     = InfluenceTarget.Player,
            Duration = 0
        };
    }

    /// <summary>
    /// Adds the stat mod registered as "smd_13" to the player. Subclasses may override this to do
    /// nothing.
    /// </summary>
    public virtual void IncreaseHeroEnergie()
    {
        StatModDefinition statMod   = StatModData.GetStatModDefForId("smd_13", 0, 1);
        TargetPlayer.AddStatMod(statMod, TargetPlayer.GetPlayerOriginDef());
    }

    /// <summary>
    /// value is used only by ByAmount and ByRelativeAmount; ByGenSpeed ignores it.
    /// </summary>
    protected void FillupHeroEnergie(FillUpType fillUpType, float value = 0)
    {
        // No energy is gathered while the hero unit is on the field.
        if (TargetPlayer.HasHeroUnitOnField)
            return;

        switch (fillUpType)
        {
            case FillUpType.ByAmount:
                TargetPlayer.FillupHeroEnergyByAmount(value);
                break;
            case FillUpType.ByGenSpeed:
                TargetPlayer.FillupHeroEnergy();
                break;
            case FillUpType.ByRelativeAmount:
                TargetPlayer.FillupHeroEnergyRelativeByAmount(value);
                break;
        }
    }

    /// <summary>
    /// Checks whether the given entity id matches the hero unit id of any stage
    /// </summary>
    /// <param name="entityId"> The entity id that is being checked </param>
    /// <returns> True if the entity id is a hero class of any level </returns>
    public bool StringEqualsAnyHeroUnitId(string entityId)
    {
        // Linear scan with ordinal string equality; an empty list gives false.
        foreach (string heroUnitClassId in HeroUnitIdsPerStage)
        {
            if (heroUnitClassId == entityId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// No-op by default; subclasses override it to remove subscriptions they made outside the
    /// player.
    /// </summary>
    public virtual void Destroy() {}
}
