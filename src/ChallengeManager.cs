using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the player's current challenge and the challenge lists the backend sends with it
/// (free entries, one-time rewards). The lists are null when empty, as the backend passes them.
/// </summary>
public class ChallengeManager
{
    /// <summary>
    /// Set from the result of the last challenge match; true once that challenge is over.
    /// </summary>
    public static bool ChallengeEnded;

    private CurrentChallengeEvent currentChallenge;
    private List<string> freeChallenges;
    private List<string> oneTimeRewardChallenges;
    private bool loaded;

    /// <summary>
    /// The challenge known from the last load, or null.
    /// </summary>
    public CurrentChallengeEvent GetCurrentChallenge()
    {
        return currentChallenge;
    }

    /// <summary>
    /// Asks the backend again when refresh is set or nothing was loaded yet; otherwise answers at
    /// once from the last load. The callback gets null when the player is in no challenge.
    /// </summary>
    public void GetCurrentChallenge(bool refresh, Action<CurrentChallengeEvent> callback)
    {
        if (loaded && !refresh)
        {
            callback(currentChallenge);
            return;
        }

        BackendManager.Instance.GetMyChallenge((challenge, free, oneTimeReward) =>
        {
            currentChallenge = challenge;
            freeChallenges = free;
            oneTimeRewardChallenges = oneTimeReward;
            loaded = true;
            callback(challenge);
        });
    }

    public List<string> GetFreeChallengeList()
    {
        return freeChallenges;
    }

    public List<string> GetOneTimeRewardChallengeList()
    {
        return oneTimeRewardChallenges;
    }
}
