/*
 * Serializable description of one talking head: its type, the GameObject shown for it and an
 * optional Animator. Name is localized through a key built from the type, and falls back to the
 * raw type name when no GlobalAppData instance exists. SetSpeakState fires a "talk" or "no_talk"
 * trigger only when an Animator is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TalkingHead
{
    public TalkingHeadType Type;
    public GameObject GroupRootGO;
    public Animator AniTalkingHead;

    public string Name
    {
        get
        {
            if (GlobalAppData.instance == null)
                return Type.ToString();

            // The key is built from the type; for example, a type named X looks up "ui_X_name".
            return StringUtility.GetLocalizedString("ui_" + Type.ToString() + "_name");
        }
    }

    public bool HasTalkAnimation
    {
        get { return AniTalkingHead != null; }
    }

    public void SetSpeakState(bool newState)
    {
        if (HasTalkAnimation)
        {
            string triggerName = GetTriggerNameForSpeakState(newState);
            AniTalkingHead.SetTrigger(triggerName);
        }
    }

    private string GetTriggerNameForSpeakState(bool newState)
    {
        var triggerName = "no_talk";

        if (newState)
            triggerName = "talk";

        return triggerName;
    }
}
