/// <summary>
/// Pairs an integer rarity with the level at which it starts.
/// </summary>
public class SpawnLevelEntry  {
	public int Rarity;
	public int StartLevel;
}
