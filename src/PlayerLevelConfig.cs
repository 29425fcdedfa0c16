/// <summary>
/// Configuration row for one player level: XP thresholds, daily chests, hero unit level and stats,
/// unlock and reset-box cost.
/// </summary>
public class playerLevelConfig
{
    public playerLevelConfig() { }

    public int playerLevel { get; set; }
    public int xpBase { get; set; }
    public int xpNext { get; set; }
    public int chestsPerDay { get; set; }
    public int herounitLevel { get; set; }
    public float hitPoints { get; set; }
    public float damage { get; set; }
    public string unlock { get; set; }
    public int resetBoxCosts { get; set; }
}
