/*
 * Looks up a localized string by key in GlobalAppData's string dictionary, picking the field for
 * the current LocalisationID. It falls back to English and then to a "!:"+key marker when a text
 * is missing. GetMissionName builds a mission key and goes through the same lookup.
 */
using UnityEngine;

public static class StringUtility
{
	public static string GetLocalizedString(string key){

		string sString = string.Empty;

		GlobalAppData gApp = GlobalAppData.instance;

		// Unity's bool check also fails for a destroyed GlobalAppData; in that case, or with no
		// dictionary, the result is an empty string rather than the marker.
		if (gApp && gApp.stringDictionary != null)
		{

			if (gApp.stringDictionary.ContainsKey (key)) 
			{
                string localisationId = gApp.LocalisationID.ToString();

                switch (gApp.LocalisationID)
                {
                    case LanguageCode.EN:
                        sString = gApp.stringDictionary [key].en;
					break; 
				case LanguageCode.DE:
						sString = gApp.stringDictionary[key].de;
					break;
				case LanguageCode.FR:
						sString = gApp.stringDictionary[key].fr;
					break;
				case LanguageCode.IT:
						sString = gApp.stringDictionary[key].it;
					break;
                case LanguageCode.ES:
                    sString = gApp.stringDictionary[key].es;
                    break;
                case LanguageCode.RU:
                        sString = gApp.stringDictionary[key].ru;
					break; 
                case LanguageCode.JP:
                    sString = gApp.stringDictionary[key].jp;
                    break;
                case LanguageCode.PG:
                    sString = gApp.stringDictionary[key].pg;
                    break;
                // Any language without its own case here reads the English field.
                default:
                            sString = gApp.stringDictionary [key].en;
					break; 
				}

				// An empty translation falls back to English; if that is empty too, key "Play" for
				// example returns "!:Play".
				if (string.IsNullOrEmpty(sString))
                {
					//Localization not found
					Debug.LogWarningFormat("[SSLog] Missing Loca - key:{0}",key + " In Language: " + gApp.LocalisationID);
                    // first try to load the english version
                    sString = gApp.stringDictionary[key].en;
                    if (string.IsNullOrEmpty(sString))
                    {
                        Debug.LogWarningFormat("[SSLog] Missing Loca - key:{0}", key + " In English");
                        sString = "!:" + key;
                    }

                }

			} else {

				//key not found
				Debug.LogWarningFormat("[SSLog] Missing Loca - key:{0}",key);

				sString = "!:" + key;

			}

			return sString;

		} 
		else 
		{
            Debug.LogError("StringUtility: GlobalAppData not ready or string dictionary empty!");
			return sString;
		}

	}


    /// <summary>
    /// Helper for GetLocalizedString which does the "missionName_type" string building for missions.
    /// </summary>
    /// <param name="id">missionId.</param>
    /// <returns></returns>
	public static string GetMissionName(string id)
    {
        // For example, id "m01" looks up the key "m01_name".
        return GetLocalizedString(id + "_name");
    }
}
