/// <summary>
/// Axis a RectSizeFitter sizes. After None the values follow RectTransform.Axis, shifted by one.
/// </summary>
public enum ControlledAxis
{
    None,
    Horizontal,
    Vertical
}
