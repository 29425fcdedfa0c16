/// <summary>
/// How far a dragged card travels before it has left the deck; UI drags fall off at half the
/// distance.
/// </summary>
public enum DragDistanceType
{
    Short,
    UI
}
