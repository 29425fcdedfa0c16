// The main menu's multiplayer parts that no reference makes: the clan friendly-battle popup, which the clan header's
// "Friendly Battle" button (the clan screen's BtnFriendlyBattleReuqest) opens through its Initialise, and the notice
// that a challenge has ended, which shows itself as the menu comes up after the match that ended it.
using UnityEngine;
using static SceneLinker;

public static partial class HostScenes
{
    /// <summary>The friendly-battle popup lies hidden under the clan screen until its button opens it; the
    /// challenge-ended notice lies on the menu's UIManager, its popup hidden.</summary>
    static void MultiplayerParts()
    {
        GameObject popup = Root(typeof(FriendlyBattlePopupHandler));
        GameObject ended = Root(typeof(ChallengeEndedPopupHandler));
        Build();
        popup.transform.SetParent(Object.FindObjectOfType<ClanScreenHandler>().transform, false);
        popup.SetActive(false);
        ended.transform.SetParent(UIManager.instance != null ? UIManager.instance.transform : Object.FindObjectOfType<UIManager>().transform, false);
    }
}
