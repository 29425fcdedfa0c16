using UnityEngine;
using SimpleJson;

//! \brief Represents a generic news item within clans
public class ClanNewsFriendlyBattleRequest : ClanNewsObjectBase
{

	/// <summary>
	/// Indicates the name of the player involved in the friendly battle
	/// </summary>
	public string otherPlayerName { get; set; }

	/// <summary>
	/// Specifies the room ID to join for readying for a battle.
	/// </summary>
	public string roomName { get; set; }

	/// <summary>
	/// Keeps an array of wins/losses that have currently occured between the two players.
	/// First index contains player score, second index enemy score.
	/// </summary>
	public int[] result { get; set; }

	/// <summary>
	/// Specifies the map scene that should be used for the friendly battle.
	/// </summary>
	public string selectedMap { get; set; }

	/// <summary>
	/// Contains the last known state of the friendly battle.
	/// </summary>
	public FriendBattleStatus friendlyBattleStatus { get; set; }
	
	/// <summary>
	/// Holds live friendly-battle state; result[0] is this player's score and result[1] the
	/// opponent's.
	/// </summary>
	public ClanNewsFriendlyBattleRequest()
	{
		this.newsType = NewsItemType.ClanFriendlyBattleRequest;
	}
}
