/// <summary>
/// A hangar's state: Closed is 0, Open 1, WaitingForDrones 2.
/// </summary>
public enum HangarState
{
    Closed,
    Open,
    WaitingForDrones
}
