// The main menu's social parts that the editor sets and SceneLinker can't make from the types alone: the medals of
// the achievement rows, the badge counting achievements to claim and the inbox's rewarded mail row, which is a prefab.
using System.Collections.Generic;
using UnityEngine;

public static partial class HostScenes
{
    /// <summary>Medal levels an achievement row shows, one more medal at each level.</summary>
    const int MedalLevels = 3;

    static void SocialParts()
    {
        // Each achievement row is a UI object holding its medals and, per level, the medals shown at that level.
        AchievementPopupHandler achievements = Object.FindObjectOfType<FightScreenHandler>().GetComponentInChildren<AchievementPopupHandler>(true);
        AchievementDisplayHandler row = Get<AchievementDisplayHandler>(achievements, "achievementPrefab");
        row.gameObject.AddComponent<RectTransform>();
        List<MedalsGOMapping> levels = new List<MedalsGOMapping>();
        List<GameObject> medals = new List<GameObject>();
        for (int i = 0; i < MedalLevels; i++)
        {
            GameObject medal = new GameObject("medal" + i, typeof(RectTransform));
            medal.transform.SetParent(row.transform, false);
            medals.Add(medal);
            levels.Add(new MedalsGOMapping { MedalGOs = new List<GameObject>(medals) });
        }
        Set(row, "MedalsPerLevelMapping", levels);
        // The count of achievements to claim sits on a badge of the fight screen that hides while nothing is to claim.
        GameObject badge = new GameObject("achievementBadge", typeof(RectTransform));
        badge.transform.SetParent(Object.FindObjectOfType<FightScreenHandler>().transform, false);
        Get<UnityEngine.UI.Text>(achievements, "newAchievementTF").transform.SetParent(badge.transform, false);

        // The rewarded mail row is a prefab beside the plain one, not a row of the open inbox.
        NewsPopupHandler news = Object.FindObjectOfType<FightScreenHandler>().GetComponentInChildren<NewsPopupHandler>(true);
        Get<RewardedNewsEntryHandler>(news, "rewardedNewsEntryHandler").transform.SetParent(Get<NewsEntryHandler>(news, "newsEntryPrefab").transform.parent, false);
    }
}
