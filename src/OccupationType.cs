/// <summary>
/// Who stands in a conquerable area right now.
/// </summary>
public enum OccupationType
{
    NoOne,
    LocalPlayer,
    OtherPlayer,
    Both
}
