// The main menu's parts that the editor places and no reference makes: the options popup that the fight screen
// opens (with the Google connect button on it), the level-up popup, the fight screen's mail badge, the screens'
// order, canvases and slide curve, and the talking heads of the menu's dialogue boxes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class HostScenes
{
    /// <summary>
    /// The options popup takes the place of the fight screen's blank "optionsPopup", under the menu's UIManager,
    /// hidden until the fight screen's "options" button opens it; the Google connect button lies on it. The screens
    /// get their navigation indices, canvases and canvas groups; the dialogue boxes their heads.
    /// </summary>
    static void MenuLayout()
    {
        GameObject[] roots = SceneManager.GetSceneByName(GameManager.c_sceneMainMenu).GetRootGameObjects();
        GameObject ui = Array.Find(roots, go => go.GetComponent<UIManager>() != null);
        GameObject options = Array.Find(roots, go => go.GetComponent<OptionsMenuHandler>() != null);
        FightScreenHandler fight = Array.Find(roots, go => go.GetComponent<FightScreenHandler>() != null).GetComponent<FightScreenHandler>();
        UnityEngine.Object.DestroyImmediate((GameObject)typeof(FightScreenHandler).GetField("optionsPopup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fight));
        Set(fight, typeof(FightScreenHandler), "optionsPopup", options);
        options.name = "optionsPopup";
        options.SetActive(false);
        options.transform.SetParent(ui.transform, false);
        Array.Find(roots, go => go.GetComponent<GoogleConnectHandler>() != null).transform.SetParent(options.transform, false);
        // The level-up popup takes the place of the UIManager's blank "playerLevelUpPopup" in the same way, hidden until a
        // level-up opens it.
        GameObject levelUp = Array.Find(roots, go => go.GetComponent<PlayerLevelUpPopupHandler>() != null);
        UnityEngine.Object.DestroyImmediate((GameObject)typeof(UIManager).GetField("playerLevelUpPopup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui.GetComponent<UIManager>()));
        Set(ui.GetComponent<UIManager>(), typeof(UIManager), "playerLevelUpPopup", levelUp);
        levelUp.SetActive(false);
        levelUp.transform.SetParent(ui.transform, false);
        // The unread-mail counter sits on a badge that the fight screen hides while nothing is unread.
        GameObject badge = new GameObject("inboxBadge", typeof(RectTransform));
        badge.transform.SetParent(fight.transform, false);
        ((Component)typeof(FightScreenHandler).GetField("inboxMessageCounterTF", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fight)).transform.SetParent(badge.transform, false);
        // The screens in their navigation order, store (-2) to replays (2), the fight screen (0) in the middle.
        Type[] order = { typeof(StoreScreenHandler), typeof(DeckScreenHandler), typeof(FightScreenHandler), typeof(ClanScreenHandler), typeof(ReplayScreenHandler) };
        ScreenHandlerBase[] screens = new ScreenHandlerBase[order.Length];
        for (int i = 0; i < order.Length; i++)
        {
            screens[i] = (ScreenHandlerBase)Array.Find(roots, go => go.GetComponent(order[i]) != null).GetComponent(order[i]);
            Set(screens[i], typeof(ScreenHandlerBase), "index", i - 2);
        }
        // The UIManager initialises the screens up to the clan's; the replay screen initialises itself when it starts.
        Set(ui.GetComponent<UIManager>(), typeof(UIManager), "screens", screens.Take(4).ToArray());
        // A replay's entry in the replay list is UI and holds its entry script.
        ((ReplayScreenHandler)screens[4]).ReplayLogEntryPrefab = SceneLinker.Prefab("ReplayLogEntryPrefab", typeof(RectTransform), typeof(ReplayLogEntryUIHandler));
        // The menu's UI takes its touches through an event system.
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        foreach (GameObject root in roots)
        {
            foreach (MenuScreenScrollManager scroll in root.GetComponentsInChildren<MenuScreenScrollManager>(true))
            {
                Set(scroll, typeof(MenuScreenScrollManager), "screens", screens);
                // The curve the screens slide along, as the editor's curve field holds it.
                Set(scroll, typeof(MenuScreenScrollManager), "screenAnimCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            }
            // Each root is a canvas of the menu's UI; each screen fades as a canvas group.
            root.AddComponent<Canvas>();
            foreach (ScreenHandlerBase screen in root.GetComponentsInChildren<ScreenHandlerBase>(true))
            {
                screen.gameObject.AddComponent<CanvasGroup>();
            }
            foreach (DialogBoxElementBase box in root.GetComponentsInChildren<DialogBoxElementBase>(true))
            {
                TalkingHeads(box);
            }
        }
        // The store's purchase feedback shows a bought-all's "+N" on a text of its own, for a second, as the editor's
        // prefab does.
        PurchaseConfirmationHandler confirm = screens[0].GetComponentInChildren<PurchaseConfirmationHandler>(true);
        TimedPoolableObject feedback = (TimedPoolableObject)typeof(PurchaseConfirmationHandler).GetField("boughtCardAmountPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(confirm);
        UIPart<UnityEngine.UI.Text>("amountTF", feedback.transform);
        Set(feedback, typeof(TimedPoolableObject), "LifeTime", 1f);
    }

    /// <summary>A dialogue box (a UI object, so a RectTransform) with its heads, one of each kind, each a blank head
    /// object with its animator.</summary>
    static void TalkingHeads(DialogBoxElementBase box)
    {
        box.gameObject.AddComponent<RectTransform>();
        box.TalkingHeads = new List<TalkingHead>();
        foreach (TalkingHeadType type in Enum.GetValues(typeof(TalkingHeadType)))
        {
            GameObject head = new GameObject(type.ToString(), typeof(RectTransform));
            head.transform.SetParent(box.transform, false);
            box.TalkingHeads.Add(new TalkingHead { Type = type, GroupRootGO = head, AniTalkingHead = head.AddComponent<Animator>() });
        }
    }

    static void Set(object target, Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
