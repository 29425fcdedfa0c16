/// <summary>
/// Identifies the sounds for moving and flying.
/// </summary>
public enum SoundId
{
	Move,
	Fly
}
