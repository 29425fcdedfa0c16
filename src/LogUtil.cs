using UnityEngine;

/// <summary>
/// Log lines of the backend and login code.
/// </summary>
public static class LogUtil
{
    public static void Info(object message)
    {
        Debug.Log(message);
    }

    public static void Error(object message)
    {
        Debug.LogError(message);
    }
}
