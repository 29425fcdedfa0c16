using UnityEngine;

/// <summary>
/// Data class for storing information about the battle (for the friendly duels)
/// Always unique per-client
/// </summary>
public class FriendlyBattleConfig
{
	public string RoomId;									// the battle id AND lobby chat id
	public bool IsHost;
	public GameMode GameMode;
	public bool Cancelled;

	/// <summary>
	/// BattleId only mirrors RoomId, so setting RoomId changes both.
	/// </summary>
	public string BattleId { get { return RoomId; } }
}
