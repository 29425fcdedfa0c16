using UnityEngine;

/// <summary>
/// Heal effect; heals either health or shield, as set by healType.
/// </summary>
public class healData :weaponEffectData
{    
    /// <summary>
    /// Geschwindigkeit in der das Projektil fliegt
    /// </summary>
    public float speed { get; set; }
    /// <summary>
    /// Grundheilung
    /// </summary>
    public int healAmount { get; set; }
    /// <summary>
    /// Radius in dem geheilt wird.
    /// </summary>
    public float areaHealRadius { get; set; }
    /// <summary>
    /// Erzeugt damageMod Stat mit dem Weaponnamen als Identifier
    /// </summary>
    public string statMod { get; set; }
    /// <summary>
    /// healType ist "health" oder "shield"
    /// </summary>
    public string healType { get; set; }


    /// <summary>
    /// Unlike damageData there is no level-1 fallback: the indexer throws when the card is not in
    /// the collection.
    /// </summary>
    public int TotalHealForLocalPlayer()
    {
        string cardId = GetCardIdFromAttackId();
        GlobalAppData.instance.playerProfile.TestIfCardWithIdIsInCardCollection(cardId);
        int cardLevel = GlobalAppData.instance.playerProfile.cardCollection[ cardId ].level;

        return this.TotalHeal( cardLevel );
    }

    /// <summary>
    /// Heal grows along the same Power curve and parameters as damage.
    /// </summary>
    public int TotalHeal( int level )
    {
        return (int)GetLevelSpecificValue(
            this.healAmount,
            level,
            0.5f,
            1.1f,
			true,
			LevelIncreaseType.Power
            );
    }
}
