using UnityEngine;

/// <summary>
/// Static references to a NPC player. It is never supposed to change.
/// </summary>
public class NPCDefinition
{
	/// <summary>
	/// Nothing here checks this id's format or uniqueness.
	/// </summary>
	public string NPCId;							// e.g. NPC_TOKYO_N1
	public int Trophies;							// fixed amount of trophies
	public bool Played;								// has this NPC already been played against?
	public int WinStreakLength;						// how many wins we need to get this NPC
}
