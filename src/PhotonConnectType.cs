/// <summary>
/// Photon region choices; None is 0, followed by Best and six region codes.
/// </summary>
public enum PhotonConnectType
{
    None,
    Best,
    Eu,
    Asia,
    Sa,
    Can,
    Au,
    Us
}
