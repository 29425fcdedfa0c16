/// <summary>
/// StartContinuousStop plays a start sound, the loop, then a stop sound.
/// </summary>
public enum ShootAudioType
{
    StartContinuousStop
}
