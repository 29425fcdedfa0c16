/*
 * Shows the achievement popup and a badge counting achievements ready to claim. Both paths ask
 * GlobalAppData for the achievement list with a callback. Initialise requests it only while no
 * list is cached and builds one prefab entry per achievement. ShowAchievementIndicator requests it
 * on every call and only updates the badge count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopupHandler : MonoBehaviour
{
    List<AchievementInfo> data;
    [SerializeField] private AchievementDisplayHandler achievementPrefab;
    [SerializeField] private Transform scrollerContent;
    [SerializeField] private Text newAchievementTF;

    public void Initialise()
    {
        this.gameObject.SetActive(true);
        // PopulateData caches the list, so reopening the popup after a non-empty load does not
        // build a second set of entries.
        if (data == null || data.Count == 0)
        {
            GlobalAppData.instance.RequestAchievementData(PopulateData);
        }
    }

    public void ShowAchievementIndicator()
    {
        GlobalAppData.instance.RequestAchievementData(FillOutAchievementIndicator);
    }

    private void FillOutAchievementIndicator(List<AchievementInfo> data)
    {
        // Counts achievements that are collectable but not yet completed. For example, with three
        // entries where two are collectable and one of those two is completed, the badge shows 1.
        var canClaim = 0;
        foreach(AchievementInfo info in data)
        {
            if (info.CanCollect && !info.Completed)
            {
                canClaim++;
            }
        }
        if (canClaim == 0)
        {
            // Hides the badge's parent container rather than the text, so a zero count shows
            // nothing at all. The container is shown again when the count later rises.
            newAchievementTF.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            newAchievementTF.transform.parent.gameObject.SetActive(true);
            newAchievementTF.text = canClaim.ToString();
        }
    }

    private void PopulateData(List<AchievementInfo> data)
    {
        this.data = data;
        foreach (AchievementInfo info in data)
        {
            AchievementDisplayHandler obj = Instantiate<AchievementDisplayHandler>(achievementPrefab);
            obj.Initialise(this, info);
            // The position is zeroed before reparenting. The local scale is then forced to one,
            // because SetParent keeps the world transform and can leave a scaled local value under
            // a scaled parent.
            obj.gameObject.transform.position = Vector3.zero;
            obj.gameObject.transform.SetParent(scrollerContent);
            RectTransform rectTransform = obj.gameObject.transform.transform as RectTransform;
            rectTransform.localScale = Vector3.one;
        }
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void SetInteractable(bool newState)
    {
        bool newActiveState = !newState;
    }
}
