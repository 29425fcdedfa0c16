using GameSparks.Api.Responses;
using GameSparks.Core;
using SmartLocalization;
using Stratosphere;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This script is used to track and gather data for the server analytics. Should be attached to a persistent object.
/// </summary>
public class AnalyticsDataManager : MonoBehaviour
{
    static public AnalyticsDataManager Instance;

    #region Data Tracked

    public string UniqueMatchId { get; set; }

    /// <summary>
    /// Holds the total Damage Dealt (increased when player enemy units are attacked, but not when own units are attacked)
    /// </summary>
    public float TotalDamageDealt = 0;

    /// <summary>
    /// Equal to the Damage of units that were spawned from one of the base cards
    /// </summary>
    public float TotalDamageFromBaseTowers = 0;

    /// <summary>
    /// Equal to the Damage dealt to units that have one of the baseTower IDs. In other words: Damage towards own base towers
    /// </summary>
    public float TotalDamageDealtToBaseTowers = 0;

    /// <summary>
    /// Holds information about if and how often a card from the Players deck was played
    /// </summary>
    public Dictionary<string, int> TimesCardPlayed;

    public bool DebugMenuOpened = false;

    #endregion

    void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        Level.Instance.OnPlayersCreated += Setup;
    }

    /// <summary>
    /// Runs when players exist; resets per-match counters and prepares play counts for the current
    /// deck's cards, skipping empty or duplicate IDs.
    /// </summary>
    private void Setup()
    {
        Level.Instance.OnGameStateChanged += HandleGameStateChanged;
        TotalDamageDealt = 0;
        TotalDamageFromBaseTowers = 0;
        TotalDamageDealtToBaseTowers = 0;
        TimesCardPlayed = new Dictionary<string, int>();
        // The hand at index currentHand is used as the deck for this match.
        string[] cardIds = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].unitIDs.ToArray();
        foreach (var item in cardIds)
        {
            if (item != null && item != string.Empty && !TimesCardPlayed.ContainsKey(item))
            {
                TimesCardPlayed.Add(item, 0);
            }
        }
        Level.Instance.OnCardsPlayedSuccessfull += HandleCardsPlayed;
        Level.Instance.LocalPlayer.OnAttackDamageDealt += HandleLocalPlayerUnitShooting;
        DebugGUI.Instance.OnDebugGUIOpened += HandeDebugUIOpened;
    }

    private void HandeDebugUIOpened()
    {
        DebugMenuOpened = true;
    }

    /// <summary>
    /// if local player unit is shooting update data. Track damage dealt by and against base towers.
    /// Doesn't handle if unit spawns other units like spawn towers. (for example si_8_04 wild chicken)
    /// </summary>
    /// <param name="shootingUnit">Shooting unit</param>
    /// <param name="targetUnit">Target unit</param>
    /// <param name="damage">Damage to deal</param>
    /// <param name="ignoredConf"></param>
    void HandleLocalPlayerUnitShooting(Entity shootingUnit, Entity targetUnit, float damage, WeaponConfig ignoredConf)
    {
        // Every damage event from the local player adds to the total, whatever the target.
        TotalDamageDealt += damage;
        // These IDs are treated as base towers; the same list must be kept in both switches.
        switch (shootingUnit.EntityId)
        {
            case "ud_0_01":
            case "ud_0_02":
            case "ud_7_01":
                TotalDamageFromBaseTowers += damage;
                break;
        }

        switch (targetUnit.EntityId)
        {
            case "ud_0_01":
            case "ud_0_02":
            case "ud_7_01":
                TotalDamageDealtToBaseTowers += damage;
                break;
        }
    }

    private void HandleEnemyDamaged(float damage, bool selfDamage)
    {
        if (selfDamage == false)
        {
            TotalDamageDealt += damage;
        }
    }

    private void HandleCardsPlayed(List<string> cardIds, int level)
    {
        foreach (string cardId in cardIds)
        {
            if (TimesCardPlayed.ContainsKey(cardId))
            {
                TimesCardPlayed[cardId]++;
            }
            else
            {
                Debug.LogWarning("Played card doesnt seem to be in PlayerDeck: " + cardId);
            }
        }
    }


    /// <summary>
    /// Handle local Game States. If state is over and the match is not a replay, then the data is send to the server.
    /// </summary>
    /// <param name="state">State of the map</param>
    void HandleGameStateChanged(MatchState state)
    {
        // Replays are excluded so the same match is not reported twice.
        if (state == MatchState.Over && !GameManager.Instance.CurrentMatchConfig.IsReplay)
        {
            getAndSendData();
        }
    }

    /// <summary>
    /// Gets all data and sends it to the server
    /// </summary>
    private void getAndSendData()
    {
        // Once the debug menu is opened, nothing from that match is sent.
        if (DebugMenuOpened)
        {
            Debug.Log("Cheater");
            return;
        }
        int energieUsed = CalculateTotalEnergyUsed();

        // Elapsed time is the total time minus the time left, so 180 - 45 gives 135 seconds.
        float gameTime = Level.Instance.GameTime - Level.Instance.GameTimeLeft;
        PlayerSlot playerSlot = GameManager.Instance.LocalPlayerFaction;
        Player localPlayer = Level.Instance.GetPlayerForSlot(playerSlot);
        ProfileData profile = GlobalAppData.instance.playerProfile;

        // Despite its name, this maps each owned deck card to its card level, not to how often it
        // was played.
        Dictionary<string, int> cardsPlayed = new Dictionary<string, int>();

        List<string> deckCardIds = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].unitIDs;
        foreach (var item in deckCardIds)
        {
            if (!string.IsNullOrEmpty(item) && !cardsPlayed.ContainsKey(item) && GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(item))
            {
                var playerCardInfo = GlobalAppData.instance.playerProfile.cardCollection[item];

                int cardLevel = playerCardInfo.level;
                cardsPlayed.Add(item, cardLevel);

            }
        }

        // Gamesparks JSON/Dictionary parameters are not passed around properly. They passes the values as simple ints.
        // Also the whole dictionary counts as one value. So the server currently cannot open all values inside an admittedly handmade Dictionary automatic.
        // Need to pass each card seperately
        GSRequestData playerHand = new GSRequestData();

        foreach (KeyValuePair<string, int> pair in cardsPlayed)
        {
            // An int is never a generic type, so every entry goes through the plain Add branch.
            if (pair.Value.GetType().IsGenericType)
            {
                string json = JsonWrapper.SerializeObject(pair.Value);
                playerHand.AddJSONStringAsObject(pair.Key, json);
            }
            else
            {
                playerHand.Add(pair.Key, pair.Value);
            }
        }

        // Built from the tracked play counts, so cardsplayed carries how often each deck card
        // was played.
        GSRequestData cardsPlayedDict = new GSRequestData();

        foreach (KeyValuePair<string, int> pair in TimesCardPlayed)
        {
            if (pair.Value.GetType().IsGenericType)
            {
                string json = JsonWrapper.SerializeObject(pair.Value);
                cardsPlayedDict.AddJSONStringAsObject(pair.Key, json);
            }
            else
            {
                cardsPlayedDict.Add(pair.Key, pair.Value);
            }
        }

        string playerName = GameManager.Instance.LocalPlayerUserName;
        int playerScore = (playerSlot == PlayerSlot.Player1 ? Level.Instance.Player1.BattlePointsCount : Level.Instance.Player2.BattlePointsCount);
        int enemyScore = (playerSlot == PlayerSlot.Player1 ? Level.Instance.Player2.BattlePointsCount : Level.Instance.Player1.BattlePointsCount);
        string uniqueMatchId = UniqueMatchId;
        string gameMode = GameManager.Instance.CurrentMatchConfig.GameMode.ToString();
        string heroId = localPlayer.HeroId;
        // Host is 1 when the local player is in slot Player1, otherwise 0.
        int hostNumber = (playerSlot == PlayerSlot.Player1 ? 1 : 0);
        int playerLevel = GlobalAppData.instance.GetPlayerLevelInfo().playerLevel;
        int arenaLevel = profile.arenaLevel;
        int trophies = profile.trophies;
        string versionNumber = GameVersion.GetGameVersionString();
        int isMultiplayer = GameManager.IsSinglePlayer ? 0 : 1;
        int isCampaign = GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Campaign ? 1 : 0;
        string opponentName = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name;

        // Called with the campaign flag as its single-player flag, so non-campaign single-player
        // matches count as multiplayer here.
        sendPlayerBehaviorData(isCampaign == 1, playerScore, enemyScore);

        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("CC_SendAnalyticsData")
                              .SetEventAttribute("matchID", uniqueMatchId)
                              .SetEventAttribute("playerhand", playerHand)
                              .SetEventAttribute("playername", playerName)
                              .SetEventAttribute("playerscore", playerScore)
                              .SetEventAttribute("opponentscore", enemyScore)
                              .SetEventAttribute("map", gameMode)
                              .SetEventAttribute("heroid", heroId)
                              .SetEventAttribute("host", hostNumber)
                              .SetEventAttribute("playerlevel", playerLevel)
                              .SetEventAttribute("arenalevel", arenaLevel)
                              .SetEventAttribute("trophies", trophies)
                              .SetEventAttribute("version", versionNumber)
                              .SetEventAttribute("ismultiplayer", isMultiplayer)
                              .SetEventAttribute("opponentname", opponentName)
                              .SetEventAttribute("cardsplayed", cardsPlayedDict)
                              .SetEventAttribute("totaldamage", (int)TotalDamageDealt)
                              .SetEventAttribute("basetowerdamage", (int)TotalDamageFromBaseTowers)
                              .SetEventAttribute("damagetobasetowers", (int)TotalDamageDealtToBaseTowers)
                              .SetEventAttribute("gametime", (int)gameTime)
                              .SetEventAttribute("isCampaign", isCampaign)
                              .SetEventAttribute("challengeID", GameManager.Instance.CurrentMatchConfig.ChallengeId)
                              .SetEventAttribute("energieused", CalculateTotalEnergyUsed())
                              .Send((response) =>
                              {
                                  if (!response.HasErrors)
                                  {
                                      Debug.Log("Sending Analytics Data Sucessfull");
                                  }
                                  else
                                  {
                                      Debug.Log("Sending Analytics Data Failed");
                                  }
                              }
                              );
    }

    /// <summary>
    /// Returns the total Energy used in a match (accounts for duplicates and units costs)
    /// </summary>
    /// <returns>Total Energy Used</returns>
    private int CalculateTotalEnergyUsed()
    {
        int energieUsed = 0;
        foreach (var cards in TimesCardPlayed.Keys)
        {
            int cost = GlobalAppData.instance.unitsDictionary[cards].cost;
            energieUsed += cost * TimesCardPlayed[cards];
        }
        return energieUsed;
    }

    /// <summary>
    /// Sends the player behaviour data.
    /// </summary>
    /// <param name="isSingleplayer">depending on if the match is singleplayer the amount of matches in SP counted as well</param>
    /// <param name="playerScore">Player score. Player has bigger score than enemy, player is defined as winner</param>
    /// <param name="enemyScore">Enemy score. Enemy has bigger score than player, enemy is defined as winner. Player is then a looser</param>
    private void sendPlayerBehaviorData(bool isSingleplayer, int playerScore, int enemyScore)
    {
        var dates = new PlayerBehaviorRequest();

        if (isSingleplayer)
        {
            dates.matchesPlayedSP = 1;
        }
        else
        {
            dates.matchesPlayedMP = 1;
        }

        // A draw leaves matchResult at its default value.
        if (playerScore > enemyScore)
        {
            dates.matchResult = 1;
        }
        else if (playerScore < enemyScore)
        {
            dates.matchResult = -1;
        }

        BackendAPIWrapper.SendPlayerBehaviorData(dates);
    }

    private void OnDestroy()
    {
        if (Level.Instance != null)
        {
            Level.Instance.OnCardsPlayedSuccessfull -= HandleCardsPlayed;
            foreach (var item in Level.Instance.Players)
            {
                // Unsubscribes from every player, since the local player could be any of them.
                item.OnAttackDamageDealt -= HandleLocalPlayerUnitShooting;
            }
        }
    }
}
