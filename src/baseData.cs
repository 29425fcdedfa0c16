using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shared base for data rows that carry a uniqueID and need level scaling or list parsing.
/// </summary>
public class baseData : IUniqueId
{
	public baseData ()
	{
	}
	public string uniqueID {get; set;}
	public readonly float LINEAR_CHANGE_PER_VALUE = 0.5f;
	public readonly float POWER_VALUE = 1.1f;

	protected enum LevelIncreaseType
	{
		Incremental,
		Power,
		Linear
	}

	/// <summary>
	/// Level 1 always returns baseValue for Power and Incremental but zero for Linear. Example:
	/// base 10, level 3 gives 12 incremental, 12.1 power at 1.1, 10 linear at 0.5.
	/// </summary>
	protected float GetLevelSpecificValue(float baseValue, int level, float specificLinearFactor= 0.5f, float specificPowerFactor=1.1f, bool roundToNearestInt = false, LevelIncreaseType type = LevelIncreaseType.Power)
	{
		float levelSpecificValue = 0f;
		switch (type)
		{
		case LevelIncreaseType.Incremental:
			levelSpecificValue = baseValue + (level - 1);
			break;
		case LevelIncreaseType.Power:
			levelSpecificValue = baseValue * Mathf.Pow(specificPowerFactor, level - 1);
			break;
		case LevelIncreaseType.Linear:
			levelSpecificValue = baseValue * (specificLinearFactor * (level - 1));
			break;
		default:
			Debug.LogError("baseData: Unhandled level increase type: " + type);
			levelSpecificValue = 0f;
			break;
		}
		if(roundToNearestInt)
		levelSpecificValue = Mathf.RoundToInt (levelSpecificValue);
		return levelSpecificValue;
	}

	/// <summary>
	/// Gets a list of the template type from a serialized string.
	/// </summary>
	/// <returns>The deserialized list.</returns>
	/// <param name="value">Value.</param>
	protected List<T> GetListFromValue<T>(string value)
	{
		// String lists are split on ':' directly; other element types go through the typed parser.
		if (string.IsNullOrEmpty(value))
			return new List<T>();

		// Parse any other List based on the entry type
		if (typeof(T) != typeof(string))
			return DeserializationHelper.GetParsedListFromSerializedList<T>(value);

		// If the Template type is a string, then deserialize it regularly
		return DeserializationHelper.DeserializeElementList(value, ':') as List<T>;
	}
}
