/// <summary>
/// How a hero mechanic fills the hero energy: by a fixed amount, by the generation speed, or by an
/// amount relative to the generation speed.
/// </summary>
public enum FillUpType
{
    ByAmount,
    ByGenSpeed,
    ByRelativeAmount
}
