/*
 * Declares keyed value collection: set, keep highest, and merge into a DataCollection.
 */
using UnityEngine;

public interface IDataCollectorHandler
{
    void Initialise();
    void SetToHighestValue(string key, object compareValue);
    void SetValueForElement(string key, object value);
    void MergeDataIntoCollection(DataCollection dataCollection);
}
