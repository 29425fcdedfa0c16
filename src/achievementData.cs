/*
 * Holds an achievement's config. Its per-step values are stored as delimited strings and split
 * into typed lists by baseData.GetListFromValue, and its localized name and descriptions are keyed
 * by the unique ID. AchievementInfo is the flattened view state for one achievement's current
 * step, progress and collection.
 */
using System.Collections.Generic;

public class achievementData : baseData {
	public achievementData ()
	{
	}
	public int steps {get; set;}
	public string descriptions{get;set;}
	public string requirements{get;set;}
	public string iconId{get;set;}
	public string nameText{get;set;}
	public string reward1Amount{get;set;}
	public string reward2Amount{get;set;}
	public string trackedElement{ get; set; }
	public string trackType{ get; set; }
	public bool enabled{ get; set; }
	public string googleAVMIDs{ get; set; }
	public string iOSAVMIDs{ get; set; }
	public List<string> GetGoogleAVMIdPerStep()
	{
		return GetListFromValue<string> (googleAVMIDs);
	}

	public List<string> GetIOSAVMIdPerStep()
	{
		return GetListFromValue<string> (iOSAVMIDs);
	}

	public List<string> GetLocalizedDescriptionPerStep()
	{
		// The localization key is the unique ID plus "_description", and the localized text itself
		// holds the per-step list.
		string localizedDescriptions = StringUtility.GetLocalizedString(this.uniqueID + "_description");
		return GetListFromValue<string> (localizedDescriptions);
	}
	public List<int> GetStepRequirements()
	{
		return GetListFromValue<int> (requirements);
	}
	public List<int> GetReward1AmountPerStep()
	{
		return GetListFromValue<int> (reward1Amount);
	}
	public List<int> GetReward2AmountPerStep()
	{
		return GetListFromValue<int> (reward2Amount);
	}
	public string GetLocalizedName()
	{
		return StringUtility.GetLocalizedString(this.uniqueID + "_name");
	}
}

public class AchievementInfo
{
	public string Name;
	public string Description;
	public string IconID;

	public int CurrentStep;
	public int TotalSteps;

	public int CurrentProrgess;
	public int ProgressTarget;

	public bool Collected;

	public int RewardHCAmount;
	public int RewardXPAmount;

	public string TrackedElement;

	public float ProgressNormalized {
		// For example, progress 3 of target 4 gives 0.75.
		get { return (float)this.CurrentProrgess / (float)this.ProgressTarget; }
	}

	public bool CanCollect{
		get { return CurrentProrgess >= ProgressTarget; }
	}

	public bool Completed{
		// True only on the last step, index TotalSteps - 1, once its reward is collected, so
		// CurrentStep counts from zero.
		get { return CurrentStep == TotalSteps - 1 && Collected; }
	}
}
