/*
 * Special match rule row. The type and generals strings hold lists that are parsed through
 * baseData's GetListFromValue. The message-ID fields are resolved through StringUtility
 * localization.
 */
using UnityEngine;
using Warzone.Helper;
public class SpecialRuleData : baseData
{
    public SpecialRuleData() { }
    public string type { get; set; }
    public string generals { get; set; }

    public string unableToJoinChallengeMsgId { get; set; }
    public string unableToStartMatchMsgId { get; set; }
    public string ruleDescibId { get; set; }
    public string iconId { get; set; }

    /// <summary>
    /// Each listed type name is parsed and bitwise-ORed into one flags value, so a rule can combine
    /// several SpecialMatchRuleType flags; an empty list gives None.
    /// </summary>
    public SpecialMatchRuleType GetRuleType()
    {
        SpecialMatchRuleType retType = SpecialMatchRuleType.None;
        var savedStringValues = GetListFromValue<string>(type);
        foreach (string savedType in savedStringValues)
        {
            SpecialMatchRuleType parsedType = EnumHelper.ParseValue<SpecialMatchRuleType>(savedType);
            retType |= parsedType;
        }
        return retType;
    }

    public System.Collections.Generic.List<string> GetNeededGenerals()
    {
        return GetListFromValue<string>(generals);
    }

    /// <summary>
    /// Each localized getter passes its stored ID to StringUtility.GetLocalizedString; nothing is
    /// cached.
    /// </summary>
    public string GetLocalizedUnableToJoingChallengeMsg()
    {
        return StringUtility.GetLocalizedString(unableToJoinChallengeMsgId);
    }

    public string GetLocalizedUnableToStartMatchMsg()
    {
        return StringUtility.GetLocalizedString(unableToStartMatchMsgId);
    }

    public string GetLocalizedRuleDesciption()
    {
        return StringUtility.GetLocalizedString(ruleDescibId);
    }
}
