/*
 * Shows a ladder popup with a global leaderboard, a friends leaderboard, prizes and a countdown to
 * the ladder's end. Initialise sets the tab labels and opens the global tab. Each tab fetches its
 * ladder from GlobalAppData only when nothing is cached or the cached leaderboard is empty, and
 * the data arrives through a receiver callback. The global receiver stores the end time in
 * ladderEndTime, which a repeating UpdateTimer invoke then reads once a second. That invoke is
 * cancelled before each new start, when the ladder has run out, and on close or disable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LadderPopupHandler : MonoBehaviour, IClosablePopup
{
    [SerializeField] Text ladderNameTF;
    [SerializeField] Text globalTF;
    [SerializeField] Text friendsTF;
    [SerializeField] prizeDisplayHandler[] prizeDisplayElements;
    [SerializeField] Text timeRemainingTF;

    LadderInfo globalLadder;
    LadderInfo socialLadder;

    [SerializeField] Transform ladderContentHolder;
    [SerializeField] Transform friendsLadderContentHolder;

    [SerializeField] LeaderboardDisplayHandler ladderEntryPrefab;

    [SerializeField] LeaderboardDisplayHandler friendLadderEntryPrefab;

    DateTime ladderEndTime;

    public void Initialise()
    {
        gameObject.SetActive(true);

        globalTF.text = StringUtility.GetLocalizedString("leaderboard_global");
        friendsTF.text = StringUtility.GetLocalizedString("leaderboard_friends");

        ShowGlobalLadder();
    }

    public void ShowGlobalLadder()
    {
        // Cancelling first stops InvokeRepeating from stacking a second once-per-second timer when
        // this tab is shown again.
        CancelInvoke("UpdateTimer");

        // A cached ladder whose leaderboard is empty is treated like a missing one and is fetched
        // again.
        if (globalLadder == null || globalLadder.leaderboard.Count == 0)
        {
            GlobalAppData.instance.RequestLadderData(SeasonType.player, GlobalDataReciever);
        }
        else
        {
            // The cached path only restarts the timer, and UpdateTimer reads ladderEndTime as it
            // was set by an earlier GlobalDataReciever call.
            CheckLadderTimer(globalLadder);
        }
    }

    public void ShowFriendsLadder()
    {
        if (socialLadder == null || socialLadder.leaderboard.Count == 0)
        {
            GlobalAppData.instance.RequestSocialLadderData(SeasonType.player, SocialDataReciever);
        }
        else
        {
        }
    }

    void GlobalDataReciever(bool bSucess, LadderInfo info)
    {
        // Unity's overloaded == reports a destroyed MonoBehaviour as null, so this catches a
        // response that arrives after the popup object is gone.
        if (this == null)
        {
            // This usually happens when the player close the popup before request is responded.
            Debug.LogError("[SSLog] LadderPopupHandler is null in DataReceiver callback.");
            return;
        }

        // The ladder is cached and its end time stored before bSucess is checked.
        globalLadder = info;
        ladderEndTime = globalLadder.endTime;

        if (bSucess)
        {
            UpdatePopup(globalLadder, ladderContentHolder);
        }
        else
        {
        }
    }

    void SocialDataReciever(bool bSucess, LadderInfo info)
    {
        if (this == null)
        {
            // This usually happens when the player close the popup before request is responded.
            Debug.LogError("[SSLog] LadderPopupHandler is null in DataReceiver callback.");
            return;
        }

        socialLadder = info;

        if (bSucess)
        {
            fillOutLeaderboard(socialLadder, friendsLadderContentHolder, ladderEntryPrefab);
        }
        else
        {
        }
    }

    /// <summary>
    /// Sets the title, starts or stops the countdown, fills the prize slots and rebuilds the rows.
    /// The prize at index i goes to prizeDisplayElements[i].
    /// </summary>
    void UpdatePopup(LadderInfo ladderData, Transform contentHolder)
    {
        ladderNameTF.text = ladderData.name;
        CheckLadderTimer(ladderData);

        if (ladderData.prizes != null)
        {
            for (int i = 0; i < ladderData.prizes.Count; i++)
            {
                prizeDisplayElements[i].Initialise(ladderData.prizes[i]);
            }
        }

        fillOutLeaderboard(ladderData, contentHolder, ladderEntryPrefab);
    }

    /// <summary>
    /// An ended ladder gets a fixed label. Otherwise UpdateTimer runs at once (zero delay) and then
    /// every second.
    /// </summary>
    void CheckLadderTimer(LadderInfo ladderData)
    {
        if (ladderData.bEnded)
        {
            timeRemainingTF.text = StringUtility.GetLocalizedString("ladder_ended");
        }
        else
        {
            InvokeRepeating("UpdateTimer", 0, 1f);
        }
    }

    void UpdateTimer()
    {
        // The end time is compared with the corrected local time from GlobalAppData. For example,
        // an end 90 seconds away gives a positive span and a formatted remaining time.
        TimeSpan duration = ladderEndTime - GlobalAppData.instance.GetCorrectedLocalTime();
        string timeString = string.Empty;

        if (duration.TotalSeconds < 0)
        {
            timeString = StringUtility.GetLocalizedString("ladder_ended");
            // After the end passes, the ended label is written one last time and the repeating
            // invoke stops.
            CancelInvoke("UpdateTimer");
        }
        else
        {
            timeString = TimeHelper.GetFormattedTimeRemaining(ladderEndTime);
        }

        timeRemainingTF.text = timeString;
    }

    /// <summary>
    /// Replaces every child of container with one instantiated row per LadderEntry, in the order
    /// the leaderboard lists them. Rows are always set up as non-clan entries.
    /// </summary>
    void fillOutLeaderboard(LadderInfo ladderinfo, Transform container, LeaderboardDisplayHandler leaderboardDisplayHandler)
    {

        int childcount = container.childCount;
        if (childcount > 0)
        {
            // Children are destroyed from the last index down to 0. Destroy takes effect at the
            // end of the frame.
            for (int i = childcount - 1; i >= 0; i--)
            {
                Destroy(container.GetChild(i).gameObject);
            }
        }

        foreach (LadderEntry entry in ladderinfo.leaderboard)
        {
            LeaderboardDisplayHandler newdisplay = Instantiate(leaderboardDisplayHandler);
            newdisplay.Initialise(entry, this, false);
            // Passing false to SetParent keeps the prefab's local layout rather than its world
            // position.
            newdisplay.gameObject.transform.SetParent(container, false);
            newdisplay.gameObject.transform.localPosition = Vector3.zero;
        }

    }

    public void ClosePopup()
    {
        // Cancels the timer directly. Deactivating the object also fires OnDisable, so the cancel
        // happens on both paths.
        OnDisable();
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateTimer");
    }
}
