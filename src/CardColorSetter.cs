/*
 * Tints a card's UI graphics by rarity. Each configured target names a graphic and says whether it
 * takes the body colour or the rim colour. Both colours are read from GlobalColors palettes
 * indexed by rarity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardColorSetter : MonoBehaviour
{
    public enum ColorTarget
    {
        None,
        CardColor,
        CardRimColor
    }

    [System.Serializable]
    public struct CardColorTarget
    {
        public MaskableGraphic UITarget;
        public ColorTarget ColorType;
    }

    public List<CardColorTarget> CardColorTargetImages;

    public void SetColorsForRarity(int rarity)
    {
        // Negative rarities are clamped to 0, but values above the palette range are not clamped,
        // so rarity must be a valid index into both palettes.
        if (rarity < 0)
        {
            rarity = 0;
        }

        foreach (CardColorTarget cardColorTarget in CardColorTargetImages)
        {
            cardColorTarget.UITarget.color = GetColorForTypeAndRarity(cardColorTarget.ColorType, rarity);
        }
    }

    private Color GetColorForTypeAndRarity(ColorTarget colorType, int rarity)
    {
        // Magenta stays as the result for None or any unmapped type, alongside the logged warning.
        Color result = Color.magenta;

        switch (colorType)
        {
            case ColorTarget.CardColor:
                result = GlobalColors.Instance.CardRarityColors[rarity];
                break;
            case ColorTarget.CardRimColor:
                result = GlobalColors.Instance.CardRarityRimColors[rarity];
                break;
            case ColorTarget.None:
            default:
                Debug.LogWarning("CardColorSetter: Unable to find a color type: " + colorType.ToString());
                break;
        }

        return result;
    }
}
