/// <summary>
/// Lists the kinds of clan and news items, numbered by order from 0. Alongside it, ITitledMessage
/// declares string accessors for a message's title, content, time, image URL and link URL.
/// </summary>
public enum NewsItemType
{
    ClanChatMesasge,
    ClanCardGift,
    ClanFriendlyBattleRequest,
    NewsEntry ,
    KickClanMember,
    ClanLevelUp,
    ClanXP,
    ClanUpdate ,
    ClanFarmUpdate,
    ClanFarmUpgraded,
    ClanRoleUpdated,
    ClanPlayerJoined,
    ClanPlayerLeft,
    ClanSeasonRank,
    ClanDonation,
    ClanLegendaryCard,
    ClanShareReplay,
}

public interface ITitledMessage
{
    string GetTitle();

    string GetMessageContent();

    string GetTime();
    string GetImageURL();
    string GetNewsLinkURL();
}
