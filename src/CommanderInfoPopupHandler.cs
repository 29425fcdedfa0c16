/*
 * Fills a popup describing one commander: its card, its hero unit card and three localized texts
 * built from the commander's uniqueID. Initialise serves the local player and keeps a callback
 * that receives the commander ID when "select" is pressed. InitialiseForClan shows a clan member's
 * view with no callback and with the change button hidden. Tapping the hero unit opens
 * cardInfoDisplay through ShowUnitInfo or ShowClanUnitInfo, and the latter passes along the stored
 * clanProfile.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CommanderInfoPopupHandler : MonoBehaviour
{
    [SerializeField] private CardHandler commanderDisplay;
    [SerializeField] private CardHandler heroUnitDisplay;
    [SerializeField] private Text commanderNameTF;
    [SerializeField] private Text commanderDescTF;
    [SerializeField] private Text commanderAbilityDescTF;
    [SerializeField] private Button changeButton;
    CommanderData commander;
    [SerializeField] private CardInfoPopupHandler cardInfoDisplay;

    private Action<string> callback = null;
    /// <summary>
    /// Stays set from the last InitialiseForClan call, because Initialise does not clear it.
    /// </summary>
    ProfileData clanProfile = null;
    
    /// <summary>
    /// Shows player's specific data relating to this commander
    /// </summary>
    public void Initialise(CommanderData commander, Action<string> callback, bool bCanChange = true)
    {
        gameObject.SetActive(true);
        
        this.commander = commander;
        this.callback = callback;
        commanderDisplay.Initialise(commander, null);
        // ShowUnitInfo is handed to the hero card as its tap handler.
        heroUnitDisplay.Initialise(GlobalAppData.instance.unitsDictionary[commander.heroUnitInstanceID], ShowUnitInfo, false);

        SetTextFields();

        changeButton.gameObject.SetActive(bCanChange);
    }

    /// <summary>
    /// Shows the given clan member's commander options
    /// </summary>
    public void InitialiseForClan(CommanderData commander, ProfileData clanProfile)
    {
        gameObject.SetActive(true);

        this.commander = commander;
        this.clanProfile = clanProfile;
        // Cleared so that a "select" press cannot call back into a callback left over from an
        // earlier player view.
        callback = null;
        commanderDisplay.Initialise(commander, null);
        heroUnitDisplay.InitialiseForClan(GlobalAppData.instance.unitsDictionary[commander.heroUnitInstanceID], ShowClanUnitInfo, clanProfile);

        SetTextFields();

        changeButton.gameObject.SetActive(false);
    }

    void SetTextFields()
    {
        // Localization keys are built from uniqueID: for an ID X the lookups are X_name, X_desc
        // and energyMechanic_desc_X.
        string commanderName = StringUtility.GetLocalizedString(commander.uniqueID + "_name");
        commanderNameTF.text = commanderName;
        string commanderDesc = StringUtility.GetLocalizedString(commander.uniqueID + "_desc");
        commanderDescTF.text = commanderDesc;
        string commanderAbilityDesc = StringUtility.GetLocalizedString("energyMechanic_desc_" + commander.uniqueID);
        commanderAbilityDescTF.text = commanderAbilityDesc;
    }
    
    void ShowUnitInfo(unitData unit, int index)
    {
        cardInfoDisplay.Initialise(unit, null, true);
    }

    void ShowClanUnitInfo(unitData unit, int index)
    {
        cardInfoDisplay.Initialise(unit, null, false, 0, clanProfile);
    }

    public void OnButtonPressed(string cmd)
    {
        switch (cmd)
        {
            case "select":
                // Without a callback, as in the clan view, "select" just closes the popup the same
                // way "close" does.
                if(callback != null)
                {
                    callback(commander.uniqueID);
                } 
                gameObject.SetActive(false);
               
                break;

            case "close":
                gameObject.SetActive(false);
                break;

            default:
                break;
        }
    }
}
