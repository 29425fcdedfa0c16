/// <summary>
/// When EntityControlBehaviour_AddStatMod hands out its stat mod.
/// </summary>
public enum AddType
{
    OnDeployment,
    OnPlayerChange
}
