namespace Stratosphere
{
    /// <summary>
    /// Outcome of a login. S_OK, None and E_NONE all mean no error.
    /// </summary>
    public enum LoginErrorType
    {
        S_OK = 0,
        None = S_OK,
        E_NONE = S_OK,
        E_Unknown,
        E_MethodMismatch,
        E_SigninFailed,
        E_SwitchAccount
    }
}
