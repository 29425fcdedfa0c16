/// <summary>
/// Stat names that code compares against.
/// </summary>
public static class StatModNames
{
    public const string ENERGY_OVER_TIME = "EnergyOverTime";
}
