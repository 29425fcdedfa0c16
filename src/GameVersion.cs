/*
 * Builds the client version 1.1.2 from the constants; BundleVersionCode is not part of it.
 */
using System;
using UnityEngine;

public static class GameVersion {
    public static Version ClientGameVersion = new Version(MajorVersion, MinorVersion, BuildNumber);

    public const int MajorVersion = 1;
    public const int MinorVersion = 1;
    public const int BuildNumber = 2;
    public const int BundleVersionCode = 103;

    public static string GetGameVersionString() {
        return ClientGameVersion.ToString();
    }

    /// <summary>
    /// Positive when the client is newer, e.g. against "1.1.1". Strings that Version cannot parse
    /// throw.
    /// </summary>
    public static int CompareTo(string strVersion) {
        var version = new Version(strVersion);
        return ClientGameVersion.CompareTo(version);
    }
}
