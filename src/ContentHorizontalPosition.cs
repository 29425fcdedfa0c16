/// <summary>
/// Side of the dialog box the talking head sits on; 1 - value gives the other side.
/// </summary>
public enum ContentHorizontalPosition
{
    Left = 0,
    Right = 1
}
