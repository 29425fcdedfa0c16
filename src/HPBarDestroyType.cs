/// <summary>
/// When a health bar goes away.
/// </summary>
public enum HPBarDestroyType
{
    WithEntity
}
