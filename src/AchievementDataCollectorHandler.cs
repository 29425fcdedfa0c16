/*
 * Tracks the player's achievement counters in a DataCollection, works out which steps of each
 * achievement are reached, and keeps counters and claimed step counts in sync with the backend.
 * Setup waits for GlobalAppData's OnDataReady and seeds each defined element with a typed default.
 * Once the player profile is ready, it loads the saved values and coerces them to those seeded
 * types. Each counter change made through the overridden setters pushes to the backend when
 * something differs from the last push, and the push hands over UpdateProrgressTriggers, which
 * recomputes reached steps, raises OnAchievementCompleted for newly reached ones and reports
 * reached steps to the platform's social achievements. GetAchievementInfoForElement turns this
 * state into the step to show next.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// This class is responsible for collecting player data that is used for player achievements as well as providing
/// information about the NEXT achievement step for each achievement (optional). This information includes the StepCounter
/// for the next achievement step as well as the description.
/// </summary>
public class AchievementDataCollectorHandler : DataCollectorHandlerBase, IBackendDataCollectorHandler
{
    /// <summary>
    /// Per tracked element, the step thresholds from the achievement definition, indexed by step
    /// number starting at 0.
    /// </summary>
    private Dictionary<string, List<int>> AchievementSteps;
    /// <summary>
    /// Per tracked element, whether each step's threshold is met by the current counter; each list
    /// is as long as the matching AchievementSteps list and is rebuilt from scratch by
    /// UpdateProgressTriggers.
    /// </summary>
    private Dictionary<string, List<bool>> ReachedAchievements;
    /// <summary>
    /// Per tracked element, how many steps have been claimed (0 means none); seeded with 0 in Setup
    /// and replaced by the backend's values once they load.
    /// </summary>
    private Dictionary<string, int> CollectedAchievementSteps;

    public static AchievementDataCollectorHandler Instance;

    /// <summary>
    /// Counter values as they were at the last UpdateBackendWithCollectedData call, used to skip
    /// sends when nothing changed; null until the first call.
    /// </summary>
    private Dictionary<string, int> LastUpdatedAchData;
    /// <summary>
    /// Claimed step counts at the last UpdateBackendWithCollectedData call; null until the first
    /// call.
    /// </summary>
    private Dictionary<string, int> LastUpdatedAchSteps;

    /// <summary>
    /// Both static events start with an empty handler, so Invoke can be called without a null
    /// check.
    /// </summary>
    public static event Action OnDataCollectedFromBackend = () => { };
    public static event Action<string, int> OnAchievementCompleted = (achievementId, step) => { };

    public Dictionary<string, int> CurrentAchievementData
    {
        get
        {
            // Builds a new dictionary on each read by reading every entry with GetInt.
            Dictionary<string, int> res = new Dictionary<string, int>();
            foreach (string achKey in Collection.Keys)
            {
                res.Add(achKey, Collection.GetInt(achKey));

            }
            return res;
        }
    }

    public Dictionary<string, int> CurrentCollectedAchievementSteps
    {
        get
        {
            // Returns the live dictionary, not a copy, so callers that write to it change this
            // handler's state.
            return CollectedAchievementSteps;
        }
    }


    public void Awake()
    {
        // The first instance becomes the shared Instance; any later one destroys its GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
        UnityEngine.Debug.LogWarning("Created AchievementDataCollectorHandler instance.");
    }

    public void Start()
    {
        Initialise();
    }

    void OnDestroy()
    {
        // The handlers live on static events that outlive this component, so they are removed here
        // to match the subscriptions made in Initialise.
        OnDataCollectedFromBackend -= AlmeliaDDNAManager.AchievementDataCollectorHandler_OnDataCollected;
        OnAchievementCompleted -= (AlmeliaDDNAManager.AchievementDataCollectorHandler_OnAchievementCompleted);
    }

    // Use this for initialization
    public override void Initialise()
    {
        base.Initialise();
        // Setup runs only when the global app data is ready, because the achievement definitions
        // come from there.
        GlobalAppData.instance.OnDataReady += Setup;

        OnDataCollectedFromBackend += AlmeliaDDNAManager.AchievementDataCollectorHandler_OnDataCollected;
        OnAchievementCompleted += AlmeliaDDNAManager.AchievementDataCollectorHandler_OnAchievementCompleted;
    }

    public void Setup()
    {
        // Unsubscribes first so that a second OnDataReady does not reseed and wipe the collection.
        GlobalAppData.instance.OnDataReady -= Setup;
        Collection = new DataCollection();
        Collection.Setup();
        AchievementSteps = new Dictionary<string, List<int>>();
        ReachedAchievements = new Dictionary<string, List<bool>>();
        CollectedAchievementSteps = new Dictionary<string, int>();

        // Example: a definition with thresholds [10, 50, 100] yields AchievementSteps [10, 50,
        // 100], ReachedAchievements [false, false, false] and a claimed count of 0.
        foreach (var item in GlobalAppData.instance.achievementDataList)
        {
            // The runtime type of this seeded value decides how backend values are converted, how
            // steps are judged and how merges behave for this element.
            FillDataCollectorWithElement(item);
            List<int> stepRequirements = item.GetStepRequirements();
            // Two definitions that share a trackedElement make Dictionary.Add throw an
            // ArgumentException.
            AchievementSteps.Add(item.trackedElement, stepRequirements);
            List<bool> reachedElements = new List<bool>();
            stepRequirements.ForEach((x) => reachedElements.Add(false));
            ReachedAchievements.Add(item.trackedElement, reachedElements);
            CollectedAchievementSteps.Add(item.trackedElement, 0);
        }
        // Loads at once if the profile is ready; otherwise waits for it, and
        // GetCollectedDataFromBackend unsubscribes itself so it runs once.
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
        BackendManager.OnPlayerProfileLoaded -= GetCollectedDataFromBackend;
        ProfileData profileData = GlobalAppData.instance.playerProfile;
        BackendManager.Instance.GetCollectedAchievementData(profileData.userID, (data, collectedStages) =>
        {
            // if not setup in backend - be safe
            if (data == null)
            {
                // With no saved data, the seeded defaults are pushed to the backend and listeners
                // are still told that data arrived, but InitialiseFinished is not called on this
                // path.
                Debug.LogError("AchievementDataCollector: profile achievement data is null! Attempting to fix by resetting achievement data in backend.");
                UpdateBackendWithCollectedData();
                OnDataCollectedFromBackend.Invoke();
                return;
            }
            // get data

            DataCollection completeCollection = new DataCollection();
            completeCollection.Setup();

            // Only seeded keys are read, so backend entries without a definition are dropped, and
            // a missing entry keeps its typed default.
            foreach (var key in Collection.Keys)
            {
                object value = GetDefaultValueForEntry(key);
                if (data.ContainsKey(key))
                {
                    value = data[key];
                }
                else
                {
                    Debug.LogWarning(key + " not exitend in profile dictionary. using default value for now.");
                }
                // The seeded value's runtime type picks the conversion; a backend value of a
                // different type can make the bool or string casts throw.
                object valueType = Collection.GetFieldValue<object>(key);
                if (valueType.GetType() == typeof(bool))
                {
                    completeCollection.SetBool(key, (bool)value);
                }
                else if (valueType.GetType() == typeof(int))
                {
                    try
                    {
                        // Convert.ToInt32 accepts other numeric types that deserialised data may
                        // carry, e.g. a long 12 gives 12 and a double 3.6 rounds to 4; when it
                        // fails, the error is logged and the key is left out of the new
                        // collection.
                        int valueInt = Convert.ToInt32(value);
                        completeCollection.SetInt(key, valueInt);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Exception:"+e.Message);
                    }
                }
                else if (valueType.GetType() == typeof(float))
                {
                    completeCollection.SetFloat(key, Convert.ToSingle(value));
                }
                else
                {
                    completeCollection.SetString(key, (string)value);
                }
            }

            Collection = completeCollection;
            // Replaced before UpdateProfileSpecificDataForAchievements runs, so that call's backend
            // send uses the loaded step counts.
            CollectedAchievementSteps = collectedStages;
            // Called with false so that loading does not raise OnAchievementCompleted here; the
            // following UpdateProgressTriggers(false) fills ReachedAchievements silently, so steps
            // already met at load are not reported as new completions.
            UpdateProfileSpecificDataForAchievements(false);
            UpdateProgressTriggers(false);



            Dictionary<string, int> res = new Dictionary<string, int>();
            foreach (string achKey in Collection.Keys)
            {
                res.Add(achKey, Collection.GetInt(achKey));
            }

            // Marks initialisation done and then tells listeners that the backend data has been
            // applied.
            InitialiseFinished();
            OnDataCollectedFromBackend.Invoke();
        });
    }

    public void UpdateProfileSpecificDataForAchievements(bool updateData)
    {
        Debug.Log("Updating from profile");
        ProfileData profile = GlobalAppData.instance.playerProfile;
        // SetToHighestValue keeps the larger value, so these counters never go down: with 9 cards
        // the value is 7, and a stored 8 stays 8.
        SetToHighestValue("CardsCollected", profile.cardCollection.Count - 2); // count of all collected cards, -2 for removing the two default units
        SetToHighestValue("HighestArena", profile.arenaLevel);
        SetToHighestValue("JoinedClan", (profile.clanID != null) ? 1 : 0);
        // True recomputes reached steps with completion events before the final backend sync.
        if (updateData)
        {
            UpdateProrgressTriggers();
        }
        // Each SetToHighestValue above already calls UpdateBackendWithCollectedData; the change
        // check keeps repeated calls from resending unchanged data.
        UpdateBackendWithCollectedData();
    }

    public void CollectStepForElement(string achievementKey, int stepIndex, Action successCallback, Action errorCallback)
    {
        // The backend call gets a one-based step, so index 0 is sent as 1; local claimed counts
        // are changed only by SetCollectStepForElement.
        BackendManager.Instance.CollectAchievementStep(achievementKey, stepIndex + 1, successCallback, errorCallback);
    }

    public void UpdateBackendWithCollectedData()
    {
        if (GlobalAppData.instance.playerProfile == null)
        {
            UnityEngine.Debug.LogError("[SSLog] playerProfile is not ready.");
            return;
        }
        // Reads every counter as an int to compare it with the last snapshot.
        Dictionary<string, int> res = new Dictionary<string, int>();
        foreach (string achKey in Collection.Keys)
        {
            res.Add(achKey, Collection.GetInt(achKey));
        }

        bool hasChange = false;

        if (LastUpdatedAchData == null || LastUpdatedAchSteps == null)
        {
            // The first call after start always sends.
            hasChange = true;
        }
        else
        {
            foreach (var key in res.Keys)
            {
                if (res[key] != LastUpdatedAchData[key])
                {
                    hasChange = true;
                    break;
                }
            }
            // Claimed step counts are compared as well, so claiming a step alone also triggers a
            // send.
            foreach (var key in CollectedAchievementSteps.Keys)
            {
                if (CollectedAchievementSteps[key] != LastUpdatedAchSteps[key])
                {
                    hasChange = true;
                    break;
                }
            }
        }
        // The snapshot is taken even when nothing changed, so the next call compares against this
        // state.
        LastUpdatedAchData = res;
        // Stores the same dictionary reference, not a copy, so in-place writes to
        // CollectedAchievementSteps are also seen through this field until that field is given a
        // new dictionary.
        LastUpdatedAchSteps = CollectedAchievementSteps;

        if (hasChange == false)
        {
            return;
        }

        // Sends the whole counter dictionary and the claimed counts; the error callback only logs.
        BackendManager.Instance.UpdateCollectedAchievementData(Collection.GetCompleteCollection(), CollectedAchievementSteps, UpdateProrgressTriggers, () =>
        {
            Debug.LogError("Unable to update achievement collection data.");
        });
    }

    /// <summary>
    /// Parameterless wrapper so the recompute fits an Action callback, with completion events
    /// enabled.
    /// </summary>
    public void UpdateProrgressTriggers()
    {
        UpdateProgressTriggers(true);
    }

    public void UpdateProgressTriggers(bool triggerNewlyReached)
    {
        // Reached flags are recomputed from the current counters rather than updated in place, so
        // earlier flags do not carry over.
        Dictionary<string, List<bool>> newProgressTrigger = new Dictionary<string, List<bool>>();

        // calcs progress triggers
        foreach (var rKey in ReachedAchievements.Keys)
        {
            List<bool> reachedList = new List<bool>();
            for (int i = 0; i < ReachedAchievements[rKey].Count; i++)
            {
                bool reached = CalcTriggerType(Collection.GetFieldValue<object>(rKey), AchievementSteps[rKey][i]);
                reachedList.Add(reached);
            }
            newProgressTrigger.Add(rKey, reachedList);
        }

        // check if any achievement reached
        // trigger callback
        if (triggerNewlyReached)
        {
            foreach (var key in ReachedAchievements.Keys)
            {
                for (int i = 0; i < ReachedAchievements[key].Count; i++)
                {
                    // Fires only where a step goes from false to true. Example: thresholds [10,
                    // 50, 100] and a counter rising from 45 to 55 turn [true, false, false] into
                    // [true, true, false], which raises OnAchievementCompleted(key, 1).
                    if (newProgressTrigger[key][i] == true && ReachedAchievements[key][i] == false)
                    {
                        OnAchievementCompleted.Invoke(key, i);
                    }
                }
            }
        }
        // Replaced after the comparison, so the next call detects transitions relative to this
        // result.
        ReachedAchievements = newProgressTrigger;

        //calc and update the achievements in the IOS/Android system (such as game center or google play)
        foreach (var key in newProgressTrigger.Keys)
        {
            for (int i = 0; i < newProgressTrigger[key].Count; i++)
            {
                achievementData currentAchievementData = GlobalAppData.instance.achievementDataList.Find((x) => x.trackedElement == key);
                if (newProgressTrigger[key][i]) // trigger completed
                {
                    // The per-step id list is indexed by step number, so it needs at least as many
                    // entries as there are thresholds.
                    string avmId = currentAchievementData.GetGoogleAVMIdPerStep()[i];
                    SetAchievementCompletedToSystem(avmId);
                }
            }
        }
    }

    private void SetAchievementCompletedToSystem(string avmId)
    {
        SendSocialAchievementProgress(avmId);
    }

    /// <summary>
    /// Send the progress of one achievement. The achievement is reported as fully unlocked (set to 100).
    /// </summary>
    /// <param name="avmId"></param>
    private static void SendSocialAchievementProgress(string avmId)
    {
        // Progress 100 is a full unlock; the result callback only logs whether the report
        // succeeded.
        Social.ReportProgress(avmId,100 ,(bool bSuccess) =>
        {
            UnityEngine.Debug.Log("[SSLog]:"+ avmId+ " Unlocked. success:" + bSuccess);
        });
    }

    private bool CalcTriggerType(object collectedData, int stepVal)
    {
        // A bool step counts as reached only when its threshold is 1 and the value is true; an int
        // step is reached when the value is at least the threshold (50 meets 50); floats, strings
        // and missing values never reach a step.
        if (collectedData == null)
        {
            return false;
        }
        if (collectedData.GetType() == typeof(bool))
        {
            if (stepVal == 1 && (bool)collectedData == true) // bool values must be 1 to trigger
            {
                return true;
            }
            else
            { return false; }
        }
        else if (collectedData.GetType() == typeof(int))
        {
            return (int)collectedData >= stepVal;
        }
        else
        {
            UnityEngine.Debug.LogWarning("Unhandled data collection type for object: " + collectedData);
            return false;
        }
    }

    private void FillDataCollectorWithElement(achievementData achievementDef)
    {
        // The definition's trackType string chooses the seeded type; an unrecognised value adds no
        // entry for the element.
        switch (achievementDef.trackType)
        {
            case "int":
                Collection.SetInt(achievementDef.trackedElement, 0);
                break;
            case "bool":
                Collection.SetBool(achievementDef.trackedElement, false);
                break;
            case "float":
                Collection.SetFloat(achievementDef.trackedElement, 0.0f);
                break;
            case "string":
                Collection.SetString(achievementDef.trackedElement, null);
                break;
            default:
                break;
        }
    }

    public AchievementInfo GetAchievementInfoForElement(achievementData achievement)
    {
        int highestUnreachedUnclaimedStep = GetHighestUnreachedUnclaimedStepForAchievement(achievement);
        bool isFullyCollected = false;
        // Example: with 3 steps, all reached and 3 claimed, the index comes back as 3, so the info
        // is marked Collected and shows the last step (index 2).
        if (highestUnreachedUnclaimedStep >= achievement.steps)
        {
            isFullyCollected = true;
            highestUnreachedUnclaimedStep = achievement.steps - 1;
        }

        int currentProgress = 0;
        // Progress stays 0 for float or string elements, since only bool (as 0 or 1) and int are
        // read.
        object currentElement = Collection.GetFieldValue<object>(achievement.trackedElement);
        if (currentElement.GetType() == typeof(bool))
        {
            currentProgress = Collection.GetBool(achievement.trackedElement) ? 1 : 0;
        }
        else if (currentElement.GetType() == typeof(int))
        {
            currentProgress = Collection.GetInt(achievement.trackedElement);
        }

        int progressTarget = achievement.GetStepRequirements()[highestUnreachedUnclaimedStep];

        string currentDescription = string.Empty;

        List<string> locDesc = achievement.GetLocalizedDescriptionPerStep();
        // The description stays empty when fewer localized descriptions than steps are defined.
        if (highestUnreachedUnclaimedStep < locDesc.Count)
        {
            currentDescription = locDesc[highestUnreachedUnclaimedStep];
        }

        AchievementInfo currentAchievementInfo = new AchievementInfo
        {
            Name = achievement.GetLocalizedName(),
            Description = currentDescription,
            IconID = achievement.iconId,
            CurrentStep = highestUnreachedUnclaimedStep,
            TotalSteps = achievement.steps,
            CurrentProrgess = currentProgress,
            ProgressTarget = progressTarget,
            Collected = isFullyCollected,
            RewardHCAmount = achievement.GetReward1AmountPerStep()[highestUnreachedUnclaimedStep],
            RewardXPAmount = achievement.GetReward2AmountPerStep()[highestUnreachedUnclaimedStep],
            TrackedElement = achievement.trackedElement,
        };

        return currentAchievementInfo;
    }

    private int GetHighestUnreachedUnclaimedStepForAchievement(achievementData achievement)
    {

        // Returns 0 before Setup has run or for an element that has no tracked state.
        if (achievement == null || (ReachedAchievements == null) || CollectedAchievementSteps == null)
        {
            return 0;
        }
        int highestUnreached = 0;

        string achID = achievement.trackedElement;
        if (ReachedAchievements.ContainsKey(achID) == false || CollectedAchievementSteps.ContainsKey(achID) == false)
            return 0;

        // Advances past each step that is both reached and claimed. Example: reached [true, true,
        // false] with 1 claimed gives 1, because step 0 passes and step 1 is reached but not yet
        // claimed.
        while (ReachedAchievements[achID].Count > highestUnreached && ReachedAchievements[achID][highestUnreached] == true && CollectedAchievementSteps[achID] > highestUnreached)
        {
            highestUnreached++;
        }

        return highestUnreached;
    }

    public void SetCollectStepForElement(string key, int step)
    {
        // Turns a step index into a claimed count, capped at the number of steps: with 3 steps,
        // index 2 gives 3 and index 5 also gives 3.
        CollectedAchievementSteps[key] = Mathf.Min(step + 1, AchievementSteps[key].Count);
    }

    public int GetCurrentProrgressForElement(string key)
    {
        return Collection.GetInt(key);
    }

    /// <summary>
    /// After setting the value, CollectedAchievementSteps is replaced by a copy of its own
    /// claimed step counts.
    /// </summary>
    public override void SetValueForElement(string key, System.Object value)
    {
        // The copy leaves LastUpdatedAchSteps on the previous dictionary, so later in-place claims
        // are compared against the old dictionary instead of against themselves.
        base.SetValueForElement(key, value);
        Dictionary<string, int> res = new Dictionary<string, int>();
        foreach (string achKey in CollectedAchievementSteps.Keys)
        {
            res[achKey] = CollectedAchievementSteps[achKey];
        }
        CollectedAchievementSteps = res;
        UpdateBackendWithCollectedData();
    }

    public override void IncrementValueOfEntry(string elementName)
    {
        // Every increment is followed by a backend sync, which sends only when the change check
        // finds a difference.
        base.IncrementValueOfEntry(elementName);
        UpdateBackendWithCollectedData();
    }

    public override void SetToHighestValue(string key, object compareValue)
    {
        base.SetToHighestValue(key, compareValue);
        UpdateBackendWithCollectedData();
    }
}
