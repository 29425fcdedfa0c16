/*
 * Season configuration row: season type, trophy reset limit and rewards string.
 */
using UnityEngine;

public class SeasonConfig : IUniqueId
{
    public SeasonConfig () {}
    public string uniqueID { get; set; }
    public string seasonType { get; set; }
    public int trophyResetLimit { get; set; }
    public string rewards { get; set; } 
}
