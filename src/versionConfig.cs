/*
 * Settable data holder for a version string, a platform, a server number and matchmaking settings.
 */
using UnityEngine;
using Stratosphere;

public class versionConfig
{
    public versionConfig()
    {
    }

    public string version { get; set; }
    public string platform { get; set; }
    public int server { get; set; }
    public string matchmakingVersion { get; set; }
    public bool allowMultiplatformMatchmaking { get; set; }
}
