/// <summary>
/// Keys of EntityModel.GenericData values shared between behaviours.
/// </summary>
public static class ModelValueKeys
{
    public const string RECOVERING_AFTER_KILL = "RecoveringAfterKill";
}
