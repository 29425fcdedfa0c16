/*
 * Header strip for the player's clan. Initialise shows the name, trophies and emblem from the
 * given ClanData, while the currency, XP and level lines always come from ClanData.Current. Those
 * lines are refreshed again whenever GlobalAppData raises OnClanChanges. The given data and edit
 * callback are kept so ShowClanInfo can open the info popup with them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoHeader : MonoBehaviour
{
    [SerializeField]
    private Text clanNameTF;
    [SerializeField]
    private Text clanTrophiesTF;
    [SerializeField]
    private Image clanEmblem;

    [SerializeField]
    private ClanInfoPopup clanInfo;

    [SerializeField]
    private Text friendlyBattleTF;

    [SerializeField]
    private Text clanCurrencyTF;
    [SerializeField]
    private Text clanXPTF;
    [SerializeField]
    private Image clanXPFillBar;
    [SerializeField]
    private Text clanLevelTF;

    private ClanData data;
    private Action<bool> editClanCallback;

    void Awake()
    {
        // Subscribed for the whole lifetime of the component; OnDestroy removes it, skipping that
        // step if GlobalAppData no longer exists.
        GlobalAppData.instance.OnClanChanges += OnClanChanges;
    }

    void OnDestroy()
    {
        if (GlobalAppData.instance)
        {
            GlobalAppData.instance.OnClanChanges -= OnClanChanges;
        }
    }

    public void Initialise(ClanData data, Action<bool> editClanCallback)
    {
        this.data = data;
        this.editClanCallback = editClanCallback;
        // With null data these labels keep their old text, but the level info below is still
        // updated.
        if (data != null)
        {
            clanNameTF.text = data.clanName;
            clanTrophiesTF.text = data.trophies.ToString();
            friendlyBattleTF.text = StringUtility.GetLocalizedString("clan_friendlyBattle");

            clanEmblem.sprite = ClanData.GetClanEmblem(data.emblemID);

        
        }
        UpdateClanLevelInfo();
    }

    public void ShowClanInfo()
    {
        clanInfo.Initialise(data, editClanCallback);
    }

    public void UpdateClanLevelInfo()
    {
        ClanData curClan = ClanData.Current;

        // With no current clan, or one without an ID, the currency, XP and level labels keep their
        // previous text.
        if(null == curClan || string.IsNullOrEmpty(curClan.clanID))
        {
            return;
        }

        clanCurrencyTF.text = curClan.clanCurrency.ToString();

        // Once XP reaches the global maximum, the counter is replaced by a localized "maximum"
        // label; the fill bar is still set from GetLevelProgress.
        if (curClan.clanXP < GlobalAppData.instance.globalVariableDictionary.getClanXPMaximum())
        {
            clanXPTF.text = curClan.clanXP.ToString() + " / " + curClan.GetMaxXP().ToString();
        }
        else
        {
            clanXPTF.text = StringUtility.GetLocalizedString("maximum");
        }

        clanXPFillBar.fillAmount = curClan.GetLevelProgress();
        clanLevelTF.text = StringUtility.GetLocalizedString("level") + " : " + curClan.clanLevel.ToString();
    }

    void OnClanChanges(ClanNewsGeneralClanUpdate clanUpdate)
    {
        UpdateClanLevelInfo();
    }
}
