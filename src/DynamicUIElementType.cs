/// <summary>
/// Kinds of in-match UI elements IngameUI creates from its configured prefabs.
/// </summary>
public enum DynamicUIElementType
{
    HealthBar,
    DeployTimer,
    ConquerBar,
    EnergyPoints,
    Hangar,
    Indicator,
    UnitInfo
}
