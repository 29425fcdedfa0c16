// The main menu's social parts that the editor sets and SceneLinker can't make from the types alone: the medals of
// the achievement rows, the badge counting achievements to claim, the inbox's rewarded mail row, which is a prefab,
// and each player's side of a replay list entry.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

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

        // A replay entry shows each player's side (Player1 the local player's): name, clan, result, points, trophies,
        // challenge progress, the commander's, hero's and special unit's cards and the hand's five units.
        ReplayLogEntryUIHandler entry = Object.FindObjectOfType<ReplayScreenHandler>().ReplayLogEntryPrefab.GetComponent<ReplayLogEntryUIHandler>();
        entry.PlayerUIElements = new List<ReplayLogEntryUIHandler.PlayerInfoUIElements>();
        foreach (PlayerSlot slot in new[] { PlayerSlot.Player1, PlayerSlot.Player2 })
        {
            GameObject side = new GameObject(slot.ToString(), typeof(RectTransform));
            side.transform.SetParent(entry.transform, false);
            ReplayLogEntryUIHandler.PlayerInfoUIElements parts = (ReplayLogEntryUIHandler.PlayerInfoUIElements)Parts(new ReplayLogEntryUIHandler.PlayerInfoUIElements { PlayerSlot = slot }, side.transform);
            parts.TxtTrophies.transform.SetParent(parts.MedalElementsGroup.transform, false);
            parts.TxtChallengeWinLossRatio.transform.SetParent(parts.ChallengeElementsGroup.transform, false);
            parts.ChallengeLossesDisplayHandler.transform.SetParent(parts.ChallengeElementsGroup.transform, false);
            entry.PlayerUIElements.Add(parts);
        }
        SceneLinker.Build();
    }

    /// <summary>Fills a group of an editor-set entry: a child object for each object, text, image or script field (named
    /// after it), a group of its own for each card and five for a list of cards; a card's colours go to its icon.</summary>
    static object Parts(object group, Transform parent)
    {
        foreach (System.Reflection.FieldInfo f in group.GetType().GetFields())
        {
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(group, Child(f.Name, parent));
            }
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
            {
                GameObject child = SceneLinker.Root(f.FieldType);
                child.name = f.Name;
                child.transform.SetParent(parent, false);
                f.SetValue(group, child.GetComponent(f.FieldType));
            }
            else if (typeof(IList).IsAssignableFrom(f.FieldType))
            {
                IList cards = (IList)Activator.CreateInstance(f.FieldType);
                for (int i = 0; i < 5; i++)
                {
                    cards.Add(Parts(Activator.CreateInstance(f.FieldType.GetGenericArguments()[0]), Child(f.Name + i, parent).transform));
                }
                f.SetValue(group, cards);
            }
            else if (f.FieldType.IsClass)
            {
                f.SetValue(group, Parts(Activator.CreateInstance(f.FieldType), Child(f.Name, parent).transform));
            }
        }
        ReplayLogEntryUIHandler.CardEntry card = group as ReplayLogEntryUIHandler.CardEntry;
        if (card != null)
        {
            card.CardColorSetter.CardColorTargetImages = new List<CardColorSetter.CardColorTarget>
            {
                new CardColorSetter.CardColorTarget { UITarget = card.ImgIcon, ColorType = CardColorSetter.ColorTarget.CardColor }
            };
        }
        return group;
    }
}
