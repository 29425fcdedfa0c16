namespace Warzone.Systems
{
    /// <summary>
    /// Messages sent through MessengerHub.
    /// </summary>
    public enum MessageType
    {
        HideFloatyCurrencyIcon,
        UnableToSyncMatch,
        UpdateSyncMatchTime,
        WaitForFriendlyBattleUpdate
    }
}
