/// <summary>
/// Picks one of two silos: Left has value 0, Right value 1.
/// </summary>
public enum ControlledSilo
{
    Left,
    Right
}
