/*
 * Shows the friendly-battle popup with localised texts and a game-mode dropdown, and on the fight
 * button asks the backend for a friendly battle in the chosen mode. On success it hides itself and
 * starts the battle through GameManager. On failure with a returned battle id, it cancels that
 * request and retries once the cancel succeeds, and it closes the popup either way.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendlyBattlePopupHandler : MonoBehaviour
{
    [SerializeField]
    private Text headerTF;

    [SerializeField]
    private Text selectionTF;

    [SerializeField]
    private Dropdown mapSelection;

    [SerializeField]
    private Text infoTF;

    [SerializeField]
    private Text fightButtonTF;

    private string SelectedMap
    {
        get
        {
            return mapSelection.captionText.text;
        }
    }

    private int SelectedIndex
    {
        get
        {
            return mapSelection.value;
        }
    }

    public void Initialise()
    {
        gameObject.SetActive(true);
        headerTF.text = StringUtility.GetLocalizedString("clan_friendlyBattle");
        selectionTF.text = StringUtility.GetLocalizedString("clan_selectFriendlyBattleGameMode");
        infoTF.text = StringUtility.GetLocalizedString("clan_friendlyBattleInfo");

        // The order of these options matters, because StartFriendlyBattle turns the selected index
        // into a GameMode value by adding one.
        System.Collections.Generic.List<Dropdown.OptionData> options = new System.Collections.Generic.List<Dropdown.OptionData>();
        options.Add(new Dropdown.OptionData(StringUtility.GetLocalizedString("domination"), null));
        options.Add(new Dropdown.OptionData(StringUtility.GetLocalizedString("conquest"), null));
        options.Add(new Dropdown.OptionData(StringUtility.GetLocalizedString("openCombat"), null));
        options.Add(new Dropdown.OptionData(StringUtility.GetLocalizedString("siege"), null));
        mapSelection.ClearOptions();
        mapSelection.AddOptions(options);

        fightButtonTF.text = StringUtility.GetLocalizedString("clan_friendlyFightButton");
    }

    public void OnFightButtonPressed()
    {
        StartFriendlyBattle();
    }

    private void StartFriendlyBattle()
    {
        // Index 0 becomes GameMode value 1; concatenating it with an empty string yields the
        // enum's member name, or the number itself if GameMode has no member with that value.
        string selectedMode = (GameMode)(SelectedIndex + 1) + "";
        BackendManager.Instance.ClanRequestFriendlyBattle(selectedMode, delegate (string battleId, GameMode mode)
        {
            gameObject.SetActive(false);
            GameManager.Instance.StartFriendlyBattle(battleId, mode, true);
        },
        delegate (string battleId)
        {
          HandleError(battleId);
        }
        );
    }

    private void HandleError(string returnedBattleId)
    {
        // A null id means there is no pending request to cancel, so the popup just closes.
        if (returnedBattleId != null)
        {
            // remove the challenge
            BackendManager.Instance.ClanCancelFriendlyBattleRquest(returnedBattleId, delegate (bool wasSuccessfull) {
                if (wasSuccessfull)
                {
                    // retry!
                    StartFriendlyBattle();
                }
            }, delegate () {
                
            });
        }
        gameObject.SetActive(false);
    }
}
