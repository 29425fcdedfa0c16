/// <summary>
/// Where a dialog box is shown; SpecifiedUIPos keeps the position set in the layout. Tutorial
/// steps store it as an int.
/// </summary>
public enum DialogBoxPosition
{
    Top,
    Center,
    Bottom,
    SpecifiedUIPos
}
