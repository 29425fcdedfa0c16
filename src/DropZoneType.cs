/// <summary>
/// Drop zone rules, numbered 0 to 3 in the order declared.
/// </summary>
public enum DropZoneType {

	AllowOtherPlayerOnDestroy,
	SetToVictorOnSwitchPlayer,
	UnlockForSpecificVictorOnSwitchPlayer,
	OnlyOriginalPlayerCanDrop
}
