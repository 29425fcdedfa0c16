/// <summary>
/// Owner of a conquerable entity. The value is the sign of the conquer status it pulls towards:
/// the local player's side is positive, the other player's negative.
/// </summary>
public enum OwnerType
{
    OtherPlayer = -1,
    NoOne = 0,
    LocalPlayer = 1
}
