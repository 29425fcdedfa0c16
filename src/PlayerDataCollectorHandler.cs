/*
 * Keeps a set of named integer counters in a DataCollection and mirrors them to the backend. Awake
 * keeps one instance alive. Initialise then seeds every name in Entries with 0 and loads the
 * backend's values, either at once if the profile is ready or when OnPlayerProfileLoaded fires.
 * Each change made through SetValueForElement or IncrementValueOfEntry sends the whole collection
 * back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects player counters that the profile doesn't hold (matches played and won, win streak,
/// whether hard currency was spent) and keeps them in the backend.
/// </summary>
public class PlayerDataCollectorHandler : DataCollectorHandlerBase, IBackendDataCollectorHandler
{
    /// <summary>
    /// These names are only the starting set: the backend load writes every key it returns, whether
    /// or not it is listed here.
    /// </summary>
    private static readonly string[] Entries =
    {
        "numCurrentMatchesWonInStreak", "numMultiplayerMatchesPlayed", "numMultiplayerMatchesWon",
        "numSinglePlayerMatchesPlayed", "numSinglePlayerMissionsCompleted", "numUpgrades",
        "numAchievementReached", "hasSpentHC"
    };

    public static PlayerDataCollectorHandler Instance;

    /// <summary>
    /// Builds a new dictionary on each read, so edits to the result never reach Collection.
    /// </summary>
    public Dictionary<string, int> CurrentPlayerData
    {
        get
        {
            var data = new Dictionary<string, int>();
            foreach (string key in Collection.Keys)
            {
                data.Add(key, Collection.GetInt(key));
            }
            return data;
        }
    }

    /// <summary>
    /// The first instance is kept across scenes; later copies destroy themselves.
    /// </summary>
    public void Awake()
    {
        // A later copy destroys its object and returns before it touches Instance or Initialise,
        // so the first instance's data stays.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Initialise();
    }

    /// <summary>
    /// Every entry starts at 0 until the backend's values arrive with the player profile.
    /// </summary>
    public override void Initialise()
    {
        base.Initialise();
        // A new collection replaces any earlier one, so calling Initialise again resets all values
        // to 0 until the backend answers.
        Collection = new DataCollection();
        Collection.Setup();
        foreach (string key in Entries)
        {
            Collection.SetInt(key, 0);
        }

        if (BackendManager.ProfileIsReady)
        {
            GetCollectedDataFromBackend();
        }
        else
        {
            BackendManager.OnPlayerProfileLoaded += GetCollectedDataFromBackend;
        }
    }

    public void GetCollectedDataFromBackend()
    {
        // Removing the handler here covers both entry paths: after a direct call it removes
        // nothing, and after the event it stops later profile loads from loading again.
        BackendManager.OnPlayerProfileLoaded -= GetCollectedDataFromBackend;
        BackendManager.Instance.GetCollectedPlayerData(data =>
        {
            // A null answer leaves the seeded zeros in place and skips InitialiseFinished.
            if (data == null)
            {
                return;
            }
            foreach (var entry in data)
            {
                // Backend numbers can arrive as any numeric type; Convert.ToInt32 rounds a
                // fraction and throws when a value is outside the int range.
                Collection.SetInt(entry.Key, Convert.ToInt32(entry.Value));
            }
            InitialiseFinished();
        },
        error => Debug.LogError("PlayerDataCollectorHandler: can't read player data: " + error));
    }

    public override void SetValueForElement(string key, object value)
    {
        base.SetValueForElement(key, value);
        // Every single change uploads the complete collection; a failed save is only logged, and
        // the local value stays changed.
        UpdateBackendWithCollectedData();
    }

    public override void IncrementValueOfEntry(string elementName)
    {
        base.IncrementValueOfEntry(elementName);
        UpdateBackendWithCollectedData();
    }

    public void UpdateBackendWithCollectedData()
    {
        BackendManager.Instance.UpdateCollectedPlayerData(Collection.GetCompleteCollection(), () => { },
            error => Debug.LogError("PlayerDataCollectorHandler: can't save player data: " + error));
    }
}
