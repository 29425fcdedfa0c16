/// <summary>
/// How a spawn is shown; Animation, value 0, is the only member.
/// </summary>
public enum SpawnViewType
{
    Animation
}
