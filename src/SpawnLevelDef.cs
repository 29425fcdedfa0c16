/*
 * Holds a list of spawn entries, each pairing rarity with a start level.
 */
using System.Collections.Generic;

public class SpawnLevelDef  {
	public List<SpawnLevelEntry> SpawnLevelInfos;
}
