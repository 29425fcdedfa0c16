/*
 * Sets up a loot box reward card: its unit icon, a rarity color picked from rarityColors by index,
 * an optional new-card marker and a quantity label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootBoxCardHandler : MonoBehaviour
{

    public Animator anim;
    public Image unitIconHolder;
    public Image rarityDisplay;
    public Color32[] rarityColors;
    public int rarity;
    public Text quantityTF;
    public GameObject newCardDisplay;

    /// <summary>
    /// _rarity is an index into rarityColors. It is stored only when a rarity display exists.
    /// </summary>
    public void init(Sprite _icon, int _rarity,bool newCard = false)
    {
        if (rarityDisplay != null)
        {
            rarity = _rarity;
            rarityDisplay.color = rarityColors[rarity];
        }

        // The new-card marker is only switched on here and never switched off.
        if (newCard && newCardDisplay != null)
        {
            newCardDisplay.SetActive(true);
        }
            

        unitIconHolder.sprite = _icon;
    }

    public void setAmount(int amount)
    {
        // Prefixes the count with a plus sign, so 3 shows as "+3".
        quantityTF.text = "+" + amount.ToString();
    }
}
