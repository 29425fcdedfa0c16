/*
 * Drives one popup that either creates a new clan or edits an existing one, with the mode set by
 * whichever Initialise method ran last. Button commands arrive through OnButtonPress, which sends
 * "create" to CreateClan or SaveChanges depending on that mode. Creating checks hard currency and
 * the name, then submits a new ClanData. Editing writes the form values back into the ClanData it
 * was given. The emblem and trophy threshold live in fields filled by EmblemSelectCallback and
 * UpdateTrophiesNeeded, and both paths read them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ClanCreatePopup : MonoBehaviour
{
    /// <summary>
    /// OnButtonPress checks this mode to choose between submitting a new clan and saving edits.
    /// </summary>
    enum state
    {
        create,
        edit
    }

    private state currentState;

    [SerializeField]
    private Text createClanCostTF;
    [SerializeField]
    private Text headerTF;
    [SerializeField]
    private InputField clanNameIF;
    [SerializeField]
    private InputField clanDescriptionIF;
    [SerializeField]
    private Image ClanEmblem;
    [SerializeField]
    private Text trophiesRequiredTF;
    [SerializeField]
    private Button createButton;
    [SerializeField]
    private Button saveButton;

    /// <summary>
    /// The threshold sent by create or save. UpdateTrophiesNeeded keeps it a multiple of stepSize;
    /// in edit mode it is copied from the data.
    /// </summary>
    private int trophiesRequired = 0;
    private int clanEmblemID = 0;

    [SerializeField]
    private ClanIconSelectPopup emblemSelectPopup;

    /// <summary>
    /// Passed on unchanged to GlobalAppData's create or edit call; this popup never invokes it
    /// itself.
    /// </summary>
    private System.Action<bool> callback;

    /// <summary>
    /// Set only by InitialiseForEdit; SaveChanges writes into this same instance before sending it.
    /// </summary>
    private ClanData currentData;

    /// <summary>
    /// Upper end and granularity of the trophy threshold; see UpdateTrophiesNeeded for the
    /// rounding.
    /// </summary>
    private int maxTrophies = 4000;
    private int stepSize = 200;

    public void Initialise(System.Action<bool> createClanCallback)
    {
        currentState = state.create;
        headerTF.text = "CREATE";
        clanNameIF.text = string.Empty;
        clanNameIF.interactable = true;
        callback = createClanCallback;
        // Only a blank label is filled, so a threshold label and trophiesRequired value left from
        // an earlier use stay as they were.
        if (string.IsNullOrEmpty(trophiesRequiredTF.text))
        {
            trophiesRequiredTF.text = "0";
        }
        int curCost = GlobalAppData.instance.globalVariableDictionary.getClanCreationCost();
        // Red warns that the player cannot afford the cost, but the real check happens again in
        // CreateClan at press time.
        createClanCostTF.color = ((int)GlobalAppData.instance.playerProfile.hardCurrency < curCost ? Color.red : Color.white);
        createClanCostTF.text = curCost.ToString();
        createButton.gameObject.SetActive(true);
        saveButton.gameObject.SetActive(false);

    }

    /// <summary>
    /// Edit mode locks the name field, so SaveChanges never sends a renamed team. The threshold
    /// value and label are taken from the data here.
    /// </summary>
    public void InitialiseForEdit(ClanData data, System.Action<bool> editClanCallback)
    {
        currentState = state.edit;
        currentData = data;
        callback = editClanCallback;
        headerTF.text = "EDIT";
        clanNameIF.text = data.clanName;
        clanNameIF.interactable = false;
        clanDescriptionIF.text = data.clanDescription;
        clanEmblemID = data.emblemID;
        trophiesRequired = data.minTrophies;
        trophiesRequiredTF.text = trophiesRequired.ToString();
        ClanEmblem.sprite = ClanData.GetClanEmblem(clanEmblemID);
        createButton.gameObject.SetActive(false);
        saveButton.gameObject.SetActive(true);
    }

    public void OnButtonPress(string cmd)
    {
        switch (cmd)
        {
            case "close": Close();
                break;
            // One command is dispatched by mode, so a single handler serves both creating and
            // saving.
            case "create": switch (currentState)
                {
                    case state.create: CreateClan();
                        break;
                    case state.edit: SaveChanges();
                        break;
                };
                break;
            case "emblem": ShowEmblemSelection();
                break;
            default:
                break;
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    public void UpdateTrophiesNeeded(float frac)
    {
        // Lerp clamps frac to 0..1, and the integer divide-then-multiply rounds down to a multiple
        // of 200. For example, frac 0.37 gives 1480, then 7, then 1400. Only frac 1 reaches 4000,
        // since 0.99 gives 3960 and then 3800.
        trophiesRequired = Mathf.RoundToInt(Mathf.Lerp(0f, maxTrophies, frac));
        trophiesRequired /= stepSize;
        trophiesRequired *= stepSize;
        trophiesRequiredTF.text = trophiesRequired.ToString();
    }


    //
    //CREATE CLAN FUNCTIONALITY
    //
    private void CreateClan()
    {
        // Currency is read again here because it may have changed since Initialise coloured the
        // label; failing stops before any name checks.
        if ((int)GlobalAppData.instance.playerProfile.hardCurrency < GlobalAppData.instance.globalVariableDictionary.getClanCreationCost())
        {
            ShowNotEnoughCreditsPopup();
            return;
        }
        bool bReady = false;
        // Accepts 4 to 20 characters and guarantees a non-empty name for nameHasTooManySpaces; any
        // other length falls through to the generic error popup.
        if (clanNameIF.text.Length > 3 && clanNameIF.text.Length < 21)
        {
            // Spacing errors get their own message and return early, skipping the generic error
            // below.
            if (nameHasTooManySpaces(clanNameIF.text))
            {
                PopupData popupData = new PopupData
                {
                    bCancel = false,
                    headerText = StringUtility.GetLocalizedString("errorHeader"),
					bodyText = StringUtility.GetLocalizedString("error_tooManySpaces"),
					callback = null
                };

                if (GlobalAppData.instance != null)
                {
                    GlobalAppData.instance.ShowPopup(popupData);
                }

                return;
            }

            // The pattern matches any character other than ASCII letters, digits, the German
            // umlauts and space. IsMatch being false therefore means every character is allowed,
            // while "Team-1" fails on the hyphen.
            string pattern = @"[^a-zA-Z0-9ÄÖÜäöü ]";
            if (!Regex.IsMatch(clanNameIF.text, pattern))
            {
                Debug.Log("LEGAL NAME");
                bReady = true;
            }
            else
            {
                Debug.Log("ILLEGAL CHAR");
                bReady = false;
            }
            
        }
        else
        {
            bReady = false;
        }

        if (!bReady)
        {
            PopupData popupData = new PopupData
            {
                bCancel = false,
                headerText = StringUtility.GetLocalizedString("errorHeader"),
				bodyText = StringUtility.GetLocalizedString("error_unableToCreateClan"),
				callback = null
            };

            if (GlobalAppData.instance != null)
            {
                GlobalAppData.instance.ShowPopup(popupData);
            }
        }
        else
        {
            // The clan ID is generated here as a new GUID string, and new clans are always
            // submitted as open.
            ClanData dataToSubmit = new ClanData
            {
                emblemID = clanEmblemID,
                clanName = clanNameIF.text,
                clanDescription = clanDescriptionIF.text,
                minTrophies = trophiesRequired,
                isPrivate = false,
                clanID = Guid.NewGuid().ToString()
            };

            GlobalAppData.instance.CreateClan(dataToSubmit, callback);
        }
    }

    /// <summary>
    /// Needs a non-empty string, which CreateClan ensures by checking the length first. Returns
    /// true for a leading or trailing space or for any run of two spaces. "My Team" passes, while
    /// "My  Team" fails when the counter reaches 2.
    /// </summary>
    private bool nameHasTooManySpaces(string name)
    {
        bool bTooManySpaces = false;

        if(name[0] == ' ' || name[name.Length - 1] == ' ')
        {
            return true;
        }

        int numConsecutiveSpaces = 0;
        for(int i = 0; i < name.Length; i++)
        {
            if (name[i] == ' ')
            {
                numConsecutiveSpaces++;
                if(numConsecutiveSpaces == 2)
                {
                    return true;
                }
            }
            else
            {
                numConsecutiveSpaces = 0;
            }
        }

        return bTooManySpaces;
    }

    private void ShowNotEnoughCreditsPopup()
    {
        PopupData popupData = new PopupData
        {
            bCancel = false,
            headerText = StringUtility.GetLocalizedString("Popup_HeaderOutOfCredts"),

            bodyText = StringUtility.GetLocalizedString("Popup_TextOutOfCredits"),
            callback = null
        };

        if (GlobalAppData.instance != null)
        {
            GlobalAppData.instance.ShowPopup(popupData);
        }
    }

    //
    //SAVE CHANGES FUNCTIONALITY
    //
    private void SaveChanges()
    {
        // The name is left as it is and no currency or name check runs. The object changed here is
        // the same one passed to InitialiseForEdit, so the caller's ClanData instance is modified
        // directly.
        currentData.emblemID = clanEmblemID;
        currentData.clanDescription = clanDescriptionIF.text;
        currentData.minTrophies = trophiesRequired;
        currentData.isPrivate = false;

        GlobalAppData.instance.EditClanInfo(currentData, callback);
    }


    //
    //EMBLEM CHANGE
    //
    void ShowEmblemSelection()
    {
        // The selector is activated before Initialise so it rebuilds its emblem list; the chosen
        // index comes back through EmblemSelectCallback.
        emblemSelectPopup.gameObject.SetActive(true);
        emblemSelectPopup.Initialise(EmblemSelectCallback);
    }

    void EmblemSelectCallback(int index)
    {
        // Stores the index for the next create or save; the preview sprite is taken straight from
        // ClanBadges at that same index.
        clanEmblemID = index;
        ClanEmblem.sprite = GlobalAppData.instance.ClanBadges[index];
    }

}
