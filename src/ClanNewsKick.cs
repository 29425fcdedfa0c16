using UnityEngine;

//! \brief Represents a generic news item within clans
class ClanNewsKick : ClanNewsObjectBase
{
    /// <summary>
    /// Its message uses ownerName as the kicked member's name.
    /// </summary>
    public ClanNewsKick()
    {
        this.newsType = NewsItemType.KickClanMember;
        this.isSystemMessage = true;
    }

    public override string GetMessageContent()
    {
        string errorMsg = StringUtility.GetLocalizedString("ClanMsgKickedOut");
        return string.Format(errorMsg, ownerName);
    }
}
