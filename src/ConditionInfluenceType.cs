using UnityEngine;

/// <summary>
/// AND is zero, so a default value requires every condition.
/// </summary>
public enum ConditionInfluenceType
{
	AND, // each condition must be true
	OR  // higher priority of this condition
}
