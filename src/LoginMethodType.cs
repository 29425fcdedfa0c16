/// <summary>
/// How the player last signed in; None before any login was stored. BackendManager.CurrentLoginMethod stores the
/// number and reads a stored 1 back as Social, so Social is 1 and Device is not.
/// </summary>
public enum LoginMethodType
{
    Device,
    Social,
    None
}
