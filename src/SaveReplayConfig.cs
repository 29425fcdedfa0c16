/*
 * Bundles what saving a replay needs: the recorded actions, mode and result, the enemy's name,
 * trophies, level, hand and card collection, and the local player's slot and trophies.
 */
using System.Collections.Generic;

public struct SaveReplayConfig
{
    public List<MatchSessionRecorder.RecordableAction> RecordedActions;
    public GameMode Mode;
    public ReplayInfo.ReplayMatchResult MatchResult;

    public string EnemyName;
    public int EnemyTrophies;
    public int EnemyLevel;
    public HandData EnemyHand;
    public Dictionary<string, CardCollectionInfo> EnemyCardCollection;

    public PlayerSlot LocalPlayerSlot;
    public int PlayerTrophies;
    public string OverrideReplayId;
}
