/*
 * Animates a level-up. The label starts at the previous level, and after a one-second delay the
 * card count and fill bar count up over roughly a second. Then the label shows the new level and
 * the optional callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePopupLevelDisplay: MonoBehaviour {

    [SerializeField] Text levelTF;
    [SerializeField] Image cardsNeededFillBar;
    [SerializeField] Text cardsNeededTF;
    int level;
    int cardsNeeded;
    float Lerp = 0;
    Action callback;
    const float interval = .05f;

    public void Initialise(int newLevel, int cardsNeeded, Action callback = null) {

        level = newLevel; 
        this.cardsNeeded = cardsNeeded; 
        this.callback = callback;

        levelTF.text = "LEVEL : " + (level - 1).ToString();
        cardsNeededTF.text = "0 / " + cardsNeeded;
        cardsNeededFillBar.fillAmount = 0;

        InvokeRepeating("UpdateDetails", 1, interval);
    }

    private void UpdateDetails(){ Lerp += interval;

        // The count is the floored fraction of cardsNeeded; for example, 10 cards at Lerp 0.35
        // shows "3 / 10".
        float value = Mathf.Floor(cardsNeeded * Lerp);
        
        cardsNeededTF.text = value + " / " + cardsNeeded;
        cardsNeededFillBar.fillAmount = Lerp;

        if (Lerp >= 1){

            CancelInvoke("UpdateDetails");
            levelTF.text = "LEVEL : " + (level).ToString();
            // The reset lets the next Initialise start the animation from zero.
            Lerp = 0;

            if (callback != null) callback();

        }
    }

}
