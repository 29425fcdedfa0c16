/// <summary>
/// State of the connection to Photon, reported by GameManager.OnPhotonConnectStatusChanged.
/// </summary>
public enum PhotonConnectionStatus
{
    Disconnected,
    Connected,
    ConnectionFailed
}
