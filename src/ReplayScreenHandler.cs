/*
 * Asks the backend for the player's replays when the screen starts, keeps only Ladder and
 * Challenge matches, and builds one list entry per replay under LogEntriesRoot. Each entry is set
 * up with its index in ReplayInfos, and when an entry reports a selection, HandleWasSelected uses
 * that index to start the matching replay through GameManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReplayScreenHandler : ScreenHandlerBase
{
    public GameObject ReplayLogEntryPrefab;
    public GameObject LogEntriesRoot;
    public GameObject NoReplayGrp;

    /// <summary>
    /// Keyed by the replay's index in ReplayInfos, the same index each entry is given in Setup and
    /// later reports back on selection.
    /// </summary>
    private Dictionary<int, ReplayLogEntryUIHandler> ReplayLogEntries = null;

    private List<ReplayInfo> ReplayInfos = null;

    void Start()
    {
        Initialise();
    }

    public override void Initialise()
    {
        BackendManager.Instance.GetPlayersReplays(replayInfos =>
        {
            Setup(replayInfos);
        },
        errorMsg =>
        {
            Debug.Log("ReplayScreenHandler: Unable to get replay-infos from backend!");
        });

    }

    public void Setup(List<ReplayInfo> replayInfos)
    {
        var filteredReplayInfos = new List<ReplayInfo>();
        if (replayInfos != null)
        {
            filteredReplayInfos =
                replayInfos.FilterList(
                    info =>
                        info.PlayedMatchType == ReplayInfo.MatchType.Ladder ||
                        info.PlayedMatchType == ReplayInfo.MatchType.Challenge);

            // A single null in the filtered list aborts the whole setup, so ReplayInfos and the
            // shown entries stay as they were.
            if (filteredReplayInfos.Contains(null))
            {
                return;
            }
        }

        ReplayInfos = filteredReplayInfos;

        var hasReplays = ReplayInfos != null && ReplayInfos.Count > 0;
        // ReplayInfos is already stored at this point, so an unassigned NoReplayGrp stops entry
        // creation but not that assignment.
        if (NoReplayGrp == null)
        {
            return;
        }

        NoReplayGrp.SetActive(!hasReplays);

        if (!hasReplays)
        {
            return;
        }

        ReplayLogEntries = new Dictionary<int, ReplayLogEntryUIHandler>();
        for (int i = 0; i < ReplayInfos.Count; i++)
        {
            var replayInfo = ReplayInfos[i];
            if (replayInfo == null)
            {
                continue;
            }

            var go = GameObject.Instantiate(ReplayLogEntryPrefab);
            if (go == null)
            {
                continue;
            }

            go.transform.SetParent(LogEntriesRoot.transform);
            // SetParent keeps the world transform by default, which can change the local scale, so
            // it is reset to one here.
            go.transform.localScale = Vector3.one;
            var logEntryUiHandler = go.GetComponent<ReplayLogEntryUIHandler>();
            if (logEntryUiHandler == null)
            {
                continue;
            }

            logEntryUiHandler.OnReplaySelected += HandleWasSelected;

            // Skipped replays leave gaps in the keys, which keeps each key equal to its
            // ReplayInfos index.
            ReplayLogEntries.Add(i, logEntryUiHandler);

            logEntryUiHandler.Setup(replayInfo, i);
        }
    }

    private void HandleWasSelected(int selectedReplay)
    {
        // Every entry is unsubscribed first, so further clicks cannot start a second replay.
        foreach (var entry in ReplayLogEntries.Values)
        {
            entry.OnReplaySelected -= HandleWasSelected;
        }

        GameManager.Instance.StartReplay(ReplayInfos[selectedReplay]);
    }

    void OnDestroy()
    {
    }
}
