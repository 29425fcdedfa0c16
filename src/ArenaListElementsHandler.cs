/*
 * Fills one row of the arena overview list from an arenaData record: the arena number, a medal
 * threshold, a de-duplicated set of localised game modes, and the card request and donate amounts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArenaListElementsHandler : MonoBehaviour
{
    [SerializeField] private Text arenaTF;
    [SerializeField] private Text medalsRequiredTF;
    [SerializeField] private Text[] gameModesTF;
    [SerializeField] private Text requestCommonTF;
    [SerializeField] private Text requestRareTF;
    [SerializeField] private Text donateCommonTF;
    [SerializeField] private Text donateRareTF;

    public void Initialise(arenaData _arenaData)
    {
        arenaTF.text = _arenaData.Arena.ToString();

        // A GoDown of 0 is shown as 0, and any other value is shown with 50 added, so 400 becomes
        // 450.
        if(_arenaData.GoDown == 0)
        {
            medalsRequiredTF.text = _arenaData.GoDown.ToString();
        }
        else
        {
            medalsRequiredTF.text = (_arenaData.GoDown + 50).ToString();
        }
        
        // GameModes is split on colons, and duplicates are dropped while first-seen order is kept,
        // so "a:b:a" yields a then b.
        string[] array = _arenaData.GameModes.Split(":"[0]);
        List<string> list = new List<string>();
        int i;
        for (i = 0; i < array.Length; i++)
        {
            if (!list.Contains(array[i]))
            {
                list.Add(array[i]);
            }
        }

        // Only as many modes as there are labels are shown. Extra modes are skipped, and labels
        // past the mode count keep whatever state the prefab gave them.
        for (int i2 = 0; i2 < list.Count; i2++)
        {
            if (i2 < this.gameModesTF.Length)
            {
                this.gameModesTF[i2].text = StringUtility.GetLocalizedString(list[i2]);
                this.gameModesTF[i2].gameObject.SetActive(true);
            }
        }

        requestCommonTF.text = _arenaData.requestAmountCommon.ToString();
        requestRareTF.text = _arenaData.requestAmountRare.ToString();
        donateCommonTF.text = _arenaData.donateAmountCommon.ToString();
        donateRareTF.text = _arenaData.donateAmountRare.ToString();
    }
}
