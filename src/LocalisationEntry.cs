/*
 * Holds one localised text as a ScriptableObject: Init copies the per-language strings from a
 * plain data holder, and the text is looked up by the asset's name through StringUtility, with
 * string.Format filling placeholders only when the argument count matches paramCount.
 */
using UnityEngine;

[System.Serializable]
public class LocalisationEntry : ScriptableObject
{
    [SerializeField]    
    int paramCount;
    [SerializeField]
    string English;
    [SerializeField]
    string French;
    [SerializeField]
    string Italian;
    [SerializeField]
    string German;
    [SerializeField]
    string Spanish;
    [SerializeField]
    string Russian;

    /// <summary>
    /// Only the six language strings are copied; key and subFolder stay on the holder.
    /// </summary>
    public void Init(LocalisationEntryDataHolder data)
    {
        English = data.EN;
        French = data.FR;
        Italian = data.IT;
        German = data.DE;
        Spanish = data.SP;
        Russian = data.RS;
    }

    public string localisedString
    {
        get
        {
           // The lookup uses the asset name, not the fields stored here.
           return StringUtility.GetLocalizedString(name);
        }
    }

    public string LocalisedStringWithParameters(string[] param)
    {
        // With paramCount 2, two arguments fill {0} and {1}; three arguments log a warning and
        // return an empty string.
        if (param.Length == paramCount)
        {
            string finalString = localisedString;
            finalString = string.Format(finalString, param);

            return finalString;
        }

        Debug.LogWarning("PARAM COUNT OF : " + paramCount + " Doesn't match count of passed parameters : " + param.Length);
        return string.Empty;
    }

}

public class LocalisationEntryDataHolder
{
    public string key { get; set; }
    public string subFolder { get; set; }

    public string EN { get; set; }
    public string DE { get; set; }
    public string FR { get; set; }
    public string IT { get; set; }
    public string SP { get; set; }
    public string RS { get; set; }
}
