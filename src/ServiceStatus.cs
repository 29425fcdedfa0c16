/// <summary>
/// Service status with an active flag, a version, and separate iOS and Android versions.
/// </summary>
public class ServiceStatus
{
    public ServiceStatus () {}

    //Active or Inactive
    public bool active { get; set; }

    public string version { get; set; }

    public string iOSVersion { get; set; }
    public string AndroidVersion { get; set; }
}
