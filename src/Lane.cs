/// <summary>
/// A lane of the map, as the AI's spawn positions name it.
/// </summary>
public enum Lane
{
    left,
    middle,
    right
}
