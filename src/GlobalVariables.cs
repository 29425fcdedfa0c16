/*
 * Gives typed access to global variables sent by the server, each stored as a GlobalVariables
 * entry in a string-keyed dictionary. Some accessors check ContainsKey and quietly return a fixed
 * default, such as 0, null, an empty string or PhotonConnectType.None, when a key is absent. The
 * rest go through GetCastedElement, which logs an error for a missing entry before returning the
 * type's default. GetSplittedElements builds on GetCastedElement to turn a string value into a
 * typed list, and GetDefaultMapForGameMode reads such a list as mode/map pairs. The dictionary
 * field must be assigned before any accessor runs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Warzone.Helper;

/// <summary>
/// One global variable entry. Value is an untyped object that the dictionary accessors convert to
/// the type they need.
/// </summary>
public class GlobalVariables : IUniqueId
{
    public string uniqueID
    {
        get;
        set;
    }

    public object Value { get; set; }
}

public class GlobalVariableDictionary
{
    public Dictionary<string, GlobalVariables> dictionary;

    public string StartHand()
    {
        if(this.dictionary.ContainsKey("StartHand"))
        {
            // as string yields null when Value is not a string, so callers get null both for a
            // missing key and for a non-string value.
            return this.dictionary["StartHand"].Value as string;
        }
        return null;
    }

    public int GameTime()
    {
        if(this.dictionary.ContainsKey("GameTime"))
        {
            // Convert.ToInt32 accepts a boxed number or a numeric string. A fractional number is
            // rounded to even, so 2.5 becomes 2.
            return Convert.ToInt32(this.dictionary["GameTime"].Value);
        }
        return 0;
    }

    public int OverTime()
    {
        if(this.dictionary.ContainsKey("OverTime"))
        {
            return Convert.ToInt32(this.dictionary["OverTime"].Value);
        }
        return 0;
    }

    public int freeBoxRefillSpeed()
    {
        if(dictionary.ContainsKey("freeBoxRefillSpeed"))
        {
            return Convert.ToInt32(dictionary["freeBoxRefillSpeed"].Value);
        }

        return 0;
    }

    public int freeBoxMaximum()
    {
        if (dictionary.ContainsKey("freeBoxMaximum"))
        {
            return Convert.ToInt32(dictionary["freeBoxMaximum"].Value);
        }

        return 0;
    }

    public int battleBoxCooldownTime()
    {
        if (dictionary.ContainsKey("battleBoxCooldownTime"))
        {
            return Convert.ToInt32(dictionary["battleBoxCooldownTime"].Value);
        }
        return 0;
    }

    public int maxBattleBoxCount()
    {
        if (dictionary.ContainsKey("maxBattleBoxCount"))
        {
            return Convert.ToInt32(dictionary["maxBattleBoxCount"].Value);
        }
        return 0;
    }


    public float cardPrizeIncreaseFaktor()
    {
        if (dictionary.ContainsKey("cardPrizeIncreaseFaktor"))
        {
            // Convert.ToSingle reads a string value with the current culture, unlike the float
            // branch of GetCastedElement, which uses the invariant culture.
            return Convert.ToSingle(dictionary["cardPrizeIncreaseFaktor"].Value);
        }
        return 0;
    }
    
    public int cardRequestCooldown()
    {
        if (dictionary.ContainsKey("cardRequestCooldown"))
        {
            return Convert.ToInt32(dictionary["cardRequestCooldown"].Value);
        }
        return 0;
    }

    public string TutorialCompleteMission()
    {
        if(dictionary.ContainsKey("TutorialCompleteMission"))
        {
            // Returns string.Empty rather than null when the key is absent, unlike the list
            // accessors in this class.
            return dictionary["TutorialCompleteMission"].Value.ToString();
        }
        return string.Empty;
    }

    public List<string> TutorialMissionIds()
    {
        if(dictionary.ContainsKey("TutorialMissionIds"))
        {
            string value = dictionary["TutorialMissionIds"].Value.ToString();
            // The value is a colon-separated list: "a:b" becomes ["a", "b"], and an empty value
            // gives one empty entry.
            return new List<string>(value.Split(':'));
        }
        return null;
    }

    public int campaignCount()
    {
        if(dictionary.ContainsKey("campaignCount"))
        {
            return Convert.ToInt32(dictionary["campaignCount"].Value);
        }
        return 0;
    }
    
    public List<int> GetUPGDelaySkipTime()
    {
        // Returns null when the key is missing, after GetCastedElement logs an error, so callers
        // have to handle a null list.
        return GetSplittedElements<int>("upgDelaySkipTime");
    }

    public List<int> GetUPGCosts()
    {
        return GetSplittedElements<int>("upgDelaySkipCosts");
    }

    public List<int> GetUnlockSkipTimes()
    {
        return GetSplittedElements<int>("boxUnlockTimeBorders");
    }

    public List<int> GetUnlockSkipCosts()
    {
        return GetSplittedElements<int>("boxUnlockCredBorders");
    }

    public List<int> GetUnitTournamentLevelsPerRarity()
    {
        return GetSplittedElements<int>("tournamentCardLevels");
    }

    public int GetTournamentPlayerLevel()
    {
        // Reading as object skips the int.Parse branch, so Convert.ToInt32 can take a number or a
        // numeric string. A missing key logs an error, and Convert.ToInt32(null) then gives 0.
        return Convert.ToInt32(GetCastedElement<object>("tournamentPlayerLevel"));
    }

    public int GetTournamentArenaLevel()
    {
        return Convert.ToInt32(GetCastedElement<object>("tournamentArenaLevel"));
    }

    /// <summary>
    /// Retrieves the <c>clanUnlockLevelRequirement</c> global variable sent by the server.
    /// </summary>
    /// <returns>Returns the value as an integer.</returns>
    public int clanUnlockLevelRequirement()
    {
        if (dictionary.ContainsKey("clanUnlockLevelRequirement"))
        {
            return Convert.ToInt32(dictionary["clanUnlockLevelRequirement"].Value);
        }
        return 0;
    }
    
    public int getClanCreationCost()
    {
        if (dictionary.ContainsKey("clanCreationCost"))
        {
            return Convert.ToInt32(dictionary["clanCreationCost"].Value);
        }
        return 0;
    }

    /// <summary>
    /// Retrieves the <c>challengeUnlockLevel</c> global variable sent by the server.
    /// </summary>
    /// <returns>Returns the value as an integer.</returns>
    public int challengeUnlockLevel()
    {
        if (dictionary.ContainsKey("challengeUnlockLevel"))
        {
            return Convert.ToInt32(dictionary["challengeUnlockLevel"].Value);
        }
        return 0;
    }

    public float GetDefaultPlayerEnergyProduction()
    {
        // Float reads go through the invariant-culture branch of GetCastedElement. A missing key
        // logs an error and yields 0f.
        return this.GetCastedElement<float>("DefaultPlayerEnergyProduction");
    }   

    public float GetWaitTimeBeforeMatchingWithNPC()
    {
        return this.GetCastedElement<float>("WaitTimeBeforeMatchingWithNPC");
    }

    public float GetWaitTimeBeforeMatchingWithNPCInChallenge()
    {
        return this.GetCastedElement<float>("WaitTimeBeforeMatchingWithNPCInChallenges");
    }

    public float GetWaitTimeBeforeMatchingWithNPCNoobBucket()
    {
        return this.GetCastedElement<float>("WaitTimeInNoobBucket");
    }

    public float GetUnitRangeHandlerUpdateTime()
    {
        return this.GetCastedElement<float>("unitRangeHandlerUpdateTime");
    }

    public float GetMeleeUnitRangeHandlerUpdateTime()
    {
        return this.GetCastedElement<float>("meleeUnitRangeHandlerUpdateTime");
    }

    /// <summary>
    /// Retrieves the <c>clanXPMaximum</c> global variable sent by the server.
    /// </summary>
    /// <returns>Returns the value as an integer.</returns>
    public int getClanXPMaximum()
    {
        // The stored value must print as a plain integer, because the int branch of
        // GetCastedElement parses its text with int.Parse.
        return this.GetCastedElement<int>("clanXPMaximum");
    }

    /// <summary>
    /// Retrieves the <c>clanLevelMaximum</c> global variable sent by the server.
    /// </summary>
    /// <returns>Returns the value as an integer.</returns>
    public int getClanLevelMaximum()
    {
        return this.GetCastedElement<int>("clanLevelMaximum");
    }

    /// <summary>
    /// Retrieves the <c>maxLaserDamageFactor</c> global variable sent by the server.
    /// </summary>
    /// <returns>Returns the value as an integer.</returns>
    public int getMaxLaserDamageFaktor()
    {
        return this.GetCastedElement<int>("maxLaserDamageFactor");
    }

    public List<string> getLanguages()
    {
        if (dictionary.ContainsKey("supportedLanguageCodes"))
         {
        string value = dictionary["supportedLanguageCodes"].Value.ToString();
        // Uses the same colon-separated format as TutorialMissionIds and returns null when the key
        // is missing.
        return new List<string>(value.Split(':'));
        }
     return null;
    }
    
    public List<string> getLanguageNames()
    {
        if (dictionary.ContainsKey("supportedLanguageNames"))
         {
        string value = dictionary["supportedLanguageNames"].Value.ToString();
        return new List<string>(value.Split(':'));
         }
     return null;
    }
    
    public float GetMaxMatchSyncTime()
    {
        return this.GetCastedElement<float>("MaxMatchSyncTime");
    }

    public float GetMaxFriendlyBattleTime()
    {
         return this.GetCastedElement<float>("WaitForFriendlyBattleMaxTime");
    }

    public int getMaxMatchAttempts()
    {
        return this.GetCastedElement<int>("maxMatchAttempts");
    }

    public int getTrophyRangeIncreasePerAttempt()
    {
        return this.GetCastedElement<int>("trophyRangeIncreasePerAttempt");

    }

    /// <summary>
    /// Retrieves the <c>clanUpgradeTimeSkipCost</c> global variable sent by the server.
    /// </summary>
    /// <returns>Returns the cost as a float.</returns>
    public float GetClanUpgradeTimeSkipCost()
    {
        return this.GetCastedElement<float>("clanUpgradeTimeSkipCost");
    }

    /// <summary>
    /// Retrieves the <c>PhotonConnectSettings</c> global variable sent by the server.
    /// </summary>
    /// <returns>Returns a PhotonConnectType value.</returns>
    public PhotonConnectType GetPhotonConnectType()
    {
        if ( this.dictionary.ContainsKey( "PhotonConnectSettings" ) )
		{
			string value = this.dictionary[ "PhotonConnectSettings" ].Value.ToString();
			// EnumHelper maps the stored text to a PhotonConnectType; the None fallback below
			// covers a missing key.
			return Warzone.Helper.EnumHelper.ParseValue< PhotonConnectType >( value );
        }
        return PhotonConnectType.None;
    }

    public string GetDefaultMapForGameMode(GameMode mode)
    {        
        // The list holds each mode name followed by its map. With ["ModeA", "MapA", "ModeB",
        // "MapB"] and mode ModeB, IndexOf gives 2 and index 3 returns "MapB".
        List< string > defaultMapsForGameMods = this.GetSplittedElements<string>( "defaultMapsForGameMode" );

        int gameModeIndex = defaultMapsForGameMods.IndexOf( mode.ToString() );
        // A mode that is not in the list logs an error and yields an empty scene name.
        if ( gameModeIndex == -1 )
        {
            Debug.LogError( "GameManager: Unhandled gamemode to get match scene for: " + mode.ToString() );
            return string.Empty;
        }     

        return defaultMapsForGameMods[ gameModeIndex + 1 ];
    }

    /// <summary>
    /// Retrieves the <c>draftModeMinArena</c> global variable sent by the server.
    /// </summary>
    /// <returns>Returns an integer representing the minimum arena required for a draft game mode.</returns>
    public int getDraftModeMinArena()
    {
        return this.GetCastedElement<int>("draftModeMinArena");
    }

    public List<T> GetSplittedElements<T>( string elementName )
    {
        // The entry's Value must already be a string, because this call falls through to the plain
        // cast in GetCastedElement.
        string value = this.GetCastedElement< string >( elementName );
        if ( value == null )
        {
            return null;
        }        

        return DeserializationHelper.GetParsedListFromSerializedList< T >( value );
    }

    public T GetCastedElement< T >( string elementName )
    {
        // The lookup result is null-checked first, so a missing name logs an error and returns
        // default(T): 0 for int, 0f for float, null for string or object.
        object value = ( dictionary.GetValueOrNull( elementName ) );
        if (value == null)
        {
            Debug.LogError( "GlobalVariables: element to cast is null: " + elementName );
            return default( T );
        }
        // The entry is looked up a second time here to read its Value.
        value = dictionary.GetValueOrNull( elementName ).Value;
        if( typeof( T ) == typeof( float ) )
        {
            // Formatting and parsing use the invariant culture, so "0.5" parses the same on every
            // device regardless of its decimal separator.
            object returnValue = float.Parse( Convert.ToString( value, System.Globalization.CultureInfo.InvariantCulture ), System.Globalization.CultureInfo.InvariantCulture );
            return ( T )returnValue;
        }
        if( typeof( T ) == typeof( int ) )
        {
            // Parses the text form of Value, so a boxed integer and a digit string both work. Text
            // with a decimal point makes int.Parse throw.
            object returnValue = int.Parse( value.ToString() );
            return ( T )returnValue;
        }

        // Any other T is a plain cast, which needs Value to already be of that type. With T as
        // object, the raw value passes through unchanged.
        return ( T )value;
    }
}
