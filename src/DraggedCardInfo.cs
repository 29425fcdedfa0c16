/// <summary>
/// Copied on assignment; unset strings are null and ExtraCosts zero.
/// </summary>
public struct DraggedCardInfo
{
    // ID of the card preview. It is always a card, it can be a normal unit, spell or special type
    public string OriginalCardId;

    // If the original card is a spell, this will contain ID of the unit which we'll create based on spell's card tag
    public string UnitToCreateId;

	// An additional cost of dropping this card (useful for the dark ritual)
	public int ExtraCosts;
}
