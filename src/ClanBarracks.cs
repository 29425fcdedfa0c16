/*
 * Plain data holder for a clan's card collection, keyed by string, plus a hand.
 */
using GameSparks.Collection;
using GameSparks.Core;

public class ClanBarracks
{
    public ClanBarracks () {}
    public System.Collections.Generic.Dictionary<string, CardCollectionInfo> cardCollection { get; set; }
    public HandData hand { get; set; }
}
