// Stand-in for the UniAndroidPermission plugin (outside library): a request is granted, as a device would once the player allows it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidPermission
{
    READ_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    private static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission)
    {
        return granted.Contains(permission);
    }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        granted.Add(permission);
        Debug.Log("[UniAndroidPermission] " + permission + " granted");
        if (onAllow != null)
        {
            onAllow();
        }
    }
}
