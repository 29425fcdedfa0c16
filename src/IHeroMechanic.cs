using System.Collections.Generic;

/// <summary>
/// A commander's way of filling the hero energy and the hero units it unlocks per stage.
/// </summary>
public interface IHeroMechanic
{
    List<string> HeroUnitIdsPerStage { get; }
    string HeroUnitForCurrentStage { get; }
    List<float> HeroChargeThresholds { get; }
    float HeroPercentageLevelMultiplikator { get; }

    void Setup(Player player, string commanderId);
    void IncreaseHeroEnergie();
    bool StringEqualsAnyHeroUnitId(string entityId);
    void Destroy();
}
