using System.Collections.Generic;
using System;
using UnityEngine;
using Stratosphere;

/// <summary>
/// Serializable data representation of a replay for saving/loading to/from localstorage.
/// </summary>
public class ReplayInfo
{
    public enum MatchType
    {
        None,
        Challenge,
        Ladder,
        FriendlyBattle,
        Campaign,
    }

    public enum ReplayMatchResult
    {
        Draw,
        /// <summary>
        /// Victory is stored relative to the local player rather than by slot.
        /// </summary>
        VictoryLocalPlayer,
        VictoryEnemyPlayer,
    }

	/// <summary>
	/// List of all recorded actions.
	/// </summary>
	public List<MatchSessionRecorder.RecordableAction> RecordedActions;

	/// <summary>
	/// Info about the players: Name, Trophies, Hand.
	/// </summary>
	public List<PlayerInfo> PlayerInfos;

	/// <summary>
	/// One entry per participant. Slot ties the entry to a side of the match.
	/// </summary>
	public class PlayerInfo : IHasPlayerSlot
	{
		public string Name;
		public int Trophies;
		public HandData PlayedHand;
		public Dictionary<string, CardCollectionInfo> CardInfos;
		public int Level;
		public string ClanName;
		public string ClanEmblemId;

		public PlayerSlot Slot { get; set; }
        /// <summary>
        /// Trophies gained or lost in this match, alongside the Trophies total.
        /// </summary>
        public int TrophyChange;
        public int ChallengeWins;
        public int ChallengeLosses;
	}


	/// <summary>
	/// The time at which the replay was recorded
	/// </summary>
	public DateTime DatePlayed;

	/// <summary>
	/// Mode: Draft or Evolution.
	/// </summary>
	public GameMode PlayedMode;

	/// <summary>
	/// Scene name: Ships, Steppe, etc.
	/// </summary>
	public string SceneName;

	/// <summary>
	/// Match result: draw, victory of the local player or victory of the enemy player.
	/// </summary>
	public ReplayMatchResult Result;

	/// <summary>
	/// If ranked levels were in use.
	/// </summary>
	public bool UseTournamentLevels;

	/// <summary>
	/// Match randomization seed: Needed to play real match with given input.
	/// </summary>
	public int UsedSeed;

	/// <summary>
	/// Area Level the match was played on: Important for the right scene rxn values.
	/// </summary>
	public int ArenaLevel;

	/// <summary>
	/// Battle points <tree, grass, hut, influence, farm>
	/// </summary>
	public List<int> BattlePoints;


	/// <summary>
	/// Selects which of the id fields below applies, such as PlayedChallengeId for Challenge.
	/// </summary>
	public MatchType PlayedMatchType;
	

	/// <summary>
	/// If the replay was a recording of a challenge game, the id of this challenge.
	/// </summary>
	public string PlayedChallengeId;


	/// <summary>
	/// If the replay comes from online, this is an additional id that allows us to find it on the server. Can be null.
	/// </summary>
	public string ReplayId;
	
	/// <summary>
	/// The slot the person reviewing the local replay played at. Used in order to display certain things properly.
	/// </summary>
	public PlayerSlot SlotPlayedAt;
	
	/// <summary>
	/// Version of the build the replay was recorded on.
	/// </summary>
	public string VersionPlayedOn;
}
