/// <summary>
/// One clan level's XP range [xpBase, xpNext), member cap, required player level, and the feature
/// it unlocks with its icon and label.
/// </summary>
public class clanLevelConfig {
	public clanLevelConfig()
	{
	}
	public int clanLevel{get;set;}
	public int xpBase{get;set;}
	public int xpNext{get;set;}
	public int maxPlayers{get;set;}
	public int playerLevel{get;set;}
	public string unlocks{get;set;}
	public string iconId{get;set;}
	public string label{get;set;}
}
