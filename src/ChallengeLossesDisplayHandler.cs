/*
 * Shows the first newVal objects in LifeElements and hides the rest. For example, newVal 2 with
 * four elements shows indices 0 and 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeLossesDisplayHandler : MonoBehaviour
{
    public List<GameObject> LifeElements;

	void Start () {
	
	}
    
    public void SetLossesAmount(int newVal) {
        for (int i = 0; i < LifeElements.Count; i++) {
            bool showObj = i < newVal;
            LifeElements[i].SetActive(showObj);
        }
    }
}
