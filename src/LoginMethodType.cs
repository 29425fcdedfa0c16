/// <summary>
/// How the player last signed in; None before any login was stored.
/// </summary>
public enum LoginMethodType
{
    None,
    Device,
    Social
}
