/*
 * One localized string entry per uniqueID, grouped by category, with one property per language
 * column.
 */
using GameSparks.Collection;

public class StringTable : IUniqueId
{
    public StringTable() { }

    public string uniqueID { get; set; }
    public string category { get; set; }
    public string en { get; set; }
    public string de { get; set; }
    public string fr { get; set; }
    public string it { get; set; }
    public string es { get; set; }
    public string ru { get; set; }
    public string jp { get; set; }
    public string pg { get; set; }
}
