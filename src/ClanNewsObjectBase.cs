/*
 * Base for clan news entries that carry a unique ID, an owner ID, an owner name and an active
 * flag.
 */
using UnityEngine;

public class ClanNewsObjectBase : NewsItem {
    public ClanNewsObjectBase() : base()
    {
    }
    public string uniqueId { get; set; }
    public string ownerID { get; set; }
    public string ownerName { get; set; }
    public bool active { get; set; }
}
