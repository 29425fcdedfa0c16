using UnityEngine;

public class damageData :weaponEffectData
{    
    /// <summary>
    /// Geschwindigkeit in der das Projektil fliegt
    /// </summary>
    public float speed { get; set; }
    /// <summary>
    /// Grundschaden ohne Level im Nahkampf
    /// </summary>
    public int damage { get; set; }
    /// <summary>
    /// Grundschaden ohne Level gegen Towers
    /// </summary>
    public int towerDamage { get; set; }
    /// <summary>
    /// Radius im dem gegner angeschossen werden.
    /// </summary>
    public float areaDamageRadius { get; set; }
    /// <summary>
    /// Faktor der von 1 (normale Geschw. des targets) abgezogen wird, um die verlangsamung zu bestimmen
    /// </summary>
    public float slowFactor { get; set; }
    /// <summary>
    /// Stunned das target
    /// </summary>
    public bool bStun { get; set; }
    /// <summary>
    /// In wie vielen Sekunden der Schaden zugefügt wird
    /// </summary>
    public float duration { get; set; }
    /// <summary>
    /// Anzahl an Schadenszeitpunkten
    /// </summary>
    public int ticks { get; set; }
    /// <summary>
    /// Frequenz mit der die Schadenseffekte auf die Zielunits wirken, wenn weapon einfliegt
    /// </summary>
    public float frequenzy { get; set; }
    /// <summary>
    /// Schaden pro Tick in % der MaxHealth
    /// </summary>
    public float damagePerTickInPercent { get; set; }
    /// <summary>
    /// Erzeugt damageMod Stat mit dem Weaponnamen als Identifier
    /// </summary>
    public string statMod { get; set; }
    public string damageType { get; set; }
    public int damageMax { get; set; }

    /// <summary>
    /// A card missing from the local collection is treated as level 1, so damage can still be shown
    /// for cards the player does not own.
    /// </summary>
    public int TotalDamageForLocalPlayer()
    {
        string cardId = this.GetCardIdFromAttackId();
        int cardLevel = GlobalAppData.instance.playerProfile.cardCollection.ContainsKey( cardId ) ? 
                         GlobalAppData.instance.playerProfile.cardCollection[cardId].level : 
                         1;

        return this.TotalDamage( cardLevel );
    }

    /// <summary>
    /// Same level-1 fallback as TotalDamageForLocalPlayer, applied to tower damage.
    /// </summary>
    public int TotalTowerDamageForLocalPlayer()
    {
        string cardId = this.GetCardIdFromAttackId();
        int cardLevel = GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(cardId) ?
                         GlobalAppData.instance.playerProfile.cardCollection[cardId].level :
                         1;

        return this.TotalTowerDamage(cardLevel);
    }

    /// <summary>
    /// Scales base damage by level with the shared Power curve; the result is truncated to int, not
    /// rounded.
    /// </summary>
    public int TotalDamage( int level )
    {
        return (int)GetLevelSpecificValue(
            this.damage, 
            level, 
            0.5f, 
            1.1f, 
			true,
			LevelIncreaseType.Power
            );
    }

    /// <summary>
    /// Uses the same curve parameters as TotalDamage, so tower and unit damage grow at the same
    /// rate per level.
    /// </summary>
    public int TotalTowerDamage(int level)
    {
        return (int)GetLevelSpecificValue(
            this.towerDamage,
            level,
            0.5f,
            1.1f,
			true,
			LevelIncreaseType.Power
            );
    }

    /// <summary>
    /// damageMax scales with the same curve, keeping the ratio between normal and max damage the
    /// same at every level.
    /// </summary>
    public int TotalMaxDamage( int level)
    {
        return (int)GetLevelSpecificValue(
            this.damageMax,
            level,
            0.5f,
            1.1f,
			true,
			LevelIncreaseType.Power
            );
    }
}
