/*
 * Shows one stat line with its upgrade. A new value of zero hides the line, and an unchanged value
 * shows it without animation. A changed value shows the difference and, after one second, eases
 * the main number from old to new in steps of 0.05.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradePopupStatDisplay : MonoBehaviour {

    [SerializeField] Text labelTF;
    [SerializeField] Text MainValueTF;
    [SerializeField] Text differenceTF;

    float oldValue;
    float newValue;
    float lerp = 0;
    const float interval = .05f;

    public void Initialise(string name, float oldValue, float newValue) {

        this.oldValue = oldValue; this.newValue = newValue;

        if (newValue == 0){ gameObject.SetActive(false); return; }
        else gameObject.SetActive(true);

        labelTF.text = name;
        MainValueTF.text = (oldValue).ToString();
        differenceTF.text = string.Empty;
        
        if (oldValue != newValue){

            MainValueTF.text = oldValue.ToString();
            // For example, an old value of 10 and a new value of 15 shows "+5" while the main
            // value counts up to 15.
            float diff = newValue - oldValue;
            differenceTF.text = "+" + diff.ToString();
            InvokeRepeating("UpdateValues", 1, interval);
        }
    }

    public void UpdateValues() { lerp += interval;

        MainValueTF.text = Mathf.Lerp(oldValue, newValue, lerp).ToString();

        if (lerp >= 1){ lerp = 0; CancelInvoke("UpdateValues"); }
    }
}
