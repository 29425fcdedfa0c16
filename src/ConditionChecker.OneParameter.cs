using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One-parameter version of ConditionChecker. The same rules apply: Setup comes first, duplicate
/// names are skipped, and an empty set evaluates to true.
/// </summary>
public class ConditionChecker<T1> where T1 : class
{
    /// <summary>
    /// A simple struct that holds a name and a method where this condition can be checked.
    /// </summary>
    public struct Condition
    {
        public string Name;
        public ConditionCheckDelegate CheckDelegate;
    }

    /// <summary>
    /// The delegate of the methods which will hold the actual condition check code
    /// </summary>
    /// <returns><c>true</c>, if the condition is true, <c>false</c> otherwise.</returns>
    public delegate bool ConditionCheckDelegate(T1 paramOne = null);

    /// <summary>
    /// The condtions.
    /// </summary>
    private Dictionary<string, Condition> Conditions;

    /// <summary>
    /// This needs to be called to set things up before the checker can work. Sorry :(
    /// </summary>
    public void Setup()
    {
        Conditions = new Dictionary<string, Condition>();
    }

    /// <summary>
    /// Adds a condition to the condition checker.
    /// </summary>
    /// <param name="name">The name of the condition.</param>
    /// <param name="conditionDelegate">The delegate of the condition.</param>
    public void AddCondition(string name, ConditionCheckDelegate conditionDelegate)
    {
        // A duplicate name is ignored with a warning, and the first delegate stays in place.
        if (Conditions.ContainsKey(name))
        {
            Debug.LogWarning("ConditionChecker: A condition with this name has already been defined! Skipping.");
            return;
        }

        Condition cond = new Condition();
        cond.Name = name;
        cond.CheckDelegate = conditionDelegate;
        Conditions.Add(name, cond);
    }

    /// <summary>
    /// Removes a condition from the condition checker.
    /// </summary>
    /// <param name="condName">The name of the condition.</param>
    public void RemoveCondition(string condName)
    {
        // Removing a name that is not there does nothing.
        Conditions.Remove(condName);
    }

    /// <summary>
    /// Evaluates all conditions. All conditions need to be true, otherwise method returns false.
    /// </summary>
    public bool Evaluate(T1 paramOne)
    {
        // With no conditions this returns true. After the first false, the delegates that follow
        // are not called.
        bool result = true;
        foreach (Condition cond in Conditions.Values)
        {
            result = result && cond.CheckDelegate(paramOne);
        }
        return result;
    }
}
