/*
 * Writes a soft-currency bundle's amount into the panel's single text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyInfoHandler : MonoBehaviour
{
    [SerializeField]
    Text softCurrencyAmountTF;

    public void Initialise(softCurrencyBundleData data)
    {
        softCurrencyAmountTF.text = data.amount.ToString();
    }
}
