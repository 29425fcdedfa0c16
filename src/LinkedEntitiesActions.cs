/// <summary>
/// Actions for linked entities; ChangeSides, value 0, is the only one.
/// </summary>
public enum LinkedEntitiesActions
{
    ChangeSides
}
