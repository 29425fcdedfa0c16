/// <summary>
/// An effect's length: its whole lifetime, or removal after one cast.
/// </summary>
public enum EffectLength
{
    LifeTimeLength,
    RemoveAfterOneCast
}
