/*
 * Sets up one commander's card. An inactive commander's card is hidden; otherwise the card shows
 * the unit icon and picks one of two glow images. When locked, it also shows an overlay with the
 * unlock arena number and disables the select button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommanderCardHandler : CardHandler
{
    [SerializeField] private GameObject lockedOverlay;
    [SerializeField] private Button selectButton;
    [SerializeField] private Image ImgGlowActivated;
    [SerializeField] private Image ImgGlowDeactivated;


    // on initialization we just setup the card images
    public void Initialise(CommanderData data, System.Action<string> callback, bool isLocked)
    {
        commander = data;
        // Returning early leaves commanderCallback unchanged and the card hidden.
        if (!commander.bActive)
        {
            gameObject.SetActive(false);
            return;
        }

        commanderCallback = callback;

        iconHolder.gameObject.SetActive(true);
        iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(data.uniqueID, false);

        if (isLocked)
        {
            lockedOverlay.SetActive(true);
            string lockenTimerText = StringUtility.GetLocalizedString(data.lockedDisplayText);
            // ToString("00") pads the arena number to two digits, so arena 3 fills the format
            // placeholder as "03".
            lockenTimerText = string.Format(lockenTimerText, data.arenaToUnlock.ToString("00"));
            arenaLockTF.text = lockenTimerText;

            selectButton.interactable = false;
            ImgGlowActivated.gameObject.SetActive(false);
            ImgGlowDeactivated.gameObject.SetActive(true);
        }
        else
        {
            ImgGlowActivated.gameObject.SetActive(true);
            ImgGlowDeactivated.gameObject.SetActive(false);
        }
        // bActive is known to be true at this point, so this re-shows a card that an earlier call
        // may have hidden.
        gameObject.SetActive(commander.bActive);
    }

    
}
