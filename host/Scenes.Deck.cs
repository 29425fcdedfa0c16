// The main menu's parts for the deck and the boxes that the editor sets and SceneLinker can't make from the types
// alone: the card colours, the box slots' numbers, the deck's cards, the draft-mode field's handler and the refill
// offer; and the lucky-box scene's cards.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static SceneLinker;

public static partial class HostScenes
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, Fields).GetValue(target);
    }

    static void MenuParts()
    {
        // After MenuLayout: the screens by navigation index, -2 to 1 (store, deck, fight, clan).
        UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
        ScreenHandlerBase[] screens = Get<ScreenHandlerBase[]>(ui, "screens");

        // The editor's lists are never null: no tutorial arrows here.
        Set(ui, "conditionalTutorialAnims", new System.Collections.Generic.List<ConditionalTutorialAnimHandler>());

        // The card colours by rarity: common, rare, epic, legendary.
        GlobalColors.Instance.CardRarityColors = new[] { Color.white, Color.blue, Color.magenta, Color.yellow };
        GlobalColors.Instance.CardRarityRimColors = GlobalColors.Instance.CardRarityColors;

        FightScreenHandler fight = (FightScreenHandler)screens[2];

        // Each box slot shows the inventory entry of its own number; slot 0 is the display made last, the one a
        // host tap reaches.
        LootboxInventoryHandler inventory = fight.GetComponentInChildren<LootboxInventoryHandler>(true);
        LootBoxUnlockDisplay[] slots = Get<LootBoxUnlockDisplay[]>(inventory, "inventory").Reverse().ToArray();
        Set(inventory, "inventory", slots);
        for (int i = 0; i < slots.Length; i++)
        {
            Set(slots[i], "slot", i);
        }

        // The deck's card prefab is its own (the store's offers hide theirs); the clan's gift card picker lists the same.
        // Its hand display has its own cards: the commander's (a commander card), the hero unit's, the special unit's and
        // eight slots, each with its number. The card popup has no tutorial in the menu.
        CardInfoPopupHandler cardInfo = screens[1].GetComponentInChildren<CardInfoPopupHandler>(true);
        UnityEngine.Object.Destroy(Get<Component>(cardInfo, "tutorialManager").gameObject);
        Set(cardInfo, "tutorialManager", null);
        UnityEngine.Object.DestroyImmediate(Get<CardHandler>(screens[1], "UnitCardPrefab").gameObject);
        CardHandler unitCard = Prefab("UnitCardPrefab", typeof(CardHandler)).GetComponent<CardHandler>();
        Set(screens[1], "UnitCardPrefab", unitCard);
        Set(screens[3].GetComponentInChildren<ClanCardSelectForGifting>(true), "UnitCardPrefab", unitCard);
        HandDisplayHandler hand = screens[1].GetComponentInChildren<HandDisplayHandler>(true);
        Func<string, int, CardHandler> card = (name, index) =>
        {
            // It takes the place of the blank card the linker made for its field.
            Transform blank = hand.transform.Find(name);
            if (blank != null)
            {
                UnityEngine.Object.DestroyImmediate(blank.gameObject);
            }
            GameObject go = Root(index == -2 ? typeof(CommanderCardHandler) : typeof(CardHandler));
            go.name = name;
            go.transform.SetParent(hand.transform, false);
            Set(go.GetComponent<CardHandler>(), "index", index);
            return go.GetComponent<CardHandler>();
        };
        Set(hand, "currentGeneral", card("currentGeneral", -2));
        Set(hand, "currentHeroUnit", card("currentHeroUnit", -1));
        Set(hand, "currentSpecialUnit", card("currentSpecialUnit", -1));
        Set(hand, "currentPlayerHand", Enumerable.Range(0, 8).Select(i => card("currentPlayerHand" + i, i)).ToArray());
        // The hand select popup shows the hands on a display of its own, with the same cards.
        HandSelectPopupHandler handSelect = screens[1].GetComponentInChildren<HandSelectPopupHandler>(true);
        hand = Root(typeof(HandDisplayHandler)).GetComponent<HandDisplayHandler>();
        hand.transform.SetParent(handSelect.transform, false);
        Set(handSelect, "handDisplay", hand);
        Set(hand, "currentGeneral", card("currentGeneral", -2));
        Set(hand, "currentHeroUnit", card("currentHeroUnit", -1));
        Set(hand, "currentSpecialUnit", card("currentSpecialUnit", -1));
        Set(hand, "currentPlayerHand", Enumerable.Range(0, 8).Select(i => card("currentPlayerHand" + i, i)).ToArray());

        // The draft-mode field holds the map-ban choice. The box inventory holds the loot-timer refill offer, which no
        // game code opens: the host opens it with the price for the player's level and a header refresh after.
        GameObject draft = Root(typeof(DraftModeHandler));
        draft.transform.SetParent(Get<GameObject>(fight, "draftModeField").transform, false);
        GameObject refill = Root(typeof(RefillLootBoxesPopupHandler));
        refill.transform.SetParent(inventory.transform, false);
        Build();
        refill.GetComponent<RefillLootBoxesPopupHandler>().Initialise(() => UIManager.instance.RefreshHeader());
    }

    /// <summary>The lucky-box scene's cards: the card prefab the opening deals, four overview cards, and each card's
    /// colours by rarity.</summary>
    static void BoxCards()
    {
        LuckyBoxLootDisplayHandler display = UnityEngine.SceneManagement.SceneManager.GetSceneByName("LuckyBoxScene").GetRootGameObjects()[0].GetComponent<LuckyBoxLootDisplayHandler>();
        GameObject prefab = Prefab("cardPrefab", typeof(LootBoxCardHandler), typeof(Animator));
        Set(display, "cardPrefab", prefab);
        LootBoxCardHandler[] overview = new LootBoxCardHandler[4];
        for (int i = 0; i < overview.Length; i++)
        {
            GameObject card = Root(typeof(LootBoxCardHandler));
            card.transform.SetParent(Get<GameObject>(display, "cardOverview").transform, false);
            overview[i] = card.GetComponent<LootBoxCardHandler>();
        }
        Build();
        Set(display, "cardOverviewCards", overview);
        foreach (LootBoxCardHandler card in display.GetComponentsInChildren<LootBoxCardHandler>(true).Concat(prefab.GetComponents<LootBoxCardHandler>()))
        {
            card.rarityColors = new[] { new Color32(255, 255, 255, 255), new Color32(0, 0, 255, 255), new Color32(255, 0, 255, 255), new Color32(255, 255, 0, 255) };
        }
    }
}
