/// <summary>
/// Vertical anchor of an element inside the dialog box.
/// </summary>
public enum ContentVeritcalPosition
{
    Top,
    Center,
    Bottom
}
