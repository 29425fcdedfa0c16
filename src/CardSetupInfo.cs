/// <summary>
/// A collection of data to set up the UI of a card with.
/// </summary>
public struct CardSetupInfo
{
  /// <summary>
  /// The config to use for the card visuals.
  /// </summary>
  public EntityConfig Config;

  /// <summary>
  /// Type of overlay used. Does not include buildings.
  /// </summary>
  public CardOverlayType OverlayType;

  /// <summary>
  /// Increased and decreased mana cost.
  /// </summary>
  public int ExtraCost;

  /// <summary>
  /// If the healthbar should be updated with the latest fed entity, or take the last previously configured value.
  /// </summary>
  public bool UpdateWithLastEntity;

  /// <summary>
  /// Total cost of entity using this card.
  /// </summary>
  public int TotalCost
  {
    get
    {
      // A card without a config costs 0; otherwise ExtraCost may raise or lower the base cost, for
      // example 4 + -1 = 3.
      return Config != null ? Config.CPCost + ExtraCost : 0;
    }
  }
}
