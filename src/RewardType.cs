/// <summary>
/// Six reward kinds, from soft and hard currency to boxes, cards and skins.
/// </summary>
public enum RewardType
{
    SoftCurrency,
    HardCurrency,
    LootBox,
    PredefinedLootBox,
    Card,
    Skin
}
